// Stand-in for the NGUI UI library's controls: buttons, the UI camera that delivers clicks, anchor and scroll view.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    private bool isOn = true;

    /// <summary>Whether the button takes clicks: its collider's enabled flag, if it has a collider.</summary>
    public bool isEnabled
    {
        get
        {
            Collider2D coll = GetComponent<Collider2D>();
            return coll != null ? coll.enabled : isOn;
        }
        set
        {
            isOn = value;
            Collider2D coll = GetComponent<Collider2D>();
            if (coll != null) coll.enabled = value;
        }
    }

    public void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick, this);
    }
}

public class UICamera : MonoBehaviour
{
    private static UICamera first;

    public static Camera mainCamera { get { return first != null ? first.cachedCamera : null; } }
    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    private void Awake()
    {
        if (first == null) first = this;
    }

    private void OnDestroy()
    {
        if (first == this) first = null;
    }

    /// <summary>Sends the message to the object's components, if it is there and active.</summary>
    public static void Notify(GameObject go, string funcName)
    {
        if (go != null && go.activeInHierarchy) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIAnchor : MonoBehaviour
{
    public Vector2 pixelOffset;
    public bool runOnlyOnce;

    private void Update()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(pixelOffset.x, pixelOffset.y, p.z);
        if (runOnlyOnce) enabled = false;
    }
}

public class UIScrollView : MonoBehaviour
{
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    public void ResetPosition()
    {
        transform.localPosition = Vector3.zero;
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public void Recenter() { }
}

public class UIScrollBar : MonoBehaviour
{
}
