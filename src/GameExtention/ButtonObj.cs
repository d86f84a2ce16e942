/*
 * Holds one callback that a scene button triggers through EventExecute, and shows, hides or greys
 * out the button's widget.
 */
using UnityEngine;

namespace GameExtention
{
    /// <summary>
    /// 押した時のメソッドを持つボタン（シーンでUIButtonからEventExecuteを呼ぶ）
    /// </summary>
    public class ButtonObj : MonoBehaviour
    {
        private EventDelegate.Callback callback = null;

        /// <summary>
        /// nullは無視する
        /// </summary>
        public void SetEvent(EventDelegate.Callback callback)
        {
            // A null argument keeps the previous callback, so a callback cannot be cleared through
            // this method.
            if (callback != null)
            {
                this.callback = callback;
            }
        }

        public void EventExecute()
        {
            if (callback != null)
            {
                callback();
            }
        }

        /// <param name="iscolor">非アクティブにせずに色で切り替える</param>
        public void SetActive(bool iscolor, bool isactive)
        {
            // Resolves to the UIWidget overload in NGUIExtention, which greys the widget to half
            // alpha instead of hiding it when iscolor is true.
            GetComponent<UIWidget>().SetActive(iscolor, isactive);
        }
    }
}
