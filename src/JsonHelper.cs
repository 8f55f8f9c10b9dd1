/*
 * Static wrappers over Json.NET's JsonConvert that turn objects into JSON strings and back with
 * default settings.
 */
using Newtonsoft.Json;

namespace rentazo
{
    public static class JsonHelper
    {
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
