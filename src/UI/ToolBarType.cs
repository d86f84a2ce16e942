/*
 * Bit flags, so All (3) selects both bars when tested with HasFlag.
 */
using System;

namespace UI
{
    /// <summary>
    /// ツールバーの種類
    /// </summary>
    [Flags]
    public enum ToolBarType
    {
        Top = 1 << 0,
        Bottom = 1 << 1,
        All = Top | Bottom,
    }
}
