using Spine.Unity;
using UnityEngine;

/// <summary>
/// Thin wrapper over the SkeletonAnimation on the same GameObject.
/// </summary>
public class SpineHandler : MonoBehaviour
{
    public Spine.AnimationState spineAnimationState;

    private SkeletonAnimation skeletonAnimation;
    private Spine.Skeleton skeleton;

    private void Awake()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        spineAnimationState = skeletonAnimation.AnimationState;
        skeleton = skeletonAnimation.Skeleton;
    }

    public void SetAnimation(int track, string animationName, bool loop)
    {
        spineAnimationState.SetAnimation(track, animationName, loop);
    }

    public void AddAnimation(int track, string animationName, bool loop, float delay)
    {
        spineAnimationState.AddAnimation(track, animationName, loop, delay);
    }

    public void ClearTrack(int track)
    {
        spineAnimationState.ClearTrack(track);
    }

    public void EnableSkin(string skinName)
    {
        skeleton.SetSkin(skinName);
        skeleton.SetSlotsToSetupPose();
    }

    public void FlipSkeleton(bool flip)
    {
        skeleton.ScaleX = flip ? -1 : 1;
    }

    public bool isAnimationComplete(int track)
    {
        Spine.TrackEntry entry = spineAnimationState.GetCurrent(track);
        return entry == null || entry.IsComplete;
    }
}
