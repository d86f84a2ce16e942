//ElectricLight
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ElectricLight : MonoBehaviour {
    public delegate void LightHeightCheck(List<int> pointcounts);

    LightHeightCheck lightheight_delegate;
    [SerializeField]
    List<float> heights;
    /// <summary>
    /// One height step for each of three cables, indexed by the number in the cable object's name.
    /// </summary>
    List<int> pointcounts = new List<int> { 0, 0, 0 };
    float tapcount;
    System.Action endevent;

    public void DownCable(EscapeSystem.UpObjEvent upobj)
    {
        AudioController.Play("St09_Pulls");
        // The collider stays off while the cable moves, so repeat pulls are ignored until
        // ICableMove ends.
        upobj.GetColl.enabled = false;
        int cable = 0;
        // A name that is not a number parses to 0 and drives cable 0.
        int.TryParse(upobj.ObjName, out cable);
        int pointcount = pointcounts[cable];
        // Cycles through the heights: with three heights the step goes 0, 1, 2 and back to 0.
        pointcount = pointcount < heights.Count - 1 ? pointcount + 1 : 0;
        pointcounts[cable] = pointcount;
        // The callback receives the shared list itself, not a copy.
        if (lightheight_delegate != null) lightheight_delegate(pointcounts);
        StartCoroutine(ICableMove(upobj, heights[pointcount]));
    }
    public void MoveedCable() { }
    /// <summary>
    /// Over 0.25 s it lerps from the current y each frame, so the motion eases in rather than
    /// moving linearly; then it turns the collider back on and runs the end event.
    /// </summary>
    IEnumerator ICableMove(EscapeSystem.UpObjEvent upobj, float height)
    {
        float starttime = Time.timeSinceLevelLoad;
        float diff = Time.timeSinceLevelLoad - starttime;
        float interval = 0.25f;
        while (diff <= interval)
        {
            diff = Time.timeSinceLevelLoad - starttime;
            Vector3 pos = upobj.LocalPosition;
            pos.y = Mathf.Lerp(pos.y, height, diff / interval);
            upobj.LocalPosition = pos;
            yield return null;
        }
        upobj.GetColl.enabled = true;
        if (endevent != null)
            endevent();
    }
    public void SetEvent(LightHeightCheck callback)
    {
        lightheight_delegate = callback;
    }
    public void SetEndEvent(System.Action callback)
    {
        endevent = callback;
    }
}
