/*
 * Runs stage 16's item chain. A rotating input device on the chest checks a three-key answer,
 * which opens the chest and raises a grimoire stack that yields three grimoire items. The green
 * book pulls the floating gem ore down through a coroutine that moves bg01. The red book heats the
 * ore with a fire particle, and the yellow book, used on the heated ore, turns it into a gem
 * during a white camera fade. Setting the gem starts the shared stone-input sequence, whose tween
 * end marks the stage cleared and lets EscapeDoorOpen proceed; most steps lock the toolbar with
 * EventLock(true) until a later callback or coroutine end releases it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using EscapeSystem;
using EscapeSystem.StoneInput;
using UI;
using EscapeSystem.ObjReference;

public class GameStage16 : BaseGameManager
{
    #region 変数宣言
    /// <summary>
    /// Group key passed to TextWindowShow for this stage's lines.
    /// </summary>
    private const string STAGE_TAG = "ステージ16";
    #region Attributes root
    [SerializeField]
    private Transform bg01;
    #endregion
    private UpStoneInputRotation input;
    private IObjEvent itemgrimoire;
    private IObjEvent itemgemore;
    /// <summary>
    /// Index 0 is the normal ore view and index 1 the heated one; heating turns 0 off and 1 on, and
    /// OnGemOre and the ore's show text read index 0 to tell the two states apart.
    /// </summary>
    private List<IObjEvent> upgemores = new List<IObjEvent>();
    private TweenPosition posgrimoire;
    private TweenPosition posgemore;
    private IObjEvent upstonegem;
    private TreasureChest tbox;
    private IObjEvent tboxinput;
    private ParticleFinishEvent fire;

    /// <summary>
    /// Set by the first completed grimoire rise so only that finish releases the lock taken in
    /// AnswerCheck; later reopenings of the chest leave the lock alone.
    /// </summary>
    private bool isgrimoire_finish = false;
    #endregion

    #region 読み込み処理
    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());

        input = GetUpScreen.GetUpObjComponent<UpStoneInputRotation>("宝箱入力装置");

        // AnswerCheck receives the list of keys pushed on the device.
        input.Init(AnswerCheck);
        
        // The stone-input tween end is where the stage becomes cleared.
        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

        GetAmbienteLight.SetLightColor("昼");
        GetAmbienteLight.LerpLightColor("黄昏",0.25f);

        itemgrimoire = GetUpScreen.GetUpObjEvent("宝箱","魔術書");
        posgrimoire = itemgrimoire.GetObjComponent<TweenPosition>();
        // The grimoire becomes tappable only after this rise finishes.
        posgrimoire.SetOnFinished(GrimoireTweenFinish);

        upstonegem = GetUpScreen.GetUpObjEvent("入力装置", "ジェム");

        tbox = GetObjReference.GetReference<TreasureChest>();
        // Closing the chest through its own control also rewinds the grimoire and turns off its
        // collision.
        tbox.OnClose = TreasureChestClose;

        GetCommonMethod.SetEvent("宝箱の蓋", OnTreasureChestSwitch);

        tboxinput = GetUpScreen.GetUpObjEvent("宝箱", "入力装置");

        GetUpScreen.GetUpObj("緑の魔術書(アイテム)").SetShowEvent(GreenGrimoireTextShow);
        GetUpScreen.GetUpObj("赤の魔術書(アイテム)").SetShowEvent(RedGrimoireTextShow);
        GetUpScreen.GetUpObj("黃の魔術書(アイテム)").SetShowEvent(YellowGrimoireTextShow);

        itemgemore = GetBgObj.GetBgObjEvent("荒野", "ジェム鉱石");
        posgemore = itemgemore.GetObjComponent<TweenPosition>();
        fire = GetUpScreen.GetUpObjComponent<ParticleFinishEvent>("ジェム鉱石(アイテム)", "炎");
        // When the burning particle ends, GrimoireFireFinish shows the burnt-ore text and unlocks
        // input.
        fire.AddFinishEvent(GrimoireFireFinish);
        GetUpScreen.GetUpObj("ジェム鉱石(アイテム)").SetShowEvent(GemOreTextShow);
        upgemores.Add(GetUpScreen.GetUpObjEvent("ジェム鉱石(アイテム)", "通常"));
        upgemores.Add(GetUpScreen.GetUpObjEvent("ジェム鉱石(アイテム)", "赤熱"));

        GetUpScreen.GetUpObj("ジェム(アイテム)").SetShowEvent(GemTextShow);


        // Runs alongside GemOreTextShow and picks its text by whether the normal ore view (index
        // 0) is still active, so the same item gives a different message after heating.
        GetUpScreen.GetUpObj("ジェム鉱石(アイテム)").AddShowEvent(() => {
            string tags = upgemores[0].IsActive ? "原石" : "焼けた原石";
            TextWindowShow(STAGE_TAG, tags);
        });

        GetUpScreen.GetUpObj("ジェム(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow(STAGE_TAG, "宝石");
        });

    }

    protected override IEnumerator IFadeEnd()
    {
        yield return StartCoroutine(base.IFadeEnd());
    }
    #endregion

    protected override void EscapeDoorOpen(bool isfirst = true)
    {
        // The door stays shut until StoneInputEventEnd sets IsDoorFire, that is until the
        // stone-input sequence has run.
        if (!GetBgEffect.IsDoorFire) return;

        base.EscapeDoorOpen();
    }

    #region 入力する
    public void OnSetGem()
    {
        // Without the gem in the session, tapping the slot does nothing.
        if (!Session.GetBoolean("ジェム(アイテム)")) return;
        GetItem.ItemUsed("ジェム(アイテム)");


        // The gem shows on the device at once; the 0.5 s wait lets it appear before every
        // up-screen closes and the stone-input sequence starts, and the lock stays on until
        // StoneInputEventEnd.
        upstonegem.IsActive = true;
        EventLock(ToolBarType.All, true);
        CoroutineCommon.Wait(0.5f,()=> {
            GetUpScreen.AllClose();
            GetObjStoneInput.EventStart();
        });
    }
    //入力モード終了時
    private void StoneInputEventEnd()
    {
        // Cleared state and IsDoorFire are set together, so EscapeDoorOpen passes its guard from
        // here on.
        IsCleared = true;
        GetBgEffect.IsDoorFire = true;
        EventLock(ToolBarType.All, false);
    }
    #endregion

    #region 入力装置を調べる
    public void OnUpTboxInput()
    {
        GetUpScreen.Show("宝箱入力装置");
    }
    #endregion

    #region 宝箱を調べる
    public void OnTreasureChestSwitch()
    {
        // The lid toggles first, so IsOpen below already holds the new state; once the grimoire
        // has been taken it is inactive and only the lid moves.
        tbox.OnTreasureChestSwitch();
        if (!itemgrimoire.IsActive) return;

        if (tbox.IsOpen) posgrimoire.Play();
        else TreasureChestClose();
    }
    private void TreasureChestClose()
    {
        posgrimoire.ResetToBeginning();
        itemgrimoire.IsColl = false;
    }
    #endregion

    #region Answer
    //答え合わせ処理
    private void AnswerCheck(List<int> pushedkey)
    {
        // Each of the three positions accepts two values four apart: first 1 or 5, second and
        // third 2 or 6. For example {5, 2, 6} passes, while {1, 3, 2} stops at the second check. A
        // wrong answer does nothing, so the player can keep turning, and only the first three
        // entries are read.
        if (pushedkey[0] == 1 || pushedkey[0]== 5)
        {
            if (pushedkey[1] == 2 || pushedkey[1] == 6)
            {
                if (pushedkey[2] == 2 || pushedkey[2] == 6)
                {
                    // On success the device is marked answered and hidden and input locks. After
                    // 0.5 s the chest view opens, and 0.25 s later the lid toggles through
                    // OnTreasureChestSwitch, playing the grimoire rise whose first finish unlocks
                    // input.
                    input.IsAnswer = true;
                    tboxinput.IsActive = false;
                    EventLock(ToolBarType.All, true);
                    CoroutineCommon.Wait(0.5f, () =>
                    {
                        GetUpScreen.AllClose();
                        GetUpScreen.Show("宝箱");

                        CoroutineCommon.Wait(0.25f, () =>
                        {
                            OnTreasureChestSwitch();
                        });
                    });

                }
            }
        }
    }
    #endregion

    #region 魔術書を取る
    private void GrimoireTweenFinish()
    {
        if(!isgrimoire_finish)
        {
            isgrimoire_finish = true;
            EventLock(ToolBarType.All, false);
        }

        itemgrimoire.IsColl = true;
    }
    public void OnGetGimoire()
    {
        // One pickup grants all three books, then a combined view and its text replace the chest
        // view.
        itemgrimoire.IsActive = false;
        GetItem.ItemGet("item_04_book_a", "黃の魔術書(アイテム)",true);
        GetItem.ItemGet("item_04_book_b", "緑の魔術書(アイテム)", true);
        GetItem.ItemGet("item_04_book_c", "赤の魔術書(アイテム)", true);
        GetUpScreen.Show(false, "3冊の魔術書");
        TextWindowShow(STAGE_TAG, "本３つ");
    }
    #endregion

    #region 魔術書を調べる
    #region テキスト
    private void GreenGrimoireTextShow()
    {
        TextWindowShow(STAGE_TAG, "緑の本");
    }
    private void RedGrimoireTextShow()
    {
        TextWindowShow(STAGE_TAG, "赤の本");
    }
    private void YellowGrimoireTextShow()
    {
        TextWindowShow(STAGE_TAG, "黄の本");
    }
    #endregion
    public void OnUpGreenGrimoire()
    {
        UpGrimoire("緑の魔術書の中");
    }
    public void OnUpRedGrimoire()
    {
        UpGrimoire("赤の魔術書の中");
    }
    public void OnUpYellowGrimoire()
    {
        UpGrimoire("黃の魔術書の中");
    }
    private void UpGrimoire(string uptag)
    {
        AudioController.Play("st_04_08_09_16_25_本を開く");
        GetUpScreen.Show(false, uptag);
        TextWindowShow(STAGE_TAG, "本_1ページ");
    }

    #endregion

    #region 浮かんだ原石を取ろうとする
    public void OnGetGemOre()
    {
        // Without the green book the ore can't be reached and only a hint shows.
        if (!Session.GetBoolean("緑の魔術書(アイテム)"))
        {
            TextWindowShow(STAGE_TAG, "浮かんだ原石");
            return;
        }

        EventLock(ToolBarType.All,true);

        // The ore's own position tween is stopped for the scripted sequence.
        posgemore.enabled = false;
        StartCoroutine(IGetGemOreEvent());

    }
    private IEnumerator IGetGemOreEvent()
    {
        // Timing uses realtimeSinceStartup, so the motion ignores Time.timeScale.
        float starttimne = Time.realtimeSinceStartup;
        float diff = Time.realtimeSinceStartup - starttimne;
        const float INTERVAL = 2f;

        Vector3 initpos = bg01.localPosition;
        // bg01 goes 1.2 units down in local space, then back to the saved initpos.
        Vector3 target = initpos - (Vector3.up * 1.2f);

        while (diff <= INTERVAL)
        {
            // Lerping from the current position with a rising fraction moves a growing share of
            // the remaining gap each frame: at diff 1 s the step covers half of what is left and
            // near 2 s almost all of it, so the motion eases out.
            bg01.localPosition = Vector3.Lerp(bg01.localPosition, target, diff / INTERVAL);
            yield return null;
            diff = Time.realtimeSinceStartup - starttimne;
        }
        
        // Items change only after the downward move: the green book is used up and the ore item
        // replaces the background ore.
        GetItem.ItemUsed("緑の魔術書(アイテム)");
        itemgemore.IsActive = false;
        GetItem.ItemGet("item_16_gemstone_1", "ジェム鉱石(アイテム)",true);

        GetUpScreen.NoEventShow("ジェム鉱石(アイテム)");

        // The TextWindowShow result is yielded, so the return move waits for the text.
        yield return TextWindowShow(STAGE_TAG, "浮かんだ原石_風の本使用");

        GetUIManager.ToolBar.IsToolBarActive(ToolBarType.Bottom, false);
        GetUpScreen.Close();

        starttimne = Time.realtimeSinceStartup;
        diff = Time.realtimeSinceStartup - starttimne;

        while (diff <= INTERVAL)
        {
            bg01.localPosition = Vector3.Lerp(bg01.localPosition, initpos, diff / INTERVAL);
            yield return null;
            diff = Time.realtimeSinceStartup - starttimne;
        }

        yield return null;
        // Releases the lock taken in OnGetGemOre.
        EventLock(ToolBarType.All, false);
    }

    #endregion

    #region ジェム鉱石を調べる
    public void OnGemOre()
    {
        // An active index 0 means the ore is not heated yet. The red book is checked first, so a
        // player holding both books heats the ore instead of seeing the lightning hint.
        if(upgemores[0].IsActive)
        {
            if(Session.GetBoolean("赤の魔術書(アイテム)"))
            {
                GetUIManager.GetTextWindow.OnClose();
                EventLock(ToolBarType.All, true);
                GetItem.ItemUsed("赤の魔術書(アイテム)");
                GetUpScreen.RemoveUpObj("赤の魔術書(アイテム)");
                GetItem.ItemTexChange("item_16_gemstone_2", "ジェム鉱石(アイテム)");
                AudioController.Play("炎");
                fire.Play();
                // Views swap 0.1 s after the fire starts; the unlock comes later from
                // GrimoireFireFinish when the particle ends.
                CoroutineCommon.Wait(0.1f, () =>
                {
                    upgemores[0].IsActive = false;
                    upgemores[1].IsActive = true;
                });
            }
            else if(Session.GetBoolean("黃の魔術書(アイテム)"))
            {
                TextWindowShow(STAGE_TAG, "原石_雷の本使用");
            }
        }
        else if(Session.GetBoolean("黃の魔術書(アイテム)"))
        {
            GetUIManager.GetTextWindow.OnClose();
            EventLock(ToolBarType.All, true);
            GetItem.ItemUsed("黃の魔術書(アイテム)");
            GetUpScreen.RemoveUpObj("黃の魔術書(アイテム)");
            StartCoroutine(ILightningEvent());
        }
    }
    private void GrimoireFireFinish()
    {
        StartCoroutine(IGrimoireFireFinish());
    }
    private IEnumerator IGrimoireFireFinish()
    {
        yield return new WaitForSeconds(0.25f);
        yield return TextWindowShow(STAGE_TAG, "焼けた原石");
        EventLock(ToolBarType.All, false);
    }
    private IEnumerator ILightningEvent()
    {
        yield return new WaitForSeconds(0.5f);
        AudioController.Play("st_16_雷", 1, 0, 0.5f);
        CameraFade.IsLoadingTextShow = false;
        CameraFade.SetFadeTexture(1);
        // The ore-to-gem item swap runs as the callback handed to the white fade.
        yield return CameraFade.Trans(0.1f, 0.05f, Color.white, () =>
        {
            GetItem.ItemUsed("ジェム鉱石(アイテム)");
            GetItem.ItemGet("item_06_gem", "ジェム(アイテム)",true);
            GetUpScreen.NoEventShow("ジェム(アイテム)");
            GetUpScreen.RemoveUpObj("ジェム鉱石(アイテム)");
        });

        yield return new WaitForSeconds(1);

        yield return TextWindowShow(STAGE_TAG, "焼けた原石_雷の本使用");
        EventLock(ToolBarType.All, false);

    }
    #endregion


    private void GemOreTextShow()
    {
    }
    private void GemTextShow()
    {
    }
}
