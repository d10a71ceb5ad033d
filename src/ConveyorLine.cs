/*
 * Groups one belt with its workers and forwards each idle, production and speed call to all of
 * them so they stay in step. Only the belt decides completion, and the manager flag is passed on
 * so workers can choose whether to flash while idle.
 */
using UnityEngine;

public class ConveyorLine : MonoBehaviour
{
    [SerializeField] private ConveyorBelt belt;
    [SerializeField] private ConveyorWorker[] workers;

    public void activateIdleAnimation(bool isManagerAssigned)
    {
        belt.activateIdleAnimation();     
        for (int i = 0; i < workers.Length; i++)
        {
            workers[i].activateIdleAnimation(isManagerAssigned);
        }
    }

    public void activateProduction()
    {
        belt.activateProductionAnimation();
        for (int i = 0; i < workers.Length; i++)
        {
            workers[i].activateProductionAnimation();
        }
    }

    public bool isAnimationComplete() {
        return belt.isAnimationComplete();
    }

    public void setAnimationSpeed(float speed)
    {
        belt.setAnimationSpeed(speed);

        for (int i = 0; i < workers.Length; i++)
        {
            workers[i].setAnimationSpeed(speed);
        }
    }
}
