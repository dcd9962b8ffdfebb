using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;

namespace Lanrotec.Core.Ajax
{
    /// <summary>
    /// Ajax 服务处理程序：由请求得到服务类与方法名，检查权限后调用类的公共静态方法，并按返回值的类型写回结果
    /// </summary>
    public abstract class BaseHandler : IHttpHandler
    {
        /// <summary>
        /// 服务名前缀对应的类型名格式，{0} 为前缀后面的服务名，如 base.User
        /// </summary>
        public static Dictionary<string, string> TypeNameFormats = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 带 SubmitLog 的方法调用成功后，以方法与说明调用此处理
        /// </summary>
        public static Action<MethodInfo, string> OnSubmitLog;

        /// <summary>
        /// Set at the start of every ProcessRequest. Because IsReusable is false, each request gets
        /// its own handler.
        /// </summary>
        protected HttpContext Context { get; private set; }

        public HttpRequest Request
        {
            get { return Context.Request; }
        }

        public virtual bool IsReusable
        {
            get { return false; }
        }

        /// <summary>
        /// 当前请求是否 XMLHttpRequest 发出
        /// </summary>
        public static bool IsByAjax
        {
            get
            {
                var context = HttpContext.Current;
                // Outside a request this is false. The header value is compared ignoring case.
                return context != null && string.Equals(context.Request.Headers["X-Requested-With"], "XMLHttpRequest", StringComparison.OrdinalIgnoreCase);
            }
        }

        protected virtual void GetClassAndMethodName(out string className, out string methodName)
        {
            // Read from the request's combined collection, so a query string or form field named
            // service or method is used.
            className = Context.Request["service"];
            methodName = Context.Request["method"];
        }

        protected virtual Type GetClass(string className)
        {
            string format;
            // The part before the first dot picks a format; a leading dot does not count. For
            // example, "base.User" with the format "X.{0}" gives "X.User". When a prefix matches,
            // the assembly scan below is not tried.
            int dot = className.IndexOf('.');
            if (dot > 0 && TypeNameFormats.TryGetValue(className.Substring(0, dot), out format))
                return Type.GetType(string.Format(format, className.Substring(dot + 1)), false, true);
            // Otherwise the first loaded assembly that has the type (name compared ignoring case)
            // decides which type is used.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(className, false, true)).FirstOrDefault(t => t != null);
        }

        /// <summary>
        /// null 表示可以调用；否则返回的内容代替调用结果写回
        /// </summary>
        protected virtual object CheckAuthority(Type @class, MethodInfo method)
        {
            return null;
        }

        /// <summary>
        /// QueryString 与 Form 的参数，Form 优先
        /// </summary>
        protected IDictionary<string, string> GetRequestParams()
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Form is read after QueryString, so its value overwrites a key that appears in both.
            // Null keys, such as "?abc" with no "=", are skipped.
            foreach (var values in new[] { Context.Request.QueryString, Context.Request.Form })
                foreach (string key in values.AllKeys.Where(k => k != null))
                    result[key] = values[key];
            return result;
        }

        public void ProcessRequest(HttpContext context)
        {
            Context = context;
            object result;
            try
            {
                result = Invoke();
            }
            catch (ThreadAbortException)
            {
                // Rethrown so Response.End and Redirect aborts are not written back as a failure
                // result.
                throw;
            }
            catch (Exception error)
            {
                result = Failure(error);
            }
            // Write runs outside the try, so an error while serializing is not turned into a
            // failure result.
            Write(result);
        }

        private object Invoke()
        {
            string className, methodName;
            GetClassAndMethodName(out className, out methodName);
            var type = string.IsNullOrEmpty(className) ? null : GetClass(className);
            if (type == null)
                return ActionResult.Faild("服务不存在：" + className);
            var method = FindMethod(type, methodName);
            if (method == null)
                return ActionResult.Faild("方法不存在：" + methodName);

            var denied = CheckAuthority(type, method);
            // A ResultInfo<bool> with Value false denies the call with its Message; true lets it
            // go ahead. Any other non-null object is written back in place of the result.
            var passed = denied as ResultInfo<bool>;
            if (passed != null)
            {
                if (!passed.Value) return ActionResult.Faild(passed.Message);
            }
            else if (denied != null)
                return denied;

            // Checked after authority, so a caller without rights gets the authority response
            // whatever HTTP method was used.
            var ajaxMethod = method.GetCustomAttribute<AjaxMethodAttribute>();
            if (ajaxMethod != null && !string.Equals(Context.Request.HttpMethod, ajaxMethod.Method.ToString(), StringComparison.OrdinalIgnoreCase))
                return ActionResult.Faild("请使用 " + ajaxMethod.Method.ToString().ToUpper() + " 方式调用");

            // Static call with no target. Exceptions arrive wrapped in TargetInvocationException,
            // which Failure unwraps.
            var result = method.Invoke(null, BindParameters(type, method));
            var submitLog = method.GetCustomAttribute<SubmitLogAttribute>();
            // Runs only after the call returns; a method that throws is not logged.
            if (submitLog != null && OnSubmitLog != null)
                OnSubmitLog(method, submitLog.Description);
            // A void method gives null, so Write sends nothing.
            return method.ReturnType == typeof(void) ? null : result;
        }

        /// <summary>
        /// 公共静态方法，不区分大小写；派生类声明的优先，同名时无参数的优先
        /// </summary>
        private static MethodInfo FindMethod(Type type, string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            // Methods declared on the type itself come first, then inherited ones. Generic
            // definitions are skipped because they cannot be called without type arguments.
            return type.GetMethods(flags | BindingFlags.DeclaredOnly).Concat(type.GetMethods(flags | BindingFlags.FlattenHierarchy))
                .Where(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && !m.IsGenericMethodDefinition)
                .OrderBy(m => m.DeclaringType == type ? 0 : 1).ThenBy(m => m.GetParameters().Length)
                .FirstOrDefault();
        }

        /// <summary>
        /// 类或处理程序标了 UseDynamicMethodInvocation、方法标了 MethodInvocation 时，参数按名称取请求参数；
        /// 否则参数取默认值
        /// </summary>
        private object[] BindParameters(Type type, MethodInfo method)
        {
            var parameters = method.GetParameters();
            // The method needs MethodInvocation, and either the class or the handler needs
            // UseDynamicMethodInvocation. Otherwise every parameter gets its default.
            var dynamic = method.IsDefined(typeof(MethodInvocationAttribute), true)
                && (type.IsDefined(typeof(UseDynamicMethodInvocationAttribute), true) || GetType().IsDefined(typeof(UseDynamicMethodInvocationAttribute), true));
            var values = dynamic ? GetRequestParams() : new Dictionary<string, string>();
            return parameters.Select(p =>
            {
                string text;
                // Names match ignoring case. Text is converted with the invariant culture, so
                // "1.5" binds to a double. Nullable is unwrapped, so "5" binds to int?. A failed
                // conversion throws and becomes a failure result.
                if (values.TryGetValue(p.Name, out text) && text != null)
                {
                    var target = Nullable.GetUnderlyingType(p.ParameterType) ?? p.ParameterType;
                    return TypeDescriptor.GetConverter(target).ConvertFromInvariantString(text);
                }
                if (p.HasDefaultValue) return p.DefaultValue;
                // A value type with no default value gets its zero value, for example 0 for an
                // int.
                return p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
            }).ToArray();
        }

        private static ActionResult Failure(Exception error)
        {
            // Unwraps nested TargetInvocationException so the method's own exception is reported.
            while (error is TargetInvocationException && error.InnerException != null)
                error = error.InnerException;
            if (error is ThreadAbortException)
                throw error;
            // MessageException and NoDataException are expected messages and are not logged.
            if (!(error is MessageException || error is NoDataException))
                Logger.Error(error.ToString());
            var message = error.Message ?? "";
            // A message starting with "#" is a key that is looked up in MessageCenter.
            return ActionResult.Faild(message.StartsWith("#") ? MessageCenter.GetMessage(message) : message);
        }

        /// <summary>
        /// 字符串原样写出，ScriptResult/ContentResult 写出其内容，其它对象写成 JSON，void 不写
        /// </summary>
        private void Write(object result)
        {
            var response = Context.Response;
            if (result == null) return;
            var script = result as ScriptResult;
            var content = result as ContentResult;
            if (result is string || script != null || content != null)
            {
                // Plain strings go out as text/html, not as JSON.
                response.ContentType = script != null ? "text/javascript" : "text/html";
                response.Write(script != null ? script.Script : content != null ? content.Content : (string)result);
                return;
            }
            response.ContentType = "application/json";
            response.Write(JsonHelper.ToString(result));
        }
    }
}
