/*
 * Runs a swap puzzle on a close-up screen: tapping two different pieces exchanges their parent
 * slots, and after each swap the board checks whether every pieces[i] sits under slots[i]. Init
 * must run first to set the answer callback and clear any selection, and TweenAlphaStart fades all
 * pieces in and reports once the last fade has ended.
 */
using EscapeSystem;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Puzzle
{
    /// <summary>
    /// 入れ替えパズル：ピースを2つ続けてタップすると場所を入れ替える
    /// pieces[i]がslots[i]に全部揃うと答えのメソッドを呼ぶ
    /// </summary>
    public class PuzzleBoard : MonoBehaviour
    {
        [SerializeField]
        private List<Transform> slots = new List<Transform>();

        [SerializeField]
        private List<UpObjEvent> pieces = new List<UpObjEvent>();

        private Action answercheck = null;
        private UpObjEvent selected = null;

        public void Init(Action answercheck)
        {
            this.answercheck = answercheck;
            selected = null;
        }

        /// <summary>
        /// ピースをフェードインさせて、終わったら呼ぶ
        /// </summary>
        public void TweenAlphaStart(Action finished)
        {
            // Counts down as each piece's fade finishes, so finished runs after the final fade
            // rather than the first.
            int rest = pieces.Count;
            pieces.ForEach(piece =>
            {
                piece.IsActive = true;
                var tween = piece.GetObjComponent<TweenAlpha>();
                tween.SetOnFinished(() =>
                {
                    if (--rest == 0 && finished != null)
                    {
                        finished();
                    }
                });
                tween.ResetToBeginning();
                tween.PlayForward();
            });
        }

        /// <summary>
        /// ピースのタップ
        /// </summary>
        public void OnPiece(UpObjEvent piece)
        {
            // The first tap only selects; tapping the selected piece again keeps it selected
            // without a swap.
            if (selected == null || selected == piece)
            {
                selected = piece;
                return;
            }
            // Swaps parents and zeroes local positions so each piece sits at its new slot's
            // origin; e.g. A under slot1 and B under slot0 end up with A under slot0 and B under
            // slot1.
            Transform from = selected.Parent;
            selected.Parent = piece.Parent;
            selected.LocalPosition = Vector3.zero;
            piece.Parent = from;
            piece.LocalPosition = Vector3.zero;
            selected = null;

            // slots needs at least as many entries as pieces, because it is indexed by each
            // piece's index.
            for (int i = 0; i < pieces.Count; i++)
            {
                if (pieces[i].Parent != slots[i])
                {
                    return;
                }
            }
            pieces.ForEach(p => p.IsColl = false);
            if (answercheck != null)
            {
                answercheck();
            }
        }
    }
}
