/*
 * A tappable object inside a close-up screen that exposes its name, parent and positions through
 * CacheGameObject and CacheTransform, so the swap puzzle can move it between slots.
 */
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// アップ画面のタップできるオブジェクト
    /// </summary>
    public class UpObjEvent : BgObjEvent
    {
        /// <summary>
        /// ブロックなどを運ぶ時のアイテムタグ
        /// </summary>
        public string eventtag = string.Empty;

        public string ObjName
        {
            get { return CacheGameObject.name; }
        }

        /// <summary>
        /// Setting Parent keeps the world position, so callers that want the object at the new
        /// parent's origin set LocalPosition to zero afterwards, as the puzzle swap does.
        /// </summary>
        public Transform Parent
        {
            get { return CacheTransform.parent; }
            set { CacheTransform.parent = value; }
        }

        public Vector3 LocalPosition
        {
            get { return CacheTransform.localPosition; }
            set { CacheTransform.localPosition = value; }
        }

        public Vector3 Position
        {
            get { return CacheTransform.position; }
            set { CacheTransform.position = value; }
        }

        /// <summary>
        /// Looked up on every read, so it returns null when the object has no Collider2D.
        /// </summary>
        public Collider2D GetColl
        {
            get { return GetComponent<Collider2D>(); }
        }

        public void AnimationPlay(int layer, string state)
        {
            GetComponent<Animator>().Play(state);
        }
    }
}
