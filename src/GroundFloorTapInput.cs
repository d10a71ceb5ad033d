/*
 * Raises onGroundFloorTapped when the ground floor is clicked, only once tutorial flag 4 is 1 and
 * no popup is showing.
 */
using UnityEngine;

public class GroundFloorTapInput : MonoBehaviour
{
    public delegate void OnGroundFloorTapped();
    public event OnGroundFloorTapped onGroundFloorTapped;

    private void OnMouseUpAsButton()
    {
        if(CloudVariables.TutorialSteps[4] ==1 && !GUI_Handler.Instance.IS_SHOWING_POPUP)
        {
            onGroundFloorTapped?.Invoke();
        }
    }
}
