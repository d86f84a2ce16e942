/*
 * Relays an animation clip event to a UnityEvent whose listeners come from the Inspector and from
 * AddEvent, and EventSystemInvoke fires them all.
 */
using UnityEngine;
using UnityEngine.Events;

namespace EscapeSystem
{
    /// <summary>
    /// アニメーションのイベントから呼ばれる UnityEvent の中継
    /// </summary>
    public class AddEventSystem : MonoBehaviour
    {
        [SerializeField]
        UnityEvent events = new UnityEvent();

        public void AddEvent(UnityAction callback)
        {
            // Null callbacks are skipped rather than added.
            if (callback != null)
            {
                events.AddListener(callback);
            }
        }

        /// <summary>
        /// クリップのイベントが呼ぶ
        /// </summary>
        public void EventSystemInvoke()
        {
            events.Invoke();
        }
    }
}
