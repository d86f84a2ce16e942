/*
 * Runs stage 10, where pond water has to be brought to the door. Three pickaxe taps on the pond
 * rock each spawn a pooled particle effect and reveal one crack. The third tap locks input and
 * runs IPondRockEvent, which hides the rock and fades in the water and the park hole. When the
 * water fade ends, PondTweenFinish shows text and then makes the water tappable. Filling the empty
 * bottle there and using it at the door runs IRippleAlphaTween, which ends in StoneInputEventEnd
 * setting IsCleared, so a later door tap opens the door.
 */
using EscapeSystem;
using EscapeSystem.ObjReference;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// ステージ10 ゲームマネージャー
/// </summary>
public class GameStage10 : BaseGameManager
{
    /// <summary>
    /// Prefab taken from ObjectPool for each pickaxe tap on the rock.
    /// </summary>
    [SerializeField] GameObject rockprefab;
    /// <summary>
    /// Renderers whose material alpha IRippleAlphaTween raises; it reads the starting colour from
    /// the first entry, so the list needs at least one.
    /// </summary>
    [SerializeField] List<MeshRenderer> ripples;


    /// <summary>
    /// Holds every particle pool spawned by rock taps.
    /// </summary>
    List<ParticlePool> effectrocks = new List<ParticlePool>();
    /// <summary>
    /// Crack children of the crack object, revealed in list order, one per tap.
    /// </summary>
    List<GameObject> effectcracks = new List<GameObject>();

    IObjEvent itemax,itembottle;
    IObjEvent pondrock;
    /// <summary>
    /// Number of pickaxe taps so far, used as the index into effectcracks; the rock breaks when it
    /// reaches 3.
    /// </summary>
    int rocktap;
    IObjEvent pondwater;
    TweenAlpha pondalpha;

    IObjEvent bghole;
    TweenAlpha bgholealpha;

    IObjEvent crack;
    
    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());

        GetAmbienteLight.SetLightColor("暁");
        GetAmbienteLight.AddColorSaturation(-0.2f);

        itemax = GetBgObj.GetBgObjEvent("遺跡", "つるはし");
        itembottle = GetBgObj.GetBgObjEvent("空の門", "空のボトル");

        pondrock = GetUpScreen.GetUpObjEvent("池", "岩");

        crack = GetUpScreen.GetUpObjEvent("池", "ひび");
        // The order of this child list decides which crack each tap reveals.
        var temps = crack.GetTransform.GetAllChildren<Transform>(true);
        for (int i = 0; i < temps.Count; i++)
            effectcracks.Add(temps[i].gameObject);


        pondwater = GetUpScreen.GetUpObjEvent("池", "水");
        pondalpha= pondwater.GetObjComponent<TweenAlpha>();
        // When the water fade ends, PondTweenFinish unlocks input and makes the water tappable.
        pondalpha.SetOnFinished(PondTweenFinish);

        bghole = GetBgObj.GetBgObjEvent("公園", "穴");
        bgholealpha = bghole.GetObjComponent<TweenAlpha>();

        //アップオブジェクトのShowイベントに処理を入れる

        GetUpScreen.GetUpObj("つるはし(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ10", "ピッケル");
        });
        GetUpScreen.GetUpObj("空のボトル(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ10", "瓶_通常");
        });
        GetUpScreen.GetUpObj("水入りボトル(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ10", "瓶_水");
        });


        // The pond close-up text depends on whether the rock is still there, so the dry-spring
        // text shows only before the rock breaks.
        GetObjReference.GetReference<Pond>().OnShow = () =>
        {
            if (pondrock.IsActive)
            {
                TextWindowShow("ステージ10", "干からびた泉");
            }
            else
            {
                TextWindowShow("共通", "公園の泉アップ(通常)");
            }
        };


    }

    protected override IEnumerator IFadeEnd()
    {
        yield return StartCoroutine(base.IFadeEnd());
    }

    protected override void EscapeDoorOpen(bool isfirst = true)
    {

        // Holding the water bottle uses it, starts the ripple sequence and returns without opening.
        // Otherwise a message shows if the stage is not cleared, and the door opens once it is.
        if (Session.GetBoolean("水入りボトル(アイテム)",false))
        {

            AudioController.Play("st_05_10_19_水");
            GetItem.ItemUsed("水入りボトル(アイテム)");

            OnSetWater();
            return;
        }
        else if(!IsCleared)
        {
            TextWindowShow("ステージ10", "水のない扉");
        }



        if (IsCleared)
        {
            base.EscapeDoorOpen();
        }
    }

    /// <summary>
    /// Locks input and closes the close-ups before the ripple fade; StoneInputEventEnd unlocks
    /// input again.
    /// </summary>
    void OnSetWater()
    {
        EventLock(ToolBarType.All, true);
        GetUpScreen.AllClose(false);

        StartCoroutine(IRippleAlphaTween());
    }
    IEnumerator IRippleAlphaTween()
    {

        // Uses real time since startup, so the one-second fade does not depend on Time.timeScale.
        float starttime = Time.realtimeSinceStartup;
        float diff = Time.realtimeSinceStartup - starttime;
        float interval = 1.0f;
        // Starts from the first ripple's colour and aims for the same colour at full alpha.
        Color color = ripples[0].material.color, colorto = color;
        colorto.a = 1.0f;


        // Loops for about one second of real time, with one colour update per frame.
        while (diff <= interval)
        {


            // Each frame lerps from the already-lerped colour, so alpha approaches 1 faster than
            // linearly. For example, at diff 0.5 the step covers half of the remaining gap. Every
            // ripple gets the same colour.
            color = Color.Lerp(color, colorto, diff / interval);
            for (int i = 0; i < ripples.Count; i++)
            {
                ripples[i].material.SetColor("_Color", color);
            }



            yield return null;
            diff = Time.realtimeSinceStartup - starttime;
        }

        // Waits half a second after the fade before marking the stage cleared.
        yield return new WaitForSeconds(0.5f);

        StoneInputEventEnd();
    }

    //入力装置イベントが終了した時に呼ばれる関数
    void StoneInputEventEnd()
    {
        //クリア用フラグをオンにする
        IsCleared = true;

        //扉の炎を表示する
        GetBgEffect.IsDoorFire = true;



        // The input unlock goes through CoroutineCommon.Wait instead of running at once.
        CoroutineCommon.Wait(() =>
        {
            //全体クリック可能にする
            EventLock(ToolBarType.All, false);
        });
    }


    /// <summary>
    /// つるはしをGET
    /// </summary>
    public void OnGetPikax()
    {
        itemax.IsActive = false;
        ItemGet("item_10_ax", "つるはし(アイテム)");

        GetUpScreen.Show("つるはし(アイテム)");
    }
    /// <summary>
    /// ボトルをGET
    /// </summary>
    public void OnGetBottle()
    {
        itembottle.IsActive = false;

        ItemGet("item_05_bottle_01", "空のボトル(アイテム)");

        GetUpScreen.Show("空のボトル(アイテム)");

    }

    /// <summary>
    /// 池の岩をタップ
    /// </summary>
    public void OnPondRock()
    {
        // Returns early unless the session flag for the pickaxe is true.
        if (!Session.GetBoolean("つるはし(アイテム)", false))
            return;


        AudioController.Play("st_10_picax");

        // Closes any open text window so the tap effect is not hidden behind it.
        if (GetUIManager.GetTextWindow.IsActive)
            GetUIManager.GetTextWindow.OnClose();

        var p = ObjectPool.GetGameObject(rockprefab).GetComponent<ParticlePool>();
        // Takes a particle effect from the pool and places it at the rock.
        p.Init(pondrock.GetTransform);

        effectrocks.Add(p);

        // Reveals the crack for this tap: the first tap shows effectcracks[0], the second
        // effectcracks[1], the third effectcracks[2].
        effectcracks[rocktap].SetActive(true);

        rocktap++;
        // On the third tap, the pickaxe is consumed, input is locked and the rock-break sequence
        // begins.
        if (rocktap == 3)
        {
            GetUIManager.GetTextWindow.OnClose();

            GetItem.ItemUsed("つるはし(アイテム)");
            EventLock(ToolBarType.All, true);

            StartCoroutine(IPondRockEvent());
        }
    }

    IEnumerator IPondRockEvent()
    {


        // Waits one second so the third tap's effects can play before the rock disappears.
        yield return new WaitForSeconds(1.0f);

        AudioController.Play("st_05_10_19_水");

        crack.IsActive = false;
        pondrock.IsActive = false;

        // The water fade leads to PondTweenFinish; the park hole fade has no callback.
        pondalpha.Play();
        bgholealpha.Play();

    }

    void PondTweenFinish()
    {
        StartCoroutine(IPondTweenFinish());
    }

    IEnumerator IPondTweenFinish()
    {

        // Waits until the spring-water text is done before unlocking input.
        yield return TextWindowShow("ステージ10", "湧き水");

        yield return null;

        EventLock(ToolBarType.All, false);
        // Makes the water tappable only after the fade and the text, so the bottle cannot be
        // filled earlier.
        pondwater.IsColl = true;
    }

    /// <summary>
    /// 湧き水
    /// </summary>
    public void OnPondWater()
    {
        // Returns early unless the session flag for the empty bottle is true; otherwise swaps the
        // empty bottle for the water bottle.
        if (!Session.GetBoolean("空のボトル(アイテム)", false))
            return;

        AudioController.Play("st_05_10_19_水");

        GetItem.ItemUsed("空のボトル(アイテム)");
        ItemGet("item_05_bottle_02", "水入りボトル(アイテム)");

        GetUpScreen.Show("水入りボトル(アイテム)");

    }

}
