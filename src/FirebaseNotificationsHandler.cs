using Firebase.Analytics;
using Firebase.Messaging;
using UnityEngine;

/// <summary>
/// Sends one analytics event per game moment and keeps diamonds delivered by push messages until
/// IdleTimer pays them out.
/// </summary>
public class FirebaseNotificationsHandler : MonoBehaviour
{
    public static FirebaseNotificationsHandler Instance { get; private set; }

    public int pendingDiamondsReward;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        FirebaseMessaging.MessageReceived += OnMessageReceived;
    }

    private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        string diamonds;
        if (e.Message.Data.TryGetValue("diamonds", out diamonds))
        {
            pendingDiamondsReward += int.Parse(diamonds);
        }
    }

    public void OnUnityLogo() { logEvent("unity_logo"); }
    public void OnMunchkinLogo() { logEvent("munchkin_logo"); }
    public void OnPlayerAcceptedTOSAndPrivacy() { logEvent("player_accepted_tos_and_privacy"); }
    public void OnPlayerReadPrivacy() { logEvent("player_read_privacy"); }
    public void OnPlayerReadTOS() { logEvent("player_read_tos"); }

    public void OnFtfFirstNewFloor() { logEvent("ftf_first_new_floor"); }
    public void OnFtfSecondNewFloor() { logEvent("ftf_second_new_floor"); }
    public void OnFtfFirstGroundFloorManager() { logEvent("ftf_first_ground_floor_manager"); }
    public void OnFtfFirstElevatorManager() { logEvent("ftf_first_elevator_manager"); }
    public void OnFtfFirstFloorManager() { logEvent("ftf_first_floor_manager"); }
    public void OnFtfFirstShopClosed() { logEvent("ftf_first_shop_closed"); }
    public void OnFtfFirstInventoryOpen() { logEvent("ftf_first_inventory_open"); }
    public void OnFtfFirstInventoryBoosterOpen() { logEvent("ftf_first_inventory_booster_open"); }
    public void OnFtfFirstInventoryBoosterActivation() { logEvent("ftf_first_inventory_booster_activation"); }

    public void OnPlayerSawAdBoost() { logEvent("player_saw_ad_boost"); }
    public void OnPlayerSawAdBoostIdle() { logEvent("player_saw_ad_boost_idle"); }
    public void OnPlayerBuiltWithDiamonds() { logEvent("player_built_with_diamonds"); }
    public void OnPlayerSkippedWithDiamonds() { logEvent("player_skipped_with_diamonds"); }

    public void OnPlayerHiredManager(ManagerLoader.MANAGER_TYPE type)
    {
        logEvent("player_hired_manager", new Parameter("manager_type", type.ToString()));
    }

    public void OnPlayerUnlockedFloor(int floor)
    {
        logEvent("player_unlocked_floor", new Parameter("floor", floor));
    }

    public void OnPlayerUpgradedBasement(int level)
    {
        logEvent("player_upgraded_basement", new Parameter("level", level));
    }

    public void OnPlayerUpgradedElevator(int level)
    {
        logEvent("player_upgraded_elevator", new Parameter("level", level));
    }

    public void OnPlayerUpgradedFloor(int floor, int level)
    {
        logEvent("player_upgraded_floor", new Parameter("floor", floor), new Parameter("level", level));
    }

    public void OnSessionEnded(float seconds)
    {
        logEvent("session_ended", new Parameter("seconds", (double)seconds));
    }

    private void logEvent(string eventName, params Parameter[] parameters)
    {
        FirebaseAnalytics.LogEvent(eventName, parameters);
    }
}
