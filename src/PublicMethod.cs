/*
 * Joins any number of arguments into one string in order; for example StringBuild("Stage", 3)
 * gives "Stage3", and null parts add nothing.
 */
using System.Text;

/// <summary>
/// どこからでも使う処理
/// </summary>
public static class PublicMethod
{
    /// <summary>
    /// 引数を順に繋いだ文字列
    /// </summary>
    public static string StringBuild(params object[] parts)
    {
        StringBuilder builder = new StringBuilder();
        foreach (object part in parts)
        {
            builder.Append(part);
        }
        return builder.ToString();
    }
}
