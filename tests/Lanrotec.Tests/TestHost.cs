using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;

namespace Lanrotec.Tests
{
    /// <summary>
    /// The web site for tests: an ASP.NET application domain over web/ (its web.config, App_Data)
    /// with the test build as bin. Tests that need a request, a session or the site's settings run
    /// their body there through Run.
    /// </summary>
    public sealed class Site : MarshalByRefObject
    {
        /// <summary>
        /// Five levels up from the test build output to the repository's web/ folder, so this
        /// breaks if the build output moves to a different depth.
        /// </summary>
        public static readonly string WebRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../web/"));
        private static Site host;

        private static Site Host
        {
            get
            {
                if (host != null) return host;
                // The site is built once per process. The folder is named by process id so that
                // parallel runs don't share it, and it is cleared first so no leftover from an
                // earlier process with the same id remains.
                var dir = Path.Combine(Path.GetTempPath(), "lanrotec-site-" + Process.GetCurrentProcess().Id);
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
                Directory.CreateDirectory(dir);
                // Everything but bin is a symbolic link, so the site reads web.config as it stands
                // and anything written under App_Data lands in web/ itself.
                foreach (var entry in Directory.GetFileSystemEntries(WebRoot))
                    if (Path.GetFileName(entry) != "bin") Link(entry, Path.Combine(dir, Path.GetFileName(entry)));
                // bin points at the test build, so the site loads exactly the assemblies under
                // test.
                Link(AppDomain.CurrentDomain.BaseDirectory, Path.Combine(dir, "bin"));
                // This returns a proxy into the new domain, which is why Site derives from
                // MarshalByRefObject.
                return host = (Site)ApplicationHost.CreateApplicationHost(typeof(Site), "/", dir);
            }
        }

        private static void Link(string target, string name)
        {
            // Uses ln, so the host needs a Unix-like system. The trailing slash is trimmed so the
            // link names the directory, and the wait makes sure every link exists before the
            // application domain starts.
            Process.Start(new ProcessStartInfo("ln", "-s \"" + target.TrimEnd('/') + "\" \"" + name + "\"") { UseShellExecute = false }).WaitForExit();
        }

        /// <summary>
        /// Runs a static test body in the site's application domain.
        /// </summary>
        public static void Run(Action test)
        {
            // Only the type and method name cross into the site's domain, so the body must be a
            // static method; a lambda that captures variables would not be found there.
            var error = Host.Invoke(test.Method.DeclaringType.AssemblyQualifiedName, test.Method.Name);
            // The failure comes back as text because the exception itself may not cross the domain
            // boundary.
            if (error != null) throw new Xunit.Sdk.XunitException(error);
        }

        private static bool started;

        public string Invoke(string type, string method)
        {
            try
            {
                // Each test starts with a fresh visitor, so no test inherits another's login.
                Session = null;
                // started is static in the site's domain, so the start sequence runs once per
                // domain, not once per test.
                if (!started)
                {
                    // the start that web/Global.asax runs
                    started = true;
                    // A current request must exist before the start code, which may read
                    // HttpContext.Current.
                    Request("Ajax.ashx");
                    Lanrotec.Box.Portal.Global.Application_Start();
                    Lanrotec.Box.Services.Initializer.Application_Start();
                    Lanrotec.Core.ApplicationModule.Start();
                }
                Type.GetType(type).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
                return null;
            }
            catch (Exception e)
            {
                // Unwraps the reflection wrapper so the report shows the test's own failure.
                return (e is TargetInvocationException ? e.InnerException : e).ToString();
            }
        }

        public override object InitializeLifetimeService()
        {
            // A null lease keeps the proxy alive for the whole run; otherwise remoting could
            // collect it between slow tests.
            return null;
        }

        /// <summary>
        /// The visitor's session, kept from one Request to the next within a test.
        /// </summary>
        public static HttpSessionStateContainer Session;

        /// <summary>
        /// Makes a request to the site current: page, query string and, for a POST, the form.
        /// </summary>
        public static HttpContext Request(string page, string query = "", string form = null)
        {
            var output = new StringWriter();
            var context = new HttpContext(new Worker(page, query, form, output));
            // Reusing Session keeps a login from one Call to the next. A new one gets a random id
            // and a 20-minute timeout.
            SessionStateUtility.AddHttpSessionStateToContext(context, Session ?? (Session = new HttpSessionStateContainer(Guid.NewGuid().ToString("N"),
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false)));
            return HttpContext.Current = context;
        }

        /// <summary>
        /// Runs the handler for a request (as the request's handler, as the pipeline sets it) and returns what it wrote.
        /// </summary>
        public static string Call(IHttpHandler handler, string page, string query, string form = null)
        {
            var context = Request(page, query, form);
            context.Handler = handler;
            // Mono's CurrentHandler is the last handler its pipeline pushed
            typeof(HttpContext).GetMethod("PushHandler", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(context, new object[] { handler });
            handler.ProcessRequest(context);
            // Flushing pushes the buffered response into the worker, so Output is complete before
            // it is read.
            context.Response.Flush();
            return ((Worker)((IServiceProvider)context).GetService(typeof(HttpWorkerRequest))).Output.ToString();
        }

        /// <summary>
        /// A request built in memory: a form makes it a POST with the whole body preloaded, and the
        /// response is collected as UTF-8 text.
        /// </summary>
        private class Worker : SimpleWorkerRequest
        {
            private readonly byte[] body;
            private readonly string path;
            public readonly StringBuilder Output = new StringBuilder();

            public Worker(string page, string query, string form, TextWriter output) : base(page, query, output)
            {
                body = form == null ? null : Encoding.UTF8.GetBytes(form);
                path = "/" + page;
            }

            public override string GetUriPath() { return path; }
            public override string GetFilePath() { return path; }
            public override string GetPathInfo() { return ""; }
            public override int GetPreloadedEntityBodyLength() { return body == null ? 0 : body.Length; }
            public override int GetTotalEntityBodyLength() { return GetPreloadedEntityBodyLength(); }
            /// <summary>
            /// Nothing is left to read, because the body is always handed over in full by
            /// GetPreloadedEntityBody.
            /// </summary>
            public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

            public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override string GetKnownRequestHeader(int index)
            {
                // Without these headers the form would not be parsed into Request.Form.
                if (body != null && index == HeaderContentType) return "application/x-www-form-urlencoded; charset=utf-8";
                if (body != null && index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }
            public override void SendResponseFromMemory(byte[] data, int length)
            {
                Output.Append(Encoding.UTF8.GetString(data, 0, length));
            }
            public override void SendResponseFromFile(string filename, long offset, long length)
            {
                var data = new byte[length];
                using (var file = File.OpenRead(filename)) { file.Seek(offset, SeekOrigin.Begin); file.Read(data, 0, data.Length); }
                SendResponseFromMemory(data, data.Length);
            }
        }
    }
}
