/*
 * Exposes two assignable Show delegates, OnShow and OnClose, for opening and closing the up
 * screen.
 */
using UnityEngine;

namespace EscapeSystem.ObjReferenceInterface
{
    /// <summary>
    /// 共通オブジェクトの基底。ステージが入れた処理はアップの表示・終了時の既定の処理の代わりに呼ばれる
    /// </summary>
    public class ReferenceEvent : MonoBehaviour
    {
        public Event.Show OnShow;
        public Event.Show OnClose;
    }
}
