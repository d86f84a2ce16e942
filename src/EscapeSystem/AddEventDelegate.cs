/*
 * Relays an animation clip event to code callbacks. AddEvent chains each Action onto one multicast
 * delegate, and EventDelegateInvoke runs them in the order added, doing nothing when none exist.
 */
using System;
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// アニメーションのイベントから呼ばれるデリゲートの中継（AddEventSystemのdelegate版）
    /// </summary>
    public class AddEventDelegate : MonoBehaviour
    {
        Action events = null;

        public void AddEvent(Action callback)
        {
            events += callback;
        }

        /// <summary>
        /// クリップのイベントが呼ぶ
        /// </summary>
        public void EventDelegateInvoke()
        {
            if (events != null)
            {
                events();
            }
        }
    }
}
