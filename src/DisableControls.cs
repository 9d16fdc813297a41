using UnityEngine;

/// <summary>
/// Turns the level's touch controls off while something else, such as a dialogue, has the screen.
/// </summary>
public class DisableControls : MonoBehaviour
{
    public void DisableInput()
    {
        FindObjectOfType<NewControlsScript>().enabled = false;
    }

    public void EnableInput()
    {
        FindObjectOfType<NewControlsScript>().enabled = true;
    }
}
