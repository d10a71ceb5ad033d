// Stand-in for Unity's Social API (the sign-in and achievements service): Authenticate signs in a local
// player whose id is kept in persistentDataPath; reported achievements are kept there too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// ILocalUser here keeps only sign-in state, name, id and a single Authenticate; Unity's also
    /// derives from IUserProfile and has friends, underage, LoadFriends and an Authenticate
    /// overload with an error message.
    /// </summary>
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }

    /// <summary>
    /// IAchievement here has only id, percentCompleted and completed; Unity's also has hidden,
    /// lastReportedDate and its own ReportProgress.
    /// </summary>
    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public string userName { get; set; } = "";
            public string id { get; set; } = "";

            /// <summary>Signs the local player in on the next frame.</summary>
            public void Authenticate(Action<bool> callback)
            {
                Engine.Schedule(0f, () =>
                {
                    string file = Path.Combine(Application.persistentDataPath, "LocalPlayer.txt");
                    if (!File.Exists(file)) File.WriteAllText(file, "P" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant());
                    id = File.ReadAllText(file).Trim();
                    userName = Environment.UserName;
                    authenticated = true;
                    Debug.Log("[sign-in] signed in " + userName + " (" + id + ")");
                    callback(true);
                });
            }
        }

        private class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed => percentCompleted >= 100.0;
        }

        private static LocalUser user = new LocalUser();

        public static ILocalUser localUser => user;

        private static string AchievementsFile => Path.Combine(Application.persistentDataPath, "Achievements.json");

        private static Dictionary<string, double> Load()
        {
            return File.Exists(AchievementsFile)
                ? JsonSerializer.Deserialize<Dictionary<string, double>>(File.ReadAllText(AchievementsFile))
                : new Dictionary<string, double>();
        }

        /// <summary>Records the progress of an achievement for the signed-in player.</summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                callback?.Invoke(false);
                return;
            }
            Dictionary<string, double> all = Load();
            all[achievementID] = Math.Max(progress, all.TryGetValue(achievementID, out double old) ? old : 0);
            File.WriteAllText(AchievementsFile, JsonSerializer.Serialize(all));
            Debug.Log("[achievement] " + achievementID + " " + progress + "%");
            callback?.Invoke(true);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(Load().Select(a => (IAchievement)new Achievement { id = a.Key, percentCompleted = a.Value }).ToArray());
        }

        internal static void SignOut()
        {
            user.authenticated = false;
            Debug.Log("[sign-in] signed out");
        }

        internal static void ResetState() { user = new LocalUser(); }
    }
}
