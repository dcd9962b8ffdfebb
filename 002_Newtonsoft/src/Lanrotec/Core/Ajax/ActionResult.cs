using System;
using System.Collections.Generic;

namespace Lanrotec.Core.Ajax
{
    /// <summary>
    /// Derives from a dictionary, so callers can add extra keys beside the typed properties.
    /// </summary>
    public class ActionResult : Dictionary<string, object>, IActionResult
    {
        // 属性写入字典的键，客户端读到的 JSON 就是这个字典
        public string msg
        {
            get { return Get("msg") as string; }
            set { this["msg"] = value; }
        }

        public bool success
        {
            get { return Get("success") as bool? ?? false; }
            set { this["success"] = value; }
        }

        public object Data
        {
            get { return Get("data"); }
            set { this["data"] = value; }
        }

        /// <summary>
        /// Holds the same object as Data: both are the "data" key.
        /// </summary>
        public object data
        {
            get { return Get("data"); }
            set { this["data"] = value; }
        }

        private object Get(string key)
        {
            object value;
            return TryGetValue(key, out value) ? value : null;
        }

        public ActionResult()
        {
        }

        public ActionResult(object data) : this(true, data)
        {
        }

        public ActionResult(bool success, object data)
        {
            this.success = success;
            this.data = data;
        }

        public static ActionResult Success(object data)
        {
            return Success(null, data);
        }

        public static ActionResult Success(string msg = null, object data = null)
        {
            return new ActionResult
            {
                msg = msg,
                success = true,
                Data = data,
                data = data
            };
        }
        /// <summary>
        /// Both Faild overloads leave Data and data null.
        /// </summary>
        public static ActionResult Faild(string msg = null)
        {
            return new ActionResult
            {
                msg = msg,
                success = false
            };
        }

        /// <summary>
        /// Takes only the exception message; a null error throws here rather than returning a
        /// result.
        /// </summary>
        public static ActionResult Faild(Exception error)
        {
            return new ActionResult
            {
                msg = error.Message,
                success = false
            };
        }

        public static ActionResult Try(Func<object, ActionResult> func)
        {
            try
            {
                // The function always receives null as its argument.
                return func(null);
            }
            catch (Exception error)
            {
                return Faild(error);
            }
        }

        public static ActionResult Try(Action<object> action)
        {
            try
            {
                action(null);

                // A finished action yields success with null message and data.
                return Success();
            }
            catch (Exception error)
            {
                return Faild(error);
            }
        }
    }
}
