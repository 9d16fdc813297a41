using UnityEngine;

public class NoScreenTimeOutScript : MonoBehaviour
{
    public NoScreenTimeOutScript()
    {

    }
    // Use this for initialization
    void Start()
    {
        // The device screen stays on for as long as this component is active.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
