/*
 * Holds one serialized character slot for the text window. It has a point tag that
 * UITextWindowChara matches against a line's point, plus a body sprite and a face sprite whose
 * visibility and image can be set. Visibility is read from each sprite's own activeSelf, so an
 * inactive parent still reports true.
 */
using UnityEngine;

namespace UI.TextWindowExtention.Chara
{
    [System.Serializable]
    public class CharaSprite
    {
        [SerializeField]
        private string point;

        [SerializeField]
        private UI2DSprite img;

        [SerializeField]
        private UI2DSprite face;

        public bool IsImgActive
        {
            get
            {
                return img.cachedGameObject.activeSelf;
            }
            set
            {
                img.SetActive(value);
            }
        }

        public bool IsFaceActive
        {
            get
            {
                return face.cachedGameObject.activeSelf;
            }
            set
            {
                face.SetActive(value);
            }
        }

        public string GetPointTag { get { return point; } }

        public Sprite SetImgSprite { set { img.sprite2D = value; } }

        public Sprite SetFaceSprite { set { face.sprite2D = value; } }
    }
}
