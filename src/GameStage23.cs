/*
 * Runs a puzzle stage that starts at night, where a lever flips between night and day by swapping
 * which variants of the flower, cat-eye and box objects are active and changing the ambient light.
 * IInit resolves all objects and registers callbacks: lever and stone tween finishes, box close,
 * and the input device's answer check. Progress goes: the knife cuts the grass to free the lever,
 * the lever changes the phase, the correct input opens the box at night to release the glowing
 * stone, and using the stone on the cat's right eye at night starts the stone-input event. When
 * that event's tween ends, the stage is marked cleared and the escape door may open.
 */
using EscapeSystem;
using EscapeSystem.ObjReference;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameStage23 : BaseGameManager
{
    private EscapeSystem.StoneInput.UpStoneInputColor input;
    /// <summary>
    /// The pushed key list must equal this sequence, as checked by ListEqual in AnswerCheck, before
    /// the box unlocks.
    /// </summary>
    private List<string> answers = new List<string>() { "05", "03", "00", "04", "00" };
    private IObjEvent itemknif;
    private IObjEvent itemstone;
    /// <summary>
    /// Each of these lists holds phase variants whose SearchTag contains the day or night tag;
    /// ILeverTweenFinish activates only the entries that match the current phase.
    /// </summary>
    private List<IObjEvent> upflower = new List<IObjEvent>();
    private List<IObjEvent> upcatlefteyes = new List<IObjEvent>();
    /// <summary>
    /// The indexes are fixed by the Add order in IInit: 0 is the day box, 1 is the closed night box
    /// and 2 is the open box. OnBox and BoxClose index 1 and 2 directly.
    /// </summary>
    private List<IObjEvent> upboxs = new List<IObjEvent>();
    private IObjEvent catgrass;
    private IObjEvent bgcatgrass;
    private IObjEvent catstone;
    private IObjEvent uplever;
    private IObjEvent bgcat;
    private TweenPosition poslightstone;
    private TweenRotation rotalever;
    /// <summary>
    /// IInit sets this to true after applying the night light, and every lever swing toggles it.
    /// OnRightEye, OnUpBox, BoxClose and the grass text all branch on it.
    /// </summary>
    private bool isnight = false;

    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());

        input = GetUpScreen.GetUpObjComponent<EscapeSystem.StoneInput.UpStoneInputColor>("入力装置", string.Empty);
        // AnswerCheck is called with the list of keys pushed so far.
        input.Init(AnswerCheck);
        // StoneInputEventEnd fires once the stone-input event started in OnRightEye has finished
        // its tween.
        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

        LightInit();
        // This is set after LightInit so that the flag matches the night light already applied.
        isnight = true;

        itemknif = GetUpScreen.GetUpObjEvent("草", "ナイフ");
        itemstone = GetUpScreen.GetUpObjEvent("箱", "光る石");

        upflower.Add(GetUpScreen.GetUpObjEvent("草", "昼"));
        upflower.Add(GetUpScreen.GetUpObjEvent("草", "夜"));
        upcatlefteyes.Add(GetUpScreen.GetUpObjEvent("猫", "昼の左目"));
        upcatlefteyes.Add(GetUpScreen.GetUpObjEvent("猫", "夜の左目"));
        bgcat = GetBgObj.GetBgObjEvent("空の門", "猫");

        UpObj upbox = GetUpScreen.GetUpObj("箱");
        // BoxClose runs whenever the box close-up closes, so the night box can be reset.
        upbox.AddCloseEvent(BoxClose);
        upboxs.Add(upbox.GetUpObjEvent("昼"));
        upboxs.Add(upbox.GetUpObjEvent("夜"));
        upboxs.Add(upbox.GetUpObjEvent("開く"));

        catgrass = GetUpScreen.GetUpObjEvent("猫", "草");
        bgcatgrass = GetBgObj.GetBgObjEvent("空の門", "草");
        catstone = GetUpScreen.GetUpObjEvent("猫", "光る石");
        uplever = GetUpScreen.GetUpObjEvent("猫", "レバー");
        rotalever = uplever.GetObjComponent<TweenRotation>();
        // Each finished lever swing toggles the phase and re-aims the tween for the next swing.
        rotalever.SetOnFinished(LeverTweenFinish);

        poslightstone = itemstone.GetObjComponent<TweenPosition>();
        // The stone becomes collectable only after its slide out of the box has finished.
        poslightstone.SetOnFinished(LightStoneTweenFinish);

        #region オブジェクト参照
        // 草
        GetObjReference.GetReference<Grass>().OnShow = () =>
        {
            // The grass text depends on the phase at the moment it is shown.
            string message = isnight ? "蕾" : "花";
            TextWindowShow("ステージ23", message);
        };
        // ナイフ
        GetUpScreen.GetUpObj("ナイフ(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ23", "ナイフ");
        });
        // 光る石
        GetUpScreen.GetUpObj("光る石(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ23", "光った玉");
        });
        #endregion
    }

    protected override IEnumerator IFadeEnd()
    {
        yield return StartCoroutine(base.IFadeEnd());
    }

    protected override void EscapeDoorOpen(bool isfirst = true)
    {
        // The door stays shut until StoneInputEventEnd has set IsDoorFire.
        if (!GetBgEffect.IsDoorFire) return;
        base.EscapeDoorOpen();
    }

    private void StoneInputEventEnd()
    {
        IsCleared = true;
        // The toolbar locked in OnRightEye is released here.
        GetBgEffect.IsDoorFire = true;
        EventLock(UI.ToolBarType.All, false);
    }

    private void LightInit()
    {
        GetAmbienteLight.SetLightColor("夜");
        GetAmbienteLight.SetLightIntensity(1.25f);
    }
    private void NoonLightInit()
    {
        GetAmbienteLight.SetLightColor("昼");
        GetAmbienteLight.SetLightIntensity(1f);
    }

    #region トリガー
    public void OnGetKnif()
    {
        itemknif.IsActive = false;
        GetItem.ItemGet("item_11_knife", "ナイフ(アイテム)");
        GetUpScreen.Show("ナイフ(アイテム)");
    }

    public void OnUpCat()
    {
        GetUpScreen.Show("猫");

        // The text depends on whether the grass still covers the lever, which stays true until
        // OnCatGrass hides it.
        string message = catgrass.IsActive ? "蔦" : "スイッチレバー";

        TextWindowShow("ステージ23", message);
    }

    public void OnCatGrass()
    {
        // Nothing happens unless the knife flag is set in the session.
        if (!Session.GetBoolean("ナイフ(アイテム)", false)) return;

        AudioController.Play("st_11_18_23_ナイフ");
        TextWindowShow("ステージ23", "スイッチレバー");
        GetItem.ItemUsed("ナイフ(アイテム)");
        catgrass.IsActive = false;
        bgcatgrass.IsActive = false;

        // The lever becomes clickable only through this deferred callback, not at the moment the
        // grass is cut.
        CoroutineCommon.Wait(() =>
        {
            uplever.IsColl = true;
        });
    }

    public void OnRightEye()
    {
        // Both checks must pass: the stone must be held and it must be night, otherwise the eye
        // ignores the tap.
        if (!Session.GetBoolean("光る石(アイテム)", false)) return;

        if (!isnight) return;

        GetUIManager.GetTextWindow.OnClose();
        GetItem.ItemUsed("光る石(アイテム)");
        catstone.IsActive = true;

        // The toolbar stays locked until StoneInputEventEnd runs.
        EventLock(UI.ToolBarType.All, true);

        CoroutineCommon.Wait(0.5f, () =>
        {
            GetUpScreen.AllClose(false);
            GetObjStoneInput.EventStart();
            bgcat.IsActive = false;
        });
    }

    public void OnLever()
    {
        // Collision stays off for the whole swing and fade, which blocks a second press, and
        // ILeverTweenFinish turns it back on at the end.
        uplever.IsColl = false;

        GetUIManager.GetTextWindow.OnClose();

        EventLock(UI.ToolBarType.All, true);
        AudioController.Play("st_01_17_23_25_くち_puzle_lever動く");
        rotalever.Play();
    }

    private void LeverTweenFinish()
    {
        // After a switch to night the lever snaps to -30 and the next play swings it from -30 to
        // 30; after a switch to day it sits at 30 and swings from 30 to -30. Each press therefore
        // moves it from its current side to the other side.
        isnight = !isnight;
        rotalever.ResetToBeginning();
        rotalever.cachedTransform.localRotation = Quaternion.Euler(0f, 0f, isnight ? -30f : 30f);
        rotalever.from = new Vector3(0f, 0f, isnight ? -30f : 30f);
        rotalever.to = new Vector3(0f, 0f, isnight ? 30f : -30f);
        StartCoroutine(ILeverTweenFinish());
    }
    private IEnumerator ILeverTweenFinish()
    {
        string texttag = isnight ? "夜になった時" : "昼になった時";
        string day = isnight ? "夜" : "昼";

        CameraFade.IsLoadingTextShow = false;
        CameraFade.SetFadeTexture(0);
        yield return CameraFade.Trans(1f, 0.05f, Color.white, () =>
        {
            // The object swap and the light change run inside the fade callback. Under night, only
            // entries whose SearchTag contains the night tag stay active.
            upflower.ForEach(element => element.IsActive = element.SearchTag.Contains(day));
            upcatlefteyes.ForEach(element => element.IsActive = element.SearchTag.Contains(day));
            upboxs.ForEach(element => element.IsActive = element.SearchTag.Contains(day));

            if (!isnight) NoonLightInit();
            else LightInit();
        });
        // The toolbar unlocks and the lever becomes clickable again only after the phase text has
        // finished.
        yield return TextWindowShow("ステージ23", texttag);
        yield return null;
        EventLock(UI.ToolBarType.All, false);
        uplever.IsColl = true;
    }

    public void OnUpBox()
    {
        GetUpScreen.Show("箱");

        if (!isnight) TextWindowShow("ステージ23", "石の箱_昼");
    }

    public void OnStoneInput()
    {
        GetUpScreen.Show("入力装置");
    }

    private void AnswerCheck(List<string> pushedkey)
    {
        // A wrong sequence is ignored here, so the player can keep pushing keys.
        if (pushedkey.ListEqual(answers))
        {
            EventLock(UI.ToolBarType.All, true);
            input.IsAnswer = true;
            StartCoroutine(IBoxOpen());
        }
    }

    /// <summary>
    /// The flow waits, returns to the box view, and removes the input device so that OnBox goes
    /// straight to opening. Only then does it unlock the toolbar.
    /// </summary>
    private IEnumerator IBoxOpen()
    {
        yield return new WaitForSeconds(1f);

        GetUpScreen.Show("箱");
        GetUpScreen.RemoveUpObj("入力装置");

        yield return new WaitForSeconds(0.5f);

        OnBox();
        EventLock(UI.ToolBarType.All, false);
    }

    public void OnBox()
    {
        // Until the puzzle is solved, tapping the box shows the input device instead.
        if (!input.IsAnswer)
        {
            GetUpScreen.Show("入力装置");
            return;
        }
        // The closed night box is swapped for the open one and the stone slides out.
        upboxs[1].IsActive = false;
        upboxs[2].IsActive = true;
        poslightstone.Play();
    }

    private void BoxClose()
    {
        // At night, closing the box closes it again, rewinds the stone and makes it unclickable
        // until the next slide finishes. In the day nothing changes.
        if (isnight)
        {
            upboxs[1].IsActive = true;
            upboxs[2].IsActive = false;
            poslightstone.ResetToBeginning();
            itemstone.IsColl = false;
        }
    }

    private void LightStoneTweenFinish()
    {
        // Collection is enabled only after the stone has finished sliding.
        itemstone.IsColl = true;
    }

    public void OnGetLightStone()
    {
        itemstone.IsActive = false;
        GetItem.ItemGet("item_23_ball_02", "光る石(アイテム)");
        GetUpScreen.Show("光る石(アイテム)");
    }
    #endregion
}
