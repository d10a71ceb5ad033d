/*
 * Drives one worker through a four-state loop: walk to the pipe, load cash from BasementMachine,
 * walk back, then deposit the cash as player coins. Update runs the loop only after initialize has
 * placed the worker. The two coroutines set and clear CartFilled, which Update waits on to leave
 * WAITING_END, and with a manager also to leave WAITING_START. Without a manager only a
 * ground-floor tap starts a trip, and a flashing fill on the mesh runs between trips; Update stops
 * it while the worker is busy. Active manager abilities change speed through two multipliers
 * refreshed every frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
using TMPro;

public class LiftTruckWorker : MonoBehaviour
{
    [SerializeField]
    private GroundFloorTapInput groundFloorTapInput;
    [SerializeField]
    private SpineHandler spineHandler;
    [SpineAnimation] public string idleAnimationName;
    [SpineAnimation] public string walkAnimationName;
    public double MaxLoad { get; set; }
    public double LoadingSpeed { get; set; }
    /// <summary>
    /// Divides m_distance to give the walk time, so it must be above zero. At zero the walk time is
    /// infinite, progress stays 0 and the worker never arrives.
    /// </summary>
    public float WalkingSpeed
    {
        get;
        set;
    }
    /// <summary>
    /// A walk takes m_distance / (WalkingSpeed * walkingMultiplier) seconds, for example 8 / 2 = 4
    /// s. m_durationPerLoad gives the seconds of loading or depositing at multiplier 1.
    /// </summary>
    private int m_distance = 8;    
    private int m_durationPerLoad = 4;

    private float m_lerpTime = 2f;


    private enum STATE
    {
        WAITING_START,
        WALKING_PIPE,
        WAITING_END,
        WALKING_DOOR
    }

    /// <summary>
    /// Set by extractCashRoutine and cleared by depositCashRoutine; these two writes are what move
    /// the worker between trips.
    /// </summary>
    [SerializeField]
    private bool CartFilled;


    private float m_currentLerpTime;
    private float progress;

    [SerializeField]
    private GameObject currentCashText;
    [SerializeField]
    private TextMeshProUGUI lblCurrentCash;
    private double m_cashLoad = 0;

    private bool m_hasBeenInitialized = false;

    /// <summary>
    /// Where return walks end. initialize offsets it from m_startPosition, and WAITING_END resets
    /// it to m_startPosition, so only the first walk out keeps the offset.
    /// </summary>
    private Vector3 m_initialPosition;
    [SerializeField]
    private Vector3 m_startPosition;
    [SerializeField]
    private Vector3 m_targetPosition;

    private Transform m_transform;

    private STATE m_currentState;

    [SerializeField]
    private GameObject loadDurationBar;
    [SerializeField]
    private Image loadDurationProgress;

    public void Start()
    {
        CartFilled = false;
        lblCurrentCash.SetText(BigNumberFormatter.shortNotation(m_cashLoad));
        currentCashText.SetActive(false);
        loadDurationProgress.fillAmount = 0;
        loadDurationBar.SetActive(false);
        m_currentState = STATE.WAITING_START;
        m_transform = transform;
        groundFloorTapInput.onGroundFloorTapped += OnGroundFloorTapped;

        

        //Components required for material fill effect
        flashRoutine = FlashRoutine();
        // meshRenderer and block must exist before the flash first runs, since it writes
        // _FillPhase through them.
        meshRenderer = GetComponentInChildren<MeshRenderer>();
        block = new MaterialPropertyBlock();
        meshRenderer.SetPropertyBlock(block);


        if (!GroundFloor.Instance.HAS_MANAGER_ASSIGNED)
        {
            StartCoroutine(flashRoutine);
        }

    }

    /// <summary>
    /// Nothing moves before initialize. The multipliers are refreshed before the switch, so a speed
    /// ability that starts or ends changes this frame's step.
    /// </summary>
    void Update()
    {
        if (m_hasBeenInitialized)
        {
            setWalkingBonusValue();
            setLoadingBonusValue();
            switch (m_currentState)
            {
                case STATE.WAITING_START:
                    {
                        if (GroundFloor.Instance.HAS_MANAGER_ASSIGNED && !CartFilled)
                        {
                            m_currentState = STATE.WALKING_PIPE;
                            m_currentLerpTime = 0f;
                            progress = 0f;
                            spineHandler.SetAnimation(0, walkAnimationName, true);
                            spineHandler.FlipSkeleton(true);
                        }

                        break;
                    }
                case STATE.WALKING_PIPE:
                    {
                        if (isFlashRoutineRunning)
                        {
                            StopCoroutine(flashRoutine);
                            resetFillPhase();

                            isFlashRoutineRunning = false;
                        }

                        m_currentLerpTime += Time.deltaTime;
                        // Walk time is scaled by how far this worker starts from the target
                        // compared with m_startPosition. Example: m_distance 8, WalkingSpeed 2 and
                        // distances 5 and 4 give 8 / 2 * 5 / 4 = 5 s. It is recomputed every
                        // frame, so a speed change applies mid-walk.
                        m_lerpTime = (Vector3.Distance(m_initialPosition, m_targetPosition) * (m_distance / (WalkingSpeed * walkingMultiplier))) / Vector3.Distance(m_startPosition, m_targetPosition);
                        if (m_currentLerpTime > m_lerpTime)
                        {
                            m_currentLerpTime = m_lerpTime;
                        }
                        progress = m_currentLerpTime / m_lerpTime;
                        m_transform.position = Vector3.Lerp(m_initialPosition, m_targetPosition, progress);
                        // After the clamp, progress is exactly 1, and Unity's Vector3 == allows a
                        // tiny tolerance, so the arrival test holds on that frame.
                        if (m_transform.position == m_targetPosition)
                        {
                            m_currentState = STATE.WAITING_END;
                            spineHandler.SetAnimation(0, idleAnimationName, true);
                            StartCoroutine(extractCashRoutine());
                        }
                        break;
                    }
                case STATE.WAITING_END:
                    {
                        if (isFlashRoutineRunning)
                        {
                            StopCoroutine(flashRoutine);
                            resetFillPhase();

                            isFlashRoutineRunning = false;
                        }


                        if (CartFilled)
                        {
                            m_currentState = STATE.WALKING_DOOR;
                            m_currentLerpTime = 0f;
                            progress = 0f;
                            spineHandler.FlipSkeleton(false);
                            spineHandler.SetAnimation(0, walkAnimationName, true);
                            m_initialPosition = m_startPosition;
                        }
                        break;
                    }
                case STATE.WALKING_DOOR:
                    {
                        if (isFlashRoutineRunning)
                        {
                            StopCoroutine(flashRoutine);
                            resetFillPhase();

                            isFlashRoutineRunning = false;
                        }

                        m_currentLerpTime += Time.deltaTime;
                        // The return walk is not scaled by distance, so it always takes m_distance
                        // / (WalkingSpeed * walkingMultiplier) seconds.
                        m_lerpTime = (m_distance / (WalkingSpeed * walkingMultiplier));
                        if (m_currentLerpTime > m_lerpTime)
                        {
                            m_currentLerpTime = m_lerpTime;
                        }
                        progress = m_currentLerpTime / m_lerpTime;
                        m_transform.position = Vector3.Lerp(m_targetPosition, m_initialPosition, progress);
                        if (m_transform.position == m_initialPosition)
                        {
                            m_currentState = STATE.WAITING_START;
                            spineHandler.SetAnimation(0, idleAnimationName, true);
                            // The state is already WAITING_START while depositing, but CartFilled
                            // stays true until the deposit ends, which holds a managed worker in
                            // place.
                            StartCoroutine(depositCashRoutine());
                        }
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Both stay 1 unless a basement manager is assigned, its ability time is running and its type
    /// matches; then they take GroundFloor's ability multiplier.
    /// </summary>
    float walkingMultiplier = 1, loadingMultiplier = 1; //Multiplied for walking and loading animation when abilities are used
    void setWalkingBonusValue()
    {
        if(CloudVariables.BasementAsignedManager > 0)
        {
            if(CloudVariables.BasementAbilityRemainingTime > 0 && GroundFloor.Instance.getManagerAbilityType() == (int)Manager.GROUND_ABILITY_TYPE.WALKING_SPEED)
            {
                walkingMultiplier = GroundFloor.Instance.getManagerAbilityMultiplier();
            }
            else
            {
                walkingMultiplier = 1f;
            }
        }
        else
        {
            walkingMultiplier = 1f;
        }
    }
    void setLoadingBonusValue()
    {
        if (CloudVariables.BasementAsignedManager > 0)
        {
            if (CloudVariables.BasementAbilityRemainingTime > 0 && GroundFloor.Instance.getManagerAbilityType() == (int)Manager.GROUND_ABILITY_TYPE.LOADING_SPEED)
            {
                loadingMultiplier = GroundFloor.Instance.getManagerAbilityMultiplier();
            }
            else
            {
                loadingMultiplier = 1f;
            }
        }
        else
        {
            loadingMultiplier = 1f;
        }
    }
    private void OnGroundFloorTapped()
    {
        // The only start path when GroundFloor has no manager. It needs the worker idle at the
        // start with an empty cart and also reports the press to TutorialManager.
        if(!GroundFloor.Instance.HAS_MANAGER_ASSIGNED && m_currentState == STATE.WAITING_START && !CartFilled)
        {
            TutorialManager.Instance.pressedLiftTruckWorker();
            m_currentState = STATE.WALKING_PIPE;
            m_currentLerpTime = 0f;
            progress = 0f;
            spineHandler.SetAnimation(0, walkAnimationName, true);
            if (flashRoutine != null)
            {
                StopCoroutine(flashRoutine);
                resetFillPhase();
            }
        }
    }

    public void initialize()
    {
        // Runs once, and later calls do nothing. When the first tutorial step equals 1, the worker
        // starts up to 1.2 units back along x.
        if (!m_hasBeenInitialized)
        {

            float randomDistance = 0;
            if (CloudVariables.TutorialSteps[0] == 1)
            {
                randomDistance = Random.Range(0f, 1.2f);
            }
            transform.position = new Vector3(m_startPosition.x - randomDistance, m_startPosition.y, m_startPosition.z);
            m_initialPosition = transform.position;
            m_hasBeenInitialized = true;
        }
    }

    /// <summary>
    /// Loads for m_durationPerLoad seconds scaled by loadingMultiplier, for example 4 s at 1 or 2 s
    /// at 2, and stops early once BasementMachine reports no money to take. It then takes whatever
    /// ExtractCash returns for MaxLoad and shows the label only from 0.1 up.
    /// </summary>
    private IEnumerator extractCashRoutine()
    {
        float loadingTime = 0f;
        loadDurationBar.SetActive(true);

        BasementMachine.Instance.activateBasementPipe();

        while (loadingTime < m_durationPerLoad && BasementMachine.Instance.isMoneyAvailableToRetrieve())
        {
            loadingTime += Time.deltaTime * loadingMultiplier;

            if (loadingTime >= m_durationPerLoad)
                loadingTime = m_durationPerLoad;
            loadDurationProgress.fillAmount = loadingTime / m_durationPerLoad;

            yield return Yielders.EndOfFrame;
        }
        m_cashLoad = BasementMachine.Instance.ExtractCash(MaxLoad);
        lblCurrentCash.SetText(BigNumberFormatter.shortNotation(m_cashLoad));
        if(m_cashLoad >= 0.1)
        {
            currentCashText.SetActive(true);
        }
               
        loadDurationBar.SetActive(false);
        loadDurationProgress.fillAmount = 0;

        CartFilled = true;
        BasementMachine.Instance.deactivateBasementPipe();
    }

    /// <summary>
    /// Loads under 1 skip the timed bar and are paid at once, multiplied by the income multiplier.
    /// StartCoroutine on the stored iterator resumes the flash from its saved fill amount rather
    /// than from zero.
    /// </summary>
    private IEnumerator depositCashRoutine()
    {
        if (m_cashLoad >= 1)
        {
            float depositTime = 0f;
            loadDurationBar.SetActive(true);
            while (depositTime < m_durationPerLoad)
            {
                depositTime += Time.deltaTime * loadingMultiplier;

                if (depositTime >= m_durationPerLoad)
                    depositTime = m_durationPerLoad;
                loadDurationProgress.fillAmount = depositTime / m_durationPerLoad;

                yield return Yielders.EndOfFrame;
            }
        }
        PlayerManager.Instance.addCoins(m_cashLoad * AdBoostManager.Instance.getIncomeCashMultiplier() );
        m_cashLoad = 0;
        currentCashText.SetActive(false);
        lblCurrentCash.SetText(BigNumberFormatter.shortNotation(m_cashLoad));
        loadDurationBar.SetActive(false);
        loadDurationProgress.fillAmount = 0;
        CartFilled = false;
        spineHandler.FlipSkeleton(true);

        if (!GroundFloor.Instance.HAS_MANAGER_ASSIGNED)
        {
            if(flashRoutine == null)
            {
                flashRoutine = FlashRoutine();
            }
            StartCoroutine(flashRoutine);
        }
        TutorialManager.Instance.liftTruckWorkerProductionCycleCompleted();
    }

    [Header("Flashing Control")]
    private float fillSpeed = 0.025f;
    private float fillLimit = 0.75f;

    //Components required for material fill effect
    private MeshRenderer meshRenderer;
    private MaterialPropertyBlock block;
    /// <summary>
    /// Shader property id looked up once and shared by FlashRoutine and resetFillPhase.
    /// </summary>
    private int fillPhase = Shader.PropertyToID("_FillPhase");

    //Coroutine variable to apply fill & unfill effect in a loop
    private IEnumerator flashRoutine;
    private bool isFlashRoutineRunning;

    /// <summary>
    /// Raises _FillPhase by fillSpeed per frame to fillLimit, then lowers it below 0 and pauses
    /// delayDuration seconds. With 0.025 and 0.75 that is about 30 frames each way. It never ends
    /// on its own, and setting isFlashRoutineRunning on every pass tells Update to stop it.
    /// </summary>
    private IEnumerator FlashRoutine()
    {
        //If "fillLimit" is 0.5 then fillPhaseAmount range is 0 > 0.5 > 0 in loop
        float fillPhaseAmount = 0;
        float delayDuration = 0.75f;
        bool isIncreasingFillPhase = true;

        bool activateDelayAfterCycle = false;

        while (true)
        {
            isFlashRoutineRunning = true;

            if (isIncreasingFillPhase)
            {
                fillPhaseAmount += fillSpeed;

                if (fillPhaseAmount >= fillLimit)
                {
                    fillPhaseAmount = fillLimit;
                    isIncreasingFillPhase = false;
                }
            }
            else
            {
                fillPhaseAmount -= fillSpeed;

                if (fillPhaseAmount < 0)
                {
                    fillPhaseAmount = 0;
                    isIncreasingFillPhase = true;

                    activateDelayAfterCycle = true;
                }
            }

            block.SetFloat(fillPhase, fillPhaseAmount);
            meshRenderer.SetPropertyBlock(block);

            yield return Yielders.EndOfFrame;

            if (activateDelayAfterCycle)
            {
                activateDelayAfterCycle = false;
                yield return Yielders.WaitForSeconds(delayDuration);
            }
        }
    }

    private void resetFillPhase()
    {
        // Clears the mesh so a stopped flash leaves no partial fill; the iterator's own fill
        // counter is left as it was.
        block.SetFloat(fillPhase, 0);
        meshRenderer.SetPropertyBlock(block);
    }
}
