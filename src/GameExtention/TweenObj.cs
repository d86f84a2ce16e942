/*
 * Groups the NGUI tweens on one GameObject by kind, so they can be played or given a finish
 * callback together. GetTweeners gathers the TweenPosition and TweenAlpha components whose flags
 * are set, and both public methods act on every tween in that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameExtention
{
    /// <summary>
    /// 一つのオブジェクトに付いたトゥイーンをまとめて扱う
    /// </summary>
    public class TweenObj
    {
        readonly GameObject target;

        public TweenObj(GameObject target)
        {
            this.target = target;
        }

        /// <summary>
        /// typeのトゥイーンが終わった時の処理
        /// </summary>
        public void SetFinishEvent(TweenObjExtention.TweenerType type, Action callback)
        {
            // The callback is attached to each tween separately, so with one TweenPosition and one
            // TweenAlpha selected it runs twice, once as each one finishes.
            foreach (UITweener tweener in GetTweeners(type))
            {
                tweener.SetOnFinished(() =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
            }
        }

        /// <summary>
        /// typesのトゥイーンを再生する
        /// </summary>
        public void Play(TweenObjExtention.TweenerType types, bool forward)
        {
            foreach (UITweener tweener in GetTweeners(types))
            {
                tweener.Play(forward);
            }
        }

        /// <summary>
        /// A flag value with neither bit set gives an empty list, so the callers then do nothing.
        /// </summary>
        List<UITweener> GetTweeners(TweenObjExtention.TweenerType types)
        {
            List<UITweener> tweeners = new List<UITweener>();
            if (types.HasFlag(TweenObjExtention.TweenerType.Position))
            {
                tweeners.AddRange(target.GetComponents<TweenPosition>());
            }
            if (types.HasFlag(TweenObjExtention.TweenerType.Alpha))
            {
                tweeners.AddRange(target.GetComponents<TweenAlpha>());
            }
            return tweeners;
        }
    }
}
