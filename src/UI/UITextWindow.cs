/*
 * Dialogue window that plays a set of lines from TextDataAsset. OnShow stops whatever was running
 * and starts ISendText as the single coroutine kept in nowmethod, returning it so a caller can
 * yield until the set finishes. For each line, TextWindowSetting sets the portrait, name and
 * speed. The text is then typed or shown whole, and the coroutine waits on IsWait until OnSend
 * clears it. A tap while typing instead sets IsSend, which jumps to the full line. The bottom
 * toolbar is hidden while a set plays.
 */
using EscapeSystem;
using UI.TextWindowExtention.Chara;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace UI
{
    public class UITextWindow : MonoBehaviour, IUIObject
    {
        [SerializeField]
        private GameObject body;

        [SerializeField]
        private UITextWindowNamePlate nameplate;

        [SerializeField]
        private UITextWindowLabel windowlabel;

        [SerializeField]
        private TextDataAsset textasset;

        [SerializeField]
        private UITextWindowChara chara;

        [SerializeField]
        private Collider2D sendbutton;

        /// <summary>
        /// Public hook run for every line before that line's start hooks. Init points it at
        /// TextWindowSetting, and replacing it changes how each line is set up.
        /// </summary>
        public TextWindowSetting OnTextWindowSetting = null;

        private BaseGameManager manager = null;

        /// <summary>
        /// Per-line typing delay in seconds. A value of zero or below means the line appears at
        /// once, and OnSend reads this value to choose between skipping and advancing.
        /// </summary>
        private float sendspeed = 0;


        public bool IsWait { get; private set; }

        public bool IsActive
        {
            get
            {
                return body.activeSelf;
            }
            set
            {
                body.SetActive(value);
            }
        }

        public bool IsSendButton
        {
            get
            {
                return sendbutton.gameObject.activeSelf;
            }
            set
            {
                sendbutton.gameObject.SetActive(value);
            }
        }

        public bool IsSendButtonColl
        {
            get
            {
                return sendbutton.enabled;
            }
            set
            {
                sendbutton.enabled = value;
            }
        }

        public bool IsSend { get; private set; }

        /// <summary>
        /// When set, a finished set leaves the bottom toolbar hidden.
        /// </summary>
        public bool IsLock { get; set; }

        public void Init(BaseGameManager manager)
        {
            this.manager = manager;

            if (IsActive)
            {
                // An already open window has its dialogue stopped first, so Init always leaves a
                // blank, hidden window.
                StopCoroutine();
                IsActive = false;
            }
            windowlabel.Label = string.Empty;
            nameplate.Label = string.Empty;

            // Init must run before OnShow, because StopCoroutine reads the manager stored here.
            OnTextWindowSetting = TextWindowSetting;
        }

        public Coroutine OnShow(string leveltag, string calltag)
        {
            // StopCoroutine always leaves nowmethod null, so a new enumerator is always created
            // below.
            StopCoroutine();

            if (nowmethod == null)
            {
                nowmethod = ISendText(leveltag, calltag, true, -1f);
            }

            return StartCoroutine(nowmethod);
        }

        /// <summary>
        /// Same as the first overload, but with issendbutton false the send button is not shown
        /// again once a line is complete.
        /// </summary>
        public Coroutine OnShow(string leveltag, string calltag, bool issendbutton)
        {
            StopCoroutine();

            if (nowmethod == null)
            {
                nowmethod = ISendText(leveltag, calltag, issendbutton, -1f);
            }

            return StartCoroutine(nowmethod);
        }

        /// <summary>
        /// Same as the first overload, but each line pauses for waittime seconds before its end
        /// hooks; the player must still tap to advance.
        /// </summary>
        public Coroutine OnShow(string leveltag, string calltag, float waittime)
        {
            StopCoroutine();

            if (nowmethod == null)
            {
                nowmethod = ISendText(leveltag, calltag, true, waittime);
            }

            return StartCoroutine(nowmethod);
        }


        /// <summary>
        /// Stopping a running dialogue clears its text. Stopping also resets the button state and
        /// shows the bottom toolbar again, even when nothing was running.
        /// </summary>
        private void StopCoroutine()
        {
            // nowmethod is not cleared when a set ends on its own, so the next stop also takes
            // this branch.
            if (nowmethod != null)
            {
                StopCoroutine(nowmethod);
                nowmethod = null;
                windowlabel.Label = string.Empty;

                IsActive = false;
            }

            IsSendButtonColl = false;
            IsSendButton = false;
            IsSend = false;
            manager.GetUIManager.ToolBar.IsToolBarActive(ToolBarType.Bottom, true);
        }


        /// <summary>
        /// Runs the set's start hooks, then each line in order, then the set's end hooks. Missing
        /// data is logged and ends at once, without showing the window.
        /// </summary>
        private IEnumerator ISendText(string leveltag, string calltag, bool issendbutton, float waittime)
        {
            TextDataAsset.TextData textdatas = textasset.GetTextData(leveltag, calltag);

            if (textdatas == null)
            {
                Debug.LogError("テキストデータがありません！！\n[" + leveltag + "]の[" + calltag + "]");
                yield break;
            }

            // The window opens only after the data is found.
            if (!IsActive)
            {
                IsActive = true;
            }
            manager.GetUIManager.ToolBar.IsToolBarActive(ToolBarType.Bottom, false);

            // The set's start hook runs once before the first line, and its coroutine is awaited
            // to completion before any text appears.
            if (textdatas.start.action != null)
            {
                textdatas.start.action();
            }

            if (textdatas.start.ienumerator != null)
            {
                yield return StartCoroutine(textdatas.start.ienumerator);
            }

            //	テキストを送る
            for (int i = 0; i < textdatas.dataobjs.Count; ++i)
            {

                TextDataAsset.DataObj textdata = textdatas.dataobjs[i];

                //	テキストウィンドウの設定
                if (OnTextWindowSetting != null)
                {
                    OnTextWindowSetting(textdata);
                }

                if (textdata.start.action != null)
                {
                    textdata.start.action();
                }

                //	開始コルーチン
                if (textdata.start.ienumerator != null)
                {
                    yield return StartCoroutine(textdata.start.ienumerator);
                }


                //	ウィンドウにテキストを表示していく
                if (sendspeed > 0)
                {
                    // The send button shows and takes taps during typing so the player can skip to
                    // the full line.
                    IsSendButton = true;
                    IsSendButtonColl = true;

                    // Example: "Hello" at 0.05 s per character takes about 0.25 s. A tap after two
                    // characters sets IsSend, and the next check shows "Hello" in full.
                    for (int j = 0; j < textdata.text.Length; j++)
                    {
                        var charstr = textdata.text[j].ToString();
                        windowlabel.Label = PublicMethod.StringBuild(windowlabel.Label, charstr);
                        yield return new WaitForSeconds(sendspeed);

                        //	待機解除
                        if (IsSend)
                        {
                            IsSend = false;
                            windowlabel.Label = textdata.text;
                            break;
                        }
                    }
                }
                else
                {
                    windowlabel.Label = textdata.text;
                }

                // The speed drops to -1, so a tap now makes OnSend clear IsWait and advance
                // instead of skipping; the next line's setting assigns the speed again.
                IsWait = true;
                sendspeed = -1f;

                //	1フレーム待定
                yield return null;

                // The collider is re-enabled one frame after the line is complete, undoing the
                // disable done by a skip tap in OnSend.
                IsSendButtonColl = true;
                if (issendbutton)
                {
                    IsSendButton = true;
                }


                //	待つ
                if (waittime > 0f)
                {
                    yield return new WaitForSeconds(waittime);
                }

                if (textdata.end.action != null)
                {
                    textdata.end.action();
                }

                //	終了コルーチン
                if (textdata.end.ienumerator != null)
                {
                    yield return StartCoroutine(textdata.end.ienumerator);
                }

                //	IsWaitがfalseになるまで待つ
                yield return new WaitWhile(() =>
                {
                    return IsWait;
                });

                //	全消し
                windowlabel.Label = string.Empty;

                yield return null;
            }

            if (!IsLock)
            {
                manager.GetUIManager.ToolBar.IsToolBarActive(ToolBarType.Bottom, true);
            }

            // The set's end hooks run here.
            if (textdatas.end.action != null)
            {
                textdatas.end.action();
            }

            //	終了コルーチン
            if (textdatas.end.ienumerator != null)
            {
                yield return StartCoroutine(textdatas.end.ienumerator);
            }

            yield return null;
            IsActive = false;
            yield break;
        }

        public void OnSend()
        {
            // A drag reported by OnNonSend cancels exactly one following tap.
            if (dragover)
            {
                dragover = false;
                return;
            }

            AudioController.Play("UI_Btn");

            if (sendspeed > 0)
            {
                IsSendButtonColl = false;
                IsSend = true;
            }
            else
            {
                IsWait = false;
                IsSendButton = false;
            }
        }

        bool dragover = false;
        public void OnNonSend()
        {
            dragover = true;
        }

        IEnumerator nowmethod;

        /// <summary>
        /// Clears both labels and stops the dialogue; the sound plays even when nothing is running.
        /// </summary>
        public void OnClose()
        {
            AudioController.Play("Item_Up_Close");
            windowlabel.Label = string.Empty;
            nameplate.Label = string.Empty;
            StopCoroutine();
            IsActive = false;
        }

        /// <summary>
        /// Applies one line's portrait, name plate and speed. A missing name hides the plate but
        /// does not clear its text; a name shows it again. A setting of zero or below means the line
        /// is shown instantly.
        /// </summary>
        private void TextWindowSetting(TextDataAsset.DataObj dataobj)
        {
            //	キャラクター表示
            if (string.IsNullOrEmpty(dataobj.charatag))
            {
                chara.AllDisable();
            }
            else
            {
                chara.Show(textasset, dataobj);
            }

            //	プレートの設定
            if (string.IsNullOrEmpty(dataobj.charaname))
            {
                nameplate.IsActive = false;
            }
            else
            {
                nameplate.IsActive = true;
                nameplate.Label = dataobj.charaname;
            }

            //	しゃべるスピード
            if (dataobj.sendspeed > 0f)
            {
                sendspeed = dataobj.sendspeed;
            }
            else
            {
                sendspeed = -1f;
            }
        }
    }
}
