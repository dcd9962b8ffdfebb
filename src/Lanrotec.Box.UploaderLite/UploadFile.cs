/*
 * Wraps one local file for page script. It hashes the file into a Code on a background thread,
 * then sends byte ranges of the file to the server, either by HTTP POST or through SocketSend when
 * App.UseSocket is set. Results and progress go back to script callbacks, posted onto each
 * callback's dispatcher. Running hash threads and HTTP requests are kept in lists so DoDelete can
 * abort them. The shared deleted flag stops the copy and hash loops and suppresses later HTTP
 * completion callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Browser;

namespace Lanrotec.Box.UploaderLite
{
    [ScriptableType]
    public class UploadFile
    {
        FileInfo File;
        /// <summary>
        /// Hash threads still running; each removes itself when done, and DoDelete aborts any that
        /// remain.
        /// </summary>
        List<Thread> threads = new List<Thread>();
        /// <summary>
        /// HTTP requests in flight; the complete action removes each one, and DoDelete aborts the
        /// rest.
        /// </summary>
        List<WebRequest> requests = new List<WebRequest>();
        WebClient webClient;
        /// <summary>
        /// Set by DoDelete; read by the upload copy loop, the hash progress callback and the HTTP
        /// complete action.
        /// </summary>
        bool deleted = false;


        [ScriptableMember]
        public String Name { get; set; }

        [ScriptableMember]
        public long Size { get; set; }

        /// <summary>
        /// Sent as the code query value; filled by GetCode, and a non-empty value makes GetCode
        /// skip hashing.
        /// </summary>
        public String Code { get; set; }

        ScriptObject _provider;
        /// <summary>
        /// Script object whose url property is the base upload address that Send reads.
        /// </summary>
        public ScriptObject Provider
        {
            get { return _provider; }
            set { _provider = value; }
        }

        /// <summary>
        /// Name and Size are copied from the file once here and are not refreshed later.
        /// </summary>
        public UploadFile(FileInfo file)
        {
            this.File = file;
            this.Name = file.Name;
            this.Size = file.Length;
        }

        [ScriptableMember]
        public void Send(long start, long end, ScriptObject onComplete, ScriptObject onProgress)
        {
            if (App.UseSocket)
            {
                sendBySocket(start, end, onComplete, onProgress);
                return;
            }
            String url = Provider.GetProperty("url") as String;
            // Example: start 0 and Code abc append &cmd=4&pos=0&code=abc&by=sl; a relative result
            // is resolved against the page's address.
            url += string.Format("&cmd={0}&pos={1}&code={2}&by=sl", (int)Cmds.Upload, start, Code);
            Uri uri = new Uri(HtmlPage.Document.DocumentUri, url);
            sendByHttp(start, end, onComplete, onProgress, uri);
        }

        void sendBySocket(long start, long end, ScriptObject onComplete, ScriptObject onProgress)
        {
            // pTime limits progress reports to one per 200 ms; completion on this path is not
            // gated by deleted.
            DateTime pTime = DateTime.Now;
            var socket = new SocketSend(Code, File,
                (res) => onComplete.Dispatcher.BeginInvoke(() => onComplete.InvokeSelf(res)),
                (sended) =>
                {
                    if ((DateTime.Now - pTime).TotalMilliseconds < 200)
                        return;
                    pTime = DateTime.Now;
                    onProgress.Dispatcher.BeginInvoke(() => onProgress.InvokeSelf(sended));
                });
            socket.Send(start, end);
        }

        void sendByHttp(long start, long end, ScriptObject onComplete, ScriptObject onProgress, Uri url)
        {
            // One HTTP call sends at most 2 MiB: start 0 and end 5,000,000 become end 2,097,152,
            // so further Sends are needed for the rest.
            if (end - start > 1024 * 1024 * 2)
                end = start + 1024 * 1024 * 2;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/octet-stream";
            requests.Add(request);
            // Both success and failure end here, so the request always leaves the list; after
            // DoDelete the script callback is dropped.
            Action<string> complete = (String res) =>
            {
                requests.Remove(request);
                if (!deleted)
                    onComplete.Dispatcher.BeginInvoke(() => onComplete.InvokeSelf(res));
            };
            Action getResponse = () =>
            {
                // Reads the whole response body as text; any error reports an empty string
                // instead.
                request.BeginGetResponse(new AsyncCallback((result) =>
                {
                    try
                    {
                        var req = (HttpWebRequest)result.AsyncState;
                        HttpWebResponse response = (HttpWebResponse)req.EndGetResponse(result);
                        using (var stream = response.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                String html = reader.ReadToEnd();
                                reader.Close();
                                complete(html);
                            }
                        }
                    }
                    catch
                    {
                        complete("");
                    }
                }), request);
            };
            Int64 uploaded = 0;

            // Runs once the request stream is ready: it copies the range, sends a final progress
            // report, then starts the response read, so the response is read only after the body
            // is written.
            AsyncCallback write = (result) =>
            {
                var request2 = (HttpWebRequest)result.AsyncState;
                using (Stream requestStream = request.EndGetRequestStream(result))
                {
                    using (var fileStream = File.OpenRead())
                    {
                        // On a freshly opened stream Current equals Begin, so this moves to start.
                        fileStream.Seek(start, SeekOrigin.Current);
                        byte[] buffer = new byte[4096];
                        int i = 0;
                        DateTime pTime = DateTime.Now;
                        // Reads at most 4096 bytes and never past end; once Position reaches end
                        // the count becomes zero and the loop stops.
                        while ((i = fileStream.Read(buffer, 0, (int)Math.Min(end - fileStream.Position, buffer.Length))) > 0)
                        {
                            if (deleted)
                            {
                                // The throw ends the copy; the outer catch turns it into an
                                // empty-string completion, which deleted then suppresses.
                                throw new Exception("已删除");
                            }
                            requestStream.Write(buffer, 0, i);
                            uploaded += i;
                            //在ui线程汇报
                            if (onProgress != null)
                            {
                                // Reports at most once every 300 ms; skipped reports are covered
                                // by the final report after the loop.
                                if ((DateTime.Now - pTime).TotalMilliseconds < 300)
                                    continue;
                                pTime = DateTime.Now;
                                var sended = fileStream.Position - start;
                                onProgress.Dispatcher.BeginInvoke(() => onProgress.InvokeSelf(sended));
                            }
                        }
                        requestStream.Close();
                        fileStream.Close();
                    }
                }
                if (onProgress != null)
                {
                    // After a full copy the last report is the whole range length, so script sees
                    // the chunk as finished.
                    var sended = end - start;
                    onProgress.Dispatcher.BeginInvoke(() => onProgress.InvokeSelf(sended));
                }
                getResponse();
            };
            // Exceptions from writing, including the deleted check, become an empty-string
            // completion.
            request.BeginGetRequestStream(new AsyncCallback((result) =>
            {
                try
                {
                    write(result);
                }
                catch
                {
                    complete("");
                }
            }), request);
        }

        [ScriptableMember]
        public void GetCode(ScriptObject callback, ScriptObject onProgress)
        {
            // A cached code is returned at once, and the file is not hashed again.
            if (!String.IsNullOrEmpty(Code))
            {
                if (callback != null)
                    callback.InvokeSelf(this.Code);
                return;
            }
            //开线程算MD5
            Action threadAction = () =>
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                Action<long, long> progress = null;
                if (onProgress != null)
                {
                    DateTime pTime = DateTime.Now;
                    progress = (long current, long total) =>
                    {
                        // Throwing from the progress callback is how DoDelete stops a hash that is
                        // running.
                        if (deleted)
                        {
                            throw new Exception("已删除");
                        }
                        // Example: current 50 and total 200 give percent 25.0; reports come at
                        // most every 50 ms.
                        if ((DateTime.Now - pTime).TotalMilliseconds < 50)
                            return;
                        pTime = DateTime.Now;
                        double percent = (current * 100.0 / total);
                        onProgress.Dispatcher.BeginInvoke(() => onProgress.InvokeSelf(current, total, percent));
                    };
                }
                FileStream file = File.OpenRead();
                byte[] md5_data = md5.ComputeHash(file, progress);
                file.Close();
                // Code is stored before the callback, so later GetCode calls return it without
                // hashing.
                Code = EncryptUtility.GetEncryptedResult(md5_data);
                //UI线程回调
                if (callback != null)
                    callback.Dispatcher.BeginInvoke(() => callback.InvokeSelf(this.Code));
            };
            //分两层包裹错误
            Thread thread = new Thread(new ThreadStart(() =>
            {
                // Any failure, including a delete, is swallowed, so callback is not invoked in
                // that case.
                try
                {
                    threadAction();
                }
                catch
                {
                }
                threads.Remove(Thread.CurrentThread);
            }));
            thread.Start();
            threads.Add(thread);
        }

        [ScriptableMember]
        public void DoDelete()
        {
            // Threads and requests are aborted first; copy and hash loops that are still running
            // then meet the deleted flag on their next pass.
            threads.ForEach(t => { try { t.Abort(); } catch { } });
            requests.ForEach(r => { try { r.Abort(); } catch { } });
            deleted = true;
        }
    }

}
