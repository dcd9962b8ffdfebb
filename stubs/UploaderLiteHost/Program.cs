// Stands in for the web page and browser plug-in host that drive Lanrotec.Box.UploaderLite's uploader: the page's script part (login, Check, the send loop) and the plug-in's start parameters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Browser;
using Lanrotec.Box.UploaderLite;

namespace UploaderLiteHost
{
    /// <summary>
    /// UploaderLiteHost.exe server login password folderId file [socket|http] [socketPort] [until]
    /// Logs in, makes an UploadFile for the file, computes its code, checks it with the server
    /// (Upload.ashx cmd=2) and sends it from the offset the server reports until the answer is OK.
    /// With until it stops after that byte (the next run goes on from there).
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 5)
            {
                Console.Error.WriteLine("usage: UploaderLiteHost.exe server login password folderId file [socket|http] [socketPort] [until]");
                return 2;
            }
            var server = new Uri(args[0]);
            var path = args[4];
            HtmlPage.Document.DocumentUri = server;
            App.UseSocket = args.Length > 5 && args[5] == "socket";
            if (args.Length > 6)
                App.SocketPort = int.Parse(args[6]);
            var until = args.Length > 7 ? long.Parse(args[7]) : long.MaxValue;

            // the browser sends the site's cookie with every request of the page, the plug-in's too
            var cookies = new CookieContainer();
            WebRequest.RegisterPrefix(server.GetLeftPart(UriPartial.Authority) + "/", new BrowserRequests { Cookies = cookies });
            Console.WriteLine("login: " + Get(new Uri(server, "Ajax.ashx?service=SysService&method=Login"), "loginName=" + Uri.EscapeDataString(args[1]) + "&password=" + Uri.EscapeDataString(args[2])));

            var name = Path.GetFileName(path);
            var file = new UploadFile(new FileInfo(path));
            var query = "dir=" + args[3] + "&name=" + Uri.EscapeDataString(name) + "&size=" + file.Size;
            file.Provider = new ScriptObject(new Dictionary<string, object> { { "url", "Upload.ashx?" + query } });

            var code = Wait(done => file.GetCode(Function(done), null));
            Console.WriteLine("code: " + code);
            var answer = Get(new Uri(server, "Upload.ashx?cmd=2&code=" + code + "&" + query), null);
            Console.WriteLine("check: " + answer);
            long offset;
            while (long.TryParse(answer, out offset) && offset < until)
            {
                var end = Math.Min(file.Size, until);
                answer = Wait(done => file.Send(offset, end, Function(done), Function(sent => { })));
                Console.WriteLine((App.UseSocket ? "socket" : "http") + " " + offset + "-" + end + ": " + answer);
            }
            return answer == "OK" || long.TryParse(answer, out offset) ? 0 : 1;
        }

        /// <summary>
        /// A page script function that passes its first argument on.
        /// </summary>
        static ScriptObject Function(Action<string> action)
        {
            return new ScriptObject(a => { action(Convert.ToString(a[0])); return null; });
        }

        static string Wait(Action<Action<string>> start)
        {
            string result = null;
            var done = new ManualResetEvent(false);
            start(r => { result = r; done.Set(); });
            done.WaitOne();
            return result;
        }

        static string Get(Uri url, string form)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return form == null ? client.DownloadString(url) : client.UploadString(url, form);
            }
        }

        class BrowserRequests : IWebRequestCreate
        {
            public CookieContainer Cookies;

            public WebRequest Create(Uri uri)
            {
                var request = (HttpWebRequest)WebRequest.CreateDefault(uri);
                request.CookieContainer = Cookies;
                return request;
            }
        }
    }
}
