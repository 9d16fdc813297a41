using UnityEngine;


//will always check if floor has been clicked first. this can save some precious game load time if we focused only on cube -1. but it will make it harder to increase the no. of BlockScript without changing this code. harder to say that cube is the only blockscript
public class TouchFloorState : ControlsStateMachineState
{
    public override void Execute()
    {
        base.Execute();

        // Runs for a single frame: records the touch, hits only the "Cube" layer, then hands over
        // to the release.
        controlsStateMachineScript.screenPoint = Input.mousePosition;

        controlsStateMachineScript.theBlockScript = controlsStateMachineScript.IdentifyBlockScriptThatWasClickedOn("Cube");

        machine.ChangeState<ReleaseTouchFloorState>();
    }
}
