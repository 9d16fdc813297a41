using UnityEngine;

/// <summary>
/// Turns the level's touch controls off while something else, such as a dialogue, has the screen.
/// </summary>
public class DisableControls : MonoBehaviour
{
    public void DisableInput()
    {
        NewControlsScript ncs = FindObjectOfType<NewControlsScript>();
        if (ncs != null)
        {
            ncs.enabled = false;
        }
    }

    public void EnableInput()
    {
        NewControlsScript ncs = FindObjectOfType<NewControlsScript>();
        if (ncs != null)
        {
            ncs.enabled = true;
        }
    }
}
