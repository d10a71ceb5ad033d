/*
 * Controls booster animations in the shop. Opening the shop starts the lightning loops in
 * lightningAnimations and gives each SkeletonGraphic in boosterAnims a random playback speed;
 * closing it stops those loops. Null slots in either array are skipped.
 */
using Spine.Unity;
using UnityEngine;

public class BoosterLightningAnimSpeed : MonoBehaviour
{
    [SerializeField] private Vector2 animationSpeedThreshold;
    [SerializeField] private SkeletonGraphic[] boosterAnims;
    [Header("Shop Animations")] [SerializeField]
    private BoosterLightningLoopControl[] lightningAnimations;

    /// <summary>
    /// Start is empty, so no speeds are set and no loops run until ANIM_OnShopOpen is called.
    /// </summary>
    private void Start()
    {
    }

    /// <summary>
    /// Picks a separate random timeScale per animation between animationSpeedThreshold.x and .y.
    /// With (0.8, 1.2), for example, one animation might play at 0.93 and another at 1.15, so they
    /// drift out of step.
    /// </summary>
    private void initializeBoosterAnimations()
    {
        for (int i = 0; i < boosterAnims.Length; i++)
        {
            float value = Random.Range(animationSpeedThreshold.x, animationSpeedThreshold.y);
            if (boosterAnims[i] != null)
            {
                boosterAnims[i].timeScale = value;
            }
        }
    }
    
    //This should be called from the "Shop" button
    public void ANIM_OnShopOpen()
    {
        // Call ScrollToBottom for tutorial purposes
        if (CloudVariables.TutorialSteps[14] == 0)
        {
            GUI_Handler.Instance.ScrollShopToBottom();
        }
        
        
        for (int i = 0; i < lightningAnimations.Length; i++)
        {
            if (lightningAnimations[i] != null)
            {
                lightningAnimations[i].OnShopOpen();
            }
        }

        initializeBoosterAnimations();
    }

    public void OnShopClosed()
    {
        for (int i = 0; i < lightningAnimations.Length; i++)
        {
            if (lightningAnimations[i] != null)
            {
                lightningAnimations[i].OnShopClosed();
            }
        }
    }
}
