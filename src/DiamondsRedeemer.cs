/*
 * Plays the redeem Spine animation once on track 0, clearing the track first so it starts from the
 * beginning.
 */
using UnityEngine;
using Spine.Unity;

public class DiamondsRedeemer : MonoBehaviour
{
    [SerializeField] private SpineHandler spineHandler;
    [SpineAnimation] public string idleAnimationName;
    [SpineAnimation] public string redeemAnimationName;

    public void activateRedeemAnimation()
    {
        spineHandler.ClearTrack(0);
        spineHandler.SetAnimation(0, redeemAnimationName, false);
    }

}
