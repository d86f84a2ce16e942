/*
 * Extension helpers for NGUI widgets: showing, hiding or greying out a widget, and re-enabling an
 * anchor.
 */
using UnityEngine;

/// <summary>
/// NGUIの型の拡張
/// </summary>
public static class NGUIExtention
{
    /// <summary>
    /// iscolorで非表示にするときのアルファ（グレーアウト）
    /// </summary>
    const float GREY_ALPHA = 0.5f;

    public static void SetActive(this UIWidget widget, bool value)
    {
        widget.gameObject.SetActive(value);
    }

    /// <summary>
    /// iscolorなら表示したままアルファでグレーにする。でなければ表示を切り替える
    /// </summary>
    public static void SetActive(this UIWidget widget, bool iscolor, bool value)
    {
        if (iscolor)
        {
            widget.gameObject.SetActive(true);
            // In color mode the object stays active and value only picks the alpha: 1 when true,
            // 0.5 when false.
            widget.alpha = value ? 1f : GREY_ALPHA;
        }
        else
        {
            widget.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// もう一度だけ位置合わせさせる（有効にし直す）
    /// </summary>
    public static void AnchorUpdate(this UIAnchor anchor)
    {
        // Only sets enabled; the anchor's own update does the positioning.
        anchor.enabled = true;
    }
}
