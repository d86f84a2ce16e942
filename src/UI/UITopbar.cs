/*
 * Exposes two serialized buttons and a label; Init writes the active scene ID into the label, and
 * StageNumberLabel reads it back.
 */
using GameExtention;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// 上のバー
    /// </summary>
    public class UITopbar : MonoBehaviour
    {
        [SerializeField]
        private ButtonObj home = null;

        [SerializeField]
        private ButtonObj select = null;

        [SerializeField]
        private UILabel stagenumber = null;

        public ButtonObj Home { get { return home; } }

        public ButtonObj Select { get { return select; } }

        public string StageNumberLabel
        {
            // Before Init runs, this is whatever the label held, not the scene ID.
            get { return stagenumber.text; }
        }

        public void Init()
        {
            stagenumber.text = SceneMerge.GetActiveSceneID().ToString();
        }
    }
}
