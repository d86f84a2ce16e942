using System.Collections.Generic;

namespace EscapeSystem.StoneInput
{
    /// <summary>
    /// 回転入力の答え合わせ（ボタンごとのタップ数）
    /// </summary>
    public delegate void AnswerCheck(List<int> tapcounts);
}
