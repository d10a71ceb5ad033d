/*
 * Drives the game through host commands from the GameTest base and checks manager hiring,
 * assignment and abilities, the company overview, a floor speed boost, cash earned while away and
 * the ad income boost. Tests either preset CloudVariables before EnterGame so the starting game
 * picks them up, or save, move the last saved time back and Restart to stand in for time away.
 * Results are read from CloudVariables, PlayerManager and the text printed by show commands;
 * reseeding Random before a hire fixes which manager it rolls.
 */
using System;
using Xunit;

/// <summary>Managers (hiring, assigning, abilities, company overview), idle cash after time away, ad boost.</summary>
public class ManagerAndIdleTests : GameTest
{
    [Fact]
    public void FloorManagersAreHiredAssignedAndTheirBoostCutsUpgradeCostThenCoolsDown()
    {
        EnterGame();
        PlayerManager.Instance.addCoins(30);
        string popup = Run("tap Floor1", "call ManagerPopupHandler.GUI_HireManager", "show ManagerPopupHandler");
        Assert.Equal(1, CloudVariables.FloorAsignedManagers[0]);
        Assert.Contains("lbl_assignedName: \"Ines Albrecht\"", popup);
        Assert.Contains("lbl_assignedEffectMultiplier: \"-12.5%\"", popup);
        Assert.Contains("lbl_hireManagerCost: \"20\"", popup);
        // Floor 1 pays 2.5 per 6 s cycle, so two full cycles fit in 12.5 s and leave 5 waiting on
        // the floor.
        Assert.Contains("lblCurrentAvailableCash: active, \"5\"", Run("wait 12.5", "show Floor1"));

        // Reseeding here makes the roll independent of how many random draws happened since the
        // start.
        UnityEngine.Random.InitState(2); // the second hire rolls id 20, Bettina Roos: Assembly Line Speed, the open tab
        Assert.Contains("Bettina Roos: active", Run("call ManagerPopupHandler.GUI_HireManager", "wait 0.1", "show hiredManagersContent"));
        // The hired flags are indexed by id minus one, so id 20 sits at index 19, while the
        // assigned slot holds the id itself.
        Assert.Equal(1, CloudVariables.FloorHiredManagers[19]);
        Assert.Equal(0, PlayerManager.Instance.getPlayerMoney());
        string list = Run("call ManagerPopupHandler.GUI_AssignManager 20", "wait 0.1", "show hiredManagersContent");
        Assert.Equal(20, CloudVariables.FloorAsignedManagers[0]);
        Assert.DoesNotContain("Bettina Roos", list);
        Assert.Contains("Bettina Roos: active", Run("call ManagerPopupHandler.GUI_UnassignManager", "wait 0.1", "show hiredManagersContent"));
        // An assigned value of 0 means the floor has no manager.
        Assert.Equal(0, CloudVariables.FloorAsignedManagers[0]);
        // The hired list only shows managers of the open tab's type, so switching to Upgrade Cost
        // brings Ines back and hides Bettina.
        string tab = Run("call ManagerPopupHandler.GUI_ManagerTabSelected 1", "wait 0.1", "show ManagerPopupHandler");
        Assert.Contains("lbl_unassignedManagerType: \"Upgrade Cost\"", tab);
        Assert.Contains("obj_activatedTabs[0]: inactive\n  obj_activatedTabs[1]: active\n  obj_activatedTabs[2]: inactive", tab);
        list = Run("show hiredManagersContent");
        Assert.Contains("Ines Albrecht: active", list);
        Assert.DoesNotContain("Bettina Roos", list);

        // Ines's boost: upgrade cost x0.875 for 1 min, then a 15 min cooldown.
        Assert.Contains("lblUpgradeCost: \"1.25\"", Run("call ManagerPopupHandler.GUI_AssignManager 1", "show FloorManager"));
        // 1.25 × 0.875 = 1.09375, printed with two decimals as 1.09.
        string boost = Run("call ManagerPopupHandler.GUI_ActivateCurrentAssignedManagerAbility", "wait 0.1", "show FloorManager", "show GUI_Handler");
        Assert.Contains("lblUpgradeCost: \"1.09\"", boost);
        Assert.Contains("HoverMessage: \"Upgrade Cost -12.5%\"", boost);
        // The 60 s boost ends during this wait, so the cost returns to 1.25, and trying to
        // activate again during the cooldown finds the button not interactable.
        string cooled = Run("wait 60", "show FloorManager", "call FloorManager.GUI_ActivateManagerAbility 1");
        Assert.Contains("lblUpgradeCost: \"1.25\"", cooled);
        Assert.Contains("btnManagerBoost is not interactable", cooled);
        Assert.Equal(0, CloudVariables.FloorAbilitiesRemainingTime[0]);
        // The 900 s cooldown began when the boost ran out inside the wait, so one or two seconds
        // have already counted down.
        Assert.InRange(CloudVariables.FloorAbilitiesCooldownRemainingTime[0], 898, 899);
    }

    [Fact]
    public void CompanyOverviewListsUnlockedFloorsAndActivateAllStartsTheAssignedIdleAbilities()
    {
        // Setting these before EnterGame lets the game load them: floors 2 and 3 unlock at levels
        // 1 and 3, and floor 4 stays at its starting value, so it is not listed.
        CloudVariables.UnlockedFloorsLevels[1] = 1;
        CloudVariables.UnlockedFloorsLevels[2] = 3;
        CloudVariables.FloorAsignedManagers[0] = CloudVariables.FloorHiredManagers[0] = 1;
        // Manager id 2 is flagged as hired at index 1, following the id-minus-one indexing.
        CloudVariables.FloorAsignedManagers[1] = 2;
        CloudVariables.FloorHiredManagers[1] = 1;
        CloudVariables.FloorAbilitiesCooldownRemainingTime[1] = 100; // floor 2's manager is cooling down
        EnterGame();
        string overview = Run("call GUI_Handler.GUI_OpenCompanyOverviewPanel", "show CompanyOverviewHandler", "show CompanyOverviewContainer");
        Assert.Contains("\"Floor 1 level 1\"\n  Lbl_Name: active, \"Ines Albrecht\"", overview);
        Assert.Contains("\"Floor 2 level 1\"\n  Lbl_Name: active, \"Jonas Whitfield\"", overview);
        Assert.Contains("\"Floor 3 level 3\"\n  Lbl_Name: active, \"Manager not assigned\"", overview);
        Assert.DoesNotContain("Floor 4", overview);

        string after = Run("call GUI_Handler.GUI_ActivateAllAssignedManagers", "wait 1.1", "show CompanyOverviewContainer", "show GUI_Handler");
        Assert.DoesNotContain("error", after);
        // Only floor 1 starts its 60 s ability; 1.1 s later 58 to 59 s remain. Floor 2 is still
        // cooling down, and the basement and elevator have no manager.
        Assert.InRange(CloudVariables.FloorAbilitiesRemainingTime[0], 58, 59);
        Assert.Equal(0, CloudVariables.FloorAbilitiesRemainingTime[1]);
        Assert.Equal(0, CloudVariables.BasementAbilityRemainingTime + CloudVariables.ElevatorAbilityRemainingTime);
        // The lazy group skips the lines of Ines's row up to its ability time label, which reads
        // 58s or 59s.
        Assert.Matches("\"Ines Albrecht\"\n(.*\n)*?  Lbl_AbilityTime: active, \"5[89]s\"", after);
        Assert.Contains("HoverMessage: \"All Managers Activated\"", after);
    }

    [Fact]
    public void AFloorSpeedBoostRunsTheBeltFasterAndKeepsThePayOfACycle()
    {
        CloudVariables.FloorAsignedManagers[0] = 2; // Jonas Whitfield: assembly line speed x1.5 for 1 min
        CloudVariables.FloorHiredManagers[1] = 1;
        CloudVariables.FloorAbilitiesRemainingTime[0] = 60;
        EnterGame();
        // The floor object exists only once the gameplay scene is loaded, so it is looked up after
        // EnterGame.
        Floor floor = UnityEngine.GameObject.Find("Floor1").GetComponent<Floor>();
        double before = floor.getAvailableCash();
        // 40 s hold nine or ten 4 s cycles of 2.5 each.
        Run("wait 40");
        // The preset 60 s boost covers the whole 40 s. At the normal 6 s cycle, 40 s hold at most
        // seven cycles, or 17.5, which is below the 22.5 lower bound.
        Assert.InRange(floor.getAvailableCash() - before, 9 * 2.5, 10 * 2.5);
    }

    [Fact]
    public void TimeAwayRunsTimersDownAndThreeManagersOfferIdleCashPaidOnceOrDoubledByAd()
    {
        // Connect sets the server address before Restart, so the restarted game starts with it.
        Connect();
        CloudVariables.BasementAsignedManager = CloudVariables.BasementHiredManager[0] = 1;
        CloudVariables.ElevatorAsignedManager = CloudVariables.ElevatorHiredManager[0] = 1;
        CloudVariables.FloorAsignedManagers[0] = CloudVariables.FloorHiredManagers[0] = 1;
        CloudVariables.BasementAbilityRemainingTime = 30;
        CloudVariables.FloorAbilitiesCooldownRemainingTime[0] = 900;
        CloudVariables.BlueBoosterRemainingTime = CloudVariables.AdBoostRemainingTime = 300;
        CloudVariables.UnlockedFloorsLevels[1] = -1;
        CloudVariables.CurrentConstructionTime = 3599;
        // Restart resets CloudVariables to their starting values, so the values above reach the
        // new start only through this save.
        PlayGamesScript.Instance.SaveData();
        PlayerPrefsManager.setLastSavedTimeString((DateTime.Now - TimeSpan.FromMinutes(10)).ToString());
        Restart();
        EnterGame();
        // 600 s away, plus under a second (the saved time keeps whole seconds) and the start-up; 1 or 2 ticks since.
        Assert.Equal(0, CloudVariables.BasementAbilityRemainingTime);
        Assert.InRange(CloudVariables.FloorAbilitiesCooldownRemainingTime[0], 900 - 607, 900 - 601);
        Assert.Equal(0, CloudVariables.BlueBoosterRemainingTime + CloudVariables.AdBoostRemainingTime);
        Assert.InRange(CloudVariables.CurrentConstructionTime, 3599 - 607, 3599 - 601);

        // Idle cash: 10% of the slowest stage (floor 1: 2.5 per 6 s) per second away.
        string offer = Run("show IdleTimer");
        Assert.Matches("lblTimeText: \"10m(\\ds)?\"", offer);
        Assert.Contains("idleCashAnimator: trigger OpenPanel", offer);
        Assert.True(GUI_Handler.Instance.IS_SHOWING_POPUP);
        Assert.Contains("idleCashAnimator: trigger ClosePanel", Run("press Btn_Redeem", "wait 2", "show IdleTimer"));
        // 10% of 2.5 is 0.25 per 6 s, so 600 s give 25, and 605 s give about 25.21.
        Assert.InRange(PlayerManager.Instance.getPlayerMoney(), 600 * 0.25 / 6, 605 * 0.25 / 6);
        // The offer text was captured before redeeming, and the balance holds nothing but the idle
        // cash, so the two must match.
        Assert.Contains("lblIdleCashTotal: \"" + BigNumberFormatter.shortNotation(PlayerManager.Instance.getPlayerMoney()) + "\"", offer);
        Assert.False(GUI_Handler.Instance.IS_SHOWING_POPUP);

        // A blue booster doubles both the idle and the income multiplier: x4, and x2 by the ad.
        CloudVariables.BlueBoosterRemainingTime = 3600;
        Run("wait 1");
        double before = PlayerManager.Instance.getPlayerMoney();
        // Moving the saved time back again and then pausing and resuming stands in for another 10
        // minutes away without a restart.
        PlayerPrefsManager.setLastSavedTimeString((DateTime.Now - TimeSpan.FromMinutes(10)).ToString());
        offer = Run("pause", "resume", "show IdleTimer");
        Run("call IdleTimer.GUI_ShowRewardedAd", "wait 4");
        double doubled = PlayerManager.Instance.getPlayerMoney() - before;
        // ×4 from the booster and ×2 from the ad on 25 gives 200, and about 201.67 for 605 s.
        Assert.InRange(doubled, 2 * 4 * 600 * 0.25 / 6, 2 * 4 * 605 * 0.25 / 6);
        Assert.Contains("lblIdleCashTotal: \"" + BigNumberFormatter.shortNotation(doubled / 2) + "\"", offer);
        Assert.False(GUI_Handler.Instance.IS_SHOWING_POPUP);

        // With the basement manager unassigned only two managers remain, and no idle cash popup is
        // expected after the same 10 minutes away.
        CloudVariables.BasementAsignedManager = 0;
        PlayerPrefsManager.setLastSavedTimeString((DateTime.Now - TimeSpan.FromMinutes(10)).ToString());
        Run("pause", "resume");
        Assert.False(GUI_Handler.Instance.IS_SHOWING_POPUP);
    }

    [Fact]
    public void WatchedAdAddsFourHoursUpTo32AndDoublesIncome()
    {
        Connect();
        // The constructor's start ran without a server address, so the game is started again after
        // Connect.
        Restart();
        for (int i = 0; i <= 4; i++) CloudVariables.TutorialSteps[i] = 1;
        CloudVariables.BasementMachineAvailableCash = "100";
        EnterGame();
        Assert.Contains("lblCoins: \"13\"", Run("tap GroundFloorTapArea", "wait 16.5", "show PlayerManager"));

        string boosted = Run("call AdBoostManager.GUI_ShowRewardedAd", "wait 1.1", "show AdBoostManager");
        Assert.InRange(CloudVariables.AdBoostRemainingTime, 4 * 3600 - 1, 4 * 3600);
        Assert.Matches("lblAdBoostPanelTime: \"(4h|3h59m)\"", boosted);
        Assert.Contains("lblIncomeBoostMultiplier: \"2x\"", boosted);
        Assert.Equal(2, AdBoostManager.Instance.getIncomeCashMultiplier());
        // Before the boost the same tap and wait raised the coins to 13; the doubled run adds 26,
        // reaching 39.
        Assert.Contains("lblCoins: \"39\"", Run("tap GroundFloorTapArea", "wait 16.5", "show PlayerManager"));

        CloudVariables.AdBoostRemainingTime = 30 * 3600;
        Run("call AdBoostManager.GUI_ShowRewardedAd", "wait 1.1");
        // Adding 4 h to 30 h gives 34 h, but the boost is capped at 32 h, or 115200 s.
        Assert.InRange(CloudVariables.AdBoostRemainingTime, 32 * 3600 - 1, 32 * 3600);
        // 115080 s is 120 s short of the 115200 s boost.
        Assert.Contains("in 115080s: Your boost is running out!", string.Join("\n", OneSignal.ScheduledNotifications));

        CloudVariables.BlueBoosterRemainingTime = 1800;
        string info = Run("call AdBoostManager.GUI_SetBoostInfoValues 0", "show AdBoostManager", "show GUI_Handler");
        Assert.Contains("lblBoostInfo: \"Boost:\\n\t2x Income Boost\\nx\t2x Ad Boost\\n=\t4x income\"", info);
        // The label holds a backslash followed by n as text, not line breaks, which is why both
        // checks escape it. 1800 s prints as 30m, and the nearly 32 h ad boost prints as 1d7h or
        // 1d8h.
        Assert.Matches("lblDurationInfo: \"Duration:\\\\n30m\\\\n1d[78]h\\\\n\"", info);
        Assert.Contains("boostInfoAnimator: trigger OpenPanel", info);
    }
}
