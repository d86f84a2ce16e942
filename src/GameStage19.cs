/*
 * Runs one stage's puzzle: three gem slots on the 入力装置 up screen, and a clay item that is pressed
 * with the red gem, filled with water and frozen with the ice book to give the ice gem. Each clay
 * step starts in a tap handler, which locks the toolbar and plays a TweenAlpha. It ends in that
 * tween's finish callback, which shows text and unlocks. Progress is held in the IsActive flags of
 * upstonegems and upclays and in Session booleans keyed by item name. Filling all three slots runs
 * the stone input event, whose end enables the door fire that EscapeDoorOpen requires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using EscapeSystem;
using GameExtention;

/// <summary>
/// 暁19
/// </summary>
public class GameStage19 : BaseGameManager
{
    /// <summary>
    /// 石壁画の黄
    /// </summary>
    IObjEvent muralgem = null;
    IObjEvent itemclay = null;
    private IObjEvent itemicebook = null;

    /// <summary>
    /// Slots in the order red, yellow, ice. A slot counts as filled while its IsActive is true, and
    /// SetGem picks one by SearchTag.
    /// </summary>
    private readonly List<IObjEvent> upstonegems = new List<IObjEvent>();
    /// <summary>
    /// Clay states in fixed order: 0 通常, 1 くぼみ, 2 赤のジェム, 3 水入り, 4 氷のジェム. Handlers use these indexes
    /// directly, so the Add order in IInit must stay as it is.
    /// </summary>
    private readonly List<IObjEvent> upclays = new List<IObjEvent>();


    TweenAlpha clayredgem = null;
    TweenAlpha claywatwer = null;
    TweenAlpha clayicegem = null;

    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());
        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);
        GetAmbienteLight.SetLightColor("暁");
        GetAmbienteLight.LerpLightColor("夜", 0.1f);
        muralgem = GetUpScreen.GetUpObjEvent("壁画","黄のジェム");
        itemclay = GetUpScreen.GetUpObjEvent("入力装置", "粘土");
        itemicebook = GetUpScreen.GetUpObjEvent("空家前の棚", "氷の本");
        upstonegems.Add(GetUpScreen.GetUpObjEvent("入力装置", "赤のジェム"));
        upstonegems.Add(GetUpScreen.GetUpObjEvent("入力装置", "黄のジェム"));
        upstonegems.Add(GetUpScreen.GetUpObjEvent("入力装置", "氷のジェム"));
        upclays.Add(GetUpScreen.GetUpObjEvent("粘土(アイテム)", "通常"));
        upclays.Add(GetUpScreen.GetUpObjEvent("粘土(アイテム)", "くぼみ"));
        upclays.Add(GetUpScreen.GetUpObjEvent("粘土(アイテム)", "赤のジェム"));
        upclays.Add(GetUpScreen.GetUpObjEvent("粘土(アイテム)", "水入り"));
        upclays.Add(GetUpScreen.GetUpObjEvent("粘土(アイテム)", "氷のジェム"));
        GetUpScreen.GetUpObj("赤のジェム(アイテム)").AddShowEvent(RedGemText);
        GetUpScreen.GetUpObj("黄のジェム(アイテム)").AddShowEvent(YellowGemText);
        GetUpScreen.GetUpObj("氷のジェム(アイテム)").AddShowEvent(IceGemText);
        GetUpScreen.GetUpObj("氷の本(アイテム)").AddShowEvent(IceBookText);
        GetUpScreen.GetUpObj("粘土(アイテム)").AddShowEvent(ClayText);


        // Indexes 2, 3 and 4 follow the Add order above. Each tween's finish handler completes the
        // matching clay step.
        clayredgem = upclays[2].GetObjComponent<TweenAlpha>();
        clayredgem.SetOnFinished(RedGemTweenFinish);
        claywatwer = upclays[3].GetObjComponent<TweenAlpha>();
        claywatwer.SetOnFinished(ClayWaterFinish);
        clayicegem = upclays[4].GetObjComponent<TweenAlpha>();
        clayicegem.SetOnFinished(ClayIceGemTweenFinish);
    }

    protected override IEnumerator IFadeEnd() { yield return StartCoroutine(base.IFadeEnd()); }

    protected override void EscapeDoorOpen(bool isfirst = true)
    {
        // 扉炎エフェクトがオンでなければ戻る
        if (!GetBgEffect.IsDoorFire) { return; }
        // Within this class only StoneInputEventEnd sets IsDoorFire, so the door stays shut until
        // the stone input has finished.
        base.EscapeDoorOpen();
    }

    // 左右の宝石をセット
    private void SetGem(string itemtag)
    {
        // Finds the slot whose SearchTag equals the tag. A tag that matches no slot returns
        // without effect.
        var gem = upstonegems.Where(upstonegem => upstonegem.SearchTag == itemtag).FirstOrDefault();
        if (gem == null) { return; }
        // For example, "赤のジェム" becomes "赤のジェム(アイテム)", which is the key for the Session flag, the
        // item and its up screen.
        var itemname = PublicMethod.StringBuild(itemtag, "(アイテム)");
        // With the item not held, tapping a filled slot takes the gem out: the slot empties and
        // the item is granted with a texture chosen by color. Tapping an empty slot does nothing.
        if (!Session.GetBoolean(itemname))
        {
            if (gem.IsActive)
            {
                gem.IsActive = false;
                string itemtex = string.Empty;
                if (itemname.Contains("赤")) { itemtex = "item_19_gem_01"; }
                else if (itemname.Contains("黄")) { itemtex = "item_19_gem_02"; }
                else if (itemname.Contains("氷")) { itemtex = "item_19_gem_03"; }
                GetItem.ItemGet(itemtex, itemname);
                GetUpScreen.Show(itemname);
            }
            return;
        }
        // With the item held, an empty slot consumes it and becomes filled. A filled slot leaves
        // the item untouched.
        if (!gem.IsActive)
        {
            GetItem.ItemUsed(itemname);
            gem.IsActive = true;
        }
        // Reached on every tap made with the item held, so filling the last of the three slots
        // locks the toolbar. After 0.5 seconds it closes all up screens and starts the stone
        // input.
        if (upstonegems.Count(upstonegem => upstonegem.IsActive) >= 3)
        {
            GetUIManager.GetTextWindow.OnClose();
            EventLock(ToolBarType.All, true);
            CoroutineCommon.Wait(0.5f, () =>
            {
                GetUpScreen.AllClose(false);
                GetObjStoneInput.EventStart();
            });
        }
    }

    void StoneInputEventEnd()
    {
        // Marks the stage cleared, turns on the door fire checked by EscapeDoorOpen and releases
        // the lock taken in SetGem.
        IsCleared = true;
        GetBgEffect.IsDoorFire = true;
        EventLock(ToolBarType.All, false);
    }

    /// <summary>
    /// 左ジェムセット
    /// </summary>
    public void OnLeftGemSet()
    {
        // The left slot takes the ice gem, the center slot the yellow gem and the right slot the
        // red gem. Each handler only passes its tag to SetGem.
        SetGem("氷のジェム");
    }

    /// <summary>
    /// 中央ジェムセット
    /// </summary>
    public void OnCenterGemSet()
    {
        SetGem("黄のジェム");
    }

    /// <summary>
    /// 右ジェムセット
    /// </summary>
    public void OnRightGemSet()
    {
        SetGem("赤のジェム");
    }

    /// <summary>
    /// 氷の本をゲット
    /// </summary>
    public void OnGetIceBook()
    {
        itemicebook.IsActive = false;
        GetItem.ItemGet("item_19_book", "氷の本(アイテム)");
        GetUpScreen.Show("氷の本(アイテム)");
    }

    /// <summary>
    /// 黄のジェムをゲット
    /// </summary>
    public void OnGetYellowGem()
    {
        muralgem.IsActive = false;
        GetItem.ItemGet("item_19_gem_02", "黄のジェム(アイテム)");
        GetUpScreen.Show("黄のジェム(アイテム)");
    }

    public void OnGetClay()
    {
        itemclay.IsActive = false;
        GetItem.ItemGet("item_19_clay_01", "粘土(アイテム)");
        GetUpScreen.Show("粘土(アイテム)");
    }

    public void OnClay()
    {
        // くぼみ無しの時
        var bl_depression = Session.GetBoolean("くぼみ有り");
        // First step: without the red gem item the tap does nothing.
        if (!bl_depression)
        {
            // 赤のジェムを所持しているか
            var bl_redgem = Session.GetBoolean("赤のジェム(アイテム)");
            if (bl_redgem)
            {
                GetUIManager.GetTextWindow.OnClose();
                EventLock(ToolBarType.All, true);
                Session.SetBoolean("くぼみ有り", true);
                // Swaps the plain clay for the depression. The red gem layer fades in after 0.5
                // seconds and RedGemTweenFinish completes the step.
                upclays[0].IsActive = false;
                upclays[1].IsActive = true;
                CoroutineCommon.Wait(0.5f, () => { clayredgem.Play(); });
            }
        }
        // くぼみの時
        else
        {
            // 氷の本をゲットしているか 一番上の水を注げる状態か
            var bl_icebook = (Session.GetBoolean("氷の本(アイテム)") && upclays[3].IsActive);
            // Third step, once water shows: the ice book is consumed and the ice gem tween plays
            // at once, ending in ClayIceGemTweenFinish.
            if (bl_icebook)
            {
                GetItem.ItemUsed("氷の本(アイテム)");
                GetUIManager.GetTextWindow.OnClose();
                EventLock(ToolBarType.All, true);
                clayicegem.Play();
            }
        }
    }

    public void OnBook()
    {
        // 一番上の水を注げる状態か
        var bl_icebook = (upclays[3].IsActive && Session.GetBoolean("粘土(アイテム)"));
        // The same third step started from the book. It needs the water state and the clay item,
        // shows the clay up screen and plays the ice gem tween 0.5 seconds later.
        if (bl_icebook)
        {
            GetItem.ItemUsed("氷の本(アイテム)");
            GetUIManager.GetTextWindow.OnClose();
            EventLock(ToolBarType.All, true);
            GetUpScreen.NoEventShow("粘土(アイテム)");
            CoroutineCommon.Wait(0.5f, () => { clayicegem.Play(); });
        }
    }

    /// <summary>
    /// 赤ジェムのくぼみゲット(コールバックイベント)
    /// </summary>
    void RedGemTweenFinish()
    {
        GetItem.ItemUsedToFrame("赤のジェム(アイテム)");
        GetItem.ItemTexChange("item_19_clay_02", "粘土(アイテム)");
        StartCoroutine(IRedGemTweenFinish());
    }

    /// <summary>
    /// 赤ジェムのくぼみゲット(コールバックイベント)
    /// </summary>
    IEnumerator IRedGemTweenFinish()
    {
        yield return new WaitForSeconds(0.25f);
        yield return TextWindowShow("ステージ19", "粘土_凹");
        yield return null;
        EventLock(ToolBarType.All, false);
    }

    public void OnPond()
    {
        // Second step: needs the clay item and the depression state in upclays[1]. Otherwise the
        // tap does nothing.
        var bl_clay = Session.GetBoolean("粘土(アイテム)");
        if (bl_clay)
        {
            if (upclays[1].IsActive)
            {
                GetUIManager.GetTextWindow.OnClose();
                GetUpScreen.Show(true, "粘土(アイテム)", true);
                EventLock(ToolBarType.All, true);
                CoroutineCommon.Wait(0.25f, () =>
                {
                    upclays[3].IsActive = true;
                    claywatwer.Play();
                    AudioController.Play("st_05_10_19_水");
                });
            }
        }
    }

    void ClayWaterFinish()
    {
        // Hiding the depression leaves upclays[3] as the visible state, which ClayText and the
        // water checks in OnClay and OnBook rely on.
        GetItem.ItemUsedToFrame("粘土(アイテム)");
        GetItem.ItemTexChange("item_19_clay_03", "粘土(アイテム)");
        upclays[1].IsActive = false;
        StartCoroutine(IClayWaterFinish());
    }

    IEnumerator IClayWaterFinish()
    {
        yield return new WaitForSeconds(0.25f);
        yield return TextWindowShow("ステージ19", "粘土_水");
        GetUpScreen.Close();
        yield return null;
        EventLock(ToolBarType.All, false);
    }

    void ClayIceGemTweenFinish()
    {
        upclays[2].IsActive = false;
        StartCoroutine(IClayIceGemTweenFinish());
    }

    IEnumerator IClayIceGemTweenFinish()
    {
        yield return new WaitForSeconds(0.25f);
        // After 0.25 seconds the clay is used up and exchanged for the ice gem, whose up screen is
        // shown and selected before its text. The toolbar unlocks one frame after the text.
        GetItem.ItemUsed("粘土(アイテム)");
        GetItem.ItemGet("item_19_gem_03", "氷のジェム(アイテム)");
        GetUpScreen.NoEventShow("氷のジェム(アイテム)");
        GetUpScreen.SelectShow("氷のジェム(アイテム)");
        yield return TextWindowShow("ステージ19", "氷の宝石");
        yield return null;
        EventLock(ToolBarType.All, false);
    }

    private void RedGemText() { TextWindowShow("ステージ19", "炎の宝石"); }
    private void YellowGemText() { TextWindowShow("ステージ19", "雷の宝石"); }
    private void IceGemText() { TextWindowShow("ステージ19", "氷の宝石"); }
    private void IceBookText() { TextWindowShow("ステージ19", "氷の本"); }
    private void ClayText()
    {
        // Checked in the order 通常, くぼみ, 水入り. ClayWaterFinish hides くぼみ, so the water text is
        // reached; with none of the three active, no text is shown.
        if (upclays[0].IsActive) { TextWindowShow("ステージ19", "粘土_通常"); }
        else if (upclays[1].IsActive) { TextWindowShow("ステージ19", "粘土_凹"); }
        else if (upclays[3].IsActive) { TextWindowShow("ステージ19", "粘土_水"); }
    }
}
