using EscapeSystem;

namespace UI
{
    /// <summary>
    /// テキストウィンドウの一行ごとの設定
    /// </summary>
    public delegate void TextWindowSetting(TextDataAsset.DataObj dataobj);
}
