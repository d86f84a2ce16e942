/*
 * Describes a tappable object that managers can show, hide, make untappable or stop rendering,
 * find by search tag, and query for its transform and components.
 */
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// 背景やアップ画面に置かれたタップできるオブジェクト
    /// </summary>
    public interface IObjEvent
    {
        /// <summary>表示しているか（状態の記録にも使う）</summary>
        bool IsActive { get; set; }

        /// <summary>タップの当たり判定</summary>
        bool IsColl { get; set; }

        /// <summary>非アクティブにせずに描画だけ切り替える</summary>
        bool IsRender { get; set; }

        /// <summary>検索タグ</summary>
        string SearchTag { get; }

        Transform GetTransform { get; }

        T GetObjComponent<T>() where T : Component;
    }
}
