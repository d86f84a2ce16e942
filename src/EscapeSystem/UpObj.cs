/*
 * Keeps the open and close callbacks of one close-up screen and finds tappable objects inside it
 * by SearchTag. The Add methods combine callbacks into one multicast delegate, while the Set
 * methods replace it, so a Set after several Adds drops them all and a Set with null clears it.
 * ShowEvent and CloseEvent run every combined callback in the order added, and do nothing while
 * none is set.
 */
using System;
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// アップ画面一枚（名前がアップのタグ）
    /// </summary>
    public class UpObj : MonoBehaviour
    {
        private Action showevent = null;
        private Action closeevent = null;

        public void AddShowEvent(Action callback)
        {
            showevent += callback;
        }

        public void SetShowEvent(Action callback)
        {
            showevent = callback;
        }

        public void AddCloseEvent(Action callback)
        {
            closeevent += callback;
        }

        public void SetCloseEvent(Action callback)
        {
            closeevent = callback;
        }

        /// <summary>
        /// Searches this object and all of its descendants, inactive ones too, and returns the
        /// first whose SearchTag equals searchtag, or null when none matches.
        /// </summary>
        public UpObjEvent GetUpObjEvent(string searchtag)
        {
            foreach (var obj in GetComponentsInChildren<UpObjEvent>(true))
            {
                if (obj.SearchTag == searchtag)
                {
                    return obj;
                }
            }
            return null;
        }

        public T GetObjComponent<T>() where T : Component
        {
            return GetComponent<T>();
        }

        /// <summary>
        /// 開いた時のイベントを実行
        /// </summary>
        public void ShowEvent()
        {
            if (showevent != null)
            {
                showevent();
            }
        }

        /// <summary>
        /// 閉じた時のイベントを実行
        /// </summary>
        public void CloseEvent()
        {
            if (closeevent != null)
            {
                closeevent();
            }
        }
    }
}
