/*
 * Saves objects to JSON files and loads them back with Newtonsoft.Json, returning false or null
 * instead of throwing on any failure.
 */
using Newtonsoft.Json;

namespace eVideo.Tools.Helper
{
    internal class Json
    {
        public static bool WriteFile(object? obj, string filePath)
        {
            try
            {
                // A null object writes nothing and returns false; otherwise the file is created or
                // overwritten.
                if (obj != null)
                {
                    string jsonData = JsonConvert.SerializeObject(obj);
                    File.WriteAllText(filePath, jsonData);
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        public static T? ReadFile<T>(string filePath) where T : class, new()
        {
            try
            {
                if (File.Exists(filePath))
                {
                    string jsonData = File.ReadAllText(filePath);
                    return ReadJsonString<T>(jsonData);
                }
            }
            catch
            {
            }
            // A missing file, an unreadable file or invalid JSON all yield null, so callers cannot
            // tell them apart.
            return default;
        }
        public static T? ReadJsonString<T>(string jsonStr) where T : class, new()
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(jsonStr);
            }
            catch
            {

            }
            return default;
        }
    }
}
