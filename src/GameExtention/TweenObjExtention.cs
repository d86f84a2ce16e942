/*
 * Defines the tween kinds as bit flags so they can be combined, for example Position | Alpha is 3.
 */
using System;

namespace GameExtention
{
    public static class TweenObjExtention
    {
        /// <summary>
        /// TweenObjで使うトゥイーンの種類（組み合わせ可）
        /// </summary>
        [Flags]
        public enum TweenerType
        {
            Position = 1 << 0,
            Alpha = 1 << 1,
        }
    }
}
