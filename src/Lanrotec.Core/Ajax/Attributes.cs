using System;

namespace Lanrotec.Core.Ajax
{
    /// <summary>
    /// 用户拥有其中任一功能(权限)编号时才可调用该方法
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = true)]
    public class PassAttribute : Attribute
    {
        /// <summary>
        /// AllowMultiple lets one method or class carry several of these, each with any number of
        /// ids.
        /// </summary>
        public PassAttribute(params string[] functionIds)
        {
            FunctionIds = functionIds;
        }

        public string[] FunctionIds { get; private set; }
    }

    /// <summary>
    /// 该方法的参数按名称从请求参数绑定
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MethodInvocationAttribute : Attribute
    {
    }

    /// <summary>
    /// 该类(服务或处理程序)的方法可按参数动态调用
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UseDynamicMethodInvocationAttribute : Attribute
    {
    }

    /// <summary>
    /// 调用成功后记录一条操作日志
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SubmitLogAttribute : Attribute
    {
        /// <summary>
        /// Passed to BaseHandler.OnSubmitLog and may be null.
        /// </summary>
        public string Description { get; set; }
    }

    public enum HttpMethod
    {
        /// <summary>
        /// BaseHandler compares these names to the request's HTTP method ignoring case, so "Get"
        /// matches "GET".
        /// </summary>
        Get,
        Post
    }

    /// <summary>
    /// 只接受指定的 HTTP 方法
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AjaxMethodAttribute : Attribute
    {
        public AjaxMethodAttribute(HttpMethod method)
        {
            Method = method;
        }

        public HttpMethod Method { get; private set; }
    }
}
