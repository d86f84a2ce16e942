/*
 * Runs stage 17: a wooden box yields a fruit, three taps on the grass bring out a squirrel,
 * feeding it the fruit earns a cane, and the cane reveals the pieces of a puzzle board. Finishing
 * the puzzle starts the shared stone-input sequence, whose end marks the stage cleared and lets
 * EscapeDoorOpen through. Each finish of the squirrel's TweenAlpha reads squirrecount to choose
 * the next step, so the count and the Play/PlayReverse calls must stay in step. EventLock(true)
 * guards each sequence until its last coroutine or callback releases it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EscapeSystem;
using UI;
using EscapeSystem.ObjReference;

public class GameStage17 : BaseGameManager
{
    #region 変数宣言
    private const string STAGE_TAG = "ステージ17";
    private Puzzle.PuzzleBoard puzzle;

    private IObjEvent itemfruit;
    private IObjEvent grassbody;
    private IObjEvent squirrel;
    private IObjEvent puzzlemagic;
    private IObjEvent caneimg;

    private TweenPosition posupgrass;
    private TweenPosition posfruit;
    private TweenPosition possquirrel;
    private TweenAlpha alphasquirrel;
    private TweenAlpha bgalphasquirrel;

    private TweenAlpha alphacaneimg;
    private WoodenBox wbox;


    /// <summary>
    /// Grass taps; the squirrel appears on the finish where this equals 3.
    /// </summary>
    private int tapcount = 0;
    /// <summary>
    /// Squirrel step: 0 before feeding, 1 after the fruit, 2 while it returns with the cane, 3
    /// after the cane is handed over.
    /// </summary>
    private int squirrecount = 0;

    #endregion

    #region シナリオ処理

    #region 読み込み処理

    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());

        puzzle = GetUpScreen.GetUpObjComponent<Puzzle.PuzzleBoard>("入力装置");
        // Puzzle completion calls AnswerCheck with no arguments.
        puzzle.Init(AnswerCheck);

        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

        GetAmbienteLight.SetLightColor("昼");
        GetAmbienteLight.LerpLightColor("黄昏",0.4f);

        itemfruit = GetUpScreen.GetUpObjEvent("木箱", "木の実");
        grassbody = GetUpScreen.GetUpObjEvent("草", "本体");
        squirrel = GetUpScreen.GetUpObjEvent("草", "リス");
        posupgrass = grassbody.GetObjComponent<TweenPosition>();

        posfruit = itemfruit.GetObjComponent<TweenPosition>();
        posfruit.SetOnFinished(FruitTweenFinish);

        possquirrel = GetUpScreen.GetUpObjComponent<TweenPosition>("草", "背景リス");
        possquirrel.SetOnFinished(SquirrelPosTweenFinish);
        bgalphasquirrel = possquirrel.GetComponent<TweenAlpha>();
        alphasquirrel = squirrel.GetObjComponent<TweenAlpha>();
        alphasquirrel.SetOnFinished(SquirrelTweenFinish);

        wbox = GetObjReference.GetReference<WoodenBox>();
        wbox.OnClose = WoodenBoxClose;

        GetCommonMethod.SetEvent("木箱の蓋", OnWoodBoxLidSwitch);

        puzzlemagic = GetUpScreen.GetUpObjEvent("入力装置", "魔法");

        #region テキスト表示
        GetUpScreen.GetUpObj("木の実(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow(STAGE_TAG, "木の実");
        });

        GetUpScreen.GetUpObj("杖(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow(STAGE_TAG, "杖");
        });

        // The grass text depends on whether the squirrel is visible.
        GetObjReference.GetReference<Grass>().OnShow = ()=>
        {
            if (squirrel.IsRender) TextWindowShow(STAGE_TAG, "リス通常");
            else TextWindowShow("共通", "野原の草アップ(通常)");
        };
        #endregion

        #region とてつもなくクソみたいだけどUpObjをこの場所にもっていくにはしようがない処理
        caneimg = GetUpScreen.GetUpObjEvent("入力装置", "杖");
        alphacaneimg = caneimg.GetObjComponent<TweenAlpha>();
        // The device's common event opens its view and, while the cane overlay is still active,
        // also shows the hint text.
        GetCommonMethod.SetEvent("入力装置", () =>
        {
            GetUpScreen.Show("入力装置");
            if (caneimg.IsActive)
            {
                TextWindowShow(STAGE_TAG, "黒いパズル");
            }
        });
        #endregion
    }

    protected override IEnumerator IFadeEnd()
    {
        yield return StartCoroutine(base.IFadeEnd());
    }
    #endregion

    protected override void EscapeDoorOpen(bool isfirst = true)
    {
        if (!GetBgEffect.IsDoorFire) return;
        base.EscapeDoorOpen();
    }

    //ピースが全て揃った時に鍵が開く
    private void AnswerCheck()
    {
        // The lock stays until StoneInputEventEnd.
        EventLock(ToolBarType.All, true);
        CoroutineCommon.Wait(0.5f, () => {
            GetUpScreen.AllClose();
            GetObjStoneInput.EventStart();
        });
    }
    //入力モード終了時
    private void StoneInputEventEnd()
    {
        IsCleared = true;
        GetBgEffect.IsDoorFire = true;
        EventLock(ToolBarType.All, false);
    }

    #region 木の実をゲットする
    public void OnGetFruit()
    {
        itemfruit.IsActive = false;
        GetItem.ItemGet("item_17_fruit", "木の実(アイテム)",true);
        GetUpScreen.Show("木の実(アイテム)");
    }
    #endregion

    #region 草をタップした時

    public void OnGrass()
    {
        // Grass collision stays off until the rustle tween finishes, so taps can't pile up
        // mid-animation.
        grassbody.IsColl = false;
        ++tapcount;
        possquirrel.Play();
        AudioController.Play("st_15_17_木揺れる");
        // From the third tap on, the text window closes and input locks while the squirrel
        // appears.
        if (tapcount >= 3)
        {
            GetUIManager.GetTextWindow.OnClose();
            EventLock(ToolBarType.All, true);
        }
    }
    private void SquirrelPosTweenFinish()
    {
        possquirrel.ResetToBeginning();

        grassbody.IsColl = true;

        // Only on exactly the third finish: the grass stays untappable, so tapcount can't pass 3,
        // the squirrel fades in and the grass tween is rewound and stopped.
        if(tapcount == 3)
        {
            grassbody.IsColl = false;
            squirrel.IsRender = true;
            alphasquirrel.Play();
            bgalphasquirrel.Play();
            posupgrass.ResetToBeginning();
            posupgrass.enabled = false;
        }

    }
    private void SquirrelTweenFinish()
    {
        #region Squirrelをアクティブならば
        // Trace: reveal fade ends at 0, giving the appearance text and unlock; feeding sets 1 and
        // fades out, ending at 1; after 0.5 s it becomes 2 and fades back in, ending at 2; the
        // cane is handed over, 3 is set and it fades out, ending at 3, where the squirrel is
        // hidden and input unlocked.
        if (squirrecount == 0)
        {
            StartCoroutine(ISquirrelApppEvent());
        }
            

        else if(squirrecount == 1)
        {
            CoroutineCommon.Wait(0.5f, () => {
                ++squirrecount;
                alphasquirrel.Play();
            });
        }

        else if (squirrecount == 2)
            StartCoroutine(ISquirrelGetCane());

        else if (squirrecount == 3)
            StartCoroutine(ISquirrelGetout());


        #endregion
    }

    private IEnumerator ISquirrelApppEvent()
    {
        yield return new WaitForSeconds(0.5f);
        yield return TextWindowShow(STAGE_TAG, "リス出現");
        yield return null;
        EventLock(ToolBarType.All, false);
        squirrel.IsColl = true;
    }

    #endregion

    #region リスをタップすると

    public void OnSquirrel()
    {
        if(!Session.GetBoolean("木の実(アイテム)"))
        {
            TextWindowShow(STAGE_TAG, "リス通常");
            return;
        }

        else
        {
            // Collision goes off so it can't be fed twice; the count reaches 1 before the fade-out
            // whose end SquirrelTweenFinish reads.
            squirrel.IsColl = false;
            GetUIManager.GetTextWindow.OnClose();
            EventLock(ToolBarType.All, true);
            GetItem.ItemUsed("木の実(アイテム)");

            ++squirrecount;

            StartCoroutine(ISquirreltoFruit());
        }
    }

    private IEnumerator ISquirreltoFruit()
    {
        yield return TextWindowShow(STAGE_TAG, "リスに木の実");
        alphasquirrel.PlayReverse();
    }

    private IEnumerator ISquirrelGetCane()
    {
        yield return TextWindowShow(STAGE_TAG, "リスから杖");
        yield return new WaitForSeconds(0.25f);
        GetItem.ItemGet("item_07_cane", "杖(アイテム)", true);
        GetUpScreen.NoEventShow("杖(アイテム)");
        yield return TextWindowShow(STAGE_TAG, "杖");
        GetUpScreen.Close();
        // Raised before the fade-out so that fade's finish reaches the leaving step.
        ++squirrecount;
        alphasquirrel.PlayReverse();
    }

    private IEnumerator ISquirrelGetout()
    {
        yield return TextWindowShow(STAGE_TAG, "リス去る");
        yield return null;
        EventLock(ToolBarType.All, false);
        squirrel.IsRender = false;
    }

    #endregion

    #region 木箱を調べる
    private void OnWoodBoxLidSwitch()
    {
        wbox.OnLidSwitch();
        // Once the fruit is taken, the lid just toggles.
        if (!itemfruit.IsActive) return;

        if (wbox.IsOpen) posfruit.Play();
        else WoodenBoxClose();
    }
    private void FruitTweenFinish()
    {
        // The fruit is tappable only after it has fully risen.
        itemfruit.IsColl = true;
    }
    private void WoodenBoxClose()
    {
        posfruit.ResetToBeginning();
        itemfruit.IsColl = false;
    }
    #endregion

    public void OnPuzzle()
    {
        // Without the cane, tapping the puzzle does nothing.
        if (!Session.GetBoolean("杖(アイテム)"))
        {
            return;
        }

        GetUIManager.GetTextWindow.OnClose();
        puzzlemagic.IsActive = false;
        EventLock(ToolBarType.All, true);
        alphacaneimg.Play();
        // PieceTweenFinish runs when the pieces' fade completes and ends the lock.
        puzzle.TweenAlphaStart(PieceTweenFinish);

    }
    private void PieceTweenFinish()
    {
        TextWindowShow(STAGE_TAG, "パズル");
        caneimg.IsActive = false;
        CoroutineCommon.Wait(() => {
            EventLock(ToolBarType.All, false);
        });
    }
    #endregion
}
