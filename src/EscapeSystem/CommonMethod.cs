/*
 * Maps GameObject names to Actions so click handling can be registered in code, and BgObjEvent's
 * click looks up its own name here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// オブジェクト名でタップのメソッドを登録する
    /// </summary>
    public class CommonMethod : MonoBehaviour
    {
        private readonly Dictionary<string, Action> events = new Dictionary<string, Action>();

        public void Init(BaseGameManager manager)
        {
            // Forgets every registration made before this Init.
            events.Clear();
        }

        /// <summary>
        /// 同じ名前に登録し直すと置き換える
        /// </summary>
        public void SetEvent(string objname, Action callback)
        {
            events[objname] = callback;
        }

        /// <summary>
        /// 名前に登録したメソッドを呼ぶ
        /// </summary>
        public void CallEvent(string objname)
        {
            Action callback;
            // Unknown names and names registered with null do nothing.
            if (events.TryGetValue(objname, out callback) && callback != null)
            {
                callback();
            }
        }
    }
}
