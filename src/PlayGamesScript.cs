using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Keeps the save (every public static field of CloudVariables as one JSON object in PlayerPrefs),
/// the sign-in to the games service, and the achievements.
/// </summary>
public class PlayGamesScript : MonoBehaviour
{
    public static PlayGamesScript Instance { get; private set; }

    public bool isPlayGamesInitialized { get; private set; }
    public bool isSigningIn { get; private set; }

    private const string saveKey = "CloudVariables";

    private FieldInfo[] cloudFields = typeof(CloudVariables).GetFields(BindingFlags.Public | BindingFlags.Static);
    private HashSet<string> unlockedAchievements = new HashSet<string>();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        // A fresh install has no save and keeps CloudVariables' starting values.
        loadData();
    }

    private void Start()
    {
        PlayGamesPlatform.Activate();
        isPlayGamesInitialized = true;
        authenticate(false);
    }

    public void SaveData()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        foreach (FieldInfo field in cloudFields)
        {
            data[field.Name] = field.GetValue(null);
        }
        PlayerPrefs.SetString(saveKey, JsonSerializer.Serialize(data));
        PlayerPrefs.Save();
    }

    public void SignIn()
    {
        authenticate(true);
    }

    public void SignOut()
    {
        PlayGamesPlatform.Instance.SignOut();
        GUI_Handler.Instance.PlayServicesHasLoggedOut();
    }

    public void UnlockAchievement(string id)
    {
        if (unlockedAchievements.Contains(id) || !Social.localUser.authenticated)
        {
            return;
        }
        Social.ReportProgress(id, 100.0, (bool success) =>
        {
            if (success)
            {
                unlockedAchievements.Add(id);
            }
        });
    }

    public bool isAchievementUnlocked(string id)
    {
        return unlockedAchievements.Contains(id);
    }

    /// <summary>
    /// The silent sign-in at start does not notify GUI_Handler; the settings button does.
    /// </summary>
    private void authenticate(bool notifyGui)
    {
        isSigningIn = true;
        Social.localUser.Authenticate((bool success) =>
        {
            isSigningIn = false;
            if (success)
            {
                PlayerPrefsManager.setPlayerId(Social.localUser.id);
                Social.LoadAchievements((IAchievement[] achievements) =>
                {
                    foreach (IAchievement achievement in achievements)
                    {
                        if (achievement.completed)
                        {
                            unlockedAchievements.Add(achievement.id);
                        }
                    }
                });
                if (notifyGui && GUI_Handler.Instance != null)
                {
                    GUI_Handler.Instance.PlayServicesHasLoggedIn();
                }
            }
        });
    }

    private void loadData()
    {
        if (!PlayerPrefs.HasKey(saveKey))
        {
            return;
        }
        using (JsonDocument document = JsonDocument.Parse(PlayerPrefs.GetString(saveKey)))
        {
            foreach (FieldInfo field in cloudFields)
            {
                JsonElement element;
                if (document.RootElement.TryGetProperty(field.Name, out element))
                {
                    field.SetValue(null, JsonSerializer.Deserialize(element.GetRawText(), field.FieldType));
                }
            }
        }
    }
}
