/*
 * Stage 4 pairs a frozen door with a locked chest. The correct switch states set the "炎" Session
 * flag, close the up screens and play the stone animation. That animation's end plays the fire
 * particle, whose finish starts the ice fade and the steam. When the ice becomes transparent, the
 * stage is cleared, the door fire is lit, and after a CoroutineCommon.Wait the steam stops and
 * input is unlocked. In the chest, the key removes the lock, clicks toggle the lid, and an open
 * lid slides out the grimoire. Taking the grimoire grants three books and removes the chest up
 * screen.
 */
using EscapeSystem;
using EscapeSystem.ObjReference;
using EscapeSystem.StoneInput;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class GameStage04 : BaseGameManager
{
    //答え
    private readonly List<string> answer = new List<string>() { "01", "00", "00", "01", "00", "00", "00", "00", "01" };
    /// <summary>
    /// These three references are assigned through the inspector rather than looked up in IInit.
    /// </summary>
    [SerializeField]
    private TweenAlpha tweenerice;
    [SerializeField]
    private ParticleFinishEvent fire;
    [SerializeField]
    private ParticleSystem steam;

    //アップ
    private UpStoneInputSwitch input;

    IObjEvent itemkey;
    IObjEvent itemgimoire;
    TweenPosition tweenergimoire;
    IObjEvent chestlock;

    /// <summary>
    /// The lid is open while index 1 is active; ChestClose restores index 0.
    /// </summary>
    List<IObjEvent> chestlids = new List<IObjEvent>();

    #region// イベント関連
    /// <summary>
    /// 一回しか実行しない初期化
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());

        //スイッチ入力装置取る
        input = GetUpScreen.GetUpObjComponent<UpStoneInputSwitch>("入力装置", string.Empty);
        //入力装置のメソッド登録
        input.Init(AnswerCheck);

        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);


        GetAmbienteLight.SetLightColor("夜");
        GetAmbienteLight.AddColorValue(0.1f);

        itemkey = GetUpScreen.GetUpObjEvent("樽", "鍵");

        var upkey = GetUpScreen.GetUpObj("宝箱の鍵(アイテム)");
        upkey.SetShowEvent(() =>
        {
            TextWindowShow("ステージ4", "鍵");
        });

        var upgreenbook = GetUpScreen.GetUpObj("緑の魔術書(アイテム)");
        upgreenbook.SetShowEvent(GreenGrimoireTextShow);

        var upredbook = GetUpScreen.GetUpObj("赤の魔術書(アイテム)");
        upredbook.SetShowEvent(RedGrimoireTextShow);

        var upyellowbook = GetUpScreen.GetUpObj("黃の魔術書(アイテム)");
        upyellowbook.SetShowEvent(YellowGrimoireTextShow);

        itemgimoire = GetUpScreen.GetUpObjEvent("St04_宝箱", "魔道書");
        // The book's slide tween; it is played when the lid opens and reset when it closes.
        tweenergimoire = itemgimoire.GetObjComponent<TweenPosition>();

        // The slide lasts 0.2 s.
        tweenergimoire.duration = 0.2f;

        var upchest = GetUpScreen.GetUpObj("St04_宝箱");
        // Closing the chest up screen resets the lid and the book through ChestClose.
        upchest.AddCloseEvent(ChestClose);

        chestlids.Add(upchest.GetUpObjEvent("開ける"));
        chestlids.Add(upchest.GetUpObjEvent("閉める"));

        // When the ice fade finishes, TweenerIceFinish completes the stage.
        tweenerice.SetOnFinished(TweenerIceFinish);

        chestlock = upchest.GetUpObjEvent("錠前");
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
            // With the fire unlit and the "炎" flag still unset, the frozen-door text is shown.
            // Once the flag is set but the ice sequence is still running, the click is ignored
            // silently.
            if (Session.GetBoolean("炎", false) == false)
            {
                TextWindowShow("ステージ4", "凍った扉");
                GetUIManager.ToolBar.IsToolBarActive(ToolBarType.Bottom, false);
            }
            return;
        }

        base.EscapeDoorOpen();
    }
    #endregion// イベント関連

    #region// 答え合わせ
    /// <summary>
    /// 答えを合わせるメソッド。全ての石を押した時に呼ばれる。
    /// </summary>
    /// <param name="pushedkey">押されたスイッチの状態</param>
    private void AnswerCheck(List<string> pushedkey)
    {
        //クリア
        if (pushedkey.ListEqual(answer))
        {
            // Set before the animation starts, so door clicks made during the sequence no longer
            // show the frozen text.
            Session.SetBoolean("炎", true);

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
    }

    /// <summary>
    /// 3Dアニメーション後処理
    /// </summary>
    private void StoneInputEventEnd()
    {
        //Se流す
        AudioController.Play("炎");
        // The particle's end calls FireEffectFinish, which continues the chain.
        fire.Play();
    }

    /// <summary>
    /// 炎が消えた時呼ばれる関数(Particleに直書き)
    /// </summary>
    public void FireEffectFinish()
    {
        tweenerice.Play();
        steam.Play();
    }

    /// <summary>
    /// 氷が溶けきって透明になった時に呼ばれる
    /// </summary>
    public void TweenerIceFinish()
    {
        IsCleared = true;
        GetBgEffect.IsDoorFire = true;

        // The steam is stopped and input unlocked only after the wait, while cleared and the door
        // fire are set at once.
        CoroutineCommon.Wait(() =>
        {
            steam.Stop();
            EventLock(ToolBarType.All, false);
        });
    }

    #endregion// 答え合わせ

    #region// クリックイベント
    /// <summary>
    /// 宝箱の鍵をゲット
    /// </summary>
    public void OnGetKey()
    {
        itemkey.IsActive = false;
        GetItem.ItemGet("item_04_key", "宝箱の鍵(アイテム)", true);
        GetUpScreen.Show("宝箱の鍵(アイテム)");
    }

    public void OnUpChest()
    {
        GetUpScreen.Show("St04_宝箱");
        // The up screen opens either way; the locked text is added only while the lock is on.
        if (chestlock.IsActive == true)
        {
            TextWindowShow("共通", "鍵がかかった物");
        }
    }

    /// <summary>
    /// 宝箱クリック時 
    /// </summary>
    public void OnChestLid()
    {
        // While locked, a click only tries the key. Unlocking uses up the key and returns without
        // opening the lid, so a later click opens it.
        if (chestlock.IsActive == true)
        {
            //アイテム使ってない時
            if (Session.GetBoolean("宝箱の鍵(アイテム)", false) == false)
            {
                //何もしない
                return;
            }

            AudioController.Play("st_13_鍵");
            chestlock.IsActive = false;
            GetItem.ItemUsed("宝箱の鍵(アイテム)");
            //鍵で開けましたのTextShowを出す
            TextWindowShow("共通", "鍵で何かを開けた時");

            return;
        }

        //宝箱のフタイベント
        chestlids[0].IsActive = !chestlids[0].IsActive;
        // Toggling index 0 and setting index 1 to its opposite leaves exactly one lid object
        // active. For example, with index 0 active, it turns off and index 1 turns on, opening the
        // lid.
        chestlids[1].IsActive = !chestlids[0].IsActive;

        //宝箱の蓋が開く時
        if (chestlids[1].IsActive)
        {
            // The book slides out only while its object is still active, that is, before it has
            // been taken.
            if (tweenergimoire.gameObject.activeSelf)
            {
                tweenergimoire.Play();
                // Closing turned the book's collider off; opening makes it takable again.
                itemgimoire.IsColl = true;
            }

            return;
        }
        // The closing path resets the slide and disables the book's collider, unless the book has
        // already been taken.
        if (!tweenergimoire.gameObject.activeSelf) return;

        tweenergimoire.ResetToBeginning();
        itemgimoire.IsColl = false;
    }

    /// <summary>
    /// アップを非表示にするとき呼ばれる
    /// </summary>
    private void ChestClose()
    {
        // Returns the lid to its closed state when the up screen is hidden, so the chest reopens
        // closed.
        if (chestlids[1].IsActive)
        {
            chestlids[0].IsActive = true;
            chestlids[1].IsActive = false;
        }

        if (tweenergimoire.gameObject.activeSelf)
        {
            tweenergimoire.ResetToBeginning();
        }
    }

    //宝箱の中に入っている魔術書をゲット
    public void OnGetGrimoire()
    {
        // Hides the book, grants all three grimoires, shows the group up screen, resets the lid
        // and slide, and then removes the chest up screen.
        itemgimoire.IsActive = false;
        GetItem.ItemGet("item_04_book_a", "黃の魔術書(アイテム)", true);
        GetItem.ItemGet("item_04_book_b", "緑の魔術書(アイテム)", true);
        GetItem.ItemGet("item_04_book_c", "赤の魔術書(アイテム)", true);

        GetUpScreen.Show(false, "3冊の魔術書");
        ChestClose();
        GetUpScreen.RemoveUpObj("St04_宝箱");
    }


    /// <summary>
    /// 緑の本表示
    /// </summary>
    private void GreenGrimoireTextShow()
    {
        TextWindowShow("ステージ4", "緑の本");
    }

    /// <summary>
    /// 赤の本表示
    /// </summary>
    private void RedGrimoireTextShow()
    {
        TextWindowShow("ステージ4", "赤の本");
    }

    /// <summary>
    /// 黄色の本表示
    /// </summary>
    private void YellowGrimoireTextShow()
    {
        TextWindowShow("ステージ4", "黄の本");
    }

    /// <summary>
    /// 緑の本クリック
    /// </summary>
    public void OnUpGreenGrimoire()
    {
        UpGrimoire("緑の魔術書の中");
    }




    /// <summary>
    /// 赤の本クリック
    /// </summary>
    public void OnUpRedGrimoire()
    {
        UpGrimoire("赤の魔術書の中");
    }



    /// <summary>
    /// 黄色の本クリック
    /// </summary>
    public void OnUpYellowGrimoire()
    {
        UpGrimoire("黃の魔術書の中");
    }

    /// <summary>
    /// 魔術書のアップを呼ぶメソッド
    /// </summary>
    private void UpGrimoire(string uptag)
    {
        // All three books go through this method: a sound, the inner page up screen, and a shared
        // text.
        AudioController.Play("st_04_08_09_16_25_本を開く");
        GetUpScreen.Show(false, uptag);
        TextWindowShow("ステージ4", "開いた本(共通)");
    }
    #endregion
}
