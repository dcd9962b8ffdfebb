/*
 * Serializes objects to JSON with a settings object that ToString builds afresh on each call, and
 * reads JSON back with Json.NET's default settings.
 */
using Newtonsoft.Json.Serialization;

namespace Lanrotec.Core
{
    public class JsonHelper
    {
        /// <summary>
        /// 序列化
        /// </summary>
        public static string ToString<T>(T obj)
        {
            Newtonsoft.Json.JsonSerializerSettings serializerSetting = new Newtonsoft.Json.JsonSerializerSettings();
            // DateTime values are written as "yyyy-MM-dd HH:mm:ss", with no fractional seconds or
            // time zone offset.
            serializerSetting.Converters.Add(new Newtonsoft.Json.Converters.IsoDateTimeConverter() { DateTimeFormat = "yyyy-MM-dd HH:mm:ss" });
            serializerSetting.DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include;
            // Null members are left out of the output, but members holding default values such as
            // 0 or false are still written.
            serializerSetting.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;
            serializerSetting.ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Serialize; //不判断循环引用
            serializerSetting.ContractResolver = new LowercaseContractResolver();
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj, serializerSetting);
        }
        /// <summary>
        /// 反序列化
        /// </summary>
        public static T FromString<T>(string jsonString)
        {
            // None of the settings built in ToString apply here, so the date converter and
            // contract resolver take no part in reading.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(jsonString);
        }
    }
}
