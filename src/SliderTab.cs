/*
 * Keypad of slider tabs. Keys numbered 1 to 9 move their tab to the next of its positions,
 * wrapping around, and a key numbered 10 or more hands the current positions to the registered
 * check delegate instead. slidertabs holds one position index per tabpoints entry, filled with
 * zeros on the first enable. The red and green lamps light with a sound, and ITenkeyLampActive
 * switches one off again after 0.15 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SliderTab : MonoBehaviour {
    public delegate void SliderTabCheck(List<int> slidtabs);

    protected SliderTabCheck slidtab_delegate;
    [SerializeField]
    protected List<EscapeSystem.UpObjEvent> tenkeylamps;
    [SerializeField]
    protected List<Renderer> tabs;
    [SerializeField]
    protected List<Point> tabpoints;
    protected List<int> slidertabs = new List<int>();

    void OnEnable()
    {
        if (slidertabs.Count == 0)
        {
            for (int i = 0; i < tabpoints.Count; i++)
                slidertabs.Add(0);
        }
    }

    public virtual void OnSliderTab(EscapeSystem.UpObjEvent key)
    {
        AudioController.Play("Tenkey_Btn");
        key.AnimationPlay(0, "押す");
    }
    public virtual void UpSliderTab(EscapeSystem.UpObjEvent key)
    {
        int tab = 0;
        // "Key3" gives tab 3, which becomes index 2; "Key10" submits, and a name that does not
        // parse gives 0 and then index -1, which throws.
        int.TryParse(key.ObjName.Replace("Key", string.Empty), out tab);
        key.AnimationPlay(0, "離す");
        if (tab < 10)
        {
            tab--;
            // With three points the index goes 0, 1, 2 and back to 0, and the key moves to that
            // point's position.
            slidertabs[tab] = slidertabs[tab] < tabpoints[tab].points.Count - 1 ? slidertabs[tab] + 1 : 0;
            key.Position = tabpoints[tab].points[slidertabs[tab]].position;
        }
        else if (slidtab_delegate != null)
            slidtab_delegate(slidertabs);
    }
    public void MovedSliderTab(EscapeSystem.UpObjEvent key)
    {
        key.AnimationPlay(0, "離す");
    }

    public void SetEvent(SliderTabCheck pushedevent)
    {
        slidtab_delegate = pushedevent;
    }

    public enum Lamp
    {
        Red = 0,
        Green = 1
    }
    public IEnumerator ITenkeyLampActive(Lamp index)
    {
        // With no lamps configured both lamp methods return silently, so no sound plays.
        if (tenkeylamps.Count == 0) yield break;
        SetLampActive(index, true);
        yield return new WaitForSeconds(0.15f);
        SetLampActive(index, false);
    }
    public void SetLampActive(Lamp index, bool isactive)
    {
        if (tenkeylamps.Count == 0)
            return;
        // The enum value is the list index: Red is 0 and Green is 1.
        tenkeylamps[(int)index].IsActive = isactive;
        if (isactive)
        {
            AudioController.Play(index == Lamp.Red ? "Tenkey_Error" : "Tenkey_Open");
        }
    }

    [System.Serializable]
    public class Point
    {
        public List<Transform> points;
    }
}
