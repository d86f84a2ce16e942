/*
 * Base for the close-up stone input puzzles. Init stores the answer-check delegate and collects
 * every UpStoneButton child, and subclasses override the key handlers. IScale animates one press:
 * it scales the button up to 1.1 over 0.025 s, flips its switch and sprite, writes "01" or "00" at
 * the button's slot in pushedkey, passes the whole list to the answer check, and then scales back
 * to 1. pushedkey starts empty here, so it needs an entry for every button number before IScale
 * runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace EscapeSystem.StoneInput
{
    public class UpStoneInputBase : MonoBehaviour
    {
        protected StoneInputAnswerCheck OnAnswerCheck;

        protected List<string> pushedkey = new List<string>();
        protected List<UpStoneButton> buttons = new List<UpStoneButton>();
        /// <summary>
        /// Only stored here; this class never reads it.
        /// </summary>
        public bool IsAnswer { get; set; }

        /// <summary>
        /// Set by drag-over and cleared on release, for subclasses to read.
        /// </summary>
        protected bool isdragover;

        public virtual void Init(StoneInputAnswerCheck answercheck)
        {
            OnAnswerCheck = answercheck;

            List<UpStoneButton> children = transform.GetAllChildren<UpStoneButton>(true);
            children.ForEach(button => buttons.Add(button));
        }
        //不正解
        public virtual void Err()
        {
            pushedkey.Clear();
        }

        //ボタン押しイベント
        public virtual void OnKeyDown(UpStoneButton button) { }
        //OKボタン
        public virtual void OnOK(UpStoneButton button) { }
        //CLearボタン
        public virtual void OnClear(UpStoneButton button) { }
        //ボタン離している時
        public virtual void OnKeyRelease(UpStoneButton button)
        {
            isdragover = false;
        }
        public virtual void OnKeyDragOver(UpStoneButton button)
        {
            isdragover = true;
        }
        /// <summary>
        /// Shows every button as pushed and turns off all the colliders, which locks the input.
        /// </summary>
        public virtual void AllPushed()
        {
            buttons.ForEach(button =>
            {
                button.OnPush();
                button.IsColl2D = false;
            });
        }

        protected virtual IEnumerator IScale(UpStoneButton button)
        {
            // Real time is used, so the press animation also runs while Time.timeScale is 0.
            float starttime = Time.realtimeSinceStartup;
            float diff = Time.realtimeSinceStartup - starttime;
            float interval = 0.025f;
            Vector3 to = new Vector3(1.1f, 1.1f, 1.1f);
            while (diff <= interval)
            {
                diff = Time.realtimeSinceStartup - starttime;
                Vector3 temp = button.LocalScale;
                // Lerps from the current scale each frame, and the target is reached once
                // diff/interval reaches 1.
                temp = Vector3.Lerp(temp, to, diff / interval);
                button.LocalScale = temp;
                yield return null;
            }

            button.IsSwitch = !button.IsSwitch;
            if (button.IsSwitch)
                button.OnPush();
            else
                button.OnRelease();
            int index = 0;
            int.TryParse(button.PushedButton, out index);
            // Converts the 1-based name to a list index: button "3" writes slot 2, while a name
            // that is not a number becomes -1 and the write throws.
            index -= 1;
            pushedkey[index] = button.IsSwitch ? "01" : "00";
            if (OnAnswerCheck != null)
                OnAnswerCheck(pushedkey);

            starttime = Time.realtimeSinceStartup;
            diff = Time.realtimeSinceStartup - starttime;
            while (diff <= interval)
            {
                diff = Time.realtimeSinceStartup - starttime;
                Vector3 temp = button.LocalScale;
                temp = Vector3.Lerp(temp, Vector3.one, diff / interval);
                button.LocalScale = temp;
                yield return null;
            }
        }
    }
}
