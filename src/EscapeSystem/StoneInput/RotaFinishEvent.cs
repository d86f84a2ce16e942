namespace EscapeSystem.StoneInput
{
    /// <summary>
    /// 回転ボタンの回転が終わった（ボタン自身を渡す）
    /// </summary>
    public delegate void RotaFinishEvent(RotationButton button);
}
