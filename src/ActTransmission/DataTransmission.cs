using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;

namespace ActTransmission
{
    /// <summary>
    /// ゲームのサーバーとの通信
    /// </summary>
    public static class DataTransmission
    {
        /// <summary>
        /// The server address is a setting (GAME_SERVER_URL); by default it points at this machine.
        /// </summary>
        public static string ServerUrl = GetServerUrl();

        static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

        static string GetServerUrl()
        {
            string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            return string.IsNullOrEmpty(url) ? "http://127.0.0.1:8080" : url;
        }

        /// <summary>
        /// datasをフォームでServerUrl/logへ送る。失敗はログに出すだけ
        /// </summary>
        /// <param name="islog">trueなら成功した返事もログに出す（送るのはいつも）</param>
        public static IEnumerator LogToServer(bool islog, PostData[] datas)
        {
            FormUrlEncodedContent content = new FormUrlEncodedContent(
                datas.Select(data => new KeyValuePair<string, string>(data.key, data.value)));
            var task = client.PostAsync(ServerUrl + "/log", content);
            while (!task.IsCompleted)
            {
                yield return null;
            }

            if (task.IsFaulted || task.IsCanceled)
            {
                string reason = task.Exception != null ? task.Exception.GetBaseException().Message : "timeout";
                Debug.Log("LogToServer failed: " + reason);
            }
            else if (islog)
            {
                Debug.Log("LogToServer: " + (int)task.Result.StatusCode + " " + task.Result.StatusCode);
            }
        }
    }
}
