/*
 * Bottom toolbar holding the left and right stage arrows, two up-close buttons and the joystick,
 * exposed read-only so UIManager can wire callbacks into them. Init hides the bar, prepares the
 * joystick and hides the up-close button, so it belongs before the bar is first shown. The bar's
 * vertical position is set through the pixel offset of a UIAnchor on the same object, and the
 * arrows are toggled together with the ArrowType flags.
 */
using UnityEngine;
using System;
using GameExtention;

namespace UI
{
    public class UIBottombar : BaseObject
    {
        /// <summary>
        /// Bit flags so arrows can be combined: All is Left | Right (value 3), so passing All to
        /// IsArrowActive toggles both arrows.
        /// </summary>
        [Flags]
        public enum ArrowType
        {
            Left = 1 << 0,
            Right = 1 << 1,
            All = Left | Right,
        }

        [SerializeField]
        private ArrowObj left = null;

        [SerializeField]
        private ArrowObj right = null;

        [SerializeField]
        private ButtonObj upclose = null;

        [SerializeField]
        private ButtonObj bgupclose = null;

        [SerializeField]
        private UIJoyStick joystick = null;

        private UIAnchor anchor = null;


        public ArrowObj LeftArrow { get { return left; } }

        public ArrowObj RightArrow { get { return right; } }

        public ButtonObj UpClose { get { return upclose; } }

        public ButtonObj BgUpClose { get { return bgupclose; } }

        public UIJoyStick JoyStick { get { return joystick; } }

        public float AnchorHeight
        {
            get
            {
                // The anchor is looked up on first use by either the getter or the setter and
                // reused afterwards.
                if (anchor == null)
                {
                    anchor = CacheGameObject.GetComponent<UIAnchor>();
                }

                return anchor.pixelOffset.y;

            }
            set
            {

                if (anchor == null)
                {
                    anchor = CacheGameObject.GetComponent<UIAnchor>();
                }

                var offset = anchor.pixelOffset;
                offset.y = value;

                anchor.pixelOffset = offset;
                // The changed y offset is written back and applied at once through AnchorUpdate,
                // with runOnlyOnce set on the anchor.
                anchor.runOnlyOnce = true;

                anchor.AnchorUpdate();
            }
        }

        public void Init()
        {
            if (IsActive)
            {
                IsActive = false;
            }

            JoyStick.Init();
            UpClose.SetActive(false,false);
        }

        [Serializable]
        public class ArrowObj
        {
            [SerializeField]
            private UIBasicSprite _arrow = null;

            public delegate void ArrowEvent(string bgtag);
            private ArrowEvent _arrow_event = null;


            public Transform CachedTransform
            {
                get
                {
                    return _arrow.cachedTransform;
                }
            }

            public void Init()
            {
            }

            /// <summary>
            /// A null callback is ignored, so the earlier callback stays in place; a non-null one
            /// replaces it rather than adding to it.
            /// </summary>
            public void SetEvent(ArrowEvent callback)
            {
                if (callback != null)
                {
                    _arrow_event = callback;
                }
            }

            public void EventExecute(string bgtag)
            {
                if (_arrow_event != null)
                {
                    _arrow_event(bgtag);
                }
            }

            public void SetActive(bool iscolor,bool value)
            {
                _arrow.SetActive(iscolor, value);
            }
        }


        /// <summary>
        /// Each flag in type is checked separately, so Left alone leaves the right arrow untouched;
        /// the first SetActive argument is always false here.
        /// </summary>
        public void IsArrowActive(ArrowType type,bool isactive)
        {
            if (type.HasFlag(ArrowType.Left))
            {
                left.SetActive(false, isactive);
            }

            if (type.HasFlag(ArrowType.Right))
            {
                right.SetActive(false, isactive);
            }
        }
        

    }
}
