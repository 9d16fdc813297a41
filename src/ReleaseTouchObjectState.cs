/*
 * On entry, narrows the chosen block to one on the player's row or column, has the player push or
 * pull it toward the clicked cell, then returns to waiting for input.
 */
using UnityEngine;

public class ReleaseTouchObjectState : ControlsStateMachineState
{
    public override void Enter()
    {
        base.Enter();

        // theBlockScript is dereferenced here, so it must already be set when this state is
        // entered.
        controlsStateMachineScript.theBlockScript = controlsStateMachineScript.theBlockScript.greaterBlockScript.BlockScriptOnSameAxis(controlsStateMachineScript.playerScript.xPositionInGrid,controlsStateMachineScript.playerScript.zPositionInGrid);//control for only to move on the same axis as the player

        controlsStateMachineScript.playerScript.PushPullBlocks(controlsStateMachineScript.theBlockScript,controlsStateMachineScript.xClickedOn,controlsStateMachineScript.zClickedOn);

        machine.ChangeState<NoTouchState>();
    }
}
