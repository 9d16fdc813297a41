using UnityEngine;

public class NoTouchState : ControlsStateMachineState
{

    public override void Execute()
    {
        base.Execute();

        //if they are planning to pick a obstacle/floor, they need to keep it down to execute.
        if(Input.GetMouseButtonDown(0) && !controlsStateMachineScript.tilemap.isObstacleOrBridgeMoving)
        {
            machine.ChangeState<FloorOrObjectState>();
        }
    }
}
