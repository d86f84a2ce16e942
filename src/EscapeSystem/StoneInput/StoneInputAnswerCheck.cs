using System.Collections.Generic;

namespace EscapeSystem.StoneInput
{
    /// <summary>
    /// 入力装置の答え合わせ（押したキーの並び）
    /// </summary>
    public delegate void StoneInputAnswerCheck(List<string> pushedkey);
}
