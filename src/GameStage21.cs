/*
 * Runs a stage with a four-key stone input answer and a film that is taken from the mural, placed
 * on the window and dragged within it. The three drag handlers share isdrag and filmoffset: a tap
 * on the film records the offset, drag events move and clamp the film, and drag end clears the
 * flag. A correct answer flags the input as answered and starts the stone input event, whose end
 * enables the door fire that EscapeDoorOpen requires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using EscapeSystem;

/// <summary>
/// 暁21
/// </summary>
public class GameStage21 : BaseGameManager
{
    private EscapeSystem.StoneInput.UpStoneInputButton input = null;
    /// <summary>
    /// Expected key sequence compared by AnswerCheck.
    /// </summary>
    readonly List<string> answer = new List<string> { "04", "06", "03", "07" };

    IObjEvent itemfilm = null;
    IObjEvent windowfilm = null;
    IObjEvent window = null;
    Collider2D windowcoll = null;
    Collider2D windowfilmcoll = null;
    SpriteRenderer filmsprite = null;

    bool isdrag = false;
    Vector3 filmoffset = Vector3.zero;


    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());
        input = GetUpScreen.GetUpObjComponent<EscapeSystem.StoneInput.UpStoneInputButton>("入力装置", string.Empty);
        input.Init(AnswerCheck);
        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

        GetAmbienteLight.SetLightColor("夜");
        GetAmbienteLight.LerpLightColor("暁",0.25f);
        GetAmbienteLight.SetLightIntensity(1.1f);
        itemfilm = GetUpScreen.GetUpObjEvent("壁画", "フィルム");
        window = GetUpScreen.GetUpObjEvent("窓", "本体");
        windowcoll = window.GetObjComponent<Collider2D>();
        windowfilm = GetUpScreen.GetUpObjEvent("窓", "フィルム");
        filmsprite = windowfilm.GetObjComponent<SpriteRenderer>();
        windowfilmcoll = windowfilm.GetObjComponent<Collider2D>();

        GetUpScreen.GetUpObj("フィルム(アイテム)").AddShowEvent(() => TextWindowShow("ステージ21", "フィルム"));
    }

    protected override IEnumerator IFadeEnd() { yield return StartCoroutine(base.IFadeEnd()); }

    protected override void EscapeDoorOpen(bool isfirst = true)
    {
        // 扉炎エフェクトがオンでなければ戻る
        if (!GetBgEffect.IsDoorFire) { return; }
        base.EscapeDoorOpen();
    }

    private void AnswerCheck(List<string> pushedkey)
    {
        if (pushedkey.ListEqual(answer))
        {
            EventLock(ToolBarType.All, true);
            // Set on a correct sequence before the stone input event starts. A wrong full-length
            // sequence instead marks all keys pushed and shows 不正解.
            input.IsAnswer = true;
            CoroutineCommon.Wait(0.5f, () =>
            {
                GetUpScreen.AllClose(false);
                GetObjStoneInput.EventStart();
            });
        }
        else if (pushedkey.Count >= answer.Count)
        {
            input.AllPushed();
            StartCoroutine(IErr());
        }
    }
    IEnumerator IErr()
    {
        yield return TextWindowShow("共通", "不正解");
        input.Err();
    }

    void StoneInputEventEnd()
    {
        IsCleared = true;
        GetBgEffect.IsDoorFire = true;
        EventLock(ToolBarType.All, false);
    }

    /// <summary>
    /// フィルムゲット
    /// </summary>
    public void OnGetFilm()
    {
        itemfilm.IsActive = false;
        GetItem.ItemGet("item_21_film", "フィルム(アイテム)");
        GetUpScreen.Show("フィルム(アイテム)");
    }

    public void OnUpWindow()
    {
        GetUpScreen.Show("窓");
        TextWindowShow("ステージ21", "窓");
    }

    public void OnWindow()
    {
        var film_item = Session.GetBoolean("フィルム(アイテム)");
        if(!film_item){ return; }
        GetItem.ItemUsed("フィルム(アイテム)");
        windowfilm.IsActive = true;
        // The film collider is enabled through a deferred call, not in the same call that shows
        // the film.
        CoroutineCommon.Wait(()=>{windowfilm.IsColl = true;});
    }

    public void OnWindowFilm()
    {
        // Keeps the film's grab point under the finger, so the film does not jump to center itself
        // on the tap point.
        filmoffset = windowfilm.GetTransform.position - InputEventTrigger.UpTapPoint;
        isdrag = true;
    }
    public void OnDragWindowFilm()
    {
        if (isdrag)
        {
            var screenpos = InputEventTrigger.UpTapPoint;
            windowfilm.GetTransform.position = screenpos + filmoffset;

            // Clamps the film inside the window collider, one side per axis. With a window min.x
            // of 0 and a film 2 wide whose left edge reaches -0.5, the center x becomes 0 + 1 = 1,
            // which puts the film's left edge on the window's edge.
            var mainbounds = windowcoll.bounds;
            var childBounds = windowfilmcoll.bounds;
            var limit = windowfilm.GetTransform.position;
            if (mainbounds.min.x >= childBounds.min.x) { limit.x = mainbounds.min.x + (childBounds.size.x / 2); }
            else if (mainbounds.max.x <= childBounds.max.x) { limit.x = mainbounds.max.x - (childBounds.size.x / 2); }
            if (mainbounds.min.y >= childBounds.min.y) { limit.y = mainbounds.min.y + (childBounds.size.y / 2); }
            else if (mainbounds.max.y <= childBounds.max.y) { limit.y = mainbounds.max.y - (childBounds.size.y / 2); }
            windowfilm.GetTransform.position = limit;
        }
    }
    public void OnDragEndWindowFilm()
    {
        // Ends the drag so that later drag events leave the film in place.
        if (!isdrag) { return; }
        isdrag = false;
    }
}
