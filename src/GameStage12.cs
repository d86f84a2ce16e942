/*
 * Runs stage 12, where a weighted bag hung on a pulley frees a gem. The rock and the jute bag
 * combine into a rock-filled bag. A rope tap while holding it consumes the bag, shows it on the
 * rope and, after 0.5 s, plays the pulley animation. When that animation ends, RopeAnimaFinish
 * makes the gem clickable and unlocks input. Setting the gem into the input device starts the
 * stone input event, whose end sets IsCleared and the door fire that EscapeDoorOpen waits for.
 */
using EscapeSystem;
using EscapeSystem.ObjReference;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステージ12 ゲームマネージャー
/// </summary>
public class GameStage12 : BaseGameManager
{
    /// <summary>
    /// Gem shown inside the input-device close-up once OnSetGem places it.
    /// </summary>
    IObjEvent upstonegem;
    /// <summary>
    /// Pulley scene object; RopeAnimaFinish runs when its animation ends.
    /// </summary>
    Pulley pulley;

    IObjEvent itemrock;
    IObjEvent itemjutebag;
    IObjEvent itemgem;
    /// <summary>
    /// Bag shown hanging on the rope; once active, it also blocks further rope taps.
    /// </summary>
    IObjEvent rope_jutebag;
 
    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());

        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);
        GetAmbienteLight.SetLightColor("暁");
        GetAmbienteLight.AddColorSaturation(-0.3f);
        //アップオブジェクトの取得

        upstonegem = GetUpScreen.GetUpObjEvent("入力装置", "ジェム");

        pulley = GetObjReference.GetReference<Pulley>();
        pulley.OnFinishEvent = RopeAnimaFinish;
        // Sends rope taps to OnRope.
        GetCommonMethod.SetEvent("ロープ", OnRope);

        itemrock = GetUpScreen.GetUpObjEvent("フクロウ", "岩");
        itemjutebag = GetUpScreen.GetUpObjEvent("草", "麻袋");
        itemgem = GetUpScreen.GetUpObjEvent("滑車", "ジェム");
        rope_jutebag = GetUpScreen.GetUpObjEvent("滑車", "麻袋");

        //アップオブジェクトのShowイベントに処理を入れる
        GetUpScreen.GetUpObj("ジェム(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ12", "宝石");
        });

        GetUpScreen.GetUpObj("岩(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ12", "石");
        });

        GetUpScreen.GetUpObj("麻袋(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ12", "袋");
        });

        GetUpScreen.GetUpObj("岩入り麻袋(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ12", "袋_石_結合");
        });

    }


    protected override IEnumerator IFadeEnd()
    {
        yield return StartCoroutine(base.IFadeEnd());
    }

    /// <summary>
    /// Opens the door only after StoneInputEventEnd has lit the door fire.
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
        // Returns early unless the session flag for the gem item is true.
        if (!Session.GetBoolean("ジェム(アイテム)", false))
            return;


        GetItem.ItemUsed("ジェム(アイテム)");

        upstonegem.IsActive = true;

        EventLock(UI.ToolBarType.All, true);

        // After 0.5 s, closes every close-up and starts the stone input event, whose finish calls
        // StoneInputEventEnd.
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
        EventLock(UI.ToolBarType.All, false);
    }

    /// <summary>
    /// 石をGET
    /// </summary>
    public void OnGetRock()
    {
        itemrock.IsActive = false;

        ItemGet("item_10_rock", "岩(アイテム)");

        //岩表示
        GetUpScreen.Show("岩(アイテム)");
    }

    /// <summary>
    /// 麻袋をGET
    /// </summary>
    public void OnGetJuteBag()
    {
        itemjutebag.IsActive = false;

        ItemGet("item_12_bag_01", "麻袋(アイテム)");

        //麻袋(表示)
        GetUpScreen.Show("麻袋(アイテム)");
    }

    /// <summary>
    /// 石を麻袋にセット
    /// </summary>
    public void OnJuteBag()
    {
        // Needs both the rock and the bag in the inventory tags; otherwise nothing is used up.
        if (!GetItem.ItemTags.Contains("岩(アイテム)")||!GetItem.ItemTags.Contains("麻袋(アイテム)"))
            return;


        GetItem.ItemUsed("岩(アイテム)","麻袋(アイテム)");

        ItemGet("item_12_bag_02", "岩入り麻袋(アイテム)");

        //麻袋(表示)
        GetUpScreen.Show("岩入り麻袋(アイテム)");
        // Removes the close-ups of the two consumed items.
        GetUpScreen.RemoveUpObj("岩(アイテム)", "麻袋(アイテム)");
    }

    /// <summary>
    /// ジェムをGET
    /// </summary>
    public void OnGetGem()
    {
        // Hides the gem in the pulley close-up so it cannot be collected twice.
        itemgem.IsActive = false;

        ItemGet("item_06_gem", "ジェム(アイテム)");

       //宝石(表示)
        GetUpScreen.Show("ジェム(アイテム)");

    }



    /// <summary>
    /// ロープに麻袋をセット
    /// </summary>
    void OnRope()
    {

        // Once the bag hangs on the rope, later taps do nothing, so the pulley cannot be started
        // twice.
        if (rope_jutebag.IsActive)
        {
            return;
        }

        // Without the rock-filled bag, only a hint text shows and nothing changes.
        if (!Session.GetBoolean("岩入り麻袋(アイテム)", false))
        {
            TextWindowShow("ステージ12", "おもし付ける前の滑車");
            return;
        }

        // Closes any open text window before the pulley sequence starts.
        GetUIManager.GetTextWindow.OnClose();

        //クリック不可
        EventLock(UI.ToolBarType.All, true);
        //岩入り麻袋消費
        GetItem.ItemUsed("岩入り麻袋(アイテム)");
        //ロープ位置の麻袋表示
        rope_jutebag.IsActive = true;
     
        // Starts the pulley animation after 0.5 s, once the hanging bag is visible.
        CoroutineCommon.Wait(0.5f, () =>
        {
            pulley.OnRope();
        });
    }

    /// <summary>
    /// 滑車アニメ終了
    /// </summary>
    void RopeAnimaFinish()
    {

        // The gem can be taken only after the pulley animation ends; the input unlock then goes
        // through CoroutineCommon.Wait.
        itemgem.IsColl = true;

        CoroutineCommon.Wait(() =>
        {
            //クリック可能にする
            EventLock(UI.ToolBarType.All, false);
        });
    }
}
