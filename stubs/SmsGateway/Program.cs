// Stands in for the SMS gateway, the outside server SMSService posts messages to (appSettings SMSApiUrl).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace SmsGateway
{
    /// <summary>
    /// POST {url}send with key, id, numbers (comma separated) and content: each number gets the text,
    /// one line per number is appended to the record file (time, key, id, number, text), and the answer
    /// is "OK:&lt;messages spent&gt;" (70 characters a message) or "ERR:&lt;reason&gt;".
    /// Usage: SmsGateway.exe http://127.0.0.1:9110/ /var/lib/lanrotec/sms/messages.txt
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(args[0], args[1]);
            Console.WriteLine("SMS gateway stand-in on " + args[0] + ", messages in " + args[1]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public static HttpListener Start(string url, string recordFile)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(recordFile)));
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            listener.BeginGetContext(OnRequest, Tuple.Create(listener, recordFile));
            return listener;
        }

        private static void OnRequest(IAsyncResult ar)
        {
            var state = (Tuple<HttpListener, string>)ar.AsyncState;
            HttpListenerContext context;
            try
            {
                context = state.Item1.EndGetContext(ar);
            }
            catch (Exception)
            {
                return; // stopped
            }
            state.Item1.BeginGetContext(OnRequest, state);
            string answer;
            if (context.Request.HttpMethod != "POST" || !context.Request.Url.AbsolutePath.EndsWith("/send"))
            {
                context.Response.StatusCode = 404;
                answer = "ERR:not found";
            }
            else
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                answer = Send(HttpUtility.ParseQueryString(body, Encoding.UTF8), state.Item2);
            }
            var bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string Send(System.Collections.Specialized.NameValueCollection form, string recordFile)
        {
            var numbers = (form["numbers"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).Where(n => n.Length > 0).ToArray();
            var content = form["content"] ?? "";
            if (numbers.Length == 0)
                return "ERR:no number";
            if (content.Length == 0)
                return "ERR:no content";
            var bad = numbers.FirstOrDefault(n => !n.TrimStart('+').All(char.IsDigit));
            if (bad != null)
                return "ERR:bad number " + bad;
            var text = content.Replace("\\", "\\\\").Replace("\r", "").Replace("\n", "\\n");
            lock (typeof(Program))
                File.AppendAllLines(recordFile, numbers.Select(n => string.Join("\t", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), form["key"], form["id"], n, text)), Encoding.UTF8);
            return "OK:" + numbers.Length * ((content.Length + 69) / 70);
        }
    }
}
