/*
 * Each closed type T has its own static instance, set in Awake, so the last object of that type to
 * wake replaces any earlier one; an override of Awake must call base.Awake or Instance stays null.
 */
using UnityEngine;

/// <summary>
/// シーンに一つだけ置くコンポーネントの基底。Awakeで自分をInstanceにする
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance = null;

    /// <summary>
    /// 今のシーンのインスタンス（置かれていなければnull）
    /// </summary>
    public static T Instance
    {
        get { return instance; }
    }

    protected virtual void Awake()
    {
        instance = this as T;
    }
}
