/*
 * Plays a worker's Spine idle and production animations on track 0 and pulses the shader's
 * _FillPhase value through a MaterialPropertyBlock. Flashing starts in Start, stops and resets to
 * zero when production begins, and resumes when the worker goes idle without a manager. The pulse
 * runs only while the third entry of CloudVariables.UnlockedFloorsLevels is 0; after that the
 * routine clears the fill and ends.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class ConveyorWorker : MonoBehaviour
{    
    [SerializeField] private SpineHandler spineHandler;
    [SpineAnimation] public string idleAnimationName;
    [SpineAnimation] public string productionAnimationName;

    //Flashing Control
    private MeshRenderer meshRenderer;
    private MaterialPropertyBlock block;
    private IEnumerator flashRoutine;
    [Header("Flashing Control")]
    private float fillSpeed = 0.025f;
    private float fillLimit = 0.75f;
    /// <summary>
    /// The property id is looked up once, so each frame's SetFloat avoids a string lookup.
    /// </summary>
    private int fillPhase = Shader.PropertyToID("_FillPhase");

    void Start()
    { 
        // The enumerator is stored so StopCoroutine and StartCoroutine act on this same instance;
        // a restart resumes where it stopped rather than from zero.
        flashRoutine = FlashRoutine();
 
        meshRenderer = GetComponent<MeshRenderer>();
        block = new MaterialPropertyBlock();
        meshRenderer.SetPropertyBlock(block);
        StartCoroutine(flashRoutine);
    }

    public void activateIdleAnimation(bool isManagerAssigned)
    {
        spineHandler.ClearTrack(0);
        spineHandler.SetAnimation(0, idleAnimationName, true);

        if (!isManagerAssigned)
        {
            // Created here if Start has not run yet.
            if (flashRoutine == null)
            {
                flashRoutine = FlashRoutine();
            }

            StartCoroutine(flashRoutine);
        }      
    }

    public void activateProductionAnimation()
    {
        spineHandler.ClearTrack(0);
        spineHandler.SetAnimation(0, productionAnimationName, false);

        if (flashRoutine != null)
        {
            StopCoroutine(flashRoutine);
            // Zeroing the fill keeps the worker from staying half-highlighted during production.
            resetFillPhase();
        }
    }

    public bool isAnimationComplete()
    {
        return spineHandler.isAnimationComplete(0);
    }

    public void setAnimationSpeed(float speed)
    {
        if (spineHandler != null && spineHandler.spineAnimationState != null)
        {
            spineHandler.spineAnimationState.TimeScale = speed;
        }
    }
    IEnumerator FlashRoutine()
    {       
        float fillPhaseAmount = 0.00f;
        float delayDuration = 0.75f;
        bool isIncreasingFillPhase = true;
        bool activateDelayAfterCycle = false;

        while (CloudVariables.UnlockedFloorsLevels[2] == 0)
        {
            if (isIncreasingFillPhase)
            {
                // At 0.025 per frame, the fill reaches the 0.75 limit in about 30 frames and takes
                // about as many to fall back, after which a 0.75-second pause follows.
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
                if (fillPhaseAmount < 0.00f)
                {
                    fillPhaseAmount = 0.00f;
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
        resetFillPhase();    
    }

    private void resetFillPhase()
    {
        block.SetFloat(fillPhase, 0.00f);
        meshRenderer.SetPropertyBlock(block);
    }

}
