// Stand-in for the Json.Net package (not served here): JsonNet.Serialize/Deserialize hand on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace Json.Net
{
    public static class JsonNet
    {
        public static string Serialize(object obj) => JsonConvert.SerializeObject(obj);

        public static T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
