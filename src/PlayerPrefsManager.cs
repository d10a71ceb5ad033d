using UnityEngine;

/// <summary>
/// Device-local settings and one-off flags, stored in PlayerPrefs.
/// </summary>
public static class PlayerPrefsManager
{
    private const string acceptedTOSKey = "AcceptedTOS";
    private const string musicToggleKey = "MusicToggle";
    private const string sfxToggleKey = "SfxToggle";
    private const string playerIdKey = "PlayerId";
    private const string lastSavedTimeKey = "LastSavedTime";
    private const string firstShopClosedKey = "FirstShopClosed";
    private const string firstInventoryOpenKey = "FirstInventoryOpen";
    private const string firstInventoryInfoKey = "FirstInventoryInfo";
    private const string firstInventoryActivationKey = "FirstInventoryActivation";

    public static bool hasPlayerAcceptedTOS()
    {
        return PlayerPrefs.GetInt(acceptedTOSKey, 0) == 1;
    }

    public static void setPlayerAcceptedTOS(bool accepted)
    {
        setBool(acceptedTOSKey, accepted);
    }

    public static bool getMusicToggle()
    {
        return PlayerPrefs.GetInt(musicToggleKey, 1) == 1;
    }

    public static void setMusicToggle(bool on)
    {
        setBool(musicToggleKey, on);
    }

    public static bool getSfxToggle()
    {
        return PlayerPrefs.GetInt(sfxToggleKey, 1) == 1;
    }

    public static void setSfxToggle(bool on)
    {
        setBool(sfxToggleKey, on);
    }

    public static string getPlayerId()
    {
        return PlayerPrefs.GetString(playerIdKey, "");
    }

    public static void setPlayerId(string playerId)
    {
        PlayerPrefs.SetString(playerIdKey, playerId);
        PlayerPrefs.Save();
    }

    public static string getLastSavedTimeString()
    {
        return PlayerPrefs.GetString(lastSavedTimeKey, "");
    }

    public static void setLastSavedTimeString(string time)
    {
        PlayerPrefs.SetString(lastSavedTimeKey, time);
        PlayerPrefs.Save();
    }

    // Each getFirst… is true until its set… has recorded that the first time happened.
    public static bool getFirstShopClosed()
    {
        return PlayerPrefs.GetInt(firstShopClosedKey, 1) == 1;
    }

    public static void setFirstShopClosed()
    {
        setBool(firstShopClosedKey, false);
    }

    public static bool getFirstInventoryOpen()
    {
        return PlayerPrefs.GetInt(firstInventoryOpenKey, 1) == 1;
    }

    public static void setFirstInventoryOpen()
    {
        setBool(firstInventoryOpenKey, false);
    }

    public static bool getFirstInventoryInfo()
    {
        return PlayerPrefs.GetInt(firstInventoryInfoKey, 1) == 1;
    }

    public static void setFirstInventoryInfo()
    {
        setBool(firstInventoryInfoKey, false);
    }

    public static bool getFirstInventoryActivation()
    {
        return PlayerPrefs.GetInt(firstInventoryActivationKey, 1) == 1;
    }

    public static void setFirstInventoryActivation()
    {
        setBool(firstInventoryActivationKey, false);
    }

    private static void setBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }
}
