using UnityEngine;

public class DialogTestScript : MonoBehaviour
{
    [SerializeField]
    private RPGDialog dialogScript;
    // Start is called before the first frame update
    void Start()
    {
        // Sets a fixed sample line on start, so RPGDialog can be tried without any level dialogue
        // data.
        dialogScript.setText("Hi! My name is Poop! This is a test of the dialog system! This is a really great game. We really should have sold it for $50, but the university would veto it. Too bad, we could have been rich!");
    }
}
