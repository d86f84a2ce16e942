/*
 * Declares Show, a parameterless delegate type for up screen handlers.
 */
namespace EscapeSystem.ObjReferenceInterface
{
    public static class Event
    {
        /// <summary>
        /// アップを表示した・閉じた時の処理
        /// </summary>
        public delegate void Show();
    }
}
