// Stand-in for Unity's PlayerPrefs (kept as a file in persistentDataPath), JsonUtility (handed on to
// System.Text.Json), WWW (a real HTTP GET, pointed at this machine by STANDIN_WWW_BASE), scene loading,
// Animator (remembers its triggers) and audio (a clip plays for its length of game time).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store store;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Store Data
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return store;
            }
        }

        internal static void ResetState() { store = null; }

        public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }

        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; }

        public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key); }

        private static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.strings.Remove(key);
        }

        /// <summary>Writes the preferences to their file.</summary>
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    /// <summary>An HTTP GET. With STANDIN_WWW_BASE the scheme, host and port of the address are replaced
    /// by it; without it nothing leaves the machine and the request fails at once.</summary>
    public class WWW : YieldInstruction
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task<string> request;
        private readonly string failure;

        public WWW(string url)
        {
            string baseAddress = Environment.GetEnvironmentVariable(Application.WwwBaseSetting);
            if (string.IsNullOrEmpty(baseAddress))
            {
                failure = "Cannot resolve destination host";
                return;
            }
            var original = new Uri(url);
            request = Fetch(baseAddress.TrimEnd('/') + original.PathAndQuery);
        }

        private static async Task<string> Fetch(string address)
        {
            using (HttpResponseMessage response = await client.GetAsync(address).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        /// <summary>Frames run faster than real time, so a frame waits for the answer: a request takes
        /// one frame of game time.</summary>
        internal bool Wait()
        {
            try { request?.Wait(); } catch (AggregateException) { }
            return true;
        }

        public bool isDone => request == null || request.IsCompleted;

        public string error
        {
            get
            {
                if (request == null) return failure;
                if (!request.IsCompleted) return null;
                return request.IsCompletedSuccessfully ? null : request.Exception?.GetBaseException().Message ?? "request cancelled";
            }
        }

        public string text => request != null && request.IsCompletedSuccessfully ? request.Result : "";
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int sceneIndex;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    namespace SceneManagement
    {
        public static class SceneManager
        {
            /// <summary>The scene is switched at the start of the next frame.</summary>
            public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }

            public static void LoadScene(string sceneName) { Engine.LoadScene(Engine.SceneIndex(sceneName)); }

            /// <summary>Progress climbs to 0.9 while the scene loads, then the scene is switched.</summary>
            public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.LoadSceneAsync(Engine.SceneIndex(sceneName)); }

            public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.LoadSceneAsync(sceneBuildIndex); }
        }
    }

    public class Animator : Behaviour
    {
        private readonly HashSet<string> pending = new HashSet<string>();

        /// <summary>The last trigger set, for the host's show command.</summary>
        public string lastTrigger { get; private set; }

        public void SetTrigger(string name)
        {
            pending.Add(name);
            lastTrigger = name;
        }

        public void ResetTrigger(string name) { pending.Remove(name); }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>A clip plays for its length of game time; a looping clip plays until stopped.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        private bool playing;
        private double playStart;
        private double oneShotEnd;

        /// <summary>The last clip started, for the host's show command.</summary>
        public AudioClip lastPlayed { get; private set; }

        public bool isPlaying =>
            (playing && clip != null && (loop || Engine.time < playStart + clip.length - 1e-6)) || Engine.time < oneShotEnd - 1e-6;

        public void Play()
        {
            playing = true;
            playStart = Engine.time;
            lastPlayed = clip;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            oneShotEnd = Math.Max(oneShotEnd, Engine.time + oneShot.length);
            lastPlayed = oneShot;
        }

        public void Stop() { playing = false; }
    }
}
