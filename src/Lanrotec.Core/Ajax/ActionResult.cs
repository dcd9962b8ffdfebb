/*
 * Keeps every result field as a key in the dictionary itself, so serializing the object yields
 * keys such as msg, success, data and status. The static factories Success and Faild build results
 * directly. Invoke and Try run caller code and turn any exception into a failed result carrying
 * the exception's message. Setting Status also rewrites success, but setting success leaves the
 * status key untouched.
 */
using System;
using System.Collections.Generic;

namespace Lanrotec.Core.Ajax
{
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
            // A missing or non-bool value reads as false, so a parameterless new ActionResult()
            // reports failure until success is written.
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

        /// <summary>
        /// 同 msg
        /// </summary>
        public string Message
        {
            get { return msg; }
            set { msg = value; }
        }

        /// <summary>
        /// 结果状态，写为 status 键；Success 以外的状态为失败
        /// </summary>
        public Status Status
        {
            // An absent or unparseable status key yields Success whatever the success key holds,
            // so Faild("x").Status reads as Success.
            get { Status status; return Enum.TryParse(Get("status") as string, out status) ? status : Status.Success; }
            set
            {
                this["status"] = value.ToString();
                // Keeps the two keys consistent for this path: setting HasExist stores "HasExist"
                // and makes success false.
                success = value == Status.Success;
            }
        }

        private object Get(string key)
        {
            object value;
            // Returns null for a missing key instead of throwing KeyNotFoundException, as the
            // indexer would.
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
            // Success("text") binds to the string overload because string is more specific than
            // object, so a lone string becomes msg, not data.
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
        /// Writes no data or status key.
        /// </summary>
        public static ActionResult Faild(string msg = null)
        {
            return new ActionResult
            {
                msg = msg,
                success = false
            };
        }

        public static ActionResult Faild(Exception error)
        {
            return new ActionResult
            {
                msg = error.Message,
                success = false
            };
        }

        /// <summary>
        /// 执行填充结果的方法（结果初始为成功），出错时返回失败的结果
        /// </summary>
        public static ActionResult Invoke(Action<ActionResult> action)
        {
            // The result starts with success true and msg null; the action may overwrite both.
            return Invoke(Success(), action);
        }

        /// <summary>
        /// 用方法填充给定的结果，出错时把它改为失败的结果
        /// </summary>
        protected static T Invoke<T>(T result, Action<T> action) where T : ActionResult
        {
            try
            {
                action(result);
            }
            catch (Exception error)
            {
                // Keys the action already wrote, such as data, stay in the result; only success
                // and msg are replaced, and the status key is left as it was.
                result.success = false;
                result.msg = error.Message;
            }
            return result;
        }

        public static ActionResult Try(Func<object, ActionResult> func)
        {
            try
            {
                // The delegate's own result is returned unchanged, and its argument is always
                // null.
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

                // The success result has null msg and data.
                return Success();
            }
            catch (Exception error)
            {
                return Faild(error);
            }
        }
    }

    /// <summary>
    /// 结果状态
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// First member, so it is the enum's default value.
        /// </summary>
        Success,
        /// <summary>
        /// 已存在相同的数据
        /// </summary>
        HasExist,
        Error
    }

    /// <summary>
    /// 请求参数的检查
    /// </summary>
    public enum ActionParameterCheckType
    {
        None,
        /// <summary>
        /// 不能为空
        /// </summary>
        ValueNotNull
    }
}
