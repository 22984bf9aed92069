// 替身 / stand-in for package TMDbLib (assembly TMDbLib): namespace TMDbLib.Utilities.Serializer, written from its callers.
using Newtonsoft.Json;

namespace TMDbLib.Utilities.Serializer
{
    /// <summary>把 TMDb 的 JSON 应答转成对象</summary>
    public interface ITMDbSerializer
    {
        T DeserializeFromString<T>(string json);
    }

    /// <summary>默认的 Newtonsoft.Json 实现</summary>
    public class TMDbJsonSerializer : ITMDbSerializer
    {
        public static TMDbJsonSerializer Instance { get; } = new();

        public T DeserializeFromString<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
