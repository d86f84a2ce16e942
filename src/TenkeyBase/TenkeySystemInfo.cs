/*
 * The values 0 and 1 are used directly as indexes.
 */
namespace TenkeyBase
{
    /// <summary>
    /// テンキーのランプ（tenkeysysteminfoの添字）
    /// </summary>
    public enum TenkeySystemInfo
    {
        Err = 0,
        Success = 1,
    }
}
