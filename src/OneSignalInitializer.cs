using UnityEngine;

/// <summary>
/// Passes the player's consent to the push service and schedules local reminders.
/// </summary>
public class OneSignalInitializer : MonoBehaviour
{
    public enum NOTIF_TYPE
    {
        FLOOR,
        BOOST
    }

    public static OneSignalInitializer Instance { get; private set; }

    private const string floorMessage = "Your new floor is built! Come back and put it to work.";
    private const string boostMessage = "Your boost is running out! Come back and keep the cash flowing.";

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        if (PlayerPrefsManager.hasPlayerAcceptedTOS())
        {
            UserProvidedConsent(true);
        }
    }

    public void UserProvidedConsent(bool consent)
    {
        OneSignal.UserDidProvideConsent(consent);
    }

    public void RequestPushNotification(NOTIF_TYPE type, double seconds)
    {
        if (seconds <= 0 || !OneSignal.UserProvidedConsent)
        {
            return;
        }
        OneSignal.ScheduleNotification(type == NOTIF_TYPE.FLOOR ? floorMessage : boostMessage, seconds);
    }
}
