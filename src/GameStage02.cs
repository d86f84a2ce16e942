/*
 * Stage 2 has two tasks. Using the torch on the candle up screen lights every fire effect, swaps
 * the two candle objects after one second, and half a second later plays the magic circle fades.
 * The finish of the last circle shows a text and unlocks input. Separately, the stone input device
 * compares the order of pushed keys with answer. A match closes the up screens and starts the
 * stone animation, whose finish marks the stage cleared and lights the door fire so that
 * EscapeDoorOpen lets the door open.
 */
using EscapeSystem;
using EscapeSystem.ObjReference;
using EscapeSystem.StoneInput;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;

public class GameStage02 : BaseGameManager
{
    //アップ
    private UpStoneInputButton input;
    /// <summary>
    /// The torch pickup on the "遺跡" background, hidden once it is taken.
    /// </summary>
    private IObjEvent itemtorch;

    //ロウソクの火
    private List<IObjEvent> fireefects = new List<IObjEvent>();
    /// <summary>
    /// The background circle comes first and the up-screen circle last. Only the last one's finish
    /// is hooked, so the unlock happens once per lighting.
    /// </summary>
    private List<TweenAlpha> magiccircles = new List<TweenAlpha>();

    //ろうそく
    private List<IObjEvent> candles = new List<IObjEvent>();

    //答え
    private readonly List<string> answer = new List<string>() { "01", "02", "00", "03" };

    #region// イベント関連
    /// <summary>
    /// 一回しか実行しない初期化
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());

        // AnswerCheck is registered as the callback the device calls with the list of pushed keys
        // once all stones have been pushed.
        input = GetUpScreen.GetUpObjComponent<UpStoneInputButton>("入力装置", string.Empty);
        //入力装置のメソッド登録
        input.Init(AnswerCheck);

        // Relies on base.IInit having cached GetObjStoneInput. The animation's finish ends the
        // puzzle in StoneInputEventEnd.
        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

        //野原にあるかがり火
        //前の背景のを取得
        fireefects.Add(GetBgObj.GetBgObjEvent("野原", "ろうそくの火"));
        //アップの
        fireefects.Add(GetUpScreen.GetUpObjEvent("ろうそく", "ろうそくの火"));
        // fireefects now holds one fire on the background and two on the candle up screen.
        fireefects.Add(GetUpScreen.GetUpObjEvent("ろうそく", "ろうそくの火1"));

        //魔法陣
        magiccircles.Add(GetBgObj.GetBgObjEventComponent<TweenAlpha>("野原", "魔法陣"));
        magiccircles.Add(GetUpScreen.GetUpObjComponent<TweenAlpha>("ろうそく", "魔法陣"));
        // Hooks only the circle on the up screen, the last one added.
        magiccircles[magiccircles.Count - 1].SetOnFinished(MagicCircleTweenFinish);



        //ろうそく
        candles.Add(GetUpScreen.GetUpObjEvent("ろうそく", "ろうそく(斜め)"));
        // Index 0 is the slanted candle and index 1 the upright one. Every OnCandle call leaves
        // exactly one of them active.
        candles.Add(GetUpScreen.GetUpObjEvent("ろうそく", "ろうそく(真上)"));

        GetAmbienteLight.SetLightColor("夜");
        // Brightens the night colour by 0.05; stages 3 and 4 add 0.075 and 0.1.
        GetAmbienteLight.AddColorValue(0.05f);

        //松明
        itemtorch = GetBgObj.GetBgObjEvent("遺跡", "松明");

        //アップで表示した時のイベントセット
        var uptorch = GetUpScreen.GetUpObj("松明(アイテム)");
        // The torch text is shown each time the torch item's up screen opens.
        uptorch.SetShowEvent(() =>
        {
            TextWindowShow("ステージ2", "松明");
        });
    }

    /// <summary>
    /// イベントの最後にフェードする前の処理
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator IFadeEnd()
    {
        yield return StartCoroutine(base.IFadeEnd());
    }

    /// <summary>
    /// 脱出ドアを押したときの処理
    /// </summary>
    protected override void EscapeDoorOpen(bool isfirst = true)
    {
        //扉の炎が点いていなければ開けない
        if (GetBgEffect.IsDoorFire == false)
        {
            return;
        }

        base.EscapeDoorOpen();
    }
    #endregion// イベント関連

    #region クリックイベント

    /// <summary>
    /// 開かない箱
    /// </summary>
    public void OnBox()
    {
        TextWindowShow("ステージ2", "開かない箱");
    }

    /// <summary>
    /// 松明クリックイベント
    /// </summary>
    public void OnGetTorch()
    {
        itemtorch.IsActive = false;

        GetItem.ItemGet("item_02_torch", "松明(アイテム)", true);

        GetUpScreen.Show("松明(アイテム)");
    }

    /// <summary>
    /// ろうそく上部分
    /// </summary>
    public void OnUpCandle()
    {
        // The candle counts as lit if any fire effect is active. For example, with only the
        // background fire on, the text "ろうそく火有り" is chosen.
        bool is_fireon = fireefects.Count(fireefect => fireefect.IsActive) >= 1;
        GetUpScreen.Show("ろうそく");
        TextWindowShow("ステージ2", is_fireon ? "ろうそく火有り" : "ろうそく火無し");

    }

    /// <summary>
    /// ろうそく着火部分
    /// </summary>
    public void OnCandle()
    {
        // The lighting sequence runs only when the Session flag under the torch's up tag is set.
        if (Session.GetBoolean("松明(アイテム)", false))
        {
            //Seを出す
            AudioController.Play("炎");
            GetUIManager.GetTextWindow.OnClose();
            // Input stays locked until IMagicCircleTweenFinish unlocks it after the text.
            EventLock(ToolBarType.All, true);

            // Turning the candle colliders off stops the candles from being toggled again once
            // they are lit.
            candles.ForEach(candle =>
            {
                candle.IsColl = false;
            });

            // Timeline: the slanted candle is shown at once, the upright one after 1 s, and the
            // circles play at 1.5 s in total.
            candles[0].IsActive = true;
            candles[1].IsActive = false;

            fireefects.ForEach(fireefect =>
            {
                fireefect.IsActive = true;
            });

            GetItem.ItemUsed("松明(アイテム)");

            //1秒立ち
            CoroutineCommon.Wait(1f, () =>
            {
                candles[0].IsActive = false;
                candles[1].IsActive = true;

                //待った後
                CoroutineCommon.Wait(0.5f, () =>
                {
                    magiccircles.ForEach(magiccircle =>
                    {
                        magiccircle.Play();
                    });
                });
            });

        }
        else
        {
            // Without the torch a click just toggles the candles. For example, with index 0
            // active, it turns off and index 1 turns on.
            candles[0].IsActive = !candles[0].IsActive;
            candles[1].IsActive = !candles[0].IsActive;
        }
    }
    #endregion クリックイベント

    #region// textwindow表示メソッド
    /// <summary>
    /// 一番最後にFadeされる魔方陣がフェード終了した時
    /// </summary>
    private void MagicCircleTweenFinish()
    {
        StartCoroutine(IMagicCircleTweenFinish());
    }

    /// <summary>
    /// 魔方陣がFadeしたあとにTextwindowを呼ぶ
    /// </summary>
    /// <returns></returns>
    private IEnumerator IMagicCircleTweenFinish()
    {
        //火Onの時
        yield return TextWindowShow("ステージ2", "ろうそく火有り");

        EventLock(ToolBarType.All, false);
    }
    #endregion

    #region// 答え合わせの方法

    /// <summary>
    /// 石の枠を押した時のイベント
    /// </summary>
    public void OnUpStoneInput()
    {
        GetUpScreen.Show("入力装置");
    }

    /// <summary>
    /// 答えを合わせるメソッド。全ての石を押した時に呼ばれる。
    /// </summary>
    /// <param name="pushedkey">押された石の順番</param>
    private void AnswerCheck(List<string> pushedkey)
    {
        //クリア
        if (pushedkey.ListEqual(answer))
        {
            // Locks everything; StoneInputEventEnd unlocks it after the stone animation.
            EventLock(ToolBarType.All, true);
            //入力装置を光らせる
            input.IsAnswer = true;

            //0.5秒後に
            CoroutineCommon.Wait(0.5f, () =>
            {
                //上の画面を全て閉じて
                GetUpScreen.AllClose(false);
                //石アニメーション
                GetObjStoneInput.EventStart();
            });
        }
        else//不正解
        {
            // On a wrong order the device is told all stones were pushed. IErr then calls Err only
            // after the "不正解" text has closed.
            input.AllPushed();
            StartCoroutine(IErr());
        }
    }

    /// <summary>
    /// 間違った時のイベント
    /// </summary>
    /// <returns></returns>
    private IEnumerator IErr()
    {
        yield return TextWindowShow("共通", "不正解");
        input.Err();
    }

    private void StoneInputEventEnd()
    {
        // Lighting the door fire here lets the EscapeDoorOpen override pass straight away.
        IsCleared = true;
        GetBgEffect.IsDoorFire = true;
        EventLock(ToolBarType.All, false);
    }
    #endregion//答え合わせの方法
}
