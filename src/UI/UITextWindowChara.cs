/*
 * Shows character portraits for a text-window line. AllDisable hides each slot's body image. Show
 * picks the first slot whose point tag equals the line's point, shows it with the character's
 * sprite, and shows a face sprite only when the line has a face tag. A line whose point matches no
 * slot changes nothing, so earlier portraits stay as they were.
 */
using UI.TextWindowExtention.Chara;
using EscapeSystem;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace UI
{
    public class UITextWindowChara : MonoBehaviour
    {
        [SerializeField]
        private List<CharaSprite> charas;

        public void AllDisable()
        {
            charas.ForEach(chara => chara.IsImgActive = false);
        }

        public void Show(TextDataAsset textasset, TextDataAsset.DataObj dataobj)
        {
            CharaSprite selectchara = charas.Where(chara => chara.GetPointTag == dataobj.point).FirstOrDefault();

            if (selectchara != null)
            {
                selectchara.IsImgActive = true;

                TextDataAsset.TextureData data = textasset.GetCharaData(dataobj.charatag);

                selectchara.SetImgSprite = data.chara;
                selectchara.IsFaceActive = !string.IsNullOrEmpty(dataobj.facetag);

                if (selectchara.IsFaceActive)
                {
                    selectchara.SetFaceSprite = data.GetFaceSprite(dataobj.facetag);
                }
            }
        }
    }
}
