/*
 * Base for components that read their own Transform and GameObject often: each property fetches
 * the object on its first read and returns the stored field after that.
 */
using UnityEngine;

namespace GameExtention
{
    /// <summary>
    /// GameObjectとTransformをキャッシュするオブジェクトの基底
    /// </summary>
    public class BaseObject : MonoBehaviour
    {
        private Transform cachetransform = null;
        private GameObject cachegameobject = null;

        public Transform CacheTransform
        {
            get
            {
                if (cachetransform == null)
                {
                    cachetransform = transform;
                }
                return cachetransform;
            }
        }

        public GameObject CacheGameObject
        {
            get
            {
                if (cachegameobject == null)
                {
                    cachegameobject = gameObject;
                }
                return cachegameobject;
            }
        }

        /// <summary>
        /// GameObjectのアクティブ
        /// </summary>
        public bool IsActive
        {
            // Reflects activeSelf only, so it reads true even while a parent object is inactive.
            get { return CacheGameObject.activeSelf; }
            set { CacheGameObject.SetActive(value); }
        }
    }
}
