/*
 * Wraps a Spine handler for a belt on track 0. The idle animation loops, while production plays
 * once so that isAnimationComplete can report the end of a cycle. Speed changes set the track's
 * time scale and are skipped while no handler or animation state exists.
 */
using UnityEngine;
using Spine.Unity;

public class ConveyorBelt : MonoBehaviour
{
    [SerializeField] private SpineHandler spineHandler;
    [SpineAnimation] public string idleAnimationName;
    [SpineAnimation] public string productionAnimationName;

    public void activateIdleAnimation()
    {
        spineHandler.ClearTrack(0);
        spineHandler.SetAnimation(0, idleAnimationName, true);
    }

    public void activateProductionAnimation()
    {
        spineHandler.ClearTrack(0);
        spineHandler.SetAnimation(0, productionAnimationName, false);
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
}
