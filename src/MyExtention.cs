/*
 * Extension helpers for Unity components and lists: collecting components from descendants,
 * activating objects, comparing lists in order and changing only a sprite's alpha.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Unityの型とListの拡張
/// </summary>
public static class MyExtention
{
    /// <summary>
    /// 子孫（自分は除く）のTを、子の順に深さ優先で集める
    /// </summary>
    public static List<T> GetAllChildren<T>(this Transform self, bool includeInactive)
    {
        List<T> list = new List<T>();
        // Walks depth-first in child order, adding each child's components before those of its
        // descendants; for a root with children A (which has child A1) and B, the order is A, A1,
        // B.
        AddChildren(self, includeInactive, list);
        return list;
    }

    static void AddChildren<T>(Transform parent, bool includeInactive, List<T> list)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            // An inactive object's whole subtree is inactive too.
            if (!includeInactive && !child.gameObject.activeInHierarchy)
            {
                continue;
            }
            list.AddRange(child.GetComponents<T>());
            AddChildren(child, includeInactive, list);
        }
    }

    /// <summary>
    /// プレハブから作る
    /// </summary>
    public static GameObject PrefabMake(this GameObject prefab)
    {
        return Object.Instantiate(prefab);
    }

    public static void SetActive(this Component component, bool value)
    {
        component.gameObject.SetActive(value);
    }

    /// <summary>
    /// The second flag is not used.
    /// </summary>
    public static void SetActive(this Component component, bool value, bool b)
    {
        component.gameObject.SetActive(value);
    }

    public static Collider2D GetCollider2D(this Component component)
    {
        return component.GetComponent<Collider2D>();
    }

    /// <summary>
    /// 同じ順で同じ要素か
    /// </summary>
    public static bool ListEqual<T>(this List<T> list, List<T> other)
    {
        // Two references to the same list, or two nulls, count as equal; one null and one list do
        // not.
        if (ReferenceEquals(list, other))
        {
            return true;
        }
        if (list == null || other == null || list.Count != other.Count)
        {
            return false;
        }

        // Elements are compared pairwise with the type's default equality, so order matters: [1,
        // 2] and [2, 1] are not equal.
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        for (int i = 0; i < list.Count; i++)
        {
            if (!comparer.Equals(list[i], other[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// アルファだけ変える
    /// </summary>
    public static void SetColor(this SpriteRenderer renderer, float alpha)
    {
        // The color is copied, changed and assigned back because renderer.color returns a copy of
        // the struct, and editing that copy alone would change nothing.
        Color color = renderer.color;
        color.a = alpha;
        renderer.color = color;
    }

    /// <summary>
    /// 数字をformatで文字列にしたリスト（"d2" なら 1 → "01"）
    /// </summary>
    public static List<string> IntToString(List<int> values, string format)
    {
        return values.Select(value => value.ToString(format)).ToList();
    }
}
