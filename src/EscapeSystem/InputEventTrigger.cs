/*
 * InputUpdate polls the mouse each frame, after Init has run, and turns it into press, drag,
 * drag-out, release and click calls on one pressed object. That object is remembered from button
 * down until button up. Each hit test looks only under the layer that is currently on top.
 */
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// タッチを背景・アップ画面のオブジェクトの押す・ドラッグ・離す・クリックイベントにする
    /// アップ画面を開いている時はアップ画面だけ、いない時は背景だけが対象で、
    /// 手前の当たり判定（各レイヤーのブロッカーも含む）が取る
    /// </summary>
    public class InputEventTrigger : MonoBehaviour
    {
        private BaseGameManager manager = null;
        private BgObjEvent pressed = null;
        private bool isdragout = false;
        private Vector3 lastpoint;

        /// <summary>
        /// 今のタップ位置（ワールド座標、画面と同じ単位）
        /// </summary>
        public static Vector3 UpTapPoint { get; private set; }

        public void Init(BaseGameManager manager)
        {
            this.manager = manager;
            pressed = null;
        }

        /// <summary>
        /// 毎フレームの入力処理
        /// </summary>
        public void InputUpdate()
        {
            UpTapPoint = Input.mousePosition;

            if (Input.GetMouseButtonDown(0))
            {
                pressed = Hit();
                isdragout = false;
                lastpoint = UpTapPoint;
                if (pressed != null)
                {
                    pressed.OnPress();
                }
            }
            else if (Input.GetMouseButton(0) && pressed != null && UpTapPoint != lastpoint)
            {
                lastpoint = UpTapPoint;
                if (Hit() == pressed)
                {
                    pressed.OnDrag();
                }
                else if (!isdragout)
                {
                    isdragout = true;
                    pressed.OnDragOut();
                }
            }
            else if (Input.GetMouseButtonUp(0) && pressed != null)
            {
                var target = pressed;
                // Clearing pressed first ends the gesture even if a callback throws. A click needs
                // the release to land on the same object.
                pressed = null;
                target.OnRelease();
                if (Hit() == target)
                {
                    target.OnClick();
                }
            }
        }

        private BgObjEvent Hit()
        {
            Transform layer = manager.GetUpScreen.IsUp ? manager.GetUpScreen.transform : manager.GetBgObj.transform;
            // Results come sorted by increasing z, so the frontmost collider in the layer decides.
            // When that collider has no BgObjEvent, as with a blocker, the tap yields null.
            foreach (var coll in Physics2D.OverlapPointAll(UpTapPoint))
            {
                if (coll.transform.IsChildOf(layer))
                {
                    return coll.GetComponent<BgObjEvent>();
                }
            }
            return null;
        }
    }
}
