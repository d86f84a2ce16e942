/*
 * Runs a stage whose mural code is revealed by using the torch on the glowing insects. The torch
 * is taken from a background object, and the insects exist both in the background ruin and on the
 * mural up screen. The mural's show text depends on whether any insect is still active. Using the
 * torch stops the insect particles and fades in the code, and that tween's finish hides both
 * insects and unlocks the toolbar. A five-key stone input answer then leads to the door fire that
 * EscapeDoorOpen requires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using EscapeSystem;
using Mural = EscapeSystem.ObjReference.Mural;
using EscapeSystem.ObjReferenceInterface;

/// <summary>
/// 暁22
/// </summary>
public class GameStage22 : BaseGameManager
{
    private EscapeSystem.StoneInput.UpStoneInputButton input = null;
    readonly List<string> answer = new List<string> { "02", "03", "01", "02", "03" };

    private IObjEvent itemtorch = null;
    readonly List<IObjEvent> insects = new List<IObjEvent>();
    ParticleFinishEvent effectinsect = null;

    Mural mural = null;
    TweenAlpha muralsprite = null;

    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());
        input = GetUpScreen.GetUpObjComponent<EscapeSystem.StoneInput.UpStoneInputButton>("入力装置", string.Empty);
        input.Init(AnswerCheck);
        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

        GetAmbienteLight.SetLightColor("夜");
        GetAmbienteLight.LerpLightColor("暁", 0.15f);
        GetAmbienteLight.SetLightIntensity(1.15f);
        itemtorch = GetBgObj.GetBgObjEvent("街道", "松明");
        insects.Add(GetBgObj.GetBgObjEvent("遺跡", "光虫"));
        insects.Add(GetUpScreen.GetUpObjEvent("壁画", "光虫"));
        // Particles on the mural's insects; OnUpMural starts them and OnInsect stops them.
        effectinsect = insects[1].GetObjComponent<ParticleFinishEvent>();
        muralsprite = GetUpScreen.GetUpObjEvent("壁画", "暗号").GetObjComponent<TweenAlpha>();
        // The code's fade-in ends in EffectInsectFinish, which completes the torch step.
        muralsprite.SetOnFinished(EffectInsectFinish);

        GetUpScreen.GetUpObj("松明(アイテム)").SetShowEvent(() => TextWindowShow("ステージ22", "松明"));

        mural = GetObjReference.GetReference<Mural>();
        mural.OnShow = () => {
            // With no active insect left the text is 壁画_光; otherwise it is 壁画_虫.
            var insect_check = insects.Count(insect => insect.IsActive) < 1 ? "壁画_光" : "壁画_虫";
            TextWindowShow("ステージ22", insect_check);
        };
        // Registers OnUpMural as the 壁画 event, so opening the mural also starts the insect
        // particles.
        GetCommonMethod.SetEvent("壁画", OnUpMural);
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
        if (pushedkey.ListEqual(answer))
        {
            EventLock(ToolBarType.All, true);
            input.IsAnswer = true;
            CoroutineCommon.Wait(0.5f, () =>
            {
                GetUpScreen.AllClose(false);
                GetObjStoneInput.EventStart();
            });
        }
        else if (pushedkey.Count >= answer.Count)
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
    /// 松明ゲット
    /// </summary>
    public void OnGetTorch()
    {
        itemtorch.IsActive = false;
        GetItem.ItemGet("item_02_torch", "松明(アイテム)");
        GetUpScreen.Show("松明(アイテム)");
    }
    public void OnUpWindow()
    {
        GetUpScreen.Show("窓");
        TextWindowShow("ステージ22", "窓");
    }
    public void OnUpCompass()
    {
        GetUpScreen.Show("コンパス");
        TextWindowShow("ステージ22", "コンパス");
    }

    /// <summary>
    /// 光虫タップ
    /// </summary>
    public void OnInsect()
    {
        // 光虫タップ
        var bl_torch = Session.GetBoolean("松明(アイテム)");
        // Without the torch the tap does nothing. With it, the torch is consumed and the toolbar
        // stays locked until IEffectInsectFinish.
        if (!bl_torch) { return; }
        AudioController.Play("炎");
        GetUIManager.GetTextWindow.OnClose();
        GetItem.ItemUsed("松明(アイテム)");
        EventLock(ToolBarType.All, true);

        // After 0.5 seconds the particles stop and the code fades in.
        CoroutineCommon.Wait(0.5f, () =>
        {
            effectinsect.Stop();
            muralsprite.Play();
        });
    }

    /// <summary>
    /// 壁画の覗き込み
    /// </summary>
    void OnUpMural()
    {
        mural.OnUp();
        effectinsect.Play();
    }

    void EffectInsectFinish()
    {
        // Both insects are hidden, so later openings of the mural show 壁画_光.
        insects.ForEach(insect => insect.IsActive = false);
        StartCoroutine(IEffectInsectFinish());
    }

    IEnumerator IEffectInsectFinish()
    {
        yield return new WaitForSeconds(0.5f);
        yield return TextWindowShow("ステージ22", "壁画_光");
        yield return null;
        // Releases the lock taken in OnInsect.
        EventLock(ToolBarType.All, false);
    }
}
