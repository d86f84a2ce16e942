// Stand-in for the NGUI UI library's tweens: a factor that runs over simulated time and calls its finish events.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public float duration = 1f;
    public float delay = 0f;
    public Style style = Style.Once;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float factor = 0f;
    private bool forward = true;
    private bool started = false;
    private float startTime = 0f;

    public void Play() { Play(true); }
    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    public void Play(bool forward)
    {
        this.forward = forward;
        started = false;
        enabled = true;
    }

    public void ResetToBeginning()
    {
        started = false;
        factor = forward ? 0f : 1f;
        Sample(factor, false);
    }

    public void SetOnFinished(EventDelegate.Callback del)
    {
        onFinished = new List<EventDelegate> { new EventDelegate(del) };
    }

    public void Sample(float factor, bool isFinished)
    {
        // The factor reaches OnUpdate exactly as given and moves evenly with time, unlike NGUI,
        // which first shapes it by the tween's animation curve and easing method.
        OnUpdate(factor, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    private void Update()
    {
        if (!started)
        {
            started = true;
            startTime = Time.time + delay;
        }
        if (Time.time < startTime) return;

        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        factor += forward ? step : -step;

        if (style == Style.Loop)
        {
            factor -= (float)System.Math.Floor(factor);
        }
        else if (style == Style.PingPong)
        {
            if (factor > 1f) { factor = System.Math.Max(0f, 2f - factor); forward = false; }
            else if (factor < 0f) { factor = System.Math.Min(1f, -factor); forward = true; }
        }
        else if (forward ? factor >= 1f : factor <= 0f)
        {
            factor = forward ? 1f : 0f;
            Sample(factor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
            return;
        }
        Sample(factor, false);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Transform cachedTransform { get { return transform; } }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        cachedTransform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Transform cachedTransform { get { return transform; } }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        cachedTransform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    /// <summary>Sets the alpha of the widget on this object, else of its sprite, else of its material.</summary>
    protected override void OnUpdate(float factor, bool isFinished)
    {
        float value = Mathf.Lerp(from, to, factor);
        UIWidget widget = GetComponent<UIWidget>();
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        Renderer renderer = GetComponent<Renderer>();
        if (widget != null)
        {
            widget.alpha = value;
        }
        else if (sprite != null)
        {
            Color c = sprite.color;
            c.a = value;
            sprite.color = c;
        }
        else if (renderer != null)
        {
            Color c = renderer.material.color;
            c.a = value;
            renderer.material.color = c;
        }
    }
}
