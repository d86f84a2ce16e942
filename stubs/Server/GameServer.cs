// Stand-in for the game's server: a plain HTTP server (System.Net.HttpListener) at the address of the
// setting GAME_SERVER_URL (DataTransmission.ServerUrl, by default http://127.0.0.1:8080). The host starts it
// in-process. GET /hint?stage=N serves stage N's hint texts from hints.txt (`N<TAB>key<TAB>text` lines) as
// `key<TAB>text` lines; POST /log prints the form pairs it receives.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Server
{
    public static class GameServer
    {
        private static HttpListener listener;

        public static string DataFile { get { return Path.Combine(AppContext.BaseDirectory, "Server", "hints.txt"); } }

        /// <summary>Starts listening at url; once per process.</summary>
        public static void Start(string url)
        {
            if (listener != null) return;
            listener = new HttpListener();
            listener.Prefixes.Add(url.TrimEnd('/') + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private static void Serve()
        {
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                var request = context.Request;
                string body = string.Empty;
                if (request.HttpMethod == "GET" && request.Url.AbsolutePath == "/hint")
                {
                    body = Hints(request.QueryString["stage"]);
                }
                else if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/log")
                {
                    string form;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) form = WebUtility.UrlDecode(reader.ReadToEnd());
                    Console.Out.WriteLine("[server] log: " + form);
                    body = "ok";
                }
                else context.Response.StatusCode = 404;
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static string Hints(string stage)
        {
            var lines = File.ReadAllLines(DataFile).Select(l => l.Split(new[] { '\t' }, 2)).Where(p => p.Length == 2 && p[0] == stage);
            return string.Concat(lines.Select(p => p[1] + "\n"));
        }
    }
}
