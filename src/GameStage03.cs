/*
 * Stage 3 is solved in three parts. Wiping the mural dirt with the cloth hides it, after which the
 * panel can be placed on the mural. Separately, a nine-switch input device reports its switch
 * states, and AnswerCheck compares them with answer. A match closes the up screens and runs the
 * stone animation, whose finish marks the stage cleared and lights the door fire.
 */
using EscapeSystem;
using EscapeSystem.ObjReference;
using EscapeSystem.StoneInput;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class GameStage03 : BaseGameManager
{
    //アップ
    private UpStoneInputSwitch input;

    //答え
    private readonly List<string> answer = new List<string>() { "01", "01", "01", "00", "01", "00", "00", "01", "00" };

    // 壁画の汚れ
    private SpriteRenderer updirt = null;

    // タップした回数
    private int dirt_tapcount = 0;

    /// <summary>
    /// The panel and cloth pickups on the "地面" and "草" up screens, each hidden when taken.
    /// </summary>
    IObjEvent itempanel, itemcloth;
    /// <summary>
    /// The panel on the mural, shown once the panel item has been used there.
    /// </summary>
    IObjEvent uppanel;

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

        // Relies on base.IInit having cached GetObjStoneInput; StoneInputEventEnd runs when its
        // animation finishes.
        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

        GetAmbienteLight.SetLightColor("夜");
        // A slightly brighter night than stage 2, which adds 0.05.
        GetAmbienteLight.AddColorValue(0.075f);

        //汚れ
        updirt = GetUpScreen.GetUpObjComponent<SpriteRenderer>("壁画", "汚れ");

        uppanel = GetUpScreen.GetUpObjEvent("壁画", "パネル");



        itempanel = GetUpScreen.GetUpObjEvent("地面", "パネル");
        itemcloth = GetUpScreen.GetUpObjEvent("草", "布巾");

        //壁画クリック
        Mural mural_event = GetObjReference.GetReference<Mural>();
        // The mural text depends on whether the dirt is still active.
        mural_event.OnShow = MuralTextShow;

        var uppaneltext = GetUpScreen.GetUpObj("パネル(アイテム)");
        // The panel and cloth item up screens each show their own text whenever they open.
        uppaneltext.SetShowEvent(PanelTextShow);
        var updishclothtext = GetUpScreen.GetUpObj("布巾(アイテム)");
        updishclothtext.SetShowEvent(ClothTextShow);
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

    #region// textwindow表示メソッド
    /// <summary>
    /// 答えを合わせるメソッド。全ての石を押した時に呼ばれる。
    /// </summary>
    /// <param name="pushedkey">押されたスイッチの状態</param>
    private void AnswerCheck(List<string> pushedkey)
    {
        //クリア
        if (pushedkey.ListEqual(answer))
        {
            // This is the same success path as stage 2: lock, light the device, then after 0.5 s
            // close the ups and start the stone animation.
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

    private void StoneInputEventEnd()
    {
        // These three steps undo the lock set in AnswerCheck and let the door open.
        IsCleared = true;
        GetBgEffect.IsDoorFire = true;
        EventLock(ToolBarType.All, false);
    }

    /// <summary>
    /// ムラル(壁画)クリック時のイベント
    /// </summary>
    private void MuralTextShow()
    {
        // The dirt object's active state selects the text, so the text changes as soon as the
        // third wipe hides it.
        if (updirt.gameObject.activeSelf)
        {
            TextWindowShow("ステージ3", "汚れた壁画");
        }
        else
        {
            TextWindowShow("ステージ3", "綺麗な壁画");
        }
    }
    #endregion// textwindow表示メソッド

    #region// クリックイベント

    /// <summary>
    /// パネルクリック
    /// </summary>
    private void PanelTextShow()
    {
        TextWindowShow("ステージ3", "パネル");
    }
    /// <summary>
    /// 布巾クリック  
    /// </summary>
    private void ClothTextShow()
    {
        TextWindowShow("ステージ3", "布巾");
    }

    /// <summary>
    /// パネルクリック
    /// </summary>
    public void OnGetPanel()
    {
        // Hides the pickup, adds the item and opens its up screen.
        itempanel.IsActive = false;

        GetItem.ItemGet("item_03_pane", "パネル(アイテム)", true);

        GetUpScreen.Show("パネル(アイテム)");
    }

    /// <summary>
    /// 布巾クリック
    /// </summary>
    public void OnGetDishcloth()
    {
        itemcloth.IsActive = false;

        GetItem.ItemGet("item_03_dishcloth", "布巾(アイテム)", true);

        GetUpScreen.Show("布巾(アイテム)");
    }

    /// <summary>
    /// 壁画クリック
    /// </summary>
    public void OnBirdMural()
    {
        // While the dirt is active a click wipes; after that the same click places the panel.
        if (updirt.gameObject.activeSelf)
        {
            //綺麗になるイベント
            if (Session.GetBoolean("布巾(アイテム)", false) == false)
            {
                // Returns before counting, so only taps made while holding the cloth count toward
                // the three.
                return;
            }
            //アイテムを使って綺麗にする音だしたり
            AudioController.Play("st_03_布巾拭く");
            dirt_tapcount++;
            // Each counted tap lowers the alpha by a third. Starting from 1, the alpha goes to
            // about 0.667, 0.333 and then 0.
            updirt.SetColor(updirt.color.a - 0.333333333333f);
            // The third counted tap uses the cloth and hides the dirt, whatever alpha remains.
            if (dirt_tapcount >= 3)
            {
                GetItem.ItemUsed("布巾(アイテム)");
                updirt.SetActive(false);
                TextWindowShow("ステージ3", "綺麗な壁画");
            }
        }
        else
        {
            //パネルイベント
            //壁画の周りから出すイベントにする
            if (Session.GetBoolean("パネル(アイテム)", false) == false)
            {
                // The panel branch does nothing unless the Session flag under the panel's up tag
                // is set.
                return;
            }
            GetItem.ItemUsed("パネル(アイテム)");

            // Using the panel shows it on the mural.
            uppanel.IsActive = true;
        }
    }
    #endregion// クリックイベント
}
