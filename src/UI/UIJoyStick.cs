/*
 * Virtual joystick that follows the pointer while touched and publishes a normalized direction.
 * Init must run first: it sets the knob's radius limit from the background height and takes the
 * NGUI main camera, and Update does nothing until then. JoyStickDown and JoyStickUp switch
 * tracking on and off. While tracking, Move places the knob each frame, clamps it and sends Axis
 * to JoyStickEvent. Disabling the object clears the touch and recenters the knob.
 */
using GameExtention;
using UnityEngine;

namespace UI
{
    public class UIJoyStick : BaseObject
    {
        [SerializeField]
        private UIBasicSprite joystick = null;

        [MyRange(0, 1)]
        [SerializeField]
        private float MAX_RADIUS_RATE = 0.35f;

        public delegate void JoyStickEventDelegate(Vector2 axis);

        private Camera ui_camera = null;

        private float maxradius = 0f;

        private bool istouch = false;

        private bool isinit = false;

        [SerializeField]
        private UIBasicSprite bgsprite = null;

        private void OnDisable()
        {
            istouch = false;
            Axis = Vector2.zero;
            JoyStickInfo.localPosition = Vector3.zero;
        }

        public void Init()
        {
            Axis = Vector2.zero;
            // The limit is in local units; for example, a background height of 200 with a rate of
            // 0.35 gives a radius of 70.
            maxradius = bgsprite.height * MAX_RADIUS_RATE;
            ui_camera = UICamera.mainCamera;
            isinit = true;

            if (IsActive)
            {
                IsActive = false;
            }
        }

        private void Update()
        {
            if (istouch == false || isinit == false)
                return;

            DisplayConfirmation();
            Move();
        }

        public void JoyStickDown()
        {
            istouch = true;
        }

        public void JoyStickUp()
        {
            istouch = false;
            JoyStickInfo.localPosition = Vector3.zero;
        }

        public Vector2 Axis { get; private set; }

        public Transform JoyStickInfo
        {
            get
            {
                return joystick.cachedTransform;
            }
        }

        public Transform JoyStickBgInfo
        {
            get
            {
                return bgsprite.cachedTransform;
            }
        }

        public JoyStickEventDelegate JoyStickEvent { get; set; }

        private void DisplayConfirmation()
        {
        }

        private void Move()
        {
            // While the background is hidden, the knob does not move and Axis keeps its last
            // value.
            if (!bgsprite.cachedGameObject.activeSelf)
            {
                return;
            }

            var pos = ui_camera.ScreenToWorldPoint(Input.mousePosition);

            JoyStickInfo.position = pos;

            var dis = Vector3.Distance(Vector3.zero, JoyStickInfo.localPosition);

            // Past the limit, the knob keeps its angle but is pulled back onto the limit, so local
            // (140, 0) becomes (70, 0).
            if (dis > maxradius)
            {

                float radian = CalcRadian(Vector3.zero, JoyStickInfo.localPosition);

                Vector3 vec = Vector3.zero;
                vec.x = maxradius * Mathf.Cos(radian);
                vec.y = maxradius * Mathf.Sin(radian);

                JoyStickInfo.localPosition = vec;
            }

            // Dividing by the limit keeps each component within -1 to 1, so (70, 0) gives an Axis
            // of (1, 0) and (35, 35) gives (0.5, 0.5).
            var axis = JoyStickInfo.localPosition;
            axis.x /= maxradius;
            axis.y /= maxradius;
            

            Axis = axis;

            if (JoyStickEvent != null)
            {
                JoyStickEvent(Axis);
            }

        }

        private float CalcRadian(Vector3 from, Vector3 to)
        {
            var dx = to.x - from.x;
            var dy = to.y - from.y;
            var rad = Mathf.Atan2(dy, dx);

            return rad;
        }

    }
}
