/*
 * Replays a Spine animation on track 0 every two seconds through the SpineHandler on the same
 * object. OnShopOpen starts the loop and OnShopClosed stops it.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class BoosterLightningLoopControl : MonoBehaviour
{
    [SpineAnimation] public string loopAnimation;

    private SpineHandler spineHandler;
    /// <summary>
    /// A single enumerator is shared by OnShopOpen and OnShopClosed, so stopping acts on the same
    /// routine that was started.
    /// </summary>
    private IEnumerator lightningAnimation;
    
    private void Start()
    {
        spineHandler = GetComponent<SpineHandler>();
        // OnShopOpen may have created and started the iterator already.
        if (lightningAnimation == null) {
            lightningAnimation = queueAnimation();
        }
    }

    public void OnShopOpen() {
        if (lightningAnimation == null) {
            lightningAnimation = queueAnimation();
        }
        StartCoroutine(lightningAnimation);
    }

    public void OnShopClosed() {
        StopCoroutine(lightningAnimation);
    }

    /// <summary>
    /// Each cycle waits 2 s, clears track 0 and plays loopAnimation once without looping, so the
    /// clip restarts from its beginning every two seconds.
    /// </summary>
    private IEnumerator queueAnimation()
    {
        while (true)
        {
            yield return Yielders.WaitForSeconds(2f);
            spineHandler.ClearTrack(0);
            spineHandler.SetAnimation(0, loopAnimation, false);
        }
    }
}
