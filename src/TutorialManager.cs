using TMPro;
using UnityEngine;

/// <summary>
/// Guides a new player through the first steps. Progress lives in CloudVariables.TutorialSteps
/// (1 = done); the hint of the first step not done is shown. A callback completes its step only
/// when that step is the current one. Popups hide the hint while open and re-evaluate on close.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public static TutorialManager Instance { get; private set; }

    [SerializeField] private GameObject hintPanel;
    [SerializeField] private TextMeshProUGUI lblHint;

    private string[] hints = new string[20]
    {
        "Tap the workers to produce",           // 0
        "Wait for the workers to finish",       // 1
        "Tap the elevator",                     // 2
        "Wait for the elevator to unload",      // 3
        "Wait for the elevator to unload",      // 4
        "Tap the ground floor",                 // 5
        "Wait for the trucks to deliver",       // 6
        "Tap the floor to upgrade it",          // 7
        "Upgrade the floor to level 5",         // 8
        "Open the manager office",              // 9
        "Hire a manager",                       // 10
        "Hire a manager",                       // 11
        "Build a new floor",                    // 12
        "Open the shop",                        // 13
        "Buy a booster",                        // 14
        "Buy a booster",                        // 15
        "Close the shop",                       // 16
        "Open the inventory",                   // 17
        "Choose a booster",                     // 18
        "Activate the booster"                  // 19
    };

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        EvaluateTutorialSteps();
    }

    public void EvaluateTutorialSteps()
    {
        if (CloudVariables.TutorialSteps[14] == 1)
        {
            CloudVariables.TutorialSteps[15] = 1;
        }

        int step = getCurrentStep();
        hintPanel.SetActive(step >= 0);
        if (step >= 0)
        {
            lblHint.SetText(hints[step]);
        }
    }

    // Steps completed by gameplay callbacks.
    public void pressedFloorWorker() { completeStep(0); }
    public void conveyorProductionCycleCompleted() { completeStep(1); }
    public void pressedElevator() { completeStep(2); }
    public void pressedLiftTruckWorker() { completeStep(5); }
    public void liftTruckWorkerProductionCycleCompleted() { completeStep(6); }
    public void openedFloorUpgradePanel() { completeStep(7); }
    public void playerOpenedManagerPopup() { completeStep(9); }
    public void playerHiredAssignedManager() { completeStep(10); }
    public void playerHiredManager() { completeStep(11); }
    public void playerBoughtFloor() { completeStep(12); }
    public void playerOpenedShop() { completeStep(13); }

    /// <summary>
    /// Step 4 is done together with step 3; it unlocks the ground floor workers for step 5.
    /// </summary>
    public void elevatorProductionCycleCompleted()
    {
        if (getCurrentStep() == 3)
        {
            CloudVariables.TutorialSteps[3] = 1;
            CloudVariables.TutorialSteps[4] = 1;
            GroundFloor.Instance.activateWorkers();
            EvaluateTutorialSteps();
        }
    }

    public void playerUpgradedFloor(int level)
    {
        if (level >= 5)
        {
            completeStep(8);
        }
    }

    public void playerDidNotUpgradeFloor() { resetStep(7); }
    public void playerDidNotBuyBooster() { resetStep(13); }

    // Other popups: the hint is hidden while they are open.
    public void playerOpenedSettingsPopup() { hideHint(); }
    public void playerOpenedBasementPopup() { hideHint(); }
    public void playerOpenedElevatorPopup() { hideHint(); }
    public void playerOpenedCompanyOverviewPopup() { hideHint(); }
    public void playerOpenedMapPopup() { hideHint(); }

    public void playerClosedSettingsPopup() { EvaluateTutorialSteps(); }
    public void playerClosedBasementPopup() { EvaluateTutorialSteps(); }
    public void playerClosedElevatorPopup() { EvaluateTutorialSteps(); }
    public void playerClosedCompanyOverviewPopup() { EvaluateTutorialSteps(); }
    public void playerClosedMapPopup() { EvaluateTutorialSteps(); }
    public void playerClosedManagerPopup() { EvaluateTutorialSteps(); }
    public void playerClosedShop() { EvaluateTutorialSteps(); }
    public void closedFloorUpgradePanel() { EvaluateTutorialSteps(); }

    private int getCurrentStep()
    {
        for (int i = 0; i < CloudVariables.TutorialSteps.Length; i++)
        {
            if (CloudVariables.TutorialSteps[i] == 0)
            {
                return i;
            }
        }
        return -1;
    }

    private void completeStep(int step)
    {
        if (getCurrentStep() == step)
        {
            CloudVariables.TutorialSteps[step] = 1;
            EvaluateTutorialSteps();
        }
    }

    private void resetStep(int step)
    {
        CloudVariables.TutorialSteps[step] = 0;
        EvaluateTutorialSteps();
    }

    private void hideHint()
    {
        hintPanel.SetActive(false);
    }
}
