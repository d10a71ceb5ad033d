/*
 * Drives the running game through Run commands (tap, wait, call, show) to check how cash moves
 * from the floor conveyors to the elevator, on to the basement machine and, through ground-floor
 * workers, into the player's coins, and how long each stage takes. Each test starts with
 * EnterGame, then reads state from scene components, from the CloudVariables fields the game
 * saves, and from label text in "show" output. The upgrade tests rebuild each price curve as a
 * local Cost function and sum it over levels. That lets them check what a bulk upgrade charges and
 * which diamond milestones it pays.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Production on the floors, the elevator and the ground floor; upgrades and new floors.</summary>
public class ProductionTests : GameTest
{
    /// <summary>
    /// A conveyor cycle takes 6 s and the second tap at 3 s lands mid-cycle, so it adds nothing: at
    /// 5.9 s nothing has been paid, and at 6.1 s exactly one cycle's 2.5 has arrived.
    /// </summary>
    [Fact]
    public void ConveyorTapAddsOneCycleAfterSixSecondsAndATapWhileRunningAddsNothing()
    {
        EnterGame();
        Floor floor = GameObject.Find("Floor1").GetComponent<Floor>();
        Run("tap Conveyor1", "wait 3", "tap Conveyor1", "wait 2.9");
        Assert.Equal(0, floor.getAvailableCash());
        Run("wait 0.2");
        Assert.Equal(2.5, floor.getAvailableCash());
        Assert.Contains("lblCurrentAvailableCash: active, \"2.5\"", Run("show Floor1"));
        // Without a tap no new cycle starts, so six more seconds leave the cash at 2.5.
        Run("wait 6");
        Assert.Equal(2.5, floor.getAvailableCash());
        Run("tap Conveyor1", "wait 6.1");
        Assert.Equal(5, floor.getAvailableCash());
        // The floor's cash is also kept in CloudVariables, as the text "5".
        Assert.Equal("5", CloudVariables.AvailableCashOnFloors[0]);
    }

    /// <summary>
    /// The elevator's load is 50, loaded at 10 per second. From 80 the first trip carries 50 and
    /// leaves 30, and the second trip carries the rest.
    /// </summary>
    [Fact]
    public void ElevatorTapCarriesTheFloorsCashUpToItsLoadIntoTheMachine()
    {
        EnterGame();
        Floor floor = GameObject.Find("Floor1").GetComponent<Floor>();
        floor.setAvailableCash("80");
        // 2 s up, 50 loaded at 10/s, 0.5 s, 2 s down, 50 deposited at 10/s.
        Run("tap Elevator", "wait 7.6");
        // At 7.6 s the elevator has finished loading (2 + 5 + 0.5 = 7.5 s) and is on its way down
        // with 50.
        Assert.Equal(30, floor.getAvailableCash());
        Assert.Equal("30", CloudVariables.AvailableCashOnFloors[0]);
        Assert.Contains("lblCurrentCash: \"50\"", Run("show Elevator"));
        // The trip ends at 7.5 + 2 + 5 = 14.5 s. At 14.4 s the machine still reads "0", so the 50
        // is credited only when the deposit finishes, not 10 at a time.
        Run("wait 6.8");
        Assert.Equal("0", CloudVariables.BasementMachineAvailableCash);
        Run("wait 0.2");
        Assert.Equal("50", CloudVariables.BasementMachineAvailableCash);
        Assert.Contains("lblCurrentAvailableCash: \"50\"", Run("show BasementMachine"));
        // The second trip with the 30 left takes 2 up + 3 loading + 0.5 + 2 down + 3 depositing =
        // 10.5 s, so 10.6 s covers it and the machine holds 50 + 30 = 80.
        Run("tap Elevator", "wait 10.6");
        Assert.Equal(0, floor.getAvailableCash());
        Assert.Equal("80", CloudVariables.BasementMachineAvailableCash);
    }

    [Fact]
    public void GroundTapBringsTheMachinesCashToTheCoinsTimesTheIncomeMultiplier()
    {
        // Marks the first five tutorial steps as done before the game starts, so the game loads in
        // that state.
        for (int i = 0; i < 5; i++) CloudVariables.TutorialSteps[i] = 1;
        CloudVariables.BasementMachineAvailableCash = "20";
        EnterGame();
        // A worker (load 13) walks at most 4 s to the pipe, loads 4 s, walks 4 s back, deposits 4 s.
        Run("tap GroundFloorTapArea", "wait 14.7");
        // By 14.7 s the worker has taken its load of 13 from the machine's 20, leaving 7, but the
        // player has not yet been paid.
        Assert.Equal("7", CloudVariables.BasementMachineAvailableCash);
        Assert.Equal(0, PlayerManager.Instance.getPlayerMoney());
        // At 16.1 s the 16 s worst case has passed and the 13 has reached the player.
        Run("wait 1.4");
        Assert.Equal(13, PlayerManager.Instance.getPlayerMoney());
        Assert.Contains("lblCoins: \"13\"", Run("show PlayerManager"));

        // An active blue booster doubles income. The second trip takes the remaining 7 and pays 7
        // × 2 = 14, for 27 in all.
        CloudVariables.BlueBoosterRemainingTime = 3600;
        Run("tap GroundFloorTapArea", "wait 16.1");
        Assert.Equal("0", CloudVariables.BasementMachineAvailableCash);
        Assert.Equal(13 + 7 * 2, PlayerManager.Instance.getPlayerMoney());
    }

    [Fact]
    public void FloorUpgradesChargeTheSummedCostAndPayFifteenDiamondsAMilestone()
    {
        EnterGame();
        // Price of reaching a floor level: 1.25 for level 2, otherwise 1.25 × 1.065^level. For
        // example, level 3 costs 1.25 × 1.065³ ≈ 1.51.
        double Cost(int level) => level == 2 ? 1.25 : 1.25 * Math.Pow(1.065, level);
        // Price of going from level from to level to, as the sum of Cost over from + 1 … to. For
        // example, Sum(1, 2) = Cost(2) = 1.25.
        double Sum(int from, int to) => Enumerable.Range(from + 1, to - from).Sum(Cost);
        // Gives exactly enough coins to reach level 100 plus half the price of level 101, so the
        // max button stops at 100 and any further upgrade fails.
        CloudVariables.PlayerCoins = Sum(1, 100) + Cost(101) / 2;
        Run("call GUI_Handler.GUI_OpenFloorPanel 0");
        // x1, x10, x50 and max (what the coins buy) pass the milestones 10, 40 and 100.
        foreach ((int button, int level, int diamonds) in new[] { (0, 2, 0), (1, 12, 15), (2, 62, 30), (3, 100, 45) })
        {
            // Each round records coins and level before buying, so the charge can be checked
            // against Sum(from, level). Diamonds add up at 15 per milestone passed: 0 at level 2,
            // 15 at 12, 30 at 62 and 45 at 100.
            double coins = PlayerManager.Instance.getPlayerMoney();
            int from = CloudVariables.UnlockedFloorsLevels[0];
            Run("call FloorManager.GUI_ActivateUpgradeSliderButton " + button, "call FloorManager.GUI_UpgradeFloor");
            // Compared to 6 decimal places rather than exactly, since floating-point sums need not
            // match bit for bit.
            Assert.Equal(coins - Sum(from, level), PlayerManager.Instance.getPlayerMoney(), 6);
            Assert.Equal((level, diamonds), (CloudVariables.UnlockedFloorsLevels[0], PlayerManager.Instance.getPlayerDiamonds()));
        }
        Assert.Contains("lblFloorLevels[0]: \"LVL\\n100\"", Run("show FloorManager"));

        // At level 100 only half of Cost(101) remains, so the upgrade is refused, level and coins
        // stay as they are, and the hover message says why.
        Run("call FloorManager.GUI_UpgradeFloor");
        Assert.Equal(100, CloudVariables.UnlockedFloorsLevels[0]);
        Assert.Equal(Cost(101) / 2, PlayerManager.Instance.getPlayerMoney(), 6);
        Assert.Contains("HoverMessage: \"Not Enough Cash\"", Run("show GUI_Handler"));
        // With a level past the cap, the same call reports the maximum instead. The 2.6 s wait
        // lets the earlier hover message clear first, because a message arriving while another is
        // shown is dropped, as the floating messages test shows.
        CloudVariables.UnlockedFloorsLevels[0] = 1000;
        Assert.Contains("HoverMessage: \"Max level reached\"", Run("wait 2.6", "call FloorManager.GUI_UpgradeFloor", "show GUI_Handler"));
    }

    [Fact]
    public void ElevatorUpgradesChargeTheSummedCostAndRaiseLoadAndSpeeds()
    {
        EnterGame();
        // The elevator price runs in three stretches: 50 × 1.2^(l − 2) below level 20, then ×
        // 1.125 per level up to 32, then × 1.11 per level. For example, Cost(3) = 60. The literals
        // 1.2f and 1.11f widen to doubles slightly above 1.2 and 1.11.
        double Cost(int l) => l == 2 ? 50 : l < 20 ? 50 * Math.Pow(1.2f, l - 2)
            : l < 33 ? 50 * Math.Pow(1.2f, 17) * Math.Pow(1.125, l - 19) : 50 * Math.Pow(1.2f, 17) * Math.Pow(1.125, 13) * Math.Pow(1.11f, l - 32);
        double Sum(int from, int to) => Enumerable.Range(from + 1, to - from).Sum(Cost);
        CloudVariables.PlayerCoins = Sum(1, 100) + Cost(101) / 2;
        Run("call GUI_Handler.GUI_OpenElevatorPanel");
        foreach ((int button, int level, int diamonds) in new[] { (0, 2, 0), (1, 12, 15), (2, 62, 30), (3, 100, 45) })
        {
            double coins = PlayerManager.Instance.getPlayerMoney();
            int from = CloudVariables.ElevatorLevel;
            Run("call BasementMachine.GUI_ActivateUpgradeSliderButton " + button, "call BasementMachine.GUI_UpgradeBasementMachine");
            // Compared as a ratio to 1 with 9 digits, since these totals are too large for an
            // absolute tolerance.
            Assert.Equal(1, (coins - PlayerManager.Instance.getPlayerMoney()) / Sum(from, level), 9);
            Assert.Equal((level, diamonds), (CloudVariables.ElevatorLevel, PlayerManager.Instance.getPlayerDiamonds()));
        }
        Assert.Contains("lblBasementMachineLevel: \"LVL\\n100\"", Run("show BasementMachine"));
        Elevator elevator = GameObject.Find("Elevator").GetComponent<Elevator>();
        // Level-100 stats are a load of 50 × 1.25^98 × 1.1, a loading speed of 10 × 1.25^99 and a
        // movement speed of 1 + 99 × 0.008 = 1.792.
        Assert.Equal(50 * Math.Pow(1.25, 98) * 1.1f, elevator.MaxLoad, 6);
        Assert.Equal(10 * Math.Pow(1.25, 99), elevator.LoadingSpeed, 6);
        Assert.Equal(1 + 99 * 0.008, elevator.MovementSpeed, 4);

        Assert.Contains("\"Not Enough Cash\"", Run("call BasementMachine.GUI_UpgradeBasementMachine", "show GUI_Handler"));
        Assert.Equal(100, CloudVariables.ElevatorLevel);
        Assert.Equal(Cost(101) / 2, PlayerManager.Instance.getPlayerMoney(), 6);
        // The capped level is saved and the game restarted, so the elevator starts from level 1000
        // in the saved data before the upgrade is tried.
        CloudVariables.ElevatorLevel = 1000;
        PlayGamesScript.Instance.SaveData();
        Restart();
        EnterGame();
        Assert.Contains("\"Max level reached\"", Run("call GUI_Handler.GUI_OpenElevatorPanel", "call BasementMachine.GUI_UpgradeBasementMachine", "show GUI_Handler"));
    }

    [Fact]
    public void GroundFloorUpgradesChargeTheSummedCostAndAddWorkersLoadAndSpeed()
    {
        EnterGame();
        // The ground floor price is 10 × 1.2^(l − 1) up to level 20, then × 1.1 per level. For
        // example, Cost(2) = 12.
        double Cost(int l) => l <= 20 ? 10 * Math.Pow(1.2f, l - 1) : 10 * Math.Pow(1.2f, 19) * Math.Pow(1.1f, l - 20);
        double Sum(int from, int to) => Enumerable.Range(from + 1, to - from).Sum(Cost);
        CloudVariables.PlayerCoins = Sum(1, 100) + Cost(101) / 2;
        Run("call GUI_Handler.GUI_OpenGroundFloorPanel");
        foreach ((int button, int level, int diamonds) in new[] { (0, 2, 0), (1, 12, 15), (2, 62, 30), (3, 100, 45) })
        {
            double coins = PlayerManager.Instance.getPlayerMoney();
            int from = CloudVariables.BasementLevel;
            Run("call GroundFloor.GUI_ActivateUpgradeSliderButton " + button, "call GroundFloor.GUI_UpgradeBasement");
            Assert.Equal(1, (coins - PlayerManager.Instance.getPlayerMoney()) / Sum(from, level), 9);
            Assert.Equal((level, diamonds), (CloudVariables.BasementLevel, PlayerManager.Instance.getPlayerDiamonds()));
        }
        Assert.Contains("lblBasementLevel: \"LVL\\n100\"", Run("show GroundFloor"));
        // Level 100: 3 workers, load 10 × 1.3^20 × 1.1^80, loading speed 4.225 × 1.3^18 × 1.1^79 × 1.22.
        Assert.True(GameObject.Find("LiftTruckWorker3") && !GameObject.Find("LiftTruckWorker4"));
        LiftTruckWorker worker = GameObject.Find("LiftTruckWorker3").GetComponent<LiftTruckWorker>();
        Assert.Equal(1, worker.MaxLoad / (10 * Math.Pow(1.3f, 20) * Math.Pow(1.1f, 80)), 9);
        Assert.Equal(1, worker.LoadingSpeed / (4.225f * Math.Pow(1.3f, 18) * Math.Pow(1.1f, 79) * 1.22f), 6);
        Assert.Equal(2, worker.WalkingSpeed);

        Assert.Contains("\"Not Enough Cash\"", Run("call GroundFloor.GUI_UpgradeBasement", "show GUI_Handler"));
        Assert.Equal(100, CloudVariables.BasementLevel);
        Assert.Equal(Cost(101) / 2, PlayerManager.Instance.getPlayerMoney(), 6);
        // Uses the same save-and-restart route as the elevator test to start the ground floor at a
        // level past the cap.
        CloudVariables.BasementLevel = 1000;
        PlayGamesScript.Instance.SaveData();
        Restart();
        EnterGame();
        Assert.Contains("\"Max level reached\"", Run("call GUI_Handler.GUI_OpenGroundFloorPanel", "call GroundFloor.GUI_UpgradeBasement", "show GUI_Handler"));
    }

    /// <summary>
    /// Floor 2 costs 100 coins. Floor 4 does not open at once: it sits at level -1, under
    /// construction for an hour, unless it is paid off with diamonds.
    /// </summary>
    [Fact]
    public void NewFloorsAreBoughtWithCoinsAndFloorFourIsBuiltOnATimerSkippedWithDiamonds()
    {
        EnterGame();
        Assert.Contains("\"Not Enough Cash\"", Run("tap NewFloorButtonCoins", "show GUI_Handler"));
        PlayerManager.Instance.addCoins(100);
        // Spending all 100 coins leaves 0, puts floor 2 at level 1 and moves the roof up onto
        // floor 2.
        Run("tap NewFloorButtonCoins", "wait 1.1");
        Assert.Equal(0, PlayerManager.Instance.getPlayerMoney());
        Assert.Equal(1, CloudVariables.UnlockedFloorsLevels[1]);
        Assert.Equal(GameObject.Find("Floor2").GetComponent<Floor>().getRoofPosition(), GameObject.Find("Roof").transform.position);
        // On the elevator's route: 2 s to floor 1, 0.5 s, 2 s to floor 2, 20 loaded in 2 s, 0.5 s, 4 s down, 2 s deposit.
        GameObject.Find("Floor2").GetComponent<Floor>().setAvailableCash("20");
        // The route sums to 2 + 0.5 + 2 + 2 + 0.5 + 4 + 2 = 13 s. Floor 1 is empty but still takes
        // its 0.5 s stop.
        Run("tap Elevator", "wait 13.1");
        Assert.Equal("20", CloudVariables.BasementMachineAvailableCash);
        // Floor 1's 30, then floor 2 loads only the 20 left of the load of 50: 2 s up, 3 s, 0.5 s, 2 s, 2 s, 0.5 s, 4 s down, 5 s.
        GameObject.Find("Floor1").GetComponent<Floor>().setAvailableCash("30");
        GameObject.Find("Floor2").GetComponent<Floor>().setAvailableCash("100");
        Run("tap Elevator", "wait 19.1");
        // Floor 1's 30 plus floor 2's 20 fill the load of 50, so the machine goes from 20 to 70.
        Assert.Equal("70", CloudVariables.BasementMachineAvailableCash);

        // Coins for the next two purchases, floors 3 and 4.
        PlayerManager.Instance.addCoins(8e3 + 440e3);
        Run("tap NewFloorButtonCoins", "wait 1.1", "tap NewFloorButtonCoins", "wait 1.1");
        // A level of -1 marks floor 4 as under construction. Its timer starts at 59m59s and a
        // minute later reads 58m59s, with a quick-build price of 30 diamonds.
        Assert.Equal(-1, CloudVariables.UnlockedFloorsLevels[3]);
        Assert.Contains("lbl_waitingTime: active, \"59m59s\"", Run("show Floor4"));
        string building = Run("wait 60", "show Floor4");
        Assert.Contains("lbl_waitingTime: active, \"58m59s\"", building);
        Assert.Contains("lbl_diamondsForQuickConstruction: active, \"30\"", building);

        PlayerManager.Instance.addDiamonds(29);
        // 29 diamonds is one short of 30, so paying is refused and the floor stays at -1.
        Assert.Contains("\"Not Enough Diamonds\"", Run("call Floor4.GUI_PayWithDiamonds", "show GUI_Handler"));
        Assert.Equal(-1, CloudVariables.UnlockedFloorsLevels[3]);
        PlayerManager.Instance.addDiamonds(71);
        Run("press Btn_PayWithDiamonds", "wait 1.1");
        // 29 + 71 = 100 diamonds, minus 30 leaves 70. Floor 4 opens at level 1 with its
        // construction animation off.
        Assert.Equal(70, PlayerManager.Instance.getPlayerDiamonds());
        Assert.Equal(1, CloudVariables.UnlockedFloorsLevels[3]);
        Assert.Contains("underConstructionAnimation: inactive", Run("show Floor4"));
    }
}
