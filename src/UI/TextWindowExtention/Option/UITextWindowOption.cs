/*
 * Base component for a text-window part that is shown or hidden through its body object and that
 * displays one label's text; the text-label and name-plate components derive from it and add
 * nothing.
 */
using UnityEngine;

namespace UI.TextWindowExtention.Option
{
    public class UITextWindowOption : MonoBehaviour
    {
        [SerializeField]
        private GameObject body;

        [SerializeField]
        private UILabel label;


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

        public string Label
        {
            get
            {
                return label.text;
            }
            set
            {
                label.text = value;
            }
        }
    }
}
