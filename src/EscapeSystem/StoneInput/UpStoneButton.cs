/*
 * One button of the close-up stone input: it switches between a normal and a pushed sprite and
 * lazily caches its transform, name strings and collider. IsPushed reflects which sprite is shown,
 * while IsSwitch is a separate toggle flag that UpStoneInputBase flips on each press.
 */
using UnityEngine;

namespace EscapeSystem.StoneInput
{
    public class UpStoneButton : MonoBehaviour
    {
        [SerializeField]
        SpriteRenderer normal;
        [SerializeField]
        SpriteRenderer pushed;

        Transform cachetransform;
        public Transform CacheTransform
        {
            get
            {
                if (cachetransform == null)
                    cachetransform = transform;
                return cachetransform;
            }
        }
        public Vector3 LocalScale
        {
            get { return CacheTransform.localScale; }
            set { CacheTransform.localScale = value; }
        }
        public bool IsPushed
        {
            get { return pushed.gameObject.activeSelf; }
        }
        public bool IsSwitch { get; set; }

        string pushedbutton;
        public string PushedButton
        {
            get
            {
                // Caches the object name on first read; UpStoneInputBase parses it as the button's
                // 1-based number.
                if (string.IsNullOrEmpty(pushedbutton))
                    pushedbutton = gameObject.name;
                return pushedbutton;
            }
        }
        string pushedsprite;
        public string PushedSprite
        {
            get
            {
                // Returns the normal renderer's object name, cached on first read.
                if (string.IsNullOrEmpty(pushedsprite))
                    pushedsprite = normal.name;
                return pushedsprite;
            }
        }
        Collider2D coll2d;
        public bool IsColl2D
        {
            get
            {
                // The getter throws when the object has no Collider2D, whereas the setter then
                // does nothing.
                if (coll2d == null)
                    coll2d = GetComponent<Collider2D>();
                return coll2d.enabled;
            }
            set
            {
                if (coll2d == null)
                    coll2d = GetComponent<Collider2D>();
                if (coll2d != null)
                    coll2d.enabled = value;
            }
        }

        public void OnPush()
        {
            // OnPush and OnRelease always set both renderers, so only one of the two sprites is
            // active afterwards.
            normal.SetActive(false);
            pushed.SetActive(true);
        }
        public void OnRelease()
        {
            normal.SetActive(true);
            pushed.SetActive(false);
        }
    }
}
