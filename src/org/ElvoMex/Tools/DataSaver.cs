/*
 * Loads and saves objects as JSON files with System.Text.Json.
 */
using System.IO;
using System.Text.Json;

namespace org.ElvoMex.Tools
{
    public static class DataSaver
    {
        public static string CombineEndPoint(string folder, string fileName)
        {
            return System.IO.Path.Combine(folder, fileName);
        }

        public static bool IsExists(string path)
        {
            return File.Exists(path);
        }

        public static T Load<T>(string path)
        {
            // Throws if the file is missing, so check IsExists first.
            return JsonSerializer.Deserialize<T>(File.ReadAllText(path));
        }

        public static void Save<T>(T data, string path)
        {
            // Creates any missing folders first, so saving into a new folder works.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(data));
        }
    }
}
