/*
 * Exercises the shop, the booster inventory, settings, running timers with the save they feed, and
 * achievements, each through Run commands against the live scene. Several tests call Connect and
 * then Restart so the game starts with a connection. Restart followed by EnterGame shows what
 * survives into the next session. Count tallies matching lines of output where a message must
 * appear an exact number of times.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Shop, booster inventory, settings, timers and autosave, achievements.</summary>
public class ShopAndSaveTests : GameTest
{
    /// <summary>
    /// Number of output lines that contain text; a line with two matches counts once.
    /// </summary>
    private static int Count(string output, string text)
    {
        return output.Split('\n').Count(line => line.Contains(text));
    }

    [Fact]
    public void ShopSellsBoostersForDiamondsShowsOffersOnlineAndRefusesUnpaidPurchases()
    {
        EnterGame();
        // Without a connection the shop shows its error and hides the in-app offers.
        string offline = Run("press Btn_Shop", "show GUI_Handler");
        Assert.Contains("shopConnectionError: active", offline);
        Assert.Contains("diamondsIAPContainer: inactive", offline);

        // Connecting and restarting brings up the store's offers. Eight entries show the price
        // $0.99, and the first booster costs 0 diamonds.
        Connect();
        Restart();
        EnterGame();
        string shop = Run("press Btn_Shop", "show GUI_Handler", "show BoostShopHandler");
        Assert.Contains("shopConnectionError: inactive", shop);
        Assert.Contains("diamondsIAPContainer: active", shop);
        Assert.Contains("doubleIdleCashOffer: active", shop);
        Assert.Contains("lbl_firstBoosterPrice: \"0\"", shop);
        Assert.Equal(8, Count(shop, ": \"$0.99\""));

        // The first booster is free. A second one needs diamonds, so with none it is refused and
        // the stock stays at 1.
        Run("call BoostShopHandler.GUI_BuyBooster 0");
        Assert.Equal(1, CloudVariables.BoostStockBlueBottles);
        Assert.Contains("\"Not Enough Diamonds\"", Run("call BoostShopHandler.GUI_BuyBooster 0", "show GUI_Handler"));
        Assert.Equal(1, CloudVariables.BoostStockBlueBottles);
        // 700 diamonds pay for a blue bottle and a blue bottle pack together, leaving 0.
        PlayerManager.Instance.addDiamonds(700);
        Run("call BoostShopHandler.GUI_BuyBooster 0", "call BoostShopHandler.GUI_BuyBooster 1");
        Assert.Equal((2, 1, 0.0), (CloudVariables.BoostStockBlueBottles, CloudVariables.BoostStockBlueBottlesPack, PlayerManager.Instance.getPlayerDiamonds()));

        // Refused purchases grant no diamonds and leave the combined offer on sale.
        Assert.Contains("refused", Run("call GUI_Handler.GUI_BuyProductDiamondPile", "call GUI_Handler.GUI_BuyProductDoubleIncomeAndIdleCash", "wait 0.5"));
        Assert.Equal(0, PlayerManager.Instance.getPlayerDiamonds());
        Assert.Contains("doubleIncomeIdleOffer: active", Run("show GUI_Handler"));
    }

    [Fact]
    public void ConfirmingAStockedBoosterStartsItsTimerMultipliesIncomeAndSchedulesAReminder()
    {
        EnterGame();
        CloudVariables.BoostStockBlueBottles = 2;
        CloudVariables.BoostStockYellowBottles = 1;
        // Each stocked booster gets a cloned item whose next line shows its count. With nothing
        // active, the income multiplier is 1.
        string stock = Run("press Btn_Inventory", "show stockBoostsContent", "show BoosterInventory");
        Assert.Matches("BlueStock1Item\\(Clone\\): active.*\n.*Lbl_Stock: active, \"2 left\"", stock);
        Assert.Matches("YellowStock1Item\\(Clone\\): active.*\n.*Lbl_Stock: active, \"1 left\"", stock);
        Assert.Contains("objNoActiveBoosts: active", stock);
        Assert.Equal(1, AdBoostManager.Instance.getIncomeCashMultiplier());

        // Confirming item 0 starts a 3600 s blue boost and schedules a reminder 120 s before it
        // ends, at 3600 − 120 = 3480 s.
        Run("call BoosterInventory.GUI_OpenConfirmationForItemId 0", "call BoosterInventory.GUI_ConfirmActivation");
        Assert.Equal(3600, CloudVariables.BlueBoosterRemainingTime);
        Assert.Equal("in 3480s: Your boost is running out! Come back and keep the cash flowing.", OneSignal.ScheduledNotifications.Single());

        // The multiplier and its labels change only after a short wait, not inside the confirming
        // call.
        string boost = Run("wait 0.03", "show AdBoostManager");
        Assert.Equal(2, AdBoostManager.Instance.getIncomeCashMultiplier());
        Assert.Contains("lblIncomeBoostMultiplier: \"2x\"", boost);
        Assert.Contains("lblIncomeBoostTime: \"1h\"", boost);

        // The stock drops from 2 to 1 and the active row shows the 2x effect.
        string active = Run("wait 1", "show stockBoostsContent", "show activeBoostsContent", "show BoosterInventory");
        Assert.Contains("Lbl_Stock: active, \"1 left\"", active);
        Assert.Contains("Lbl_Effect: active, \"2x\"", active);
        // The row's time shows 3600 s or, after the second's tick, 3599 s.
        Assert.Matches("Lbl_Time: active, \"(1h|59m59s)\"", active);
        Assert.Contains("lblActiveBoostsMultiplier: \"2x\"", active);
    }

    [Fact]
    public void SettingsRememberSoundTogglesShowVersionSwitchSignInAndTheToggleCodeUnlocksCheats()
    {
        EnterGame();
        string toggled = Run("call GUI_Handler.GUI_OpenSettingsPanel", "call GUI_Handler.GUI_ToggleSfx", "call GUI_Handler.GUI_ToggleMusic", "show GUI_Handler");
        Assert.Contains("settingsSfxLabel: \"Off\"", toggled);
        Assert.Contains("settingsMusicLabel: \"Off\"", toggled);

        // After a restart both labels still read Off and the music source is muted.
        Restart();
        EnterGame();
        string settings = Run("call GUI_Handler.GUI_OpenSettingsPanel", "show GUI_Handler");
        Assert.Contains("settingsSfxLabel: \"Off\"", settings);
        Assert.Contains("settingsMusicLabel: \"Off\"", settings);
        Assert.True(MusicManager.Instance.GetComponent<AudioSource>().mute);
        Assert.Contains("settingsVersionLabel: \"1.0.0\"", settings);

        // Signing out swaps the two account panels. Signing in swaps them back after a short wait
        // and shows the local user's name.
        string signedOut = Run("call GUI_Handler.GUI_PlayServicesSignOut", "show GUI_Handler");
        Assert.Contains("PlayServicesLoggedIn: inactive", signedOut);
        Assert.Contains("PlayServicesLoggedOut: active", signedOut);
        string signedIn = Run("call GUI_Handler.GUI_PlayServicesSignIn", "wait 0.1", "show GUI_Handler");
        Assert.Contains("PlayServicesLoggedIn: active", signedIn);
        Assert.Contains("PlayServicesLoggedOut: inactive", signedIn);
        Assert.Contains("lblPlayServicesUserName: \"" + Social.localUser.userName + "\"", signedIn);

        Run("call GUI_Handler.GUI_CloseSettingsPanel", "call GUI_Handler.GUI_OpenSettingsPanel");
        // Each 0 toggles sfx and each 1 toggles music; six of each leave both settings as they
        // were. The cheats stay hidden in settings and are active once the company overview opens.
        foreach (char toggle in "001101010011") Run(toggle == '0' ? "call GUI_Handler.GUI_ToggleSfx" : "call GUI_Handler.GUI_ToggleMusic");
        Assert.Contains("cheatsObject: inactive", Run("show GUI_Handler"));
        Assert.Contains("cheatsObject: active", Run("call GUI_Handler.GUI_CloseSettingsPanel", "call GUI_Handler.GUI_OpenCompanyOverviewPanel", "show GUI_Handler"));
    }

    [Fact]
    public void TimersFallEachSecondAndTheAutosaveRestoresLevelsCashAndManagers()
    {
        EnterGame();
        // Coins go 1000 − 10 for the manager − 1.25 for level 2 = 988.75, which is checked after
        // the restart.
        PlayerManager.Instance.addCoins(1000);
        // Hire floor 1's first manager (10 coins), upgrade floor 1 to level 2 (1.25), start the manager's 1-minute ability.
        Run("tap Floor1", "press btn_hireManager", "call GUI_Handler.GUI_CloseManagerPanel",
            "press LevelButton1", "call FloorManager.GUI_UpgradeFloor", "call GUI_Handler.GUI_CloseFloorPanel",
            "call FloorManager.GUI_ActivateManagerAbility 1");
        // Ad boost time is set directly so it can be seen falling alongside the ability timer.
        CloudVariables.AdBoostRemainingTime = 100;
        Assert.Equal(60, CloudVariables.FloorAbilitiesRemainingTime[0]);

        // Both timers lose one per second: 60 → 57 and 100 → 97 after 3 s.
        Assert.Contains("lbl_AbilityTimer: active, \"57s\"", Run("wait 3", "show Floor1"));
        Assert.Equal(57, CloudVariables.FloorAbilitiesRemainingTime[0]);
        Assert.Equal(97, CloudVariables.AdBoostRemainingTime);

        // SaveData is not called here, so the level, coins, cash and assigned manager seen after
        // the restart come from a save the game makes itself.
        Run("wait 10");
        Restart();
        EnterGame();
        Assert.Contains("lblLevel: active, \"LVL\\n2\"", Run("show Floor1"));
        Assert.Contains("lblCoins: \"988.75\"", Run("show PlayerManager"));
        Assert.True(UnityEngine.GameObject.Find("Floor1").GetComponent<Floor>().getAvailableCash() >= 2.5); // a cycle's cash, saved
        Assert.Equal(1, CloudVariables.FloorAsignedManagers[0]);
        // The manager popup must show the name the loader holds for floor manager id 1, the one
        // assigned.
        string manager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.FLOOR, 1).name;
        Assert.Contains("lbl_assignedName: \"" + manager + "\"", Run("tap Floor1", "show ManagerPopupHandler"));
    }

    [Fact]
    public void AchievementsUnlockOnceWhenTheirThresholdsAreReached()
    {
        // Levels are preset just below the thresholds: two upgrades take the elevator from 99 past
        // 100 and floor 1 from 9 past 10, and a new floor is also bought.
        CloudVariables.ElevatorLevel = 99;
        CloudVariables.UnlockedFloorsLevels[0] = 9;
        EnterGame();
        PlayerManager.Instance.addCoins(1e9);
        string played = Run("call GUI_Handler.GUI_OpenElevatorPanel", "call BasementMachine.GUI_UpgradeBasementMachine",
            "call BasementMachine.GUI_UpgradeBasementMachine", "call GUI_Handler.GUI_CloseElevatorPanel",
            "press LevelButton1", "call FloorManager.GUI_UpgradeFloor", "call FloorManager.GUI_UpgradeFloor", "call GUI_Handler.GUI_CloseFloorPanel",
            "tap NewFloorButtonCoins", "wait 6.5");
        Assert.Equal((101, 11, 1), (CloudVariables.ElevatorLevel, CloudVariables.UnlockedFloorsLevels[0], CloudVariables.UnlockedFloorsLevels[1]));
        string[] ids = { GPGSIds.achievement_mastered_elevator_upgrade_100, "ACHIEVEMENT_ID_FLOOR_UPGRADER", "ACHIEVEMENT_ID_GROWTH_100" };
        // Each of the three achievements unlocks and is logged exactly once at 100%, with no other
        // achievement logged. The 200 elevator achievement stays locked.
        foreach (string id in ids)
        {
            Assert.True(PlayGamesScript.Instance.isAchievementUnlocked(id));
            Assert.Equal(1, Count(played, "[achievement] " + id + " 100%"));
        }
        Assert.Equal(3, Count(played, "[achievement]"));
        Assert.False(PlayGamesScript.Instance.isAchievementUnlocked(GPGSIds.achievement_mastered_elevator_upgrade_200));

        // After a restart, going through the terms and Continue reaches gameplay with the three
        // still unlocked and no achievement logged again.
        Restart();
        string again = Run("wait 3.5", "call InitialLoadingManager.GUI_AcceptTOS", "press Btn_Continue", "wait 2");
        Assert.Equal("02_Gameplay", Engine.ActiveScene);
        Assert.True(ids.All(PlayGamesScript.Instance.isAchievementUnlocked));
        Assert.Equal(0, Count(again, "[achievement]"));
    }
}
