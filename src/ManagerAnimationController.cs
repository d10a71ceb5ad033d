/*
 * Shows or hides a manager's Spine character. Activation turns on the character and effect
 * objects, picks a skin from the tier and a button sprite from the ability type, then starts a
 * coroutine that cycles between idle and a one-shot animation. Deactivation hides those objects,
 * may show the outline, and stops that coroutine through the stored reference.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using UnityEngine.UI;

public class ManagerAnimationController : MonoBehaviour
{
    [Header("Game Objects")]
    [SerializeField]
    private GameObject managerGameObject;
    [SerializeField]
    private GameObject managerEffectGameObject;
    [SerializeField]
    private GameObject managerOutline;
    [Header("Effects")]
    [SerializeField]
    private Image managerBoostBtn;
    [SerializeField]
    private Sprite[] managerEffects;
    [Header("Spine")]
    [SerializeField]
    private SpineHandler spineHandler;
    [SpineSkin]
    public string skinJunior;
    [SpineSkin]
    public string skinSenior;
    [SpineSkin]
    public string skinExecutive;
    [SpineAnimation]
    public string idleAnimation;
    [SpineAnimation]
    public string timeAnimation;
    /// <summary>
    /// Kept so deactivateManager can stop the same coroutine instance that activateManager started.
    /// </summary>
    IEnumerator animationRoutine;

    /// <summary>
    /// Plays idle on track 0, waits the given delay, then loops forever: it plays timeAnimation
    /// once, queues idle behind it, and waits 5 seconds before starting over.
    /// </summary>
    IEnumerator handleManagerAnimation(float delay)
    {

        spineHandler.SetAnimation(0, idleAnimation, true);

        yield return Yielders.WaitForSeconds(delay);

        spineHandler.SetAnimation(0, timeAnimation, false);


        while (true)
        {

            spineHandler.AddAnimation(0, idleAnimation, true, 0);
            yield return Yielders.WaitForSeconds(5);
           
            spineHandler.SetAnimation(0, timeAnimation, false);

        }
    }

    public void activateManager(Manager manager)
    {
        string skinName = string.Empty;

        managerGameObject.SetActive(true);
        managerEffectGameObject.SetActive(true);
        managerOutline.SetActive(false);
        switch (manager.tier)
        {
            // A tier other than 0, 1 or 2 leaves skinName empty.
            case 0:
                skinName = skinJunior;
                break;
            case 1:
                skinName = skinSenior;
                break;
            case 2:
                skinName = skinExecutive;
                break;
        }
        // ability_type is used directly as an index, so it must fall within managerEffects.
        managerBoostBtn.sprite = managerEffects[manager.ability_type];
        spineHandler.EnableSkin(skinName);
        // The integer overload of Random.Range excludes its upper bound, so the first delay is 1,
        // 2, 3 or 4 seconds.
        animationRoutine = handleManagerAnimation(Random.Range(1, 5));
        StartCoroutine(animationRoutine);
    }

    public void deactivateManager()
    {
        managerGameObject.SetActive(false);
        managerEffectGameObject.SetActive(false);

        if (CloudVariables.TutorialSteps[5] == 1)
        {
            managerOutline.SetActive(true);
        }
        // Null until activateManager has run at least once.
        if (animationRoutine != null)
        {
            StopCoroutine(animationRoutine);
        }
    }
}
