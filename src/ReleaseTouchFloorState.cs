using UnityEngine;

public class ReleaseTouchFloorState : ControlsStateMachineState
{
    GameplayTutorialScript gts;
    ErrorMessageScript ems;

    public override void Initialize()
    {
        base.Initialize();

        gts = Object.FindObjectOfType<GameplayTutorialScript>();

        ems = Object.FindObjectOfType<ErrorMessageScript>();
    }

    /// <summary>
    /// Runs a floor tap once, then always returns to NoTouchState.
    /// </summary>
    public override void Enter()
    {
        base.Enter();
        // While the tutorial blocks movement, there is no move and no error message.
        if (gts != null && gts.GetCannotMove())
        {
            //do nothing
        }
        else
        {
            string errorMessage = string.Empty;

            if (controlsStateMachineScript.tilemap.WithinRangeOfTileMapArray(controlsStateMachineScript.xClickedOn, controlsStateMachineScript.zClickedOn))
            {
                //turns out its set to null sometimes
                //(lets say u first was to move somewhere, then got the idea to push a block and started leaning on it with your finger, and then you changed your mind and decided to move away, you will notice your character's animation is goes back to idle and then back to push, thats because it was agressively set to idle)
                if (controlsStateMachineScript.playerScript == null)
                {
                    controlsStateMachineScript.playerScript = GameObject.Find("Player").GetComponent<PlayerScript>();
                }

                //dont need to declare/set playerScript.theBlockScript = BlockScript. player needs to check if its same as the blockscript it wants to push anyways.
                controlsStateMachineScript.playerScript.PlayerMovement(controlsStateMachineScript.xClickedOn, controlsStateMachineScript.zClickedOn, out errorMessage);

                // Marks the click as used.
                controlsStateMachineScript.xClickedOn = -1;
                controlsStateMachineScript.zClickedOn = -1;
            }

            //don't let you see error message if you can't move because of tutorial
            if (ems != null)
            {
                // A movement error wins over a stored bridge error. Only the movement error is
                // printed with a pause.
                if (errorMessage != string.Empty)
                {
                    ems.PrintErrorMessage(errorMessage);
                }
                else
                {
                    if (ems.bridgeErrorMessage != string.Empty)
                    {
                        ems.PrintErrorMessageWithoutPause(ems.bridgeErrorMessage);
                    }
                }
            }
        }

        // Cleared on every path, including the tutorial one.
        controlsStateMachineScript.theBlockScript = null;

        machine.ChangeState<NoTouchState>();

    }
}
