/*
 * Keeps the held items in pickup order and shows them in the slot sprites, one item per slot from
 * the left. Selection is mirrored into Session: the selected item's tag is set true and a
 * deselected tag is set false, so other code can test which item is in hand. Tapping a slot
 * selects its item, and tapping the selected item again opens its up screen and calls the callback
 * given to Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// アイテム欄
    /// 選択中のアイテムは一つで、そのアップのタグのSessionがtrueになる
    /// 選択中のアイテムをもう一度タップするとアップを開く
    /// </summary>
    public class ItemManager : MonoBehaviour
    {
        /// <summary>
        /// アイテムを入れる枠（左から順）
        /// </summary>
        [SerializeField]
        private List<UI2DSprite> frames = new List<UI2DSprite>();

        private class Item
        {
            public string itemtex;
            public string upobjtag;
        }

        private readonly List<Item> items = new List<Item>();
        private BaseGameManager manager = null;
        private Action<string> itemupevent = null;

        /// <summary>
        /// 持っているアイテムのタグ（枠の順）
        /// </summary>
        public List<string> ItemTags
        {
            // Returns a new list on each call, so changing it does not alter the held items.
            get { return items.ConvertAll(item => item.upobjtag); }
        }

        /// <summary>
        /// 選択中のアイテムのタグ
        /// </summary>
        public string SelectTag { get; private set; }

        /// <param name="itemupevent">アイテム欄からアップを開いた時に呼ばれる</param>
        public void Init(BaseGameManager manager, Action<string> itemupevent)
        {
            this.manager = manager;
            this.itemupevent = itemupevent;
            items.Clear();
            SelectTag = string.Empty;
            FrameUpdate();
        }

        /// <param name="isselect">取ったアイテムを選択するか</param>
        public void ItemGet(string itemtex, string upobjtag, bool isselect = true)
        {
            // The tag is the identity: picking up a tag that is already held keeps the old
            // texture, but the item can still be selected.
            if (items.Find(item => item.upobjtag == upobjtag) == null)
            {
                items.Add(new Item { itemtex = itemtex, upobjtag = upobjtag });
            }
            FrameUpdate();
            if (isselect)
            {
                ItemSelect(upobjtag);
            }
        }

        /// <summary>
        /// アイテムを使って無くす
        /// </summary>
        public void ItemUsed(params string[] upobjtags)
        {
            foreach (var tag in upobjtags)
            {
                items.RemoveAll(item => item.upobjtag == tag);
                // Using an item also clears its Session flag, and clears the selection if that
                // item was selected.
                Unselect(tag);
            }
            FrameUpdate();
        }

        /// <summary>
        /// アイテムを選択していない状態で枠に戻す
        /// </summary>
        public void ItemUsedToFrame(params string[] upobjtags)
        {
            foreach (var tag in upobjtags)
            {
                // The items stay held, and only their flags and the selection are cleared.
                Unselect(tag);
            }
        }

        public void ItemTexChange(string itemtex, string upobjtag)
        {
            var found = items.Find(item => item.upobjtag == upobjtag);
            if (found != null)
            {
                found.itemtex = itemtex;
                FrameUpdate();
            }
        }

        /// <summary>
        /// アイテム欄のタップ
        /// </summary>
        public void IsItemColl(bool iscoll)
        {
            // Only slots that carry a Collider2D are switched.
            frames.ForEach(frame =>
            {
                var coll = frame.GetComponent<Collider2D>();
                if (coll != null)
                {
                    coll.enabled = iscoll;
                }
            });
        }

        /// <summary>
        /// アイテムを選択する（持っていなければ何もしない）
        /// </summary>
        public void ItemSelect(string upobjtag)
        {
            // Reselecting the current item sets its flag false and then true, so it ends up
            // selected.
            if (items.Find(item => item.upobjtag == upobjtag) == null)
            {
                return;
            }
            Unselect(SelectTag);
            SelectTag = upobjtag;
            Session.SetBoolean(upobjtag, true);
        }

        /// <summary>
        /// 枠のタップ：選択、選択中ならアップを開く
        /// </summary>
        public void OnFrame(UI2DSprite frame)
        {
            int index = frames.IndexOf(frame);
            // The slot position indexes the item list, so a tap on an empty or unknown slot is
            // ignored.
            if (index < 0 || index >= items.Count)
            {
                return;
            }
            string tag = items[index].upobjtag;
            if (SelectTag == tag)
            {
                manager.GetUpScreen.Show(tag);
                itemupevent?.Invoke(tag);
                return;
            }
            ItemSelect(tag);
        }

        private void Unselect(string upobjtag)
        {
            // An empty tag, as after Init, writes no flag.
            if (!string.IsNullOrEmpty(upobjtag))
            {
                Session.SetBoolean(upobjtag, false);
            }
            if (SelectTag == upobjtag)
            {
                SelectTag = string.Empty;
            }
        }

        private void FrameUpdate()
        {
            for (int i = 0; i < frames.Count; i++)
            {
                // Sprites are reloaded from Resources by path on each refresh. With 5 slots and 3
                // items, slots 0 to 2 show the items and slots 3 and 4 are cleared, and items
                // beyond the slot count are not shown.
                frames[i].sprite2D = i < items.Count ? Resources.Load<Sprite>(items[i].itemtex) : null;
            }
        }
    }
}
