/*
 * Stage 1 is a gem puzzle. The player picks up a gem from the "空の門" background and places it in
 * the socket on the mural up screen, which plays the mouth tween. When that tween finishes, a text
 * is shown, and once it closes the stage is marked cleared and input is unlocked. The door fire is
 * lit afterwards by the base BgMovedEvent on a move to "空の門".
 */
using EscapeSystem;
using EscapeSystem.ObjReference;
using System.Collections;
using UI;
using UnityEngine;

public class GameStage01 : BaseGameManager
{
    //背景
    private IObjEvent itemgem;
    //アップ
    private IObjEvent dragoneye;
    private TweenPosition dragonmouth;
    private UpObj upgem;

    #region// イベント関連
    /// <summary>
    /// 一回しか実行しない初期化
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator IInit()
    {
        // The base setup must finish first so that every manager used by the lookups below exists.
        yield return StartCoroutine(base.IInit());

        itemgem = GetBgObj.GetBgObjEvent("空の門", "ジェム");

        dragoneye = GetUpScreen.GetUpObjEvent("壁画", "眼");

        dragonmouth = GetUpScreen.GetUpObjComponent<TweenPosition>("壁画", "口");

        //口が動き終わったらテキストを出す
        dragonmouth.SetOnFinished(TweenFnished);

        upgem = GetUpScreen.GetUpObj("ジェム(アイテム)");

        // Each time the gem item's up screen opens, its text is shown.
        upgem.AddShowEvent(GemTextShow);

        //壁画クリック
        var event_wall = GetObjReference.GetReference<Mural>();
        // A mural click shows a text chosen by whether the eye object is active.
        event_wall.OnShow = WallTextShow;

        GetAmbienteLight.SetLightColor("夜");
    }

    /// <summary>
    /// イベントの最後にフェードする前の処理
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator IFadeEnd()
    {
        yield return StartCoroutine(base.IFadeEnd());
    }
    #endregion// イベント関連

    #region// ヘルパー

    /// <summary>
    /// 脱出ドアを押したときの処理
    /// </summary>
    protected override void EscapeDoorOpen(bool isfirst = true)
    {
        //扉の炎が点いていなければ開けない
        if (!GetBgEffect.IsDoorFire)
        {
            return;
        }

        // Only reached once the door fire is lit, which needs IsCleared and a move to "空の門".
        base.EscapeDoorOpen();
    }
    #endregion// ヘルパー



    #region // クリックイベント関連
    /// <summary>
    /// 宝石クリックイベント
    /// </summary>
    public void OnGetGem()
    {
        itemgem.IsActive = false;
        GetItem.ItemGet("item_01_gem", "ジェム(アイテム)", true);
        GetUpScreen.Show("ジェム(アイテム)");
    }

    /// <summary>
    /// 杖のくぼみのクリックイベント
    /// </summary>
    public void OnSetGem()
    {
        // Checks the Session flag stored under the gem's up tag; without it the click does
        // nothing.
        if (Session.GetBoolean("ジェム(アイテム)", false) == false)
        {
            return;
        }

        GetUIManager.GetTextWindow.OnClose();
        // Everything stays locked until IDragonEyeText unlocks it after the final text.
        EventLock(ToolBarType.All, true);

        dragoneye.IsActive = false;

        //アイテム使用
        GetItem.ItemUsed("ジェム(アイテム)");

        dragoneye.IsActive = true;
        AudioController.Play("st_01_17_23_25_くち_puzle_lever動く");
        // The mouth tween's finish was hooked in IInit to TweenFnished, which continues the
        // sequence.
        dragonmouth.Play();
        //壁画イベント：宝石をはめ込む
    }
    #endregion//クリックイベント関連

    #region// textwindow表示メソッド
    /// <summary>
    /// 壁画クリックイベント
    /// </summary>
    private void WallTextShow()
    {
        // Once the eye is active, the text with both eyes is used instead.
        TextWindowShow("ステージ1", dragoneye.IsActive ? "壁画アップ両目有り" : "壁画アップ");
    }

    /// <summary>
    /// 宝石アップクリックイベント
    /// </summary>
    private void GemTextShow()
    {
        TextWindowShow("ステージ1", "宝石アップ");
    }


    /// <summary>
    /// 口を動かした後のイベント
    /// </summary>
    private void TweenFnished()
    {
        StartCoroutine(IDragonEyeText());
    }

    /// <summary>
    ///口が動いたあとにtextwindowを表示する
    /// </summary>
    /// <returns></returns>
    private IEnumerator IDragonEyeText()
    {
        yield return TextWindowShow("ステージ1", "壁画アップ両目有り");

        // Cleared is set only after the yielded text has closed.
        IsCleared = true;
        EventLock(ToolBarType.All, false);
    }
    #endregion// textwindow表示メソッド
}
