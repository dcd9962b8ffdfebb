using System;
using System.ComponentModel;
using System.Web;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;

/// <summary>
/// 请求参数的读取：QueryString 与 Form
/// </summary>
public static class ExHttpRequest
{
    /// <summary>
    /// Form 优先，其次 QueryString，没有时为 null
    /// </summary>
    public static string GetValue(this HttpRequest request, string name)
    {
        // A Form value, even an empty one, hides a QueryString value with the same name.
        return request.Form[name] ?? request.QueryString[name];
    }

    /// <summary>
    /// 取参数；check 为 ValueNotNull 时参数为空则出错
    /// </summary>
    public static string CheckAndGet(this HttpRequest request, string name, ActionParameterCheckType check = ActionParameterCheckType.None)
    {
        var value = request.GetValue(name);
        // Only ValueNotNull is checked. An empty string fails it just as a missing value does.
        if (check == ActionParameterCheckType.ValueNotNull && string.IsNullOrEmpty(value))
            throw new NoDataException(name + "为空");
        return value;
    }

    /// <summary>
    /// 新建 T，字符串与值类型的属性取同名参数（不区分大小写）
    /// </summary>
    public static T GetModel<T>(this HttpRequest request) where T : new()
    {
        var model = new T();
        foreach (var p in typeof(T).GetProperties())
        {
            var text = request.GetValue(p.Name);
            // An absent parameter leaves the property's default. Reference types other than string
            // are never set.
            if (text == null || !p.CanWrite || !(p.PropertyType.IsValueType || p.PropertyType == typeof(string))) continue;
            var type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            // Empty text sets null: a nullable property is cleared and a plain value type gets its
            // default. Invariant culture is used, so "1.5" parses the same everywhere. Text that
            // cannot be converted throws.
            p.SetValue(model, text == "" && type != typeof(string) ? null : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text), null);
        }
        return model;
    }
}
