/*
 * Runs the elevator that carries cash from the floors down to the basement as a four-state machine
 * advanced in Update. From WAITING_START it travels to the floor with id 1 and loads cash there
 * with extractCashRoutine. It then either moves on to the next floor or, once full or past the
 * last floor, returns to the basement, where depositCashRoutine hands the load to BasementMachine.
 * Trips start on their own when the basement has a manager and otherwise by clicking.
 * availableFloors is indexed by m_currentFloor while floors are looked up by id, so the entry at
 * index i is expected to have id i + 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Spine.Unity;

public class Elevator : MonoBehaviour
{
    /// <summary>
    /// The order follows one trip: wait at the basement, travel, load, travel back.
    /// </summary>
    enum STATE
    {
        WAITING_START,
        MOVING_TO_FLOOR,
        WAITING_ON_FLOOR,
        MOVING_TO_BASEMENT,
    }

    [SerializeField] private SpineHandler spineHandler;
    [SpineAnimation] public string idleAnimationName;
    [SpineAnimation] public string switchAnimationName;
    [SpineSkin] public string skinEmpty;
    [SpineSkin] public string skinFull;

    //configured
    [SerializeField] private bool elevatorFilled;
    /// <summary>
    /// Set by extractCashRoutine after loading; Update reads it to leave the floor and then clears
    /// it.
    /// </summary>
    [SerializeField] private bool extractionComplete;
    [SerializeField] Vector3 depositCanvasPosition;
    [SerializeField] private GameObject canvasObject;
    [SerializeField] private GameObject currentCashText;
    [SerializeField] private TextMeshProUGUI lblCurrentCash;
    [SerializeField] private HorizontalLayoutGroup layoutGroup;
    [SerializeField] private GameObject loadDurationBar;
    [SerializeField] private Image loadDurationProgress;
    [SerializeField] private BoxCollider2D boxCollider;
    /// <summary>
    /// Zero-based index into availableFloors of the floor being travelled to or served.
    /// </summary>
    [SerializeField] private int m_currentFloor;
    [SerializeField] private List<Floor> availableFloors;

    private float m_lerpTime = 2.0f;
    private float m_currentLerpTime;
    private float m_baseTravelTime = 2.0f;
    private float progress;
    /// <summary>
    /// m_cashLoad is the cash actually carried until it is deposited; m_loadProgress is how much
    /// capacity this trip has used and is reset when a trip starts.
    /// </summary>
    private double m_cashLoad;
    private double m_loadProgress;

    public double MaxLoad { get; set; }
    public double LoadingSpeed { get; set; }
    public float MovementSpeed { get; set; }

    /// <summary>
    /// Ability multipliers, recomputed each frame; 1 means no bonus.
    /// </summary>
    private float movementMultiplier = 1;
    private float loadingMultiplier = 1;

    private bool m_hasBeenInitialized;

    private Transform m_transform;

    private Vector3 m_basementPosition;
    private Vector3 m_initialPosition;
    private Vector3 m_targetPosition;

    private STATE m_currentState;

    void Start()
    {
        elevatorFilled = false;
        lblCurrentCash.SetText(BigNumberFormatter.shortNotation(m_cashLoad));
        currentCashText.SetActive(false);
        loadDurationProgress.fillAmount = 0;
        loadDurationBar.SetActive(false);
        m_currentState = STATE.WAITING_START;
        m_transform = transform;
        // The starting position is the basement stop and the first origin for lerps.
        m_basementPosition = m_transform.position;
        m_initialPosition = m_basementPosition;
    }

    void Update()
    {
        // The collider is enabled only when a click could start a trip, and this runs even before
        // initialization.
        boxCollider.enabled = !BasementMachine.Instance.HAS_MANAGER_ASSIGNED && m_currentState == STATE.WAITING_START;

        if (!m_hasBeenInitialized) return;
      
        setMovementBonusValue();
        setLoadingBonusValue();

        layoutGroup.spacing = 0;

        switch (m_currentState)
        {
            case STATE.WAITING_START:
              if (BasementMachine.Instance.HAS_MANAGER_ASSIGNED)
              {
                    m_loadProgress = 0;
                    m_targetPosition = findWaitingPositionForFloorWithId(1);
                   
                    // elevatorFilled stays true while a load is still being deposited, so
                    // departure waits until depositCashRoutine finishes.
                    if (!elevatorFilled)
                    {
                        m_currentState = STATE.MOVING_TO_FLOOR;
                        m_currentLerpTime = 0f;
                        progress = 0;  
                    }
              }
              else
              {
                    if (!elevatorFilled)
                        {
                            // Flashes the basement machine as a prompt while a manual trip is
                            // possible.
                            BasementMachine.Instance.startFlashEffect();
                        }
                }  
                break;
            case STATE.MOVING_TO_FLOOR:

                    BasementMachine.Instance.stopFlashEffect();
                    m_currentLerpTime += Time.deltaTime;
                    // Recomputed every frame, so a speed bonus that starts or ends mid-trip
                    // changes progress at once; for example, base 2 with MovementSpeed 1 and a
                    // multiplier of 2 gives 1 second. A MovementSpeed of 0 makes the duration
                    // infinite, so progress stays 0.
                    m_lerpTime = m_baseTravelTime / (MovementSpeed * movementMultiplier);
                        
                    if (m_currentLerpTime > m_lerpTime)
                    {
                        m_currentLerpTime = m_lerpTime;
                    }

                    progress = m_currentLerpTime / m_lerpTime;

                    m_transform.position = Vector3.Lerp(m_initialPosition, m_targetPosition, progress);

                    // Progress is clamped to 1, so Lerp returns exactly the target and this
                    // equality holds on arrival.
                    if (m_transform.position == m_targetPosition)
                    {
                        FloorManager.Instance.elevatorArrivedToFloor(m_currentFloor);
                        m_currentState = STATE.WAITING_ON_FLOOR;
                        StartCoroutine(extractCashRoutine());
                    }
                    break;
            case STATE.WAITING_ON_FLOOR:

                    BasementMachine.Instance.stopFlashEffect();
                    if (extractionComplete)
                    {
                        FloorManager.Instance.elevatorLeavingFloor(m_currentFloor);
                        // A full elevator goes straight down. Otherwise it moves to the next index
                        // in availableFloors if one exists, or else returns down partly loaded.
                        if (elevatorFilled)
                        {
                            m_currentState = STATE.MOVING_TO_BASEMENT;
                            m_targetPosition = m_basementPosition;
                            elevatorFilled = true;
                        }
                        else if((m_currentFloor + 1) < availableFloors.Count)
                        {
                            m_currentFloor++;
                            m_targetPosition = findWaitingPositionForFloorWithId(m_currentFloor + 1);
                            m_currentState = STATE.MOVING_TO_FLOOR;
                        }
                        else
                        {
                            m_currentState = STATE.MOVING_TO_BASEMENT;
                            m_targetPosition = m_basementPosition;
                            elevatorFilled = true;
                            
                        }

                        // Each leg starts from where the elevator stands now.
                        m_initialPosition = m_transform.position;
                        extractionComplete = false;
                        m_currentLerpTime = 0f;
                        progress = 0;
                    }
                    break;

            case STATE.MOVING_TO_BASEMENT:

                    BasementMachine.Instance.stopFlashEffect();
                    m_currentLerpTime += Time.deltaTime;                
                    // The trip down scales with how far up the elevator went: from index 2 with
                    // base 2 and speed 1, it takes 2 / 1 × 3 = 6 seconds.
                    m_lerpTime = m_baseTravelTime / (MovementSpeed * movementMultiplier) * (m_currentFloor + 1);
                    if (m_currentLerpTime > m_lerpTime)
                    {
                        m_currentLerpTime = m_lerpTime;
                    }

                    progress = m_currentLerpTime / m_lerpTime;

                    m_transform.position = Vector3.Lerp(m_initialPosition, m_targetPosition, progress);

                    if (m_transform.position == m_targetPosition)
                    {
                        m_currentState = STATE.WAITING_START;
                        spineHandler.EnableSkin(skinEmpty);
                        StartCoroutine(depositCashRoutine());
                    }                
                break;
        }
    }

    private void setMovementBonusValue()
    {
        if (CloudVariables.ElevatorAsignedManager > 0)
        {
            // The bonus needs an assigned manager, time left on the ability and the movement
            // ability type; otherwise it is 1.
            if ((CloudVariables.ElevatorAbilityRemainingTime > 0) && (BasementMachine.Instance.getManagerAbilityType() == (int)Manager.ELEVATOR_ABILITY_TYPE.MOVEMENT_SPEED))
            {
                movementMultiplier = BasementMachine.Instance.getManagerAbilityMultiplier();
            }
            else
            {
                movementMultiplier = 1;
            }
        }
        else
        {
            movementMultiplier = 1;
        }
    }

    private void setLoadingBonusValue()
    {
        if (CloudVariables.ElevatorAsignedManager > 0)
        {
            // Same rule as the movement bonus, for the loading ability type.
            if ((CloudVariables.ElevatorAbilityRemainingTime > 0) && (BasementMachine.Instance.getManagerAbilityType() == (int)Manager.ELEVATOR_ABILITY_TYPE.LOADING_SPEED))
            {
                loadingMultiplier = BasementMachine.Instance.getManagerAbilityMultiplier();
            }
            else
            {
                loadingMultiplier = 1;
            }
        }
        else
        {
            loadingMultiplier = 1;
        }
    }

    void OnMouseUpAsButton()
    {
        // Mirrors the manager start in WAITING_START and also resets m_loadProgress for the new
        // trip.
        if (!BasementMachine.Instance.HAS_MANAGER_ASSIGNED && !elevatorFilled && !GUI_Handler.Instance.IS_SHOWING_POPUP && m_currentState == STATE.WAITING_START)
        {
            m_currentState = STATE.MOVING_TO_FLOOR;
            m_currentLerpTime = 0f;
            progress = 0;
            m_targetPosition = findWaitingPositionForFloorWithId(1);
            m_loadProgress = 0;
            TutorialManager.Instance.pressedElevator();
        }
    }

    public void initialize()
    {
        m_hasBeenInitialized = true;

        // The integer Random.Range excludes its upper bound, giving an index from 0 to Count - 1;
        // 0 leaves the elevator waiting at the basement.
        int randomFloorId = Random.Range(0, availableFloors.Count);
        if(randomFloorId != 0)
        {
            m_currentFloor = randomFloorId;
            if(randomFloorId == availableFloors.Count)
            {
                m_transform.position = findWaitingPositionForFloorWithId(randomFloorId);
                m_initialPosition = m_transform.position;
                m_currentState = STATE.MOVING_TO_BASEMENT;
                m_targetPosition = m_basementPosition;
                elevatorFilled = true;
            }
            else
            {
                // Example: with four floors, a roll of 2 places the elevator at the floor with id
                // 2 and sends it to id 3, which is index 2 and so matches m_currentFloor.
                m_transform.position = findWaitingPositionForFloorWithId(randomFloorId);
                m_initialPosition = m_transform.position;
                m_loadProgress = 0;
                m_targetPosition = findWaitingPositionForFloorWithId(randomFloorId + 1);
                m_currentState = STATE.MOVING_TO_FLOOR;
                m_currentLerpTime = 0f;
                progress = 0;
            }
        }
    }

    private Vector3 findWaitingPositionForFloorWithId(int id)
    {
        // Returns the zero vector when no floor has the id; if several match, the last one wins.
        Vector3 waitingPos = new Vector3();

        for (int i=0; i < availableFloors.Count;i++)
        {
            if(availableFloors[i].getId() == id)
            {
                waitingPos = availableFloors[i].getElevatorWaitingSpot();
            }
        }

        return waitingPos;
    }

    IEnumerator extractCashRoutine()
    {
        double currentProgress = 0;
        // The remaining capacity for this trip. Inside the loop it becomes the smaller of that and
        // the floor's cash, so the bar shows progress toward what can actually be loaded.
        double totalMaxLoad = MaxLoad - m_loadProgress;

        loadDurationBar.SetActive(true);

        // Loading stops at the remaining capacity or at the floor's cash, whichever it reaches
        // first; with no cash the loop is skipped.
        while (currentProgress < MaxLoad - m_loadProgress && currentProgress  < availableFloors[m_currentFloor].getAvailableCash())
        {
            // A single frame's step can overshoot the remaining capacity; the clamp after the loop
            // trims it.
            currentProgress += LoadingSpeed * Time.deltaTime * loadingMultiplier;

            if (currentProgress >= availableFloors[m_currentFloor].getAvailableCash())
            {
                currentProgress = availableFloors[m_currentFloor].getAvailableCash();
            }

            if (availableFloors[m_currentFloor].getAvailableCash() < (MaxLoad - m_loadProgress))
            {
                totalMaxLoad = availableFloors[m_currentFloor].getAvailableCash();
            }
            else
            {
                totalMaxLoad = MaxLoad - m_loadProgress;
            }

            loadDurationProgress.fillAmount = Mathf.Clamp01((float)(currentProgress / totalMaxLoad));
            
            yield return Yielders.EndOfFrame;
        }

        spineHandler.EnableSkin(skinFull);
        spineHandler.SetAnimation(0, switchAnimationName , false);
        spineHandler.AddAnimation(0, idleAnimationName, true, 0);
        // The half-second wait lets the switch animation play before Update may leave the floor.
        yield return Yielders.WaitForSeconds(0.5f);

        extractionComplete = true;
        m_loadProgress += currentProgress;

        // The 0.001 tolerance counts a load that falls short of full only by floating-point drift
        // as full.
        if(m_loadProgress >= MaxLoad)
        {
            elevatorFilled = true;
        }
        else if(System.Math.Abs(MaxLoad - m_loadProgress) < 0.001)
        {
            elevatorFilled = true;
        }

        // Example: with MaxLoad 100, 80 already carried and a step that overshoots to 21, the
        // total of 101 is at least 100, so only 20 is requested.
        if ((m_cashLoad + currentProgress) >= MaxLoad)
        {
            currentProgress = MaxLoad - m_cashLoad;
        }
        else if(System.Math.Abs(MaxLoad - (m_cashLoad + currentProgress)) < 0.001)
        {
            currentProgress = MaxLoad - m_cashLoad;
        }

        // The floor's ExtractCash return value is what gets added, so the floor decides the amount
        // actually taken.
        m_cashLoad += availableFloors[m_currentFloor].ExtractCash(currentProgress);

        lblCurrentCash.SetText(BigNumberFormatter.shortNotation(m_cashLoad));

        currentCashText.SetActive(true);
        loadDurationBar.SetActive(false);
        loadDurationProgress.fillAmount = 0;
    }

    IEnumerator depositCashRoutine()
    {
        double depositProgress = 0;
        currentCashText.SetActive(false);
        canvasObject.transform.localPosition = depositCanvasPosition;
        loadDurationBar.SetActive(true);
        // With nothing carried, the loop is skipped, which also avoids dividing by zero in the
        // fill.
        while (depositProgress < m_cashLoad)
        {
            depositProgress += LoadingSpeed * Time.deltaTime * loadingMultiplier;

            if(depositProgress >= m_cashLoad)
            {
                depositProgress = m_cashLoad;
            }

            loadDurationProgress.fillAmount = Mathf.Clamp01((float)(depositProgress / m_cashLoad));
            yield return Yielders.EndOfFrame;
        }

        // Cash is credited only after the bar finishes filling.
        BasementMachine.Instance.addCash(m_cashLoad);

        canvasObject.transform.localPosition = new Vector3(0, 0, 0);
        m_cashLoad = 0;
        lblCurrentCash.SetText(BigNumberFormatter.shortNotation(m_cashLoad));

        loadDurationBar.SetActive(false);
        loadDurationProgress.fillAmount = 0;
        // Clearing these allows the next departure from WAITING_START; the start position and
        // floor index reset so the next trip begins at the basement toward index 0.
        elevatorFilled = false;
        extractionComplete = false;
        m_initialPosition = m_basementPosition;
        m_currentFloor = 0;

        TutorialManager.Instance.elevatorProductionCycleCompleted();
    }

    public void addFloor(Floor newFloor)
    {
        // Duplicates are ignored. New floors are appended, so they must be added in id order to
        // keep the index-to-id mapping.
        if (!availableFloors.Contains(newFloor))
        {
            availableFloors.Add(newFloor);
        }
    }

    public bool isElevatorWaitingAtBasement()
    {
        // Also true while depositCashRoutine is still running, since the state switches to
        // WAITING_START on arrival at the basement.
        return m_currentState == STATE.WAITING_START;
    }
}
