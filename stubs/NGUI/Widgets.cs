// Stand-in for the NGUI UI library's widgets: plain components that hold their values over the engine stand-in's objects.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public GameObject cachedGameObject { get { return gameObject; } }
    public Transform cachedTransform { get { return transform; } }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public float alpha { get; set; } = 1f;
    public int width { get; set; } = 100;
    public int height { get; set; } = 100;

    /// <summary>Fits the object's box collider, if any, to the widget's size.</summary>
    public void ResizeCollider()
    {
        BoxCollider2D box = GetComponent<BoxCollider2D>();
        if (box != null) box.size = new Vector2(width, height);
    }
}

public abstract class UIBasicSprite : UIWidget
{
}

public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D { get; set; }
}

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    public string text { get; set; } = "";
    public Overflow overflowMethod { get; set; } = Overflow.ShrinkContent;
}

public class UIPanel : UIRect
{
    public float width = 100f;
    public float height = 100f;

    public Vector2 GetViewSize()
    {
        return new Vector2(width, height);
    }
}
