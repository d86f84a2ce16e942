/*
 * Moves a sprite across a rectangle in an endless loop. Init parents it, attaches or reuses a
 * TweenPosition set to play once, and starts the first pass at a random x. Each finished pass
 * calls the finish callback and restarts from the left edge at a new random height, so Init must
 * run before the cloud moves.
 */
using System;
using UnityEngine;

/// <summary>
/// 背景を横切って流れる雲。範囲の右端まで流れるとfinishを呼び、左端からまた流れる
/// </summary>
public class EffectCloud : MonoBehaviour
{
    Rect range;
    Action<EffectCloud> finish;
    TweenPosition tween;
    SpriteRenderer spriterenderer;

    /// <summary>
    /// 範囲を一回横切る時間
    /// </summary>
    float crossduration;

    /// <summary>
    /// Looks up the SpriteRenderer on first use and caches it, and SetSprite goes through it.
    /// </summary>
    public SpriteRenderer GetRenderer
    {
        get
        {
            if (spriterenderer == null)
            {
                spriterenderer = GetComponent<SpriteRenderer>();
            }
            return spriterenderer;
        }
    }

    /// <summary>
    /// 雲の画像を差し替える
    /// </summary>
    public Sprite SetSprite
    {
        set { GetRenderer.sprite = value; }
    }

    /// <summary>
    /// parentの子になり、rangeの中のランダムな位置から流れ始める。
    /// 一回の横断の時間はTweenPositionのduration
    /// </summary>
    public void Init(Transform parent, Rect range, Action<EffectCloud> finish)
    {
        this.range = range;
        this.finish = finish;

        transform.SetParent(parent, false);

        tween = GetComponent<TweenPosition>();
        if (tween == null)
        {
            tween = gameObject.AddComponent<TweenPosition>();
        }
        tween.style = UITweener.Style.Once;
        tween.SetOnFinished(TweenFinish);

        // The first drift starts part-way across, so it takes only its share of a crossing.
        crossduration = tween.duration;
        float x = UnityEngine.Random.Range(range.xMin, range.xMax);
        Drift(x, range.width > 0f ? crossduration * (range.xMax - x) / range.width : crossduration);
    }

    void Drift(float x, float duration)
    {
        float y = UnityEngine.Random.Range(range.yMin, range.yMax);
        float z = transform.localPosition.z;

        tween.from = new Vector3(x, y, z);
        tween.to = new Vector3(range.xMax, y, z);
        tween.duration = duration;
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    void TweenFinish()
    {
        if (finish != null)
        {
            finish(this);
        }
        Drift(range.xMin, crossduration);
    }
}
