/*
 * Downloads the hint text for a stage from each path in turn and keeps it as key-to-text pairs.
 * Init clears the table and starts a coroutine that checks each request once per frame and skips
 * any path that fails. GetData returns an empty string for any key not loaded yet, and a later
 * line with the same key replaces the earlier one, also across paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using ActTransmission;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// ステージのヒント文をサーバーから落とす。「キー[TAB]本文」の行
    /// </summary>
    public class HintTextDL : MonoBehaviour
    {
        /// <summary>
        /// Shared by every instance; a request that takes longer than 10 seconds is cancelled.
        /// </summary>
        static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

        readonly Dictionary<string, string> datas = new Dictionary<string, string>();

        /// <summary>
        /// pathsを順に ServerUrl + path + "?stage=" + stageid から落とす
        /// </summary>
        public void Init(int stageid, string[] paths)
        {
            datas.Clear();
            StartCoroutine(IDownload(stageid, paths));
        }

        /// <summary>
        /// キーの本文。無ければ空文字
        /// </summary>
        public string GetData(string key)
        {
            string text;
            return datas.TryGetValue(key, out text) ? text : string.Empty;
        }

        IEnumerator IDownload(int stageid, string[] paths)
        {
            foreach (string path in paths)
            {
                string url = DataTransmission.ServerUrl + path + "?stage=" + stageid;
                var task = client.GetStringAsync(url);
                while (!task.IsCompleted)
                {
                    yield return null;
                }

                if (task.IsFaulted || task.IsCanceled)
                {
                    // A cancelled task carries no exception, so a cancellation caused by the
                    // timeout is logged as timeout.
                    string reason = task.Exception != null ? task.Exception.GetBaseException().Message : "timeout";
                    Debug.Log("HintTextDL failed: " + url + " " + reason);
                    continue;
                }

                Parse(task.Result);
            }
        }

        void Parse(string source)
        {
            foreach (string rawline in source.Split('\n'))
            {
                string line = rawline.TrimEnd('\r');
                // Only the first tab splits the line, so "door[TAB]under the mat" stores key
                // "door" with the text "under the mat"; lines without a tab are skipped, and a
                // trailing carriage return is trimmed first.
                int tab = line.IndexOf('\t');
                if (tab < 0)
                {
                    continue;
                }
                datas[line.Substring(0, tab)] = line.Substring(tab + 1);
            }
        }
    }
}
