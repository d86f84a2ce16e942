/*
 * Runs a stage whose exit opens after a three-key stone input answer. IInit wires the input to
 * AnswerCheck, collects the memo pieces, barrel objects and hammer, and attaches tweens whose
 * finish handlers complete each action. The hammer slides out of the wooden box and becomes
 * tappable only after its tween ends. Holding the hammer lets the barrel lid be broken, and the
 * barrel's contents are then tapped away one at a time, top item first. The two memo halves can be
 * combined into one memo item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using EscapeSystem;
using GameExtention;
using UpStoneInput = EscapeSystem.StoneInput.UpStoneInputBase;
using WoodenBox = EscapeSystem.ObjReference.WoodenBox;
using EscapeSystem.ObjReferenceInterface;
/// <summary>
/// 暁20
/// </summary>
public class GameStage20 : BaseGameManager
{
    private UpStoneInput input = null;
    /// <summary>
    /// Expected key sequence; AnswerCheck compares the pressed keys against it.
    /// </summary>
    readonly List<string> answers = new List<string>{ "05", "01", "06" };
    /// <summary>
    /// メモの紙
    /// </summary>
    readonly List<IObjEvent> itemmemos = new List<IObjEvent>();

    IObjEvent barrellidbreak = null;
    IObjEvent barrelinlid = null;
    readonly List<IObjEvent> barrelprats = new List<IObjEvent>();
    readonly List<TweenObj> tweenbarrelprats = new List<TweenObj>();
    IObjEvent itemhammer = null;
    TweenPosition poshammer = null;

    WoodenBox wbox = null;

    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());
        input = GetUpScreen.GetUpObjComponent<UpStoneInput>("入力装置", string.Empty);
        input.Init(AnswerCheck);
        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

        GetAmbienteLight.SetLightColor("暁");
        GetAmbienteLight.LerpLightColor("夜", 0.25f);
        itemmemos.Add(GetUpScreen.GetUpObjEvent("池", "メモ"));
        itemmemos.Add(GetUpScreen.GetUpObjEvent("樽の中", "メモ"));
        barrellidbreak = GetUpScreen.GetUpObjEvent("樽", "蓋壊れた");
        barrelinlid = GetUpScreen.GetUpObjEvent("樽の中", "蓋");
        barrelprats.Add(GetUpScreen.GetUpObjEvent("樽の中", "荷物1"));
        barrelprats.Add(GetUpScreen.GetUpObjEvent("樽の中", "荷物2"));
        tweenbarrelprats.Add(new TweenObj(barrelprats[0].GetTransform.gameObject));
        // Both tweens report to BarrelPratsFinish, which tells them apart by checking which items
        // are still active.
        tweenbarrelprats[0].SetFinishEvent(TweenObjExtention.TweenerType.Alpha, BarrelPratsFinish);
        tweenbarrelprats.Add(new TweenObj(barrelprats[1].GetTransform.gameObject));
        tweenbarrelprats[1].SetFinishEvent(TweenObjExtention.TweenerType.Alpha, BarrelPratsFinish);

        wbox = GetObjReference.GetReference<WoodenBox>();
        // Closing the box and closing the lid through the switch both return the hammer to its
        // start and make it untappable.
        wbox.OnClose = WoodenBoxClose;
        GetCommonMethod.SetEvent("木箱の蓋", OnWoodBoxLidSwitch);
        itemhammer = GetUpScreen.GetUpObjEvent("木箱", "ハンマー");
        poshammer = itemhammer.GetObjComponent<TweenPosition>();
        poshammer.SetOnFinished(HammerTweenFinish);

        GetUpScreen.GetUpObj("メモ左(アイテム)").SetShowEvent(() => TextWindowShow("ステージ20", "切れ端"));
        GetUpScreen.GetUpObj("メモ右(アイテム)").SetShowEvent(() => TextWindowShow("ステージ20", "切れ端"));
        GetUpScreen.GetUpObj("メモ(アイテム)").SetShowEvent(() => TextWindowShow("ステージ20", "切れ端_結合"));
        GetUpScreen.GetUpObj("ハンマー(アイテム)").SetShowEvent(() => TextWindowShow("ステージ20", "金槌"));
    }

    protected override IEnumerator IFadeEnd() { yield return StartCoroutine(base.IFadeEnd()); }

    protected override void EscapeDoorOpen(bool isfirst = true)
    {
        // 扉炎エフェクトがオンでなければ戻る
        if (!GetBgEffect.IsDoorFire) { return; }
        base.EscapeDoorOpen();
    }

    private void AnswerCheck(List<string> pushedkey)
    {
        // A wrong sequence is rejected only once it reaches the answer length. ["05","01"] waits
        // for more keys, while ["05","01","02"] marks all keys pushed and shows 不正解 before
        // input.Err runs.
        if (pushedkey.ListEqual(answers))
        {
            EventLock(ToolBarType.All, true);
            CoroutineCommon.Wait(0.5f, () =>
            {
                GetUpScreen.AllClose(false);
                GetObjStoneInput.EventStart();
            });
        }
        else if (pushedkey.Count >= answers.Count)
        {
            input.AllPushed();
            StartCoroutine(IErr());
        }
    }
    IEnumerator IErr()
    {
        yield return TextWindowShow("共通", "不正解");
        input.Err();
    }

    void StoneInputEventEnd()
    {
        IsCleared = true;
        GetBgEffect.IsDoorFire = true;
        EventLock(ToolBarType.All, false);
    }

    /// <summary>
    /// 池のメモをゲット
    /// </summary>
    public void OnGetPondMemo()
    {
        itemmemos[0].IsActive = false;
        GetItem.ItemGet("item_20_memo_02", "メモ左(アイテム)");
        GetUpScreen.Show("メモ左(アイテム)");
    }

    /// <summary>
    /// 樽の中のメモをゲット
    /// </summary>
    public void OnGetBarrelMemo()
    {
        itemmemos[1].IsActive = false;
        GetItem.ItemGet("item_20_memo_01", "メモ右(アイテム)");
        GetUpScreen.Show("メモ右(アイテム)");
    }
    public void OnSynthesisMemo()
    {
        // Both halves must be in the inventory. They are consumed together and replaced by the
        // combined memo.
        if (!GetItem.ItemTags.Contains("メモ左(アイテム)") || !GetItem.ItemTags.Contains("メモ右(アイテム)")) { return; }
        GetItem.ItemUsed("メモ左(アイテム)", "メモ右(アイテム)");
        GetItem.ItemGet("item_20_memo_03", "メモ(アイテム)");
        GetUpScreen.Show("メモ(アイテム)");
        // Removes the up screen objects of both halves after the combined memo is shown.
        GetUpScreen.RemoveUpObj("メモ左(アイテム)", "メモ右(アイテム)");
    }

    public void OnBarrelLid()
    {
        // While the broken lid is hidden, a tap needs the hammer and consumes it to show the
        // broken lid. Once it is shown, taps open the 樽の中 up screen instead.
        if (!barrellidbreak.IsActive)
        {
            if (Session.GetBoolean("ハンマー(アイテム)"))
            {
                AudioController.Play("st_07_20_壊す");
                GetUIManager.GetTextWindow.OnClose();
                GetItem.ItemUsed("ハンマー(アイテム)");
                barrellidbreak.IsActive = true;
            }
        }
        else
        {
            GetUpScreen.Show("樽の中");
        }
    }

    public void OnGetHammer()
    {
        itemhammer.IsActive = false;
        ItemGet("item_15_hammer", "ハンマー(アイテム)");
        GetUpScreen.Show("ハンマー(アイテム)");
    }

    public void OnInBarrelLid()
    {
        // The lid's collider is off while an item moves away. The top item, index 1, goes first.
        barrelinlid.IsColl = false;
        if (barrelprats[1].IsActive)
        {
            tweenbarrelprats[1].Play(TweenObjExtention.TweenerType.Position | TweenObjExtention.TweenerType.Alpha, true);
        }
        else if (barrelprats[0].IsActive && !barrelprats[1].IsActive)
        {
            tweenbarrelprats[0].Play(TweenObjExtention.TweenerType.Position | TweenObjExtention.TweenerType.Alpha, true);
        }
    }
    void BarrelPratsFinish()
    {
        // The IsActive flags do not change during the tween, so the same branch as in
        // OnInBarrelLid runs. The lid collider is turned back on only after item 1 leaves; after
        // item 0 it stays off.
        if (barrelprats[1].IsActive)
        {
            barrelprats[1].IsActive = false;
            barrelinlid.IsColl = true;
        }
        else if (barrelprats[0].IsActive && !barrelprats[1].IsActive)
        {
            barrelprats[0].IsActive = false;
        }
    }

    void OnWoodBoxLidSwitch()
    {
        wbox.OnLidSwitch();
        // Once the hammer has been taken, the lid still toggles but no tween runs.
        if (!itemhammer.IsActive) { return; }
        if (wbox.IsOpen) { poshammer.Play(); }
        else { WoodenBoxClose(); }
    }

    void WoodenBoxClose()
    {
        poshammer.ResetToBeginning();
        itemhammer.IsColl = false;
    }

    /// <summary>
    /// The hammer can be tapped only after its slide has finished.
    /// </summary>
    void HammerTweenFinish() { itemhammer.IsColl = true; }
}
