/*
 * Drives one floor's conveyor production cycle. Every frame it sets the playback speed of the
 * active line, which is the entry in conveyorLines picked by the floor's worker count minus one,
 * and then watches that line's one-shot belt animation. A cycle starts from a click, or on its own
 * when the floor has a manager; when the belt animation finishes, the floor's production value is
 * claimed and the line goes back to idle. isBeltActive is the shared flag that keeps a click, the
 * manager restart and the completion check from overlapping.
 */
using UnityEngine;

public class ConveyorAnimationsManager : MonoBehaviour
{
   
    [SerializeField] private Floor parentFloor;
    [SerializeField] private GameObject[] Animations;
    [SerializeField] private ConveyorLine[] conveyorLines;
   
    private bool isBeltActive = false;
    private int currentWorkers = 1;
    /// <summary>
    /// Indexed by setAnimationSpeed: shorter process durations pick later, faster entries.
    /// </summary>
    private float[] animationSpeeds = { 1f, 1.33f, 1.71f, 2.4f };

    void Update()
    {
        setAnimationSpeed();
        if (isBeltActive)
        {
            // The worker count is used as a 1-based index, so it must stay between 1 and
            // conveyorLines.Length.
            if (conveyorLines[parentFloor.getWorkersQuantity() - 1].isAnimationComplete())
            {    
                parentFloor.claimProductionValue();                           
                conveyorLines[parentFloor.getWorkersQuantity() - 1].activateIdleAnimation(parentFloor.HAS_MANAGER_ASSIGNED);
                isBeltActive = false;
            }
        }
        else if(parentFloor.HAS_MANAGER_ASSIGNED)
        {
            // With a manager, a new cycle starts on the frame after one completes, with no click
            // needed.
            isBeltActive = true;
            conveyorLines[parentFloor.getWorkersQuantity() - 1].activateProduction();
        }
    }

    public void activateAnimation(int workersQuantity)
    {
        // The lines are switched only when the worker count changes.
        if (workersQuantity != currentWorkers)
        {
            currentWorkers = workersQuantity;
            for (int i=0; i < Animations.Length; i++)
             {
                Animations[i].SetActive(false);
            }
            Animations[workersQuantity - 1].SetActive(true);
            // Clearing the flag stops the completion check for a cycle begun on the previous line;
            // with a manager, the next Update restarts production on the new line.
            isBeltActive = false;        
        }
        
    }

    void OnMouseUpAsButton()
    {
        if (!isBeltActive && !GUI_Handler.Instance.IS_SHOWING_POPUP)
        {
            isBeltActive = true;
            conveyorLines[parentFloor.getWorkersQuantity() - 1].activateProduction();
            TutorialManager.Instance.pressedFloorWorker();
        }
    }

    private void setAnimationSpeed()
    {
        int index = 0;
        float processDuration = parentFloor.getProcessDuration();
        float speed = 0;

        // Example: a duration of 3.5 picks index 2, speed 1.71; a duration of 5 or more keeps
        // index 0, speed 1.
        if (processDuration < 3f)
        {
            index = 3;
        } 
        else if (processDuration < 4f)
        {
            index = 2;
        }
        else if (processDuration < 5f)
        {
            index = 1;
        }

        speed = animationSpeeds[index];

        //increase speed if abilities are being used
        if (parentFloor.HAS_MANAGER_ASSIGNED && parentFloor.getManagerAbilityType() == (int)Manager.FLOOR_ABILITY_TYPE.ASSEMBLY_SPEED)
        {
            // Floor ids are 1-based here. The boost applies only while the ability's timer is
            // positive; for example, 1.71 with a multiplier of 2 gives 3.42.
            if (CloudVariables.FloorAbilitiesRemainingTime[parentFloor.getId() - 1] > 0)
            {
                speed *= parentFloor.getManagerAbilityMultiplier();
            }
           
        }
  
        conveyorLines[parentFloor.getWorkersQuantity() - 1].setAnimationSpeed(speed);
    }
}
