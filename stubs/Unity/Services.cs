// Stand-in for Unity (the engine), written for this project from what the game's scripts call:
// PlayerPrefs (a JSON file under Application.persistentDataPath), Resources (the Resources folder
// beside the program) and UnityWebRequest (a real HTTP GET with a short timeout). Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Kept in PlayerPrefs.json under Application.persistentDataPath, read when first used (and
    /// again after Engine.Reset or a change of the path) and written on every Set and Save.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath =>
            string.IsNullOrEmpty(Application.persistentDataPath) ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    values = path != null && File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                    loadedFrom = path;
                }
                return values;
            }
        }

        public static int GetInt(string key) => Values.TryGetValue(key, out object v) && (v is long || v is int) ? Convert.ToInt32(v) : 0;
        public static string GetString(string key) => Values.TryGetValue(key, out object v) && v is string s ? s : "";
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            string path = FilePath;
            if (path == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        internal static void DropCache()
        {
            values = null;
            loadedFrom = null;
        }
    }

    public static class Resources
    {
        /// <summary>A TextAsset of the file with that name (whatever its extension) in the Resources
        /// folder beside the program; null when there is none.</summary>
        public static Object Load(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(folder)) return null;
            string file = Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = name };
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };

        /// <summary>
        /// Host setting: when set (as "http://127.0.0.1:PORT"), every request goes to that address
        /// on this machine instead of the host that the code names, with the same path and query.
        /// </summary>
        public static string RedirectTo { get; set; }

        UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public string url { get; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        /// <summary>The GET is done (2 s at most) before this returns; the operation is already done.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                string target = RedirectTo == null ? url : RedirectTo.TrimEnd('/') + new Uri(url).PathAndQuery;
                using (HttpResponseMessage response = client.GetAsync(target).GetAwaiter().GetResult())
                {
                    downloadHandler.text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
            return new UnityWebRequestAsyncOperation { isDone = true, progress = 1f };
        }

        /// <summary>Releases the request's buffers: the downloaded text is dropped.</summary>
        public void Dispose() { downloadHandler.text = null; }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { }
    }
}
