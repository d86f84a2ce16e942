/*
 * Runs stage 25. IInit wires up items, fog, the mural, a day/night lever, a key-sequence lock on a
 * stone box and the gem stand, and IFadeEnd plays the opening text under a toolbar lock. The book
 * clears all fogs, the block goes onto the mural, the lever flips isnight and swaps the day and
 * night objects, and the correct key sequence opens the box that holds the gem. Placing the gem
 * starts the stone-input event, which chains through the camera and door tweens into IEndingStart,
 * which records the clear and fades to the ending.
 */
using ActTransmission;
using EscapeSystem;
using EscapeSystem.ObjReference;
using EscapeSystem.StoneInput;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// ステージ25の管理、クリア判定等をするマネージャー。
/// </summary>
public class GameStage25 : BaseGameManager
{
    /// <summary>
    /// The finish callback set in IInit starts the ending.
    /// </summary>
    [SerializeField]
    TweenPosition door;

    /// <summary>
    /// Material alpha is raised to 1 during the ending, starting from the first ripple's color.
    /// </summary>
    [SerializeField]
    List<MeshRenderer> ripples;

    [SerializeField]
    TweenAlpha alphaallfog;

    /// <summary>
    /// The eight per-area fog objects, which OnAllFog disables together.
    /// </summary>
    List<IObjEvent> allfogs = new List<IObjEvent>();

    UpStoneInputBase input;

    /// <summary>
    /// Seven entries. AnswerCheck treats the input as solved when ListEqual matches it against this
    /// list, and as failed once this many keys are pushed without a match.
    /// </summary>
    List<string> answers = new List<string> { "03", "01", "06", "02", "04", "01", "08" };

    IObjEvent itembook;
    IObjEvent itemgem;
    IObjEvent upblock;
    IObjEvent uplever;
    IObjEvent upboxplate;
    IObjEvent upstonegem;

    List<IObjEvent> upmurals = new List<IObjEvent>();
    List<IObjEvent> upboxs = new List<IObjEvent>();
    List<IObjEvent> upoverboxs = new List<IObjEvent>();

    TweenRotation rotalever;

    /// <summary>
    /// Starts true and flips with each lever pull. It selects the lights, the mural and
    /// box-interior objects, and the texts.
    /// </summary>
    bool isnight;

    /// <summary>
    /// Set only after the opening text, so OnAllFog shows no hint before then.
    /// </summary>
    bool isinit;

    TweenPosition bgcamera;

    /// <summary>初期化</summary>
    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());

        door.SetOnFinished(DoorTweenFinish);
        bgcamera = GetCameraCon.GetBgCamera.GetComponent<TweenPosition>();

        input = GetUpScreen.GetUpObjComponent<UpStoneInputBase>("入力装置", string.Empty);
        input.Init(AnswerCheck);
        // The stone input's tween end leads to StoneInputEventEnd, the first step of the escape
        // chain.
        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

        LightInit();
        // LightInit applies the night colors, so isnight starts true to match them.
        isnight = true;

        GetItem.ItemGet("item_24_bricks_land", "ブロックLAND(アイテム)", false);

        alphaallfog.SetOnFinished(AllFogTweenFinish);
        allfogs.Add(GetBgObj.GetBgObjEvent("荒野", "霧"));
        allfogs.Add(GetBgObj.GetBgObjEvent("公園", "霧"));
        allfogs.Add(GetBgObj.GetBgObjEvent("遺跡", "霧"));
        allfogs.Add(GetBgObj.GetBgObjEvent("空の門", "霧"));
        allfogs.Add(GetBgObj.GetBgObjEvent("野原", "霧"));
        allfogs.Add(GetBgObj.GetBgObjEvent("街道", "霧"));
        allfogs.Add(GetBgObj.GetBgObjEvent("街", "霧"));
        allfogs.Add(GetBgObj.GetBgObjEvent("空き家", "霧"));

        itembook = GetBgObj.GetBgObjEvent("野原", "本");
        itemgem = GetUpScreen.GetUpObjEvent("箱の中", "ジェム");
        upblock = GetUpScreen.GetUpObjEvent("壁画", "ブロック");
        uplever = GetUpScreen.GetUpObjEvent("台座", "レバー");
        upboxplate = GetUpScreen.GetUpObjEvent("箱の中", "プレート");
        upstonegem = GetUpScreen.GetUpObjEvent("宝石台", "ジェム");

        upmurals.Add(GetUpScreen.GetUpObjEvent("壁画", "昼"));
        upmurals.Add(GetUpScreen.GetUpObjEvent("壁画", "夜"));

        UpObj upbox = GetUpScreen.GetUpObj("箱");
        // Closing the box up screen leaves only the 開ける element active, which undoes an opened
        // state.
        upbox.SetCloseEvent(() => {
            upboxs.ForEach(element => element.IsActive = element.SearchTag == "開ける");
        });
        upboxs.Add(upbox.GetUpObjEvent("開ける"));
        upboxs.Add(upbox.GetUpObjEvent("閉める"));

        upoverboxs.Add(GetUpScreen.GetUpObjEvent("箱の中", "昼"));
        upoverboxs.Add(GetUpScreen.GetUpObjEvent("箱の中", "夜"));

        rotalever = uplever.GetObjComponent<TweenRotation>();
        rotalever.SetOnFinished(LeverTweenFinish);

        GetCommonMethod.SetEvent("入力装置", () => {
            GetUpScreen.Show("宝石台");
        });

        GetUpScreen.GetUpObj("緑の魔術書(アイテム)").AddShowEvent(() => {
            TextWindowShow("ステージ25", "緑の本");
        });

        GetUpScreen.GetUpObj("ブロックLAND(アイテム)").AddShowEvent(() => {
            TextWindowShow("ステージ24", "レンガ_LAND");
        });

        // Replaces the common mural text: by day the day text; at night the block text once
        // OnSetBlock has activated the block, and the night text otherwise.
        GetObjReference.GetReference<Mural>().OnShow = () => {
            if (!isnight)
            {
                TextWindowShow("ステージ25", "壁画_昼");
            }
            else if (upblock.IsActive)
            {
                TextWindowShow("ステージ25", "ブロックセット");
            }
            else
            {
                TextWindowShow("ステージ25", "壁画_夜");
            }
        };

        GetUpScreen.GetUpObj("ジェム(アイテム)").AddShowEvent(() => {
            TextWindowShow("ステージ25", "宝石");
        });
    }

    /// <summary>フェード終了からでのイベント処理</summary>
    protected override IEnumerator IFadeEnd()
    {
        yield return StartCoroutine(base.IFadeEnd());

        // The toolbar is locked while the opening text runs. isinit is set only afterwards, and it
        // gates OnAllFog's hint.
        EventLock(UI.ToolBarType.All, true);
        yield return TextWindowShow("ステージ25", "開始イベント");
        yield return null;
        EventLock(UI.ToolBarType.All, false);
        isinit = true;
    }

    /// <summary>ゴールの扉を開ける</summary>
    protected override void EscapeDoorOpen(bool isfirst = true)
    {
    }

    public void OnSetGem()
    {
        // Without the gem flag in Session, this returns before locking anything.
        if (!Session.GetBoolean("ジェム(アイテム)", false))
        {
            return;
        }

        EventLock(UI.ToolBarType.All, true);
        upstonegem.IsActive = true;

        // After 0.5 s all up screens close and the stone-input event starts. Its tween end then
        // calls StoneInputEventEnd.
        CoroutineCommon.Wait(0.5f, () => {
            GetUpScreen.AllClose(false);
            GetObjStoneInput.EventStart();
        });
    }

    void StoneInputEventEnd()
    {
        // The background camera tween starts first and the door follows 0.5 s later. The door's
        // finish calls DoorTweenFinish.
        bgcamera.PlayForward();

        CoroutineCommon.Wait(0.5f, () => {
            door.PlayForward();
        });
    }

    void DoorTweenFinish()
    {
        StartCoroutine(IEndingStart());
    }

    IEnumerator IEndingStart()
    {
        // The clear is sent to the server and stored in PlayerPrefs before the visual ending
        // plays.
        PostData clearstage = new PostData("clearstage", 25);
        StartCoroutine(DataTransmission.LogToServer(false, new PostData[] { clearstage }));

        string cleartag = PublicMethod.StringBuild("ステージ25_クリア");
        PlayerPrefs.SetInt(cleartag, 1);

        yield return new WaitForSeconds(0.25f);
        bgcamera.enabled = false;
        yield return new WaitForSeconds(0.25f);

        // diff is measured in real time since this point, so the loop lasts about one second
        // regardless of time scale.
        float starttime = Time.realtimeSinceStartup;
        float diff = Time.realtimeSinceStartup - starttime;
        float interval = 1f;
        Color color = ripples[0].material.color;
        Color colorto = color;
        colorto.a = 1f;

        while (diff <= interval)
        {
            for (int i = 0; i < ripples.Count; i++)
            {
                // color carries over between calls, so each Lerp starts from the previous result.
                // With a starting alpha of 0 and diff/interval of 0.5, the first ripple gets 0.5
                // and the second 0.75 in the same frame.
                color = Color.Lerp(color, colorto, diff / interval);
                ripples[i].material.SetColor("_Color", color);
            }

            yield return null;
            diff = Time.realtimeSinceStartup - starttime;
        }

        yield return new WaitForSeconds(0.25f);
        // IsCleared is set before the fade to the ED scene, which runs with the fade lock on and
        // the loading text hidden.
        IsCleared = true;
        GetBgEffect.IsDoorFire = true;
        yield return new WaitForSeconds(0.25f);
        CameraFade.IsLoadingTextShow = false;
        CameraFade.IsFadeLock = true;
        yield return new WaitForSeconds(0.5f);
        yield return CameraFade.Trans(1f, "ED", 0.1f);
    }

    public void OnGetBook()
    {
        itembook.IsActive = false;
        GetItem.ItemGet("item_04_book_b", "緑の魔術書(アイテム)", true);
        GetUpScreen.Show("緑の魔術書(アイテム)");
    }

    public void OnUpBook()
    {
        AudioController.Play("st_04_08_09_16_25_本を開く");
        GetUpScreen.Show("本の中");
        TextWindowShow("ステージ25", "1ページ");
    }

    public void OnAllFog()
    {
        // Without the book, only a hint is shown, and only once the opening text has finished.
        if (!Session.GetBoolean("緑の魔術書(アイテム)", false))
        {
            if (isinit)
            {
                TextWindowShow("ステージ25", "霧があるとき");
            }
            return;
        }

        GetItem.ItemUsedToFrame("緑の魔術書(アイテム)");
        // All fogs are hidden at once, and then the overlay fades after 0.5 s. Its finish leads to
        // IAllFogTweenFinish, which unlocks the toolbar.
        allfogs.ForEach(allfog => allfog.IsActive = false);
        EventLock(UI.ToolBarType.All, true);

        CoroutineCommon.Wait(0.5f, () => {
            alphaallfog.Play();
        });
    }

    void AllFogTweenFinish()
    {
        StartCoroutine(IAllFogTweenFinish());
    }

    IEnumerator IAllFogTweenFinish()
    {
        yield return new WaitForSeconds(0.5f);
        yield return TextWindowShow("ステージ25", "霧を晴らす");
        yield return null;
        EventLock(UI.ToolBarType.All, false);
        MyExtention.SetActive(alphaallfog, false);
    }

    public void OnSetBlock()
    {
        if (!Session.GetBoolean("ブロックLAND(アイテム)", false))
        {
            return;
        }

        // The block item is consumed here. The mural's OnShow then reports it at night.
        GetItem.ItemUsed("ブロックLAND(アイテム)");
        upblock.IsActive = true;
        TextWindowShow("ステージ25", "ブロックセット");
    }

    void LightInit()
    {
        GetAmbienteLight.SetLightColor("夜");
        // Night colors are set and then lerped toward 暁, with intensity 1.1 against 1 in
        // NoonLightInit.
        GetAmbienteLight.LerpLightColor("暁", 0.1f);
        GetAmbienteLight.SetLightIntensity(1.1f);
    }

    void NoonLightInit()
    {
        GetAmbienteLight.SetLightColor("昼");
        GetAmbienteLight.SetLightIntensity(1f);
    }

    public void OnUpLever()
    {
        GetUpScreen.Show("台座");
        TextWindowShow("ステージ25", "スイッチレバー");
    }

    public void OnLever()
    {
        // Lever collision stays off and the toolbar stays locked until ILeverTweenFinish, so the
        // lever can't be pulled again mid-turn.
        uplever.IsColl = false;
        GetUIManager.GetTextWindow.OnClose();
        EventLock(UI.ToolBarType.All, true);
        AudioController.Play("st_01_17_23_25_くち_puzle_lever動く");
        rotalever.Play();
    }

    void LeverTweenFinish()
    {
        // After the toggle, the lever is snapped to its end angle and from/to are swapped so the
        // next Play turns it back. isnight false gives 30° with from 30 to -30; isnight true gives
        // -30° with from -30 to 30.
        isnight = !isnight;

        rotalever.ResetToBeginning();
        rotalever.cachedTransform.localRotation = Quaternion.Euler(0f, 0f, isnight ? -30f : 30f);
        rotalever.from = new Vector3(0f, 0f, isnight ? -30f : 30f);
        rotalever.to = new Vector3(0f, 0f, isnight ? 30f : -30f);

        StartCoroutine(ILeverTweenFinish());
    }

    IEnumerator ILeverTweenFinish()
    {
        string texttag = isnight ? "夜になった時" : "昼になった時";
        string day = isnight ? "夜" : "昼";

        CameraFade.IsLoadingTextShow = false;
        CameraFade.SetFadeTexture(0);

        // Objects and lights change inside the fade callback. The elements whose tag contains the
        // current 昼 or 夜 become the active ones.
        yield return CameraFade.Trans(1f, 0.05f, Color.white, () => {
            upmurals.ForEach(element => element.IsActive = element.SearchTag.Contains(day));
            upoverboxs.ForEach(element => element.IsActive = element.SearchTag.Contains(day));

            if (isnight)
            {
                LightInit();
            }
            else
            {
                NoonLightInit();
            }
        });

        yield return TextWindowShow("ステージ25", texttag);
        yield return null;
        EventLock(UI.ToolBarType.All, false);
        uplever.IsColl = true;
    }

    public void OnUpBox()
    {
        GetUpScreen.Show("箱");
        TextWindowShow("ステージ25", "石の箱");
    }

    public void OnUpStoneInput()
    {
        // Until the lock is solved, this shows the input device. Once solved, it puts the box
        // straight into the state IBoxOpen leaves.
        if (!input.IsAnswer)
        {
            GetUpScreen.Show("入力装置");
            return;
        }

        upboxs.ForEach(element => element.IsActive = element.SearchTag == "閉める");
    }

    void AnswerCheck(List<string> pushedkey)
    {
        // This is the callback given to input.Init. A match solves the lock. Otherwise, once seven
        // or more keys are pushed, input is marked full and the error text plays before input.Err.
        // Fewer than seven keys without a match just wait.
        if (pushedkey.ListEqual(answers))
        {
            EventLock(UI.ToolBarType.All, true);
            input.IsAnswer = true;
            StartCoroutine(IBoxOpen());
        }
        else if (pushedkey.Count >= answers.Count)
        {
            input.AllPushed();
            StartCoroutine(IErr());
        }
    }

    IEnumerator IBoxOpen()
    {
        yield return new WaitForSeconds(0.5f);
        GetUpScreen.Show("箱");
        // The input device up object is removed once the box is about to open.
        GetUpScreen.RemoveUpObj("入力装置");
        yield return new WaitForSeconds(0.5f);
        upboxs.ForEach(element => element.IsActive = element.SearchTag == "閉める");
        yield return null;
        EventLock(UI.ToolBarType.All, false);
    }

    IEnumerator IErr()
    {
        yield return TextWindowShow("共通", "不正解");
        input.Err();
    }

    public void OnOverBox()
    {
        GetUpScreen.Show("箱の中");
        // Night uses the first night tag and day a single tag.
        string texttag = isnight ? "石の箱_中_夜_1" : "石の箱_中_昼";
        TextWindowShow("ステージ25", texttag);
    }

    public void OnBoxPlate()
    {
        // The plate can be removed only at night; by day the tap does nothing.
        if (isnight)
        {
            upboxplate.IsActive = false;
        }
    }

    public void OnGetGem()
    {
        // The gem is taken out of the box interior and added as an item under the name that
        // OnSetGem later checks in Session.
        itemgem.IsActive = false;
        GetItem.ItemGet("item_25_gem", "ジェム(アイテム)", true);
        GetUpScreen.Show("ジェム(アイテム)");
    }
}
