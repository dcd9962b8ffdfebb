using Newtonsoft.Json.Serialization;

namespace Lanrotec.Core
{
    /// <summary>
    /// 序列化时属性名与字典键都写成小写
    /// </summary>
    public class LowercaseContractResolver : DefaultContractResolver
    {
        protected override string ResolvePropertyName(string propertyName)
        {
            // ToLower uses the current culture.
            return propertyName.ToLower();
        }
    }
}
