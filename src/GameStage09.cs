/*
 * Runs stage 9, where the player has to reach the gem under the ice. IInit looks up the scene
 * objects, hooks the ice-fade, gem-move and stone-input tweens to their callbacks, and adds a text
 * window to each item close-up. The bow and the arrow are combined, and the red book sets the
 * result on fire. A flaming shot at the ice fades it; IceTweenFinish then starts the gem's move,
 * and GemTweenFinish makes the gem clickable and unlocks input. Setting the gem into the input
 * device starts the stone input event, whose end sets IsCleared and the door fire that
 * EscapeDoorOpen waits for.
 */
using EscapeSystem;
using EscapeSystem.ObjReference;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// ステージ9 ゲームマネージャー
/// </summary>
public class GameStage09: BaseGameManager
{
    /// <summary>
    /// Gem shown inside the input-device close-up once OnSetGem places it.
    /// </summary>
    IObjEvent upstonegem;
    IObjEvent itembow, itemarrow, itembook;
    IObjEvent bgbow, fireeffect;
    IObjEvent bgice, bggem;
    /// <summary>
    /// Both fade fields are read from the ice object; tweenerice's finish drives IceTweenFinish.
    /// </summary>
    TweenAlpha tweenerice,tweenericegem;
    /// <summary>
    /// posice is the ice's own position tween, stopped when the ice is shot; tweennergem moves the
    /// gem out from where the ice was.
    /// </summary>
    TweenPosition posice,tweennergem;

    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());

        // StoneInputEventEnd runs when the stone input tween finishes, and it is the only place
        // here that sets IsCleared and the door fire.
        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);
        GetAmbienteLight.SetLightColor("暁");
        GetAmbienteLight.AddColorSaturation(-0.15f);

        //アップオブジェクトの取得
        upstonegem = GetUpScreen.GetUpObjEvent("入力装置", "ジェム");
        itembow = GetUpScreen.GetUpObjEvent("壁","弓");
        itemarrow = GetUpScreen.GetUpObjEvent("草", "矢");
        itembook = GetUpScreen.GetUpObjEvent("樽", "本");
        fireeffect = GetUpScreen.GetUpObjEvent("弓矢(アイテム)", "炎");
        bgice = GetBgObj.GetBgObjEvent("野原", "氷");
        tweenerice = bgice.GetObjComponent<TweenAlpha>();
        // When the ice fade ends, IceTweenFinish hides the ice and starts the gem's move.
        tweenerice.SetOnFinished(IceTweenFinish);
        tweenericegem = bgice.GetObjComponent<TweenAlpha>();
        posice = bgice.GetObjComponent<TweenPosition>();
        bggem = GetBgObj.GetBgObjEvent("野原", "ジェム");
        tweennergem = bggem.GetObjComponent<TweenPosition>();
        // When the gem's move ends, GemTweenFinish makes the gem clickable and unlocks input.
        tweennergem.SetOnFinished(GemTweenFinish);

        bgbow = GetBgObj.GetBgObjEvent("荒野", "弓");

        //アップオブジェクトのShowイベントに処理を入れる
        GetUpScreen.GetUpObj("弓(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ9", "弓");
        });

        GetUpScreen.GetUpObj("矢(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ9", "矢");
        });

        GetUpScreen.GetUpObj("弓矢(アイテム)").AddShowEvent(() =>
        {
            // Picks the text from the fire effect's state, so the close-up describes a flaming or
            // a plain bow and arrow.
            TextWindowShow("ステージ9", fireeffect.IsActive ? "弓矢_炎" : "弓矢_通常");
        });

        GetUpScreen.GetUpObj("赤の魔術書(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ9", "炎の書");
        });

        GetUpScreen.GetUpObj("ジェム(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ9", "宝石");
        });
    }


    protected override IEnumerator IFadeEnd()
    {
        yield return StartCoroutine(base.IFadeEnd());
    }


    /// <summary>
    /// Opens the door only after StoneInputEventEnd has lit the door fire. isfirst is not passed
    /// on, so the base call uses its own default.
    /// </summary>
    protected override void EscapeDoorOpen(bool isfirst = true)
    {
        if (!GetBgEffect.IsDoorFire)
        {
            return;
        }

        base.EscapeDoorOpen();
    }



    //--- ギミックイベント ---

    /// <summary>
    /// ジェムを入力装置にセット
    /// </summary>
    public void OnSetGem()
    {
        // Returns early unless the session flag for the gem item is true; nothing is consumed in
        // that case.
        if (!Session.GetBoolean("ジェム(アイテム)", false))
            return;


        GetItem.ItemUsed("ジェム(アイテム)");

        upstonegem.IsActive = true;

        // Input stays locked until StoneInputEventEnd unlocks it at the end of the stone input
        // event.
        EventLock(ToolBarType.All, true);

        // After 0.5 s, closes every close-up and then starts the stone input event, whose finish
        // calls StoneInputEventEnd.
        CoroutineCommon.Wait(0.5f, () =>
        {

            //UIを全て閉じる
            GetUpScreen.AllClose(false);

            //入力イベント発生
            GetObjStoneInput.EventStart();
        });
    }

    //入力装置イベントが終了した時に呼ばれる関数
    void StoneInputEventEnd()
    {
        //クリア用フラグをオンにする
        IsCleared = true;

        //扉の炎を表示する
        GetBgEffect.IsDoorFire = true;



        //全体クリック可能にする
        EventLock(ToolBarType.All, false);
    }

    /// <summary>
    /// 弓をGET
    /// </summary>
    public void OnGetBow()
    {
        // Hides the bow both in the close-up and in the background, so neither view can offer it
        // again.
        itembow.IsActive = false;
        bgbow.IsActive = false;

        ItemGet("item_09_bow", "弓(アイテム)");
    }

    /// <summary>
    /// 矢をGET
    /// </summary>
    public void OnGetArrow()
    {
        itemarrow.IsActive = false;

        ItemGet("item_09_arrow", "矢(アイテム)");
    }

    /// <summary>
    /// 弓と矢をくっつけて弓矢にする
    /// </summary>
    public void OnCombinationBowArrow()
    {
        // Needs both items in the inventory tags; if either is missing, nothing is used up.
        if (!GetItem.ItemTags.Contains("弓(アイテム)") || !GetItem.ItemTags.Contains("矢(アイテム)"))
            return;


        GetItem.ItemUsed("弓(アイテム)");
        GetItem.ItemUsed("矢(アイテム)");

        ItemGet("item_09_bow_arrow_01", "弓矢(アイテム)");

        GetUpScreen.Show("弓矢(アイテム)");

        // Removes the close-ups of the two separate items, because both have just been consumed.
        GetUpScreen.RemoveUpObj("弓(アイテム)", "矢(アイテム)");
    }

    #region 魔術書

    /// <summary>
    /// 弓矢に火をつける
    /// </summary>
    public void OnBowArrow()
    {
    
        // Using the red book on the bow and arrow lights it. OnBook and OnBookPage handle the
        // opposite order, with the bow and arrow used on the book.
        if (!Session.GetBoolean("赤の魔術書(アイテム)", false))
            return;


        FireMagic();
    }


    /// <summary>
    /// 魔法発動
    /// </summary>
    void FireMagic()
    {
        // Shared by OnBowArrow, OnBook and OnBookPage, so the same result follows whichever way
        // the book and the bow and arrow meet.
        AudioController.Play("炎");
        //赤の魔術書を消費
        GetItem.ItemUsed("赤の魔術書(アイテム)");
        //弓矢を炎の状態にする
        GetItem.ItemTexChange("item_09_bow_arrow_02", "弓矢(アイテム)");
        // OnIce and the bow-and-arrow show event both test this flag to tell a flaming bow and
        // arrow from a plain one.
        fireeffect.IsActive = true;
        //アップスクリーンを戻す
        GetUpScreen.Show("弓矢(アイテム)");
        //魔術書削除
        GetUpScreen.RemoveUpObj("赤の魔術書(アイテム)");
        //テキストウインドウを表示する
        TextWindowShow("ステージ9", "弓矢_炎");
    }

    /// <summary>
    /// 本をGET
    /// </summary>
    public void OnGetBook()
    {
        itembook.IsActive = false;

        ItemGet("item_04_book_c", "赤の魔術書(アイテム)");
    }

    /// <summary>
    /// 赤の魔術書の表紙をタップ
    /// </summary>
    public void OnBook()
    {


        // Without the bow-and-arrow flag, tapping the cover just opens the book's first page; with
        // it, tapping lights the bow and arrow.
        if (!Session.GetBoolean("弓矢(アイテム)",false))
        {
            //SE
            AudioController.Play("st_04_08_09_16_25_本を開く");
            //1P目表示
            GetUpScreen.Show("赤の魔術書の中");
            //テキストウインドウを表示する
            TextWindowShow("ステージ9", "1ページ");

        }
        else
        {
            FireMagic();
        }
    }

    /// <summary>
    /// 中のページをタップ
    /// </summary>
    public void OnBookPage()
    {

        if (!Session.GetBoolean("弓矢(アイテム)", false))
            return;


        FireMagic();
    }

    #endregion


    /// <summary>
    /// 氷をタップ
    /// </summary>
    public void OnIce()
    {
        // Four cases: with no fire and no bow and arrow, the floating-ice text shows. With a plain
        // bow and arrow, a shot sound and a message play and nothing is used up. With fire but no
        // bow-and-arrow flag, the floating-ice text shows. With both, the bow and arrow is
        // consumed and the ice fades.
        if (!fireeffect.IsActive )
        {
            if (!Session.GetBoolean("弓矢(アイテム)", false))
            {
                TextWindowShow("ステージ9", "浮いた氷");
            }
            else
            {
                AudioController.Play("st_09_矢を放つ");
                TextWindowShow("ステージ9", "通常の弓矢で氷を打った時");
            }

            return;
        }

        if (!Session.GetBoolean("弓矢(アイテム)", false))
        {

            TextWindowShow("ステージ9", "浮いた氷");
            return;

        }

        //SE
        AudioController.Play("炎");

        //火矢を消費
        GetItem.ItemUsed("弓矢(アイテム)");

        //クリック不可
        EventLock(ToolBarType.All, true);

        // Starts the ice fade, whose finish hands over to IceTweenFinish.
        tweenerice.Play();
        tweenericegem.Play();
        // Stopping the ice's position tween freezes the ice, so the position read next is where it
        // stopped.
        posice.enabled = false;
        //宝石の位置を取得＆表示
        tweennergem.from = tweenerice.transform.localPosition;
        bggem.GetTransform.localPosition = tweennergem.from;
        bggem.IsActive = true;

    }

    /// <summary>
    /// Runs only after the ice fade, so the gem starts moving just as the ice is hidden.
    /// </summary>
    void IceTweenFinish()
    {
        //氷消す
        bgice.IsActive = false;

        //宝石移動開始
        tweennergem.Play();

    }

    /// <summary>
    /// The gem's collider is enabled only after it has finished moving, so it cannot be taken
    /// mid-move. The input unlock goes through CoroutineCommon.Wait instead of running at once.
    /// </summary>
    void GemTweenFinish()
    {

        bggem.IsColl = true;

        CoroutineCommon.Wait(() =>
        {
            //クリック可能にする
            EventLock(UI.ToolBarType.All, false);
        });
    }

    /// <summary>
    /// 宝石をGET
    /// </summary>
    public void OnGetGem()
    {
        // Hides the background gem so it cannot be collected twice.
        bggem.IsActive = false;

        ItemGet("item_06_gem", "ジェム(アイテム)");

        //宝石表示
        GetUpScreen.Show("ジェム(アイテム)");
    }


}
