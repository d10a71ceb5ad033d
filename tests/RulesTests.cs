/*
 * Checks game rules mostly by calling the classes directly rather than playing. It covers number
 * and time formatting in BigNumberFormatter, the order in which tutorial steps may complete,
 * saving and reloading CloudVariables, refused in-app purchases, and the manager tables held by
 * ManagerLoader. The effects are read back from CloudVariables, scene objects or command output.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The rules the new classes carry for the jobs.</summary>
public class RulesTests : GameTest
{
    /// <summary>
    /// Values keep three significant digits with a thousands suffix: K, M, B, T, then aa and ab.
    /// 999 996 rounds up into the next suffix as "1M", and 0.4166 becomes "0.42".
    /// </summary>
    [Theory]
    [InlineData(2.5, "2.5")]
    [InlineData(0.4166, "0.42")]
    [InlineData(999, "999")]
    [InlineData(1234, "1.23K")]
    [InlineData(56_789_000, "56.8M")]
    [InlineData(999_996, "1M")]
    [InlineData(4.2e9, "4.2B")]
    [InlineData(7e12, "7T")]
    [InlineData(1.5e15, "1.5aa")]
    [InlineData(2.25e18, "2.25ab")]
    public void ShortNotationKeepsThreeDigitsAndReadsBack(double value, string text)
    {
        Assert.Equal(text, BigNumberFormatter.shortNotation(value));
        double back = BigNumberFormatter.getNumberFromString(text);
        // Reading the text back must give the same mantissa. The suffix letters are stripped and
        // the parsed number is compared with back divided by 1000^floor(log10(back) / 3). For
        // example, 2.25e18 gives log10 ≈ 18.35, /3 → 6, and dividing by 1e18 gives 2.25. Max(back,
        // 1) keeps values below 1 at a divisor of 1.
        Assert.Equal(double.Parse(text.TrimEnd('K', 'M', 'B', 'T', 'a', 'b'), System.Globalization.CultureInfo.InvariantCulture),
            back / System.Math.Pow(1000, System.Math.Max(0, System.Math.Floor(System.Math.Log10(System.Math.Max(back, 1)) / 3))), 6);
        // An empty string reads as 0.
        Assert.Equal(0, BigNumberFormatter.getNumberFromString(""));
    }

    /// <summary>
    /// Only the two largest units are kept, and a zero second unit is left out. 90061 s is 1d 1h 1m
    /// 1s and shows "1d1h", 3600 shows "1h", and 0 shows nothing.
    /// </summary>
    [Theory]
    [InlineData(3725, "1h2m")]
    [InlineData(90, "1m30s")]
    [InlineData(45, "45s")]
    [InlineData(0, "")]
    [InlineData(90061, "1d1h")]
    [InlineData(3600, "1h")]
    public void TimeLabelsUseAtMostTwoUnits(double seconds, string label)
    {
        Assert.Equal(label, BigNumberFormatter.getTimeStringFromSeconds(seconds));
        // A device whose culture writes a comma as the decimal mark gets the same label.
        var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        // Sets the current culture to one with a comma decimal separator and formats the value
        // again.
        System.Globalization.CultureInfo.CurrentCulture = comma;
        Assert.Equal(label, BigNumberFormatter.getTimeStringFromSeconds(seconds));
    }

    [Fact]
    public void TutorialStepsCompleteOnlyInTurn()
    {
        EnterGame();
        TutorialManager tutorial = TutorialManager.Instance;
        // Pressing the elevator before the earlier steps are done leaves step 2 at 0.
        tutorial.pressedElevator();
        Assert.Equal(0, CloudVariables.TutorialSteps[2]);

        tutorial.pressedFloorWorker();
        tutorial.conveyorProductionCycleCompleted();
        // Done in turn, the same press completes step 2. Steps 3 and 4 stay at 0 and no
        // ground-floor worker exists yet.
        tutorial.pressedElevator();
        Assert.Equal(new[] { 1, 1, 1, 0, 0 }, CloudVariables.TutorialSteps.Take(5));
        Assert.False(GameObject.Find("LiftTruckWorker1"));

        // Finishing the elevator cycle completes step 4, adds the first worker and moves the hint
        // on.
        tutorial.elevatorProductionCycleCompleted();
        Assert.Equal(1, CloudVariables.TutorialSteps[4]);
        Assert.True(GameObject.Find("LiftTruckWorker1"));
        Assert.Contains("\"Tap the ground floor\"", Run("show Tutorial"));

        CloudVariables.TutorialSteps[5] = CloudVariables.TutorialSteps[6] = 1;
        tutorial.openedFloorUpgradePanel();
        Assert.Equal(1, CloudVariables.TutorialSteps[7]);
        // Reporting that the floor was not upgraded resets step 7 to 0.
        tutorial.playerDidNotUpgradeFloor();
        Assert.Equal(0, CloudVariables.TutorialSteps[7]);

        for (int i = 7; i < 13; i++) CloudVariables.TutorialSteps[i] = 1;
        tutorial.playerOpenedShop();
        // Likewise, not buying a booster after opening the shop leaves step 13 at 0.
        tutorial.playerDidNotBuyBooster();
        Assert.Equal(0, CloudVariables.TutorialSteps[13]);
    }

    [Fact]
    public void SavedStateIsLoadedAtTheNextStart()
    {
        EnterGame();
        CloudVariables.UnlockedFloorsLevels[0] = 42;
        CloudVariables.AvailableCashOnFloors[0] = "1.5K";
        CloudVariables.FloorHiredManagers[3] = 1;
        CloudVariables.PlayerDiamonds = 77;
        PlayGamesScript.Instance.SaveData();
        // This change comes after the save, so reading 42 after the restart shows the value came
        // from the save and not from memory.
        CloudVariables.UnlockedFloorsLevels[0] = 7;

        Restart();
        Assert.Equal(42, CloudVariables.UnlockedFloorsLevels[0]);
        Assert.Equal("1.5K", CloudVariables.AvailableCashOnFloors[0]);
        Assert.Equal(1, CloudVariables.FloorHiredManagers[3]);
        Assert.Equal(77, CloudVariables.PlayerDiamonds);
    }

    [Fact]
    public void RefusedPurchaseGrantsNothing()
    {
        EnterGame();
        Assert.True(IAPManager.Instance.isPurchasingInitialized());
        // The store refuses both purchases, so nothing is granted and the output reports the
        // refusal.
        string output = Run("call GUI_Handler.GUI_BuyProductDiamondPile", "call GUI_Handler.GUI_BuyProductDoubleIdleCash", "wait 0.5");
        Assert.Contains("refused", output);
        Assert.Equal(0, PlayerManager.Instance.getPlayerDiamonds());
        Assert.False(IAPManager.Instance.hasPlayerPurchasedDoubleIdleCash());

        // Completing the diamond_pile purchase grants its 100 diamonds.
        StandInStore.CompletePurchase("diamond_pile");
        Assert.Equal(100, PlayerManager.Instance.getPlayerDiamonds());
    }

    [Fact]
    public void ManagerTablesLoadByIdAndByName()
    {
        ManagerLoader loader = ManagerLoader.Instance;
        Assert.Equal(7, loader.GroundFloorManagers.Length);
        // The floor table may hold null slots, so only non-null entries are counted.
        Assert.Equal(25, loader.FloorManagers.Count(m => m != null));
        Manager byId = loader.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.FLOOR, 25);
        Assert.Equal(25, byId.id);
        Assert.Same(byId, loader.getManagerValuesForName(ManagerLoader.MANAGER_TYPE.FLOOR, byId.name));
        // An unknown name yields an object with no name rather than null.
        Assert.Null(loader.getManagerValuesForName(ManagerLoader.MANAGER_TYPE.ELEVATOR, "nobody").name);
        string[] names = loader.GroundFloorManagers.Concat(loader.ElevatorManagers).Concat(loader.FloorManagers).Select(m => m.name).ToArray();
        // Names are unique across the ground floor, elevator and floor tables.
        Assert.Equal(names.Length, names.Distinct().Count());
    }
}
