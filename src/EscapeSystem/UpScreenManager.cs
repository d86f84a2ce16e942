/*
 * Manages a stack of close-up screens that are children of this object, each found by its
 * GameObject name. Opening hides the current top, moves the requested screen to the top of openups
 * and shows it, and closing pops the top and shows the one beneath, so the top entry is the screen
 * on view. Each change refreshes the bottom bar and sets the background's IsColl, and Init must
 * run first because every open and close goes through manager.
 */
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// アップ画面マネージャー
    /// 子のUpObjをタグ（名前）で開く。開いたアップは重なり、閉じると前のアップに戻る
    /// </summary>
    public class UpScreenManager : MonoBehaviour
    {
        /// <summary>
        /// アップ画面のタップを止める当たり判定
        /// </summary>
        [SerializeField]
        private Collider2D blocker = null;

        private BaseGameManager manager = null;
        /// <summary>
        /// Ordered from bottom to top; the last entry is the visible screen, and no screen is
        /// listed twice.
        /// </summary>
        private readonly List<UpObj> openups = new List<UpObj>();

        /// <summary>
        /// アップ画面を開いているか
        /// </summary>
        public bool IsUp
        {
            get { return openups.Count > 0; }
        }

        /// <summary>
        /// 一番上のアップ
        /// </summary>
        public string GetUpName
        {
            get { return IsUp ? openups.Last().name : string.Empty; }
        }

        /// <summary>
        /// trueでタップを止める
        /// </summary>
        public bool IsColl
        {
            set { blocker.enabled = value; }
        }

        public void Init(BaseGameManager manager)
        {
            this.manager = manager;
            // Every close-up starts hidden and the blocker starts off, so nothing shows or blocks
            // taps until a screen is opened.
            foreach (var up in GetComponentsInChildren<UpObj>(true))
            {
                up.gameObject.SetActive(false);
            }
            IsColl = false;
        }

        public void Show(string uptag)
        {
            Show(true, uptag, false);
        }

        /// <param name="isse">開く音を鳴らすか</param>
        public void Show(bool isse, string uptag)
        {
            Show(isse, uptag, false);
        }

        /// <param name="isse">開く音を鳴らすか</param>
        /// <param name="isselect">アイテムを選択するか</param>
        public void Show(bool isse, string uptag, bool isselect)
        {
            // The show callbacks run only when the screen exists, and only after it is active on
            // top and the bottom bar has switched.
            if (Open(uptag, isse, isselect))
            {
                GetUpObj(uptag).ShowEvent();
            }
        }

        /// <summary>
        /// 開いた時のイベントを実行せずに開く
        /// </summary>
        public void NoEventShow(string uptag)
        {
            Open(uptag, true, false);
        }

        /// <summary>
        /// アイテムを選択してアップを開く
        /// </summary>
        public void SelectShow(string uptag)
        {
            Show(true, uptag, true);
        }

        /// <summary>
        /// Returns false and changes nothing, not even the sound, when uptag names no child screen.
        /// </summary>
        private bool Open(string uptag, bool isse, bool isselect)
        {
            var up = GetUpObj(uptag);
            if (up == null)
            {
                return false;
            }
            if (isse)
            {
                AudioController.Play("Item_Up_Open");
            }
            if (isselect)
            {
                manager.GetItem.ItemSelect(uptag);
            }
            // Hides the current top first; if up is already the top, it is hidden here and shown
            // again a few steps later.
            if (IsUp)
            {
                openups.Last().gameObject.SetActive(false);
            }
            manager.GetBgObj.IsColl = true;
            // Removing before adding moves a screen already in the stack to the top instead of
            // listing it twice, e.g. stack [A, B] with Open(A) gives [B, A] and B hidden.
            openups.Remove(up);
            openups.Add(up);
            up.gameObject.SetActive(true);
            manager.GetUIManager.ToolBar.BottombarActiveSwitch();
            return true;
        }

        /// <summary>
        /// 一番上のアップを閉じる
        /// </summary>
        public void Close()
        {
            if (!IsUp)
            {
                return;
            }
            var up = openups.Last();
            // The screen leaves the stack and the one beneath is shown before the close callbacks
            // run, so those callbacks already see the lower screen as the top.
            Remove(up);
            up.CloseEvent();
        }

        /// <summary>
        /// 開いているアップから外し、上のアップを表示する。最後のアップならば背景はアップの当たり判定を引き継ぐ
        /// </summary>
        private void Remove(UpObj up)
        {
            openups.Remove(up);
            up.gameObject.SetActive(false);
            if (IsUp)
            {
                openups.Last().gameObject.SetActive(true);
            }
            else
            {
                // Once the stack is empty, the background's IsColl follows the blocker's current
                // state instead of the true that Open set.
                manager.GetBgObj.IsColl = blocker.enabled;
            }
            manager.GetUIManager.ToolBar.BottombarActiveSwitch();
        }

        /// <param name="isse">閉じる音を鳴らすか</param>
        public void AllClose(bool isse = true)
        {
            // The close sound plays once for the whole stack, and each screen's close callbacks
            // still run, from top to bottom.
            if (isse && IsUp)
            {
                AudioController.Play("Item_Up_Close");
            }
            while (IsUp)
            {
                Close();
            }
        }

        /// <summary>
        /// 使い終わったアップを開いているアップから外す。閉じるとその下に戻る
        /// </summary>
        public void RemoveUpObj(params string[] uptags)
        {
            // ToList copies the matches first because Remove changes openups during the loop;
            // screens removed this way get no close callbacks, and names not in the stack are
            // ignored.
            foreach (var up in openups.Where(up => uptags.Contains(up.name)).ToList())
            {
                Remove(up);
            }
        }

        public UpObj GetUpObj(string uptag)
        {
            // Searches all descendants, inactive ones too, on every call and returns the first
            // with a matching name, or null.
            return GetComponentsInChildren<UpObj>(true).FirstOrDefault(up => up.name == uptag);
        }

        public UpObjEvent GetUpObjEvent(string uptag, string searchtag)
        {
            return GetUpObj(uptag).GetUpObjEvent(searchtag);
        }

        public T GetUpObjComponent<T>(string uptag, string searchtag = "") where T : Component
        {
            // With no searchtag it returns the first T on the screen itself or any descendant;
            // otherwise only T on the matching UpObjEvent, or null when no event matches.
            if (string.IsNullOrEmpty(searchtag))
            {
                return GetUpObj(uptag).GetComponentInChildren<T>(true);
            }
            var obj = GetUpObjEvent(uptag, searchtag);
            return obj != null ? obj.GetComponent<T>() : null;
        }
    }
}
