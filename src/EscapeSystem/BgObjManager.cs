/*
 * Shows one stage at a time from a two-level hierarchy of group children and stage children. It
 * remembers the active group and stage so that arrow moves can cycle through the group's children,
 * which means ActiveStage must run before Move. A blocker collider, driven through IsColl and
 * IsCollLock, stops background taps, and helper methods find a tap object by stage name and search
 * tag.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// 背景オブジェクトマネージャー
    /// 子がグループ（浮島、St02浮島、空き家、ステージクリア）、その子がステージ（空の門、野原、遺跡…）
    /// 矢印でグループのステージを輪のように移動する
    /// </summary>
    public class BgObjManager : MonoBehaviour
    {
        /// <summary>
        /// 背景のタップを止める当たり判定
        /// </summary>
        [SerializeField]
        private Collider2D blocker = null;

        private Transform location = null;
        private Transform stage = null;
        private bool iscolllock = false;

        /// <summary>
        /// trueでタップを止める
        /// </summary>
        public bool IsColl
        {
            // The lock wins: while iscolllock is true, any assignment leaves the blocker enabled.
            set { blocker.enabled = value || iscolllock; }
        }

        /// <summary>
        /// trueにすると以降はタップを止めたまま
        /// </summary>
        public bool IsCollLock
        {
            set
            {
                iscolllock = value;
                // Locking enables the blocker at once, but unlocking leaves it as it was until
                // IsColl is next assigned.
                blocker.enabled = blocker.enabled || value;
            }
        }

        /// <summary>
        /// 画面中央のステージ
        /// </summary>
        public string GetBgName
        {
            get { return stage != null ? stage.name : string.Empty; }
        }

        /// <summary>
        /// 今のグループ
        /// </summary>
        public string GetLocationName
        {
            get { return location != null ? location.name : string.Empty; }
        }

        /// <summary>
        /// 今のグループにあるステージの数
        /// </summary>
        public int StageCount
        {
            get { return location != null ? location.childCount : 0; }
        }

        /// <summary>
        /// 背景のタップを受け付けるようにして、1フレーム待つ
        /// </summary>
        public IEnumerator Init()
        {
            IsColl = false;
            yield return null;
        }

        /// <summary>
        /// グループのステージを一つだけ表示する
        /// </summary>
        public void ActiveStage(string location, string stagetag)
        {
            foreach (Transform group in transform)
            {
                // A blocker placed as a direct child is left out of the group switching.
                if (blocker != null && group == blocker.transform)
                {
                    continue;
                }
                group.gameObject.SetActive(group.name == location);
                foreach (Transform child in group)
                {
                    // Only the named stage in the named group stays active. If no child matches,
                    // every stage is hidden while the remembered group and stage keep their old
                    // values.
                    child.gameObject.SetActive(group.name == location && child.name == stagetag);
                    if (group.name == location && child.name == stagetag)
                    {
                        this.location = group;
                        stage = child;
                    }
                }
            }
        }

        /// <summary>
        /// 矢印で隣のステージへ移動する（-1で左、1で右）
        /// </summary>
        /// <returns>移動後に画面中央にあるステージ</returns>
        public string Move(int direction)
        {
            int count = location.childCount;
            // Adding count keeps the sum non-negative for a step of -1. With 4 stages, index 0 and
            // direction -1 give (0 - 1 + 4) % 4 = 3, which wraps to the last stage.
            int index = (stage.GetSiblingIndex() + direction + count) % count;
            ActiveStage(location.name, location.GetChild(index).name);
            return stage.name;
        }

        public BgObjEvent GetBgObjEvent(string stagetag, string searchtag)
        {
            // Searches inactive children too, and returns the first object whose search tag
            // matches, or null.
            return FindStage(stagetag).GetComponentsInChildren<BgObjEvent>(true)
                .FirstOrDefault(obj => obj.SearchTag == searchtag);
        }

        public T GetBgObjEventComponent<T>(string stagetag, string searchtag) where T : Component
        {
            var obj = GetBgObjEvent(stagetag, searchtag);
            return obj != null ? obj.GetComponent<T>() : null;
        }

        private Transform FindStage(string stagetag)
        {
            foreach (Transform group in transform)
            {
                // Transform.Find checks each group's direct children by name, and the first group
                // that holds the stage wins.
                var found = group.Find(stagetag);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
