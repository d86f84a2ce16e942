/*
 * Holds string-keyed flags in a static dictionary that lives for the whole process and is emptied
 * only by AllDelete.
 */
using System.Collections.Generic;

namespace EscapeSystem
{
    /// <summary>
    /// ステージ中だけ使うフラグ置き場（メモリ上の string→bool）
    /// </summary>
    public static class Session
    {
        static readonly Dictionary<string, bool> booleans = new Dictionary<string, bool>();

        /// <summary>
        /// 保存された値。無ければdefaultvalue
        /// </summary>
        public static bool GetBoolean(string key, bool defaultvalue = false)
        {
            bool value;
            // A key that was never set, or was removed by AllDelete, reads as defaultvalue.
            return booleans.TryGetValue(key, out value) ? value : defaultvalue;
        }

        public static void SetBoolean(string key, bool value)
        {
            // Setting a key again overwrites its value.
            booleans[key] = value;
        }

        /// <summary>
        /// 全部消す（ステージ終了時）
        /// </summary>
        public static void AllDelete()
        {
            booleans.Clear();
        }
    }
}
