/*
 * Turns input callbacks into the object's own behaviour. Press, drag, drag-out, release and click
 * each run their own Inspector-configured EventDelegate list, and a click also calls the
 * CommonMethod entry registered under the GameObject's name. The object exposes collider and
 * renderer toggles and a search tag, so managers can find it and switch it without knowing its
 * type.
 */
using GameExtention;
using System.Collections.Generic;
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// 背景のタップできるオブジェクト
    /// タップを押す・離す・クリック・ドラッグのイベントにして、シーンで登録したメソッドと
    /// CommonMethodにオブジェクト名で登録したメソッドを呼ぶ
    /// </summary>
    public class BgObjEvent : BaseObject, IObjEvent
    {
        [SerializeField]
        private string searchtag = string.Empty;

        [SerializeField]
        private List<EventDelegate> onpress = new List<EventDelegate>();
        [SerializeField]
        private List<EventDelegate> onclick = new List<EventDelegate>();
        [SerializeField]
        private List<EventDelegate> ondrag = new List<EventDelegate>();
        [SerializeField]
        private List<EventDelegate> ondragout = new List<EventDelegate>();
        [SerializeField]
        private List<EventDelegate> onrelease = new List<EventDelegate>();

        public string SearchTag
        {
            // An empty search tag falls back to the GameObject name, so objects can be found by
            // name without setting a tag.
            get { return string.IsNullOrEmpty(searchtag) ? CacheGameObject.name : searchtag; }
        }

        public bool IsColl
        {
            get
            {
                // The collider is fetched on every access. With no Collider2D the getter reports
                // false and the setter does nothing, and IsRender treats Renderer the same way.
                var coll = GetComponent<Collider2D>();
                return coll != null && coll.enabled;
            }
            set
            {
                var coll = GetComponent<Collider2D>();
                if (coll != null)
                {
                    coll.enabled = value;
                }
            }
        }

        public bool IsRender
        {
            get
            {
                var render = GetComponent<Renderer>();
                return render != null && render.enabled;
            }
            set
            {
                var render = GetComponent<Renderer>();
                if (render != null)
                {
                    render.enabled = value;
                }
            }
        }

        public Transform GetTransform
        {
            get { return CacheTransform; }
        }

        public T GetObjComponent<T>() where T : Component
        {
            return GetComponent<T>();
        }

        #region// 入力イベント（InputEventTriggerから呼ばれる）
        public void OnPress()
        {
            EventDelegate.Execute(onpress, this);
        }

        public void OnClick()
        {
            EventDelegate.Execute(onclick, this);
            // Scene delegates run first, then the name-based handler. That lookup uses the
            // GameObject name even when a search tag is set, and it is skipped when no game
            // manager or CommonMethod exists.
            if (BaseGameManager.Instance != null && BaseGameManager.Instance.GetCommonMethod != null)
            {
                BaseGameManager.Instance.GetCommonMethod.CallEvent(CacheGameObject.name);
            }
        }

        public void OnDrag()
        {
            EventDelegate.Execute(ondrag, this);
        }

        public void OnDragOut()
        {
            EventDelegate.Execute(ondragout, this);
        }

        public void OnRelease()
        {
            EventDelegate.Execute(onrelease, this);
        }
        #endregion
    }
}
