/*
 * Runs stage 18: a shelf knife cuts the rope wound round a barrel, freeing a rope item and the
 * barrel lid, and the barrel holds a hook. Rope and then hook go onto the pulley; pulling the rope
 * through OnRope raises or lowers it, and UpRopeFinish brings up the jute bag once the hook is
 * attached. Cutting the bag with the knife gives the gem, and setting the gem starts the shared
 * stone-input sequence that clears the stage and enables the door. The session flags "フックセット" and
 * "麻袋ゲット" carry the hook and bag steps across pulley cycles.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using EscapeSystem;
using UI;
using EscapeSystem.ObjReference;

public class GameStage18 : BaseGameManager
{
    #region 変数宣言
    private const string STAGE_TAG = "ステージ18";
    private IObjEvent itemgem;
    private IObjEvent itemknif;
    private IObjEvent itemfook;
    private IObjEvent itemjutebag;
    private IObjEvent upstonegem;
    private IObjEvent barrellid;

    private Pulley pulleyrope;

    /// <summary>
    /// Index 0 is the wound rope, index 1 the loose rope left after cutting.
    /// </summary>
    private List<IObjEvent> ropes = new List<IObjEvent>();
    /// <summary>
    /// Index 0 is the rope fitted to the pulley, 1 the hook, 2 the bare pulley.
    /// </summary>
    private List<IObjEvent> pulleyparts = new List<IObjEvent>();
    /// <summary>
    /// Filled from 滑車1..3: index 0 is the no-rope background, and 1 and 2 are the two rope
    /// positions chosen by IsRopeUp.
    /// </summary>
    private List<IObjEvent> bgpulley = new List<IObjEvent>();

    #endregion

    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());
        
        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

        GetAmbienteLight.SetLightColor("暁");    
        GetAmbienteLight.AddColorSaturation(-0.1f);
        for (int i = 1; i <= 3; i++)
            bgpulley.Add(GetBgObj.GetBgObjEvent("遺跡", "滑車" + i));

        upstonegem = GetUpScreen.GetUpObjEvent("入力装置", "ジェム");
        barrellid = GetUpScreen.GetUpObjEvent("樽", "蓋");
        ropes.Add(GetUpScreen.GetUpObjEvent("樽", "巻き付きロープ"));
        ropes.Add(GetUpScreen.GetUpObjEvent("樽", "ロープ"));
        itemknif = GetUpScreen.GetUpObjEvent("空家前の棚", "ナイフ");
        itemfook = GetUpScreen.GetUpObjEvent("樽の中", "フック");
        pulleyparts.Add(GetUpScreen.GetUpObjEvent("滑車", "ロープセット"));
        pulleyparts.Add(GetUpScreen.GetUpObjEvent("滑車", "フック"));
        pulleyparts.Add(GetUpScreen.GetUpObjEvent("滑車", "本体"));
        itemjutebag = GetUpScreen.GetUpObjEvent("滑車", "麻袋");
        pulleyrope = GetObjReference.GetReference<Pulley>();
        pulleyrope.OnFinishEvent = UpRopeFinish;
        pulleyrope.OnShow = OnPulley;

        GetCommonMethod.SetEvent("ロープ", OnRope);

        #region テキスト表示
        GetUpScreen.GetUpObj("ナイフ(アイテム)").AddShowEvent(()=>
        {
            TextWindowShow(STAGE_TAG, "ナイフ");
        });

        GetUpScreen.GetUpObj("フック(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow(STAGE_TAG, "アーム");
        });

        GetUpScreen.GetUpObj("ロープ(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow(STAGE_TAG, "ロープ");
        });

        GetUpScreen.GetUpObj("ジェム(アイテム)").AddShowEvent(() =>
        {
            // Uses the ステージ8 text group rather than STAGE_TAG.
            TextWindowShow("ステージ8", "宝石");
        });
        #endregion
    }

    protected override IEnumerator IFadeEnd()
    {
        yield return StartCoroutine(base.IFadeEnd());
        // Input stays locked during the opening text.
        EventLock(ToolBarType.All, true);
        yield return TextWindowShow(STAGE_TAG, "開始イベント");
        yield return null;
        EventLock(ToolBarType.All, false);
    }

    protected override void EscapeDoorOpen(bool isfirst = true)
    {
        if (!GetBgEffect.IsDoorFire) return;

        base.EscapeDoorOpen();

    }

    #region 入力する
    public void OnSetGem()
    {
        if (!Session.GetBoolean("ジェム(アイテム)")) return;
        GetItem.ItemUsed("ジェム(アイテム)");


        upstonegem.IsActive = true;
        EventLock(ToolBarType.All, true);
        CoroutineCommon.Wait(0.5f, () =>
        {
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
    #endregion

    #region　宝石を取る
    public void OnGetGem()
    {
        if (!Session.GetBoolean("ナイフ(アイテム)"))
        {
            TextWindowShow(STAGE_TAG, "袋");
            return;
        }

        AudioController.Play("st_11_18_23_ナイフ");

        // The knife and the jute bag are both consumed for the gem.
        GetItem.ItemUsed("ナイフ(アイテム)","麻袋(アイテム)");
        ItemGet("item_06_gem", "ジェム(アイテム)");
        GetUpScreen.SelectShow("ジェム(アイテム)");
    }
    #endregion
    #region 巻き付きロープを調べる
    public void OnBarrelRope()
    {
        // Without the knife this does nothing.
        if (!Session.GetBoolean("ナイフ(アイテム)")) return;
        ropes[0].IsActive = false;
        ropes[1].IsActive = true;
        barrellid.IsActive = true;

        AudioController.Play("st_11_18_23_ナイフ");

        GetItem.ItemUsedToFrame("ナイフ(アイテム)");
    }
    #endregion
    #region ロープを取る
    public void OnGetRope()
    {
        ropes[1].IsActive = false;
        GetItem.ItemGet("item_18_rope", "ロープ(アイテム)", true);
        GetUpScreen.Show("ロープ(アイテム)");
    }
    #endregion
    #region 樽の蓋を調べる
    public void OnBarrelLid()
    {
        GetUpScreen.Show("樽の中");
        TextWindowShow(STAGE_TAG, "樽の中");

    }
    #endregion
    #region ナイフを取る
    public void OnGetKnif()
    {
        itemknif.IsActive = false;
        GetItem.ItemGet("item_11_knife","ナイフ(アイテム)",true);
        GetUpScreen.Show("ナイフ(アイテム)");
    }
    #endregion
    #region フックを取る
    public void OnGetFook()
    {
        itemfook.IsActive = false;
        GetItem.ItemGet("item_06_arm", "フック(アイテム)", true);
        GetUpScreen.Show("フック(アイテム)");
    }
    #endregion

    #region 滑車を調べる

    private void OnPulley()
    {
        // An active bgpulley[0] means no rope has been fitted yet.
        if (bgpulley[0].IsActive)
            TextWindowShow(STAGE_TAG, "滑車_ロープ無");
        else
            TextWindowShow("共通", "遺跡の滑車アップ(通常)");
    }

    #region ロープを取り付ける
    public void OnSetRope()
    {
        if (!Session.GetBoolean("ロープ(アイテム)")) return;
        GetUIManager.GetTextWindow.OnClose();
        GetItem.ItemUsed("ロープ(アイテム)");
        // The roped pulley replaces the bare one in both views, and bgpulley[1] becomes the
        // background shown.
        pulleyparts[0].IsActive = true;
        pulleyparts[2].IsActive = false;
        bgpulley[0].IsActive = false;
        bgpulley[1].IsActive = true;
    }
    #endregion
    #region フックを取り付ける
    public void OnSetFook()
    {
        // The hook needs the rope already fitted (pulleyparts[0]) as well as the hook item.
        if (!Session.GetBoolean("フック(アイテム)")|| !pulleyparts[0].IsActive) return;
        // This flag stops UpRopeFinish from making the empty hook slot tappable again.
        Session.SetBoolean("フックセット", true);
        GetItem.ItemUsed("フック(アイテム)");
        pulleyparts[1].IsRender = true;
        pulleyparts[1].IsColl = false;

    }
    #endregion

    private void OnRope()
    {
        // Hook slot and bag are untappable while the rope moves; UpRopeFinish restores them.
        pulleyparts[1].IsColl = false;
        itemjutebag.IsColl = false;
        pulleyrope.OnRope();
        // The background pulley follows the new rope state.
        bgpulley[1].IsActive = pulleyrope.IsRopeUp;
        bgpulley[2].IsActive = !pulleyrope.IsRopeUp;
    }
    private void UpRopeFinish()
    {
        // With the hook shown, each finish brings out the bag until it is picked up; without it,
        // the hook slot turns tappable so OnSetFook can be used.
        if(pulleyparts[1].IsRender)
        {
            if(!Session.GetBoolean("麻袋ゲット"))
            itemjutebag.IsActive = true;
        }
        else
        {
            if(!Session.GetBoolean("フックセット"))
                pulleyparts[1].IsColl = true;
        }
        // The bag is tappable only while it is shown.
        if (itemjutebag.IsActive)
            itemjutebag.IsColl = true;

    }

    #region 麻袋を取得します
    public void OnGetJuteBag()
    {
        // This flag keeps later pulley cycles from showing the bag again.
        Session.SetBoolean("麻袋ゲット", true);
        itemjutebag.IsActive = false;
        GetItem.ItemGet("item_12_bag_02", "麻袋(アイテム)", true);
        GetUpScreen.Show("麻袋(アイテム)");
    }
    #endregion
    #endregion


}
