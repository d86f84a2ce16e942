/*
 * Controls the top and bottom bars of a stage screen and forwards background moves. Init must run
 * before the other methods because they read the stored manager. The bottom bar shows a close
 * button while a close-up is open and arrows otherwise. An arrow tap moves the background by one
 * step, then runs the arrow's own event and then the single move callback, both with the new
 * background tag.
 */
using System;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// 上のバー（ホーム、セレクト、ステージ番号）と下のバー（矢印、アップを閉じる）
    /// </summary>
    public class UIToolBar : MonoBehaviour, IUIObject
    {
        [SerializeField]
        private UITopbar topbar = null;

        [SerializeField]
        private UIBottombar bottombar = null;

        private BaseGameManager manager = null;
        private Action<string> bgmoveevent = null;

        public UITopbar Topbar { get { return topbar; } }

        public UIBottombar Bottombar { get { return bottombar; } }

        public void Init(BaseGameManager manager)
        {
            this.manager = manager;
            topbar.Init();
            bottombar.Init();
        }

        public void IsToolBarActive(ToolBarType type, bool isactive)
        {
            if (type.HasFlag(ToolBarType.Top))
            {
                topbar.gameObject.SetActive(isactive);
            }
            if (type.HasFlag(ToolBarType.Bottom))
            {
                bottombar.IsActive = isactive;
            }
        }

        /// <summary>
        /// アップ画面を開いている時は閉じるボタン、いない時は矢印を出す
        /// </summary>
        public void BottombarActiveSwitch()
        {
            // A missing close-up manager counts as no close-up being open.
            bool isup = manager.GetUpScreen != null && manager.GetUpScreen.IsUp;
            bottombar.UpClose.SetActive(false, isup);
            // Arrows show only when no close-up is open and there is more than one stage; with a
            // StageCount of 1 they stay hidden.
            bottombar.IsArrowActive(UIBottombar.ArrowType.All, !isup && manager.GetBgObj.StageCount > 1);
        }

        /// <summary>
        /// 背景が移動した後に画面中央のステージを渡すメソッド
        /// </summary>
        public void SetBgMoveDelegate(Action<string> callback)
        {
            // Holds one callback; a new one replaces it, and null clears it.
            bgmoveevent = callback;
        }

        /// <summary>
        /// 別のグループに移った時
        /// </summary>
        public void MovedLocation(string location)
        {
            BottombarActiveSwitch();
            if (bgmoveevent != null)
            {
                bgmoveevent(manager.GetBgObj.GetBgName);
            }
        }

        /// <summary>
        /// 左矢印
        /// </summary>
        public void OnLeft()
        {
            // Move(-1) steps left and returns the tag of the background now shown, which both the
            // arrow event and the callback receive.
            string bgtag = manager.GetBgObj.Move(-1);
            bottombar.LeftArrow.EventExecute(bgtag);
            if (bgmoveevent != null)
            {
                bgmoveevent(bgtag);
            }
        }

        /// <summary>
        /// 右矢印
        /// </summary>
        public void OnRight()
        {
            string bgtag = manager.GetBgObj.Move(1);
            bottombar.RightArrow.EventExecute(bgtag);
            if (bgmoveevent != null)
            {
                bgmoveevent(bgtag);
            }
        }
    }
}
