using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 画面全体のフェード。UIシーンに一つ置き、静的メソッドから使う（無ければ作る）。
/// 置かれた物はステージ開始時、IsFadeLockが外れるまで覆ったまま待ってからフェードインする
/// </summary>
public class CameraFade : MonoBehaviour
{
    public enum Mode
    {
        /// <summary>覆った状態 → 透明</summary>
        In,
        /// <summary>透明 → 覆った状態</summary>
        Out,
    }

    /// <summary>
    /// 開始時のフェードインの時間
    /// </summary>
    [SerializeField]
    float fadetime = 0.5f;

    #region// 静的な状態

    static CameraFade instance = null;

    /// <summary>
    /// 静的メソッドから作る時は開始時のフェードをしない
    /// </summary>
    static bool ondemand = false;

    /// <summary>
    /// 動いている・待っているフェードの数
    /// </summary>
    static int running = 0;

    static int fadetexture = 0;
    static Color fadecolor = Color.black;

    /// <summary>
    /// trueの間、開始時のフェードインは待つ
    /// </summary>
    public static bool IsFadeLock { get; set; }

    /// <summary>
    /// フェード中か、開始時のフェードインを待っている
    /// </summary>
    public static bool IsActive { get { return running > 0; } }

    /// <summary>
    /// 覆っている間にローディングの文字を出すか
    /// </summary>
    public static bool IsLoadingTextShow { get; set; } = true;

    /// <summary>
    /// 0 = 透明、1 = 覆っている
    /// </summary>
    public static float Alpha { get; private set; }

    #endregion

    bool isopening = false;

    static CameraFade Instance
    {
        get
        {
            if (instance == null)
            {
                ondemand = true;
                // Set here too, since Awake waits while a scene is loading.
                instance = new GameObject("CameraFade").AddComponent<CameraFade>();
                ondemand = false;
            }
            return instance;
        }
    }

    void Awake()
    {
        // One made by the static API has no opening.
        bool placed = !ondemand && instance != this;
        instance = this;
        if (!placed)
        {
            return;
        }

        // A new stage starts covered, and fades left over from the last scene no longer run.
        isopening = true;
        running = 1;
        IsFadeLock = true;
        Alpha = 1f;
    }

    /// <summary>
    /// 開始時のフェードイン
    /// </summary>
    private IEnumerator Start()
    {
        if (!isopening)
        {
            yield break;
        }

        yield return new WaitWhile(() => IsFadeLock);
        yield return StartCoroutine(IFade(Mode.In, fadetime));
        running--;
    }

    /// <summary>
    /// フェードに使う画像
    /// </summary>
    public static void SetFadeTexture(int index)
    {
        fadetexture = index;
    }

    /// <summary>
    /// time秒かけてフェードする
    /// </summary>
    public static Coroutine Start(Mode mode, float time)
    {
        CameraFade fade = Instance;
        return fade.StartCoroutine(fade.IStart(mode, time));
    }

    /// <summary>
    /// colorでフェードアウトし、覆っている間にcallback、waittime待ってフェードイン
    /// </summary>
    public static Coroutine Trans(float fadetime, float waittime, Color color, Action callback)
    {
        CameraFade fade = Instance;
        return fade.StartCoroutine(fade.ITrans(fadetime, waittime, color, callback));
    }

    /// <summary>
    /// フェードアウトし、wait秒待ってシーンを読む
    /// </summary>
    public static Coroutine Trans(float time, string scene, float wait)
    {
        CameraFade fade = Instance;
        return fade.StartCoroutine(fade.ISceneTrans(time, scene, wait));
    }

    IEnumerator IStart(Mode mode, float time)
    {
        running++;
        yield return StartCoroutine(IFade(mode, time));
        running--;
    }

    IEnumerator ITrans(float time, float waittime, Color color, Action callback)
    {
        running++;
        fadecolor = color;
        yield return StartCoroutine(IFade(Mode.Out, time));
        if (callback != null)
        {
            callback();
        }
        yield return new WaitForSeconds(waittime);
        yield return StartCoroutine(IFade(Mode.In, time));
        running--;
    }

    IEnumerator ISceneTrans(float time, string scene, float wait)
    {
        // Stays active: the screen is covered until the next scene's fade takes over.
        running++;
        yield return StartCoroutine(IFade(Mode.Out, time));
        yield return new WaitForSeconds(wait);
        SceneManager.LoadScene(scene);
    }

    IEnumerator IFade(Mode mode, float time)
    {
        float from = mode == Mode.In ? 1f : 0f;
        float to = 1f - from;
        float elapsed = 0f;

        Alpha = from;
        while (elapsed < time)
        {
            yield return null;
            elapsed += Time.deltaTime;
            Alpha = Mathf.Lerp(from, to, elapsed / time);
        }
        Alpha = to;
    }
}
