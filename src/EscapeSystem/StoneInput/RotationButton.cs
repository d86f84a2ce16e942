/*
 * Wraps one rotating stone button: exposes its rotation tweener, collider switch and local
 * rotation, and passes itself to a callback when the rotation tween ends. The transform and the
 * numeric index are looked up once, on first use.
 */
using UnityEngine;

namespace EscapeSystem.StoneInput
{
    public class RotationButton : MonoBehaviour
    {
        [SerializeField]
        TweenRotation self;
        [SerializeField]
        Collider2D coll2D;
        Transform cache;
        public TweenRotation Tweener
        {
            get { return self; }
        }
        public bool IsColl
        {
            get { return coll2D.enabled; }
            set { coll2D.enabled = value; }
        }
        public Transform Cache
        {
            get
            {
                if (cache == null)
                    cache = transform;
                return cache;
            }
        }
        public Quaternion LocalRota
        {
            get { return Cache.localRotation; }
            set { Cache.localRotation = value; }
        }

        /// <summary>
        /// -1 means the name has not been parsed yet; the first read parses the object name, so "3"
        /// gives 3 and a name that is not a number gives 0, which is then kept.
        /// </summary>
        int index = -1;
        public int Index
        {
            get
            {
                if (index == -1)
                    int.TryParse(gameObject.name, out index);
                return index;
            }
        }

        public void Play()
        {
            self.Play();
        }
        public void Reset()
        {
            self.ResetToBeginning();
        }
        public void SetFinishEvent(RotaFinishEvent callback)
        {
            // The callback gets this button, so one handler can serve several buttons; a null
            // callback is ignored when the tween ends.
            self.SetOnFinished(() =>
            {
                if (callback != null)
                    callback(this);
            });
        }
    }
}
