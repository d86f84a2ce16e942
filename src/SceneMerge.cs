/*
 * Loads the shared UI scene additively beside the current stage and exposes scene lookups by name
 * and by build index.
 */
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// ステージのシーンに共通のシーン（UI）を追加で読み込む
/// </summary>
public static class SceneMerge
{
    private static readonly string[] scenes = { "UI" };

    public static IEnumerator LoadScenes()
    {
        foreach (var name in scenes)
        {
            if (!SceneManager.GetSceneByName(name).isLoaded)
            {
                // Yielding the load operation makes the calling coroutine wait until each scene
                // has finished loading, and scenes already loaded are skipped, so a second run
                // loads nothing new.
                yield return SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
            }
        }
    }

    public static Scene GetScene(string name)
    {
        return SceneManager.GetSceneByName(name);
    }

    /// <summary>
    /// ステージ番号（シーンのビルド番号）
    /// </summary>
    public static int GetActiveSceneID()
    {
        return SceneManager.GetActiveScene().buildIndex;
    }
}
