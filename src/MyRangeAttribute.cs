/*
 * Attribute for fields that only stores a min and a max; nothing here clamps or checks a value
 * against them.
 */
using System;

/// <summary>
/// インスペクタで値の範囲を示す
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class MyRangeAttribute : Attribute
{
    public readonly float min;
    public readonly float max;

    public MyRangeAttribute(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
