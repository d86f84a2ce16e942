/*
 * Runs stage 11, which is solved through a key-sequence input device. IInit hands AnswerCheck to
 * the device, which compares the pressed keys with a nine-entry answer. A match locks input,
 * closes the close-ups and starts the stone input event, whose end sets IsCleared and the door
 * fire. Around it sit side steps: a knife cuts the rope, a treasure-chest lid that shows a stone
 * tablet when open, and two snippets that combine into one. IFadeEnd locks input while the opening
 * text plays.
 */
using EscapeSystem;
using EscapeSystem.ObjReference;
using EscapeSystem.StoneInput;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステージ11 ゲームマネージャー
/// </summary>
public class GameStage11 : BaseGameManager
{

    /// <summary>
    /// Key-sequence device that calls AnswerCheck with the keys pressed so far.
    /// </summary>
    UpStoneInputBase input;
    List<string> answers;


    IObjEvent itemknife;

    /// <summary>
    /// Index 0 is the snippet in the owl close-up and index 1 the one in the field;
    /// OnGetSnippetLeft and OnGetSnippetRight rely on this order.
    /// </summary>
    List<IObjEvent> itemsnippets;

    IObjEvent rope;

    IObjEvent itemlithograph;
    TweenPosition lithographpos;

    TreasureChest tbox;

    public GameStage11()
    {
        // The correct sequence of nine key ids. AnswerCheck compares the pressed list with it
        // through ListEqual.
        answers = new List<string>() { "01", "01", "02", "02", "01", "02", "01", "02", "01" };

        itemsnippets = new List<IObjEvent>();

    }


    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());

        //入力装置クラスの取得
        input = GetUpScreen.GetUpObjComponent<UpStoneInputBase>("入力装置", string.Empty);
        //入力装置に答えを判定する関数を設定
        input.Init(AnswerCheck);

        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);
        GetAmbienteLight.SetLightColor("暁");
        GetAmbienteLight.AddColorSaturation(-0.25f);

        itemknife = GetUpScreen.GetUpObjEvent("樽", "ナイフ");
        itemsnippets.Add(GetUpScreen.GetUpObjEvent("フクロウ", "切れ端"));
        itemsnippets.Add(GetBgObj.GetBgObjEvent("野原", "切れ端"));
        rope = GetUpScreen.GetUpObjEvent("宝箱", "ロープ");
        itemlithograph = GetUpScreen.GetUpObjEvent("宝箱", "石版");
        lithographpos = itemlithograph.GetObjComponent<TweenPosition>();
        // Makes the tablet's slide-out tween last 0.2 s.
        lithographpos.duration = 0.2f;

        tbox = GetObjReference.GetReference<TreasureChest>();
        //メソッドイベントクラスに宝箱の蓋のイベントを登録
        GetCommonMethod.SetEvent("宝箱の蓋", OnTreasureChestSwitch);

        //アップオブジェクトのShowイベントに処理を入れる
        GetUpScreen.GetUpObj("ナイフ(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ11", "ナイフ");
        });

        GetUpScreen.GetUpObj("石版(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ11", "石板");
        });

        GetUpScreen.GetUpObj("切れ端左(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ11", "切れ端");
        });


        GetUpScreen.GetUpObj("切れ端右(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ11", "切れ端");
        });

        GetUpScreen.GetUpObj("切れ端(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ11", "切れ端_結合");
        });
    }


    protected override IEnumerator IFadeEnd()
    {
        yield return StartCoroutine(base.IFadeEnd());
        // Locks input while the opening text plays; yielding on the text waits for it, and one
        // more frame passes before unlocking.
        EventLock(UI.ToolBarType.All, true);
        yield return TextWindowShow("ステージ11", "開始イベント");

        yield return null;
        EventLock(UI.ToolBarType.All, false);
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
    /// <summary>
    /// Three outcomes. A full match locks input and starts the stone event after 0.5 s. With no
    /// match and at least nine keys, the error path runs. Otherwise nothing happens and more
    /// presses are awaited: after "01","01","02", the count of 3 is below 9, so input continues.
    /// </summary>
    void AnswerCheck(List<string> pushedkey)
    {
        if (pushedkey.ListEqual(answers))
        {
            EventLock(UI.ToolBarType.All, true);


            CoroutineCommon.Wait(0.5f, () =>
            {
                //UIを全て閉じる
                GetUpScreen.AllClose(false);

                //入力イベント発生
                GetObjStoneInput.EventStart();
            });

        }
        else if(pushedkey.Count>=answers.Count)
        {
            // Tells the device that all keys are used, then shows the error.
            input.AllPushed();
            StartCoroutine(IErr());
        }

      
    }

    IEnumerator IErr()
    {
        // Waits for the wrong-answer text before calling the device's Err.
        yield return TextWindowShow("共通", "不正解");

        input.Err();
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
    /// ナイフをGET
    /// </summary>
    public void OnGetKnife()
    {
        itemknife.IsActive = false;

        ItemGet("item_11_knife", "ナイフ(アイテム)");

        //ナイフ表示
        GetUpScreen.Show("ナイフ(アイテム)");
    }

    /// <summary>
    /// 石版をGET
    /// </summary>
    public void OnGetLithograph()
    {
        itemlithograph.IsActive = false;

        ItemGet("item_11_stone", "石版(アイテム)");

        //石版表示
        GetUpScreen.Show("石版(アイテム)");
    }

    /// <summary>
    /// 切れ端左をGET
    /// </summary>
    public void OnGetSnippetLeft()
    {
        itemsnippets[0].IsActive = false;

        ItemGet("item_11_memo_01", "切れ端左(アイテム)");

        //切れ端左表示
        GetUpScreen.Show("切れ端左(アイテム)");
    }


    /// <summary>
    /// 切れ端右をGET
    /// </summary>
    public void OnGetSnippetRight()
    {
        itemsnippets[1].IsActive = false;

        ItemGet("item_11_memo_02", "切れ端右(アイテム)");

        //切れ端右表示
        GetUpScreen.Show("切れ端右(アイテム)");
    }

    /// <summary>
    /// 切れ端をくっつける
    /// </summary>
    public void OnCombinationSnippet()
    {
        if (!GetItem.ItemTags.Contains("切れ端左(アイテム)") || !GetItem.ItemTags.Contains("切れ端右(アイテム)"))
            return;



        // Consumes both snippet halves in one call, after the check above confirmed that both are
        // held.
        GetItem.ItemUsed("切れ端左(アイテム)", "切れ端右(アイテム)");

        ItemGet("item_11_memo", "切れ端(アイテム)");

        //切れ端表示
        GetUpScreen.Show("切れ端(アイテム)");

        GetUpScreen.RemoveUpObj("切れ端左(アイテム)", "切れ端右(アイテム)");
    }


    /// <summary>
    /// ロープを切る
    /// </summary>
    public void OnRopeCut()
    {
        // Returns early unless the session flag for the knife is true.
        if (!Session.GetBoolean("ナイフ(アイテム)", false))
            return;


        //SE
        AudioController.Play("st_11_18_23_ナイフ");


        GetItem.ItemUsed("ナイフ(アイテム)");

        // Hides the rope; the knife is already used up at this point.
        rope.IsActive = false;


    }

    /// <summary>
    /// 宝箱の扉の開閉イベント
    /// </summary>
    public void OnTreasureChestSwitch()
    {
        // Toggles the chest first, so IsOpen below already reflects the new state.
        tbox.OnTreasureChestSwitch();

        //石版が宝箱に無い場合は何もしない
        if (!itemlithograph.IsActive)
        {
            return;
        }

        //open状態ならば以下の処理
        if (tbox.IsOpen)
        {
            //石版を出現させるアニメーション
            lithographpos.Play();
            // The tablet can be taken only while the chest is open.
            itemlithograph.IsColl = true;
        }
        else
        {
            // Closing the lid returns the tablet to its start and turns its collider off, so it
            // cannot be taken through a closed lid.
            lithographpos.ResetToBeginning();
            itemlithograph.IsColl = false;
        }

    }
}
