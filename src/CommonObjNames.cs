/*
 * Holds the string keys shared by the common-object handlers. Each value is passed to both
 * GetCommonMethod.SetEvent and the GetUpScreen lookups, so one string names the event entry and
 * the up-screen object together. Changing a value changes which entry and which up object are
 * found.
 */
using UnityEngine;

/// <summary>
/// Lookups use the string value, not the summary text above it. Ground refers to the GROND constant
/// by that spelling.
/// </summary>
public static class CommonObjNames
{
    /// <summary>壁</summary>
    public const string WALL = "壁";
    /// <summary>樽</summary>
    public const string BARREL = "樽";
    /// <summary>泉,池</summary>
    public const string POND = "池";
    /// <summary>壁画</summary>
    public const string MURAL = "壁画";
    /// <summary>滑車</summary>
    public const string PULLEY = "滑車";
    /// <summary>草</summary>
    public const string GRASS = "草";
    /// <summary>地面</summary>
    public const string GROND = "地面";
    /// <summary>フクロウ</summary>
    public const string OWL = "フクロウ";
    /// <summary>宝箱</summary>
    public const string TREASURECHEST = "宝箱";
    /// <summary>宝箱蓋</summary>
    public const string TREASURECHESTSWITCH = "宝箱の蓋";
    /// <summary>空家ドア</summary>
    public const string VACANTHOUSEDOOR = "空家ドア";
    /// <summary>空家前の棚</summary>
    public const string VACANTHOUSESHELF = "空家前の棚";
    /// <summary>空家前の棚上の蓋</summary>
    public const string VACANTHOUSESHELFLID = "空家前の棚の上の蓋";
    /// <summary>空家前の棚下の蓋</summary>
    public const string VACANTHOUSESHELFSWITCH = "空家前の棚の下の蓋";
    /// <summary>木箱</summary>
    public const string WOODENBOX = "木箱";
    /// <summary>木箱蓋</summary>
    public const string WOODENBOXSWITCH = "木箱の蓋";

}
