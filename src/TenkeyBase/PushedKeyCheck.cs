using System.Collections.Generic;

namespace TenkeyBase
{
    /// <summary>
    /// テンキーの答え合わせ（押したキーの並び）
    /// </summary>
    public delegate void PushedKeyCheck(List<int> pushedkeys);
}
