/*
 * Follows the tutorial hint through the first session, then checks the minimap's fade, scheduled
 * notifications and pushed diamonds, the analytics events that actions log, and the floating hover
 * messages and milestone signal. Each test steers the game with Run commands. It reads the results
 * from show output or from static logs such as OneSignal.ScheduledNotifications and
 * FirebaseAnalytics.LoggedEvents.
 */
using System.Linq;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The tutorial's hints, the minimap, notifications and push rewards, analytics, floating messages.</summary>
public class TutorialAndMessagesTests : GameTest
{
    [Fact]
    public void TutorialHintFollowsThePlayerFromTheFirstTapToTheBoosterActivation()
    {
        EnterGame();
        // Runs the commands, then shows the Tutorial object and requires an active hint panel with
        // the given text, so each call names the hint expected after its actions.
        void Step(string hint, params string[] commands)
        {
            string tutorial = Run(commands.Append("show Tutorial").ToArray());
            Assert.Contains("hintPanel: active", tutorial);
            Assert.Contains("lblHint: active, \"" + hint + "\"", tutorial);
        }
        Step("Tap the workers to produce");
        Step("Wait for the workers to finish", "tap Conveyor1");
        // The waits match the stage timings: 6 s of conveyor, then the elevator trip, then the
        // workers' delivery.
        Step("Tap the elevator", "wait 6.1");
        Step("Wait for the elevator to unload", "tap Elevator");
        Step("Tap the ground floor", "wait 5.1");
        Step("Wait for the trucks to deliver", "tap GroundFloorTapArea");
        Step("Tap the floor to upgrade it", "wait 16.1");
        // One conveyor cycle's 2.5 has reached the player.
        Assert.Equal(2.5, PlayerManager.Instance.getPlayerMoney());
        PlayerManager.Instance.addCoins(1000);
        Step("Upgrade the floor to level 5", "press LevelButton1");
        // Four upgrades take floor 1 from level 1 to level 5.
        Step("Open the manager office", "call FloorManager.GUI_UpgradeFloor", "call FloorManager.GUI_UpgradeFloor",
            "call FloorManager.GUI_UpgradeFloor", "call FloorManager.GUI_UpgradeFloor", "call GUI_Handler.GUI_CloseFloorPanel");
        Step("Hire a manager", "tap Floor1");
        Step("Build a new floor", "call ManagerPopupHandler.GUI_HireManager", "call GUI_Handler.GUI_CloseManagerPanel");
        Step("Open the shop", "tap NewFloorButtonCoins", "wait 1.1");
        Step("Buy a booster", "press Btn_Shop");
        Step("Close the shop", "call BoostShopHandler.GUI_BuyBooster 0");
        Step("Open the inventory", "call GUI_Handler.GUI_CloseShopPanel");
        Step("Choose a booster", "press Btn_Inventory");
        Step("Activate the booster", "press BlueStock1Item(Clone)");
        // Confirming the activation ends the tutorial's hints.
        Assert.Contains("hintPanel: inactive", Run("call BoosterInventory.GUI_ConfirmActivation", "show Tutorial"));
        // The booster cost no diamonds and its 3600 s timer has started.
        Assert.Equal(0, PlayerManager.Instance.getPlayerDiamonds());
        Assert.Equal(3600, CloudVariables.BlueBoosterRemainingTime);
    }

    [Fact]
    public void MinimapOpensAndFadesOutInHalfASecondClosingItsPopup()
    {
        EnterGame();
        Assert.Contains("mapElements: active", Run("call GUI_Handler.GUI_GoToMap", "show GUI_Handler"));
        Assert.True(GUI_Handler.Instance.IS_SHOWING_POPUP);
        Image map = SceneKit.Get<Image>(MapHandler.Instance, "imgMap");
        Assert.Equal(1f, map.color.a);

        // The fade takes half a second. At 0.4 s alpha is between 0.05 and 0.3 and the popup is
        // still open. By 0.6 s alpha is 0, the elements are hidden and the popup flag is cleared.
        Run("call MapHandler.GUI_FadeOut", "wait 0.4");
        Assert.InRange(map.color.a, 0.05f, 0.3f);
        Assert.Contains("mapElements: active", Run("show GUI_Handler"));
        Assert.True(GUI_Handler.Instance.IS_SHOWING_POPUP);
        Run("wait 0.2");
        Assert.Equal(0f, map.color.a);
        Assert.Contains("mapElements: inactive", Run("show GUI_Handler"));
        Assert.False(GUI_Handler.Instance.IS_SHOWING_POPUP);
    }

    [Fact]
    public void ConstructionAndBoostScheduleNotificationsAndPushedDiamondsArePaidOnceNoPopupIsOpen()
    {
        Connect();
        Restart();
        // Floors 2 and 3 are preset so the next purchase is floor 4, which is built on a timer.
        CloudVariables.UnlockedFloorsLevels[1] = CloudVariables.UnlockedFloorsLevels[2] = 1;
        CloudVariables.PlayerCoins = 1e6;
        EnterGame();
        Run("tap NewFloorButtonCoins", "wait 1.1");
        Assert.Equal(-1, CloudVariables.UnlockedFloorsLevels[3]);
        Run("call AdBoostManager.GUI_ShowRewardedAd", "wait 1.1");
        // The boost reminder at 14280 s is 120 s before a 14400 s boost ends, the same 120 s lead
        // as the 3480 s reminder on a 3600 s booster.
        Assert.Equal(new[] { "in 3599s: Your new floor is built! Come back and put it to work.",
            "in 14280s: Your boost is running out! Come back and keep the cash flowing." }, OneSignal.ScheduledNotifications);

        // Pushed diamonds are held while the shop popup is open. Closing it pays both, 30 + 20 =
        // 50, and waiting longer pays nothing more.
        Run("press Btn_Shop", "push diamonds 30", "push diamonds 20", "wait 2");
        Assert.Equal(0, PlayerManager.Instance.getPlayerDiamonds());
        Run("call GUI_Handler.GUI_CloseShopPanel", "wait 1");
        Assert.Equal(50, PlayerManager.Instance.getPlayerDiamonds());
        Run("wait 3");
        Assert.Equal(50, PlayerManager.Instance.getPlayerDiamonds());
    }

    [Fact]
    public void ActionsLogTheirAnalyticsEvents()
    {
        // Preset levels let one session upgrade floor 2, hire a ground floor manager and build
        // floor 3 with diamonds.
        CloudVariables.UnlockedFloorsLevels[0] = 5;
        CloudVariables.UnlockedFloorsLevels[1] = 1;
        CloudVariables.PlayerCoins = 1e6;
        CloudVariables.PlayerDiamonds = 1000;
        EnterGame();
        Run("press LevelButton2", "call FloorManager.GUI_UpgradeFloor", "call GUI_Handler.GUI_CloseFloorPanel");
        Run("tap GroundFloor", "call ManagerPopupHandler.GUI_HireManager", "call GUI_Handler.GUI_CloseManagerPanel");
        Run("tap NewFloorButtonDiamonds", "wait 1.1", "pause");
        // Every event but the last must match this list in order, starting with the events logged
        // from the splash and terms.
        Assert.Equal(new[] { "unity_logo", "munchkin_logo", "player_accepted_tos_and_privacy", "player_upgraded_floor floor=2 level=2",
            "ftf_first_ground_floor_manager", "player_hired_manager manager_type=GROUND_FLOOR",
            "ftf_second_new_floor", "player_built_with_diamonds", "player_unlocked_floor floor=3" }, FirebaseAnalytics.LoggedEvents.SkipLast(1));
        // Pausing logs the session's end last, and its text is compared only by its start.
        Assert.StartsWith("session_ended seconds=6.6", FirebaseAnalytics.LoggedEvents.Last());
    }

    [Fact]
    public void FloatingMessagesShowOneAtATimeAndMilestonesShowTheAffirmativeSignal()
    {
        EnterGame();
        // With no coins both upgrades fail. The diamond tap's message is dropped while the cash
        // message is still on screen, so the label still reads Not Enough Cash.
        Run("press LevelButton1", "call FloorManager.GUI_UpgradeFloor", "wait 1", "call FloorManager.GUI_UpgradeFloor");
        string dropped = Run("call GUI_Handler.GUI_CloseFloorPanel", "tap NewFloorButtonDiamonds", "wait 1.4", "show GUI_Handler");
        Assert.Contains("HoverMessage: \"Not Enough Cash\"", dropped);
        Assert.Contains("maxLevelReachedAnimator: trigger Show", dropped);
        Assert.Contains("maxLevelReachedAnimator: trigger Hide", Run("wait 0.2", "show GUI_Handler"));
        // Once that message is hidden, the next one can show.
        string next = Run("tap NewFloorButtonDiamonds", "wait 1", "show GUI_Handler");
        Assert.Contains("HoverMessage: \"Not Enough Diamonds\"", next);
        Assert.Contains("maxLevelReachedAnimator: trigger Show", next);
        Assert.Contains("maxLevelReachedAnimator: trigger Hide", Run("wait 1.6", "show GUI_Handler"));

        PlayerManager.Instance.addCoins(1000);
        // x10 from level 1 reaches 11, passing milestone 10 for 15 diamonds. The affirmative
        // signal's Show fires between 0.3 s and 0.5 s later.
        Run("press LevelButton1", "call FloorManager.GUI_ActivateUpgradeSliderButton 1", "call FloorManager.GUI_UpgradeFloor");
        Assert.Equal(11, CloudVariables.UnlockedFloorsLevels[0]);
        Assert.Equal(15, PlayerManager.Instance.getPlayerDiamonds());
        Assert.Contains("affirmativeSignalsAnimator: trigger none", Run("wait 0.3", "show GUI_Handler"));
        Assert.Contains("affirmativeSignalsAnimator: trigger Show", Run("wait 0.2", "show GUI_Handler"));
    }
}
