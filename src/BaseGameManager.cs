/*
 * Runs one escape stage. Start waits for the merged scenes to load, wires up the stage's managers,
 * then fades in and only after that lets input through. IInit finds each manager among this
 * object's children, inactive ones included, and hands it this singleton through Init. GameInit
 * then binds the shared click events for the input device and the escape door. Stage subclasses
 * override IInit, the move and item hooks and EscapeDoorOpen, and drive their puzzles through the
 * shared helpers EventLock, ItemGet and TextWindowShow.
 */
using EscapeSystem;
using EscapeSystem.ObjReference;
using EscapeSystem.StoneInput;
using System.Collections;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BaseGameManager : Singleton<BaseGameManager>
{
    #region// プロパティ

    /// <summary>
    /// 初期化済みか
    /// </summary>
    public bool IsInit { get; private set; } = false;

    /// <summary>
    /// UIマネージャーのプロパティ
    /// </summary>
    public UIManager GetUIManager { get; private set; }

    /// <summary>
    /// カメラコントローラーのプロパティ
    /// </summary>
    public GameExtention.CameraController GetCameraCon { get; private set; }

    /// <summary>
    /// 入力イベントトリガー
    /// </summary>
    public InputEventTrigger GetInputEvent { get; private set; }

    /// <summary>
    /// 背景オブジェクトマネージャー
    /// </summary>
    public BgObjManager GetBgObj { get; private set; }

    /// <summary>
    /// アップ画面マネージャー
    /// </summary>
    public UpScreenManager GetUpScreen { get; private set; }

    /// <summary>
    /// アイテムマネージャー
    /// </summary>
    public ItemManager GetItem { get; private set; }

    /// <summary>
    /// 共通メソッドプロパティ
    /// </summary>
    public CommonMethod GetCommonMethod { get; private set; }

    /// <summary>
    /// オブジェクトのクリックイベント登録クラスのプロパティ
    /// </summary>
    protected ObjReferenceGroup GetObjReference { get; private set; }

    /// <summary>
    /// 背景エフェクトマネージャー
    /// </summary>
    public BgEffectManager GetBgEffect { get; private set; }

    /// <summary>
    /// 環境光プロパティ
    /// </summary>
    public AmbienteLight GetAmbienteLight { get; private set; }

    /// <summary>
    /// Set when the app is sent to the background and cleared on resume. OnApplicationPause uses it
    /// so the full-screen ad appears only on a resume that follows a recorded pause.
    /// </summary>
    public bool IsPause { get; private set; } = false;

    /// <summary>
    /// Set by the stage subclasses once their puzzle is solved. BgMovedEvent reads it to decide
    /// whether the door fire is lit.
    /// </summary>
    public bool IsCleared { get; protected set; } = false;

    /// <summary>
    /// 脱出ドアプロパティ
    /// </summary>
    protected EscapeDoor GetDoor { get; private set; }

    /// <summary>
    /// Cached by GameInit, which runs at the end of IInit. Subclasses can therefore use it only
    /// after base.IInit has finished, as stages 2 to 4 do.
    /// </summary>
    protected ObjStoneInput GetObjStoneInput { get; private set; }

    #endregion// プロパティ

    #region// 初期化

    /// <summary>
    /// ステージ開始時処理
    /// </summary>
    /// <returns></returns>
    private IEnumerator Start()
    {
        // シーンのロード待ち
        yield return SceneMerge.LoadScenes();

        // ステージ共通クラス初期化処理
        yield return StartCoroutine(IInit());

        // フェードイン開始
        yield return StartCoroutine(IFadeEnd());

        // バナー広告表示
        if (AdManager.Instance != null)
        {
            AdManager.Instance.BannerShow("上段バナー");
            AdManager.Instance.BannerShow("下段バナー");
        }
    }
    /// <summary>
    /// ステージ開始時初期化処理
    /// </summary>
    /// <returns></returns>
    protected virtual IEnumerator IInit()
    {
        #region コモン
        //コモンメソッドを配置していれば
        GetCommonMethod = transform.GetComponentInChildren<CommonMethod>(true);
        if (GetCommonMethod != null)
        {
            // Every manager found here receives this singleton so it can call back into the shared
            // helpers; the same pattern repeats for each manager below.
            GetCommonMethod.Init(Instance);
        }
        #endregion

        #region カメラ
        //カメラを配置していれば
        GetCameraCon = transform.GetComponentInChildren<GameExtention.CameraController>(true);
        if (GetCameraCon != null)
        {
            GetCameraCon.Init();
        }
        #endregion


        #region 背景オブジェクト
        //背景オブジェクトを配置していれば
        GetBgObj = transform.GetComponentInChildren<BgObjManager>(true);
        if (GetBgObj != null)
        {
            //デフォルトは全部非表示
            GetBgObj.ActiveStage("浮島", "空の門");

            //最初のオブジェクトを表示させる
            yield return StartCoroutine(GetBgObj.Init());
        }
        #endregion

        #region 背景エフェクト
        //背景エフェクト配置していれば
        GetBgEffect = transform.GetComponentInChildren<BgEffectManager>(true);
        // The result is yielded, so the rest of the setup continues only once the effect manager's
        // initialisation has completed.
        yield return GetBgEffect.Init(Instance);
        #endregion

        //環境光を配置していれば
        GetAmbienteLight = transform.GetComponentInChildren<AmbienteLight>(true);

        //UIオブジェクトを配置していれば
        Scene ui_scene = SceneMerge.GetScene("UI");

        // The UI lives in the separately loaded "UI" scene rather than under this object, so it is
        // found by the root object name "UI Root". When no such root exists, GetUIManager stays
        // null and the whole UI block below is skipped.
        var uiobj = ui_scene.GetRootGameObjects().Where((obj) => obj.name == "UI Root").FirstOrDefault();
        if (uiobj != null)
        {
            GetUIManager = uiobj.GetComponent<UIManager>();
        }

        //UIを配置していれば
        if (GetUIManager != null)
        {
            // After Init, BgMovedEvent is handed to the toolbar so every background move reports
            // the tag of the stage now in the centre.
            GetUIManager.Init(Instance);

            //背景タッチイベントを登録
            GetUIManager.ToolBar.SetBgMoveDelegate(BgMovedEvent);

        }

        //アップ画面オブジェクト配置していれば
        GetUpScreen = transform.GetComponentInChildren<UpScreenManager>(true);
        if (GetUpScreen != null)
        {
            GetUpScreen.Init(Instance);
        }

        //クリック処理を作る
        GetInputEvent = transform.GetComponentInChildren<InputEventTrigger>(true);
        if (GetInputEvent != null)
        {
            GetInputEvent.Init(Instance);
        }

        //アイテム配置してたら
        GetItem = transform.GetComponentInChildren<ItemManager>(true);
        if (GetItem != null)
        {
            // ItemUpEvent is passed as the callback for item up screens. The base version is
            // empty, so only an override reacts to it.
            GetItem.Init(Instance, ItemUpEvent);
        }

        //イベント登録クラス
        GetObjReference = transform.GetComponent<ObjReferenceGroup>();
        // Unlike the other managers, ObjReferenceGroup is read from this object itself, not from
        // its children.
        if (GetObjReference != null)
        {
            GetObjReference.Init(Instance);
        }

        // Runs last because it needs both CommonMethod and ObjReferenceGroup to be initialised,
        // and it does nothing if either is missing.
        GameInit();

        yield return null;
    }

    /// <summary>
    /// ステージ開始時最後にフェードする処理
    /// </summary>
    /// <returns></returns>
    protected virtual IEnumerator IFadeEnd()
    {
        // Releases the fade lock, then waits until the camera fade is no longer active before
        // switching on the background image effect and the bottom toolbar.
        CameraFade.IsFadeLock = false;
        yield return new WaitWhile(() => CameraFade.IsActive);
        //背景を綺麗に見せるためにエフェクトはこの段階で呼ぶ
        GetCameraCon.GetBgCamera.ImageEffectSwitch();
        //ここでツールバー表示
        GetUIManager.ToolBar.IsToolBarActive(ToolBarType.Bottom, true);
        GetUIManager.ToolBar.BottombarActiveSwitch();
        // From here on Update forwards input, so clicks made during scene loading and fade-in are
        // ignored.
        IsInit = true;

        yield break;
    }
    #endregion// 初期化

    #region イベント
    /// <summary>
    /// ユーザー更新処理
    /// </summary>
    protected virtual void Update()
    {
        //初期化前なら抜ける
        if (IsInit == false)
        {
            return;
        }

        //入力更新処理
        GetInputEvent.InputUpdate();
    }

    /// <summary>
    /// Going to the background only records IsPause. The next resume clears it and, if an ad
    /// manager exists, shows a full-screen ad; a resume with no recorded pause shows nothing.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        //ポーズに移る
        if (pauseStatus == true)
        {
            if (IsPause == false)
            {
                IsPause = true;
            }
            return;
        }

        //ゲームに復帰した時

        //ポーズの時しか実行しない
        if (IsPause == true)
        {
            IsPause = false;
            if (AdManager.Instance != null)
            {
                AdManager.Instance.FullScreenAdShow();
            }
        }
    }

    // アプリケーション終了時処理
    /// <summary>
    /// アプリケーション終了時処理
    /// </summary>
    private void OnDestroy()
    {
        // Calls Session.AllDelete whenever this manager is destroyed. This is the same Session
        // whose boolean flags the stages read for items and progress.
        Session.AllDelete();
    }
    #endregion//イベント

    #region// ゲーム共通処理

    /// <summary>
    /// ゲームの初期化処理
    /// </summary>
    private void GameInit()
    {
        //共通メソッドオブジェクト配置してたら
        if (GetCommonMethod == null || GetObjReference == null)
        {
            return;
        }

        // Searched including inactive children; it stays null on a stage that has no stone input
        // object.
        GetObjStoneInput = transform.GetComponentInChildren<ObjStoneInput>(true);

        //入力装置のクリックメソッド
        GetCommonMethod.SetEvent("入力装置", () => GetUpScreen.Show("入力装置"));

        //脱出ドア
        GetDoor = GetObjReference.GetReference<EscapeDoor>();
        // The door click goes through the virtual EscapeDoorOpen, so each stage override can
        // refuse to open the door while its door fire is unlit.
        GetCommonMethod.SetEvent("脱出ドア", () =>
        {
            EscapeDoorOpen();
        });
    }
    #endregion// ゲーム共通処理

    #region// ゲームで使用するメソッド

    /// <summary>
    /// 背景移動後の左のステージ呼ばれる処理
    /// </summary>
    /// <param name="bgtag">左にあるステージ</param>
    public virtual void StageLeftMove(string bgtag)
    {
    }

    /// <summary>
    /// 背景移動後の右のステージで呼ばれる処理
    /// </summary>
    /// <param name="bgtag">右にあるステージ</param>
    public virtual void StageRightMove(string bgtag)
    {
    }

    /// <summary>
    /// 背景が移動した後で呼ばれるメソッド
    /// 呼び出しはIniteからメソッドをdelegateに入れて行う
    /// </summary>
    /// <param name="bgtag">画面中央のステージ</param>
    protected virtual void BgMovedEvent(string bgtag)
    {
        //クリアしていて空の門にいるなら、扉の炎を点ける
        GetBgEffect.IsDoorFire = IsCleared && bgtag.Contains("空の門");
    }


    /// <summary>
    /// アイテムゲット時アップ画面が開いた時に呼ばれるメソッド
    /// </summary>
    /// <param name="itemuptag">アップで出てるオブジェクトのタグ</param>
    protected virtual void ItemUpEvent(string itemuptag)
    {

    }

    /// <summary>
    /// アップ画面を終了させる
    /// </summary>
    public virtual void UpScreenClose()
    {
        GetUpScreen.Close();
    }

    /// <summary>
    /// 背景オブジェクトの表示を切り替える
    /// </summary>
    /// <param name="defaultobj">今表示されているオブジェクト</param>
    /// <param name="newobj">これから表示させたいオブジェクト</param>
    protected void ActiveChange(BgObjEvent defaultobj, BgObjEvent newobj)
    {
        // Hides the old object before showing the new one. If both arguments are the same object,
        // it ends up active.
        defaultobj.IsActive = false;
        newobj.IsActive = true;
    }

    /// <summary>
    /// 脱出ドアを開ける
    /// </summary>
    protected virtual void EscapeDoorOpen(bool isfirst = true)
    {
        // Before the door sequence this hides all toolbars, sets the background collision lock and
        // turns off the up camera. Nothing in this class undoes these steps.
        GetUIManager.ToolBar.IsToolBarActive(ToolBarType.All, false);
        GetBgObj.IsCollLock = true;
        GetCameraCon.GetUpCamera.IsActive = false;
        StartCoroutine(IEscapeDoorOpen(isfirst));
    }

    /// <summary>
    /// Optional sequence that runs before the door opens. When a subclass assigns it,
    /// IEscapeDoorOpen runs it to completion first; otherwise the door opens at once.
    /// </summary>
    protected IEnumerator escapedoor_event = null;
    private IEnumerator IEscapeDoorOpen(bool isfirst)
    {
        if (escapedoor_event != null)
        {
            yield return StartCoroutine(escapedoor_event);
        }

        GetDoor.Open(isfirst);
        yield break;
    }


    /// <summary>
    /// クリックイベント管理
    /// </summary>
    public void EventLock(ToolBarType toolbar,bool islock)
    {
        // The background flag is only changed while no up screen is shown. The up screen, the text
        // window and the background receive islock as it is, while the toolbar and the item slots
        // receive its negation. Locking therefore hides the given toolbar, and unlocking shows it
        // again.
        if (GetUpScreen.IsUp == false)
        {
            GetBgObj.IsColl = islock;
        }
        GetUpScreen.IsColl = islock;
        GetUIManager.GetTextWindow.IsLock = islock;
        GetUIManager.ToolBar.IsToolBarActive(toolbar, !islock);
        GetItem.IsItemColl(!islock);
    }

    /// <summary>
    /// アイテムを取得した時の処理
    /// </summary>
    /// <param name="itemname">SEで取得時再生するもの</param>
    /// <param name="upobjtag">アイテムをクリックしたら飛ぶアップ</param>
    public void ItemGet(string itemname, string upobjtag)
    {
        //アイテムゲット
        GetItem.ItemGet(itemname, upobjtag, true);
        // Adds the item and immediately opens its up screen, using upobjtag for both calls.
        GetUpScreen.Show(upobjtag);
    }

    /// <summary>
    /// テキストウィンドウの表示を呼び出す
    /// </summary>
    /// <param name="leveltag">Xmlのファイル</param>
    /// <param name="calltag">テキストのタグ</param>
    public Coroutine TextWindowShow(string leveltag, string calltag)
    {
        // Returns the window's Coroutine so a caller can yield on it and carry on only after the
        // text has finished, as the stages do before unlocking events.
        return GetUIManager.GetTextWindow.OnShow(leveltag, calltag);
    }

    /// <summary>
    /// テキストウィンドウの表示を呼び出す
    /// </summary>
    /// <param name="leveltag">Xmlのファイル</param>
    /// <param name="calltag">テキストのタグ</param>
    /// <param name="issendbutton">送りボタンを使うか</param>
    public Coroutine TextWindowShow(string leveltag, string calltag, bool issendbutton)
    {
        return GetUIManager.GetTextWindow.OnShow(leveltag, calltag, issendbutton);
    }

    /// <summary>
    /// テキストウィンドウの表示を呼び出す
    /// </summary>
    /// <param name="leveltag">Xmlのファイル</param>
    /// <param name="calltag">テキストのタグ</param>
    /// <param name="waittime">テキスト表示が終わってから終わるまでの時間</param>
    public Coroutine TextWindowShow(string leveltag, string calltag, float waittime)
    {
        return GetUIManager.GetTextWindow.OnShow(leveltag, calltag, waittime);
    }

    #endregion//ゲームで使用するメソッド
}
