/*
 * Shows downloaded hint text in a scrollable NGUI view. Init records the active scene id, hides
 * the view and its editor button, and hands the scene id and text paths to HintTextDL. TextUpdate
 * then fetches the text for a key from that loader and puts it in the label. With dlflag set to
 * OFF, Init and TextUpdate return immediately, so nothing is loaded or changed.
 */
using UnityEngine;
using EscapeSystem;
using System.Linq;
using System.Collections.Generic;

namespace UI
{
    public class UIHintView : MonoBehaviour
    {
        private enum DLFlag
        {
            ON,OFF,
        }
        [SerializeField]
        private DLFlag dlflag = DLFlag.ON;

        [SerializeField]
        private UIButton editor_button;

        [SerializeField]
        private GameObject body = null;

        [SerializeField]
        private UIScrollView scrollview = null;

        [SerializeField]
        private UIScrollBar scrollbar = null;

        [SerializeField]
        private UICenterOnChild center = null;

        [SerializeField]
        private UILabel textlabel;

        [SerializeField]
        private UILabel infolabel;

        [SerializeField]
        private HintTextDL hinttextdl = null;

        protected int stageid = 0;

        protected Dictionary<string, string> datas = new Dictionary<string, string>();

        public bool IsActive
        {
            get
            {
                return body.activeSelf;
            }
            set
            {
                body.SetActive(value);
                textlabel.gameObject.SetActive(value);
            }
        }

        public bool IsEditorButton
        {
            get
            {
                return editor_button.isEnabled;
            }
            set
            {
                editor_button.isEnabled = value;
            }
        }

        public string Text
        {
            get { return textlabel.text; }
            set
            {
                textlabel.text = value;
                // The label grows to fit its text and its collider is resized, so the height
                // comparison below uses the full text.
                textlabel.overflowMethod = UILabel.Overflow.ResizeHeight;
                textlabel.ResizeCollider();

                // Text shorter than the visible panel is centered with recentering on, while
                // longer text is pivoted to the top so scrolling starts at its first line. For
                // example, with a view height of 400, a 250-high label is centered and a 600-high
                // label starts at the top.
                if (scrollview.panel.GetViewSize().y > textlabel.height)
                {
                    center.enabled = true;
                    scrollview.contentPivot = UIWidget.Pivot.Center;
                    scrollview.ResetPosition();
                    center.Recenter();
                }
                else
                {
                    center.enabled = false;
                    scrollview.contentPivot = UIWidget.Pivot.Top;
                    scrollview.ResetPosition();
                }
            }
        }
        public string InfoLabel
        {
            // Without an info label, the getter returns "None" and the setter does nothing.
            get { return infolabel == null ? "None" : infolabel.text; }
            set
            {
                if (infolabel != null)
                {
                    infolabel.text = value;
                }
            }
        }


        public void Init(params string[] paths)
        {
            if (dlflag == DLFlag.OFF)
            {
                return;
            }
            stageid = SceneMerge.GetActiveSceneID();

            if (IsActive)
            {
                IsActive = false;
            }
            editor_button.gameObject.SetActive(false);
            hinttextdl.Init(SceneMerge.GetActiveSceneID(), paths.ToArray());
        }

        public void TextUpdate(string key)
        {
            if (dlflag == DLFlag.OFF)
            {
                return;
            }
            Debug.Log("key-------------->" + key);
            Text = hinttextdl.GetData(key);
        }
    }
}
