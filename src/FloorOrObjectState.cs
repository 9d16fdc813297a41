using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Entered on a fresh press. Holding long enough on a valid block or bridge leads to
/// TouchObjectState; releasing early, touching nothing valid or the player moving leads to
/// TouchFloorState.
/// </summary>
public class FloorOrObjectState : ControlsStateMachineState
{
    List<BlockScript> moveableBlocks;

    float timeInState;

    Image circularImage;

    string errorMentioned = string.Empty;

    ErrorMessageScript ems;

    public override void Initialize()
    {
        base.Initialize();

        moveableBlocks = new List<BlockScript>();

        circularImage = GameObject.Find("CircleTimer").GetComponent<Image>();

        ems = Object.FindObjectOfType<ErrorMessageScript>();
    }

    public override void Enter()
    {
        //reset circular timer, shown again since Exit hides it
        circularImage.fillAmount = 0.0f;
        circularImage.enabled = true;

        timeInState = 0.0f;

        base.Enter();

        // Each of the four indices adds every block in the group of the nearest moveable obstacle,
        // plus any bridge group closer than that obstacle.
        for (int i = 0; i < 4; i++){
            BlockScript theNearestBlockScript = controlsStateMachineScript.playerScript.GetNearestMoveableObstacle(i);

            List<BlockScript> nearestBridges = controlsStateMachineScript.playerScript.GetBridges(i);
            if (theNearestBlockScript)
            {
                foreach( BlockScript blockScript in theNearestBlockScript.greaterBlockScript.blockScriptList)
                {
                    moveableBlocks.Add(blockScript);
                }

                foreach(BlockScript bridge in nearestBridges)
                {
                    // Squared grid distances are compared, which keeps the order without a square
                    // root. Block 3 cells away gives 9, bridge 2 away gives 4, so the bridge is
                    // added. At equal distance the bridge is left out.
                    float blockScriptdistFromPlayer = ((Mathf.Pow(theNearestBlockScript.xPositionInGrid - controlsStateMachineScript.playerScript.xPositionInGrid,2.0f) + Mathf.Pow(theNearestBlockScript.zPositionInGrid - controlsStateMachineScript.playerScript.zPositionInGrid,2.0f)));
                    float bridgeScriptdistFromPlayer = (Mathf.Pow(bridge.xPositionInGrid - controlsStateMachineScript.playerScript.xPositionInGrid,2.0f) + Mathf.Pow(bridge.zPositionInGrid - controlsStateMachineScript.playerScript.zPositionInGrid,2.0f));
                    if((blockScriptdistFromPlayer > bridgeScriptdistFromPlayer)){
                        foreach( BlockScript bridgeBlockScript in bridge.greaterBlockScript.blockScriptList)
                        {
                            if(!moveableBlocks.Contains(bridgeBlockScript)){
                                moveableBlocks.Add(bridgeBlockScript);
                            }
                        }
                    }
                }

            }else{
                foreach (BlockScript bridge in nearestBridges)
                {
                    foreach(BlockScript theBlockScript in bridge.greaterBlockScript.blockScriptList)
                    {
                        if(!moveableBlocks.Contains(theBlockScript)){
                            moveableBlocks.Add(theBlockScript);
                        }
                    }
                } 
            }

        }

        int moveableObjectLayerNumber = LayerMask.NameToLayer("MoveableObjects");
        int cubeLayerNumber = LayerMask.NameToLayer("Cube");

        // One bit per layer, so the raycast hits both. Layers 8 and 9 would give 256 | 512 = 768.
        int bitMask = (1 << moveableObjectLayerNumber)|(1 << cubeLayerNumber);

        controlsStateMachineScript.theBlockScript = controlsStateMachineScript.IdentifyBlockScriptThatWasClickedOn(bitMask);

        // Cleared so a message from the previous press is not shown again.
        errorMentioned = string.Empty;
    }


    public override void Execute()
    {
        base.Execute();

        //check must be outside player is moving to avoid checking blockscript and later setting it to null while still moving
        if(!controlsStateMachineScript.tilemap.isPlayerMoving)
        {
            // The hold only counts frames where the player is standing still.
            timeInState += Time.deltaTime;

            // Reaches 1 once the hold time has passed. With a 0.5 s hold, 0.25 s gives 0.5.
            circularImage.fillAmount = Mathf.Clamp(timeInState/ controlsStateMachineScript.GetTimeToTouchHoldDefaultValue(),0.0f,1.0f);

            Vector2 localPoint = Vector2.zero;

            // Converts the touch into canvas units so the timer follows the finger, then sits 100
            // units above it so the finger does not hide it.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(circularImage.canvas.transform as RectTransform,Input.mousePosition,circularImage.canvas.worldCamera, out localPoint);

            //position
            localPoint += (Vector2.up * 100.0f);

            circularImage.rectTransform.anchoredPosition = localPoint;

            // Order matters. The null check guards the dereferences, and CheckIfMovable writes
            // errorMentioned only while the button is held and a block was hit. Otherwise the
            // value from Enter stays.
            if(Input.GetMouseButton(0)
            && controlsStateMachineScript.theBlockScript != null
            //Check whether block can be movable can only check when mouse is clicked because code might be heavy
            && controlsStateMachineScript.theBlockScript.greaterBlockScript.CheckIfMovable(out errorMentioned)
            && moveableBlocks.Contains(controlsStateMachineScript.theBlockScript) 
            //player must be on same line as obstacle for him to push
            && (controlsStateMachineScript.theBlockScript.greaterBlockScript.ContainsxPositionInGrid(controlsStateMachineScript.playerScript.xPositionInGrid) || controlsStateMachineScript.theBlockScript.greaterBlockScript.ContainszPositionInGrid(controlsStateMachineScript.playerScript.zPositionInGrid)))
            {
                // While every condition holds but the time is short, the state stays and the timer
                // keeps filling.
                if(controlsStateMachineScript.GetTimeToTouchHoldDefaultValue() <= timeInState)
                {
                    machine.ChangeState<TouchObjectState>();
                }
            }else{

                //to deal with cases where another object is blocking. but if click on the obstacle in the middle and it's blocking it should be fine to print it as an error, this desincentives players from wasting their time. the message that appear's when you click on the floor just tells you what's wrong.
                if(errorMentioned != string.Empty){
                    if(ems != null)
                    {
                        // A bridge error is stored and shown later by ReleaseTouchFloorState
                        // without a pause. Other errors are printed now.
                        if(controlsStateMachineScript.theBlockScript is BridgeScript)
                        {
                            ems.bridgeErrorMessage = errorMentioned;
                        }else{
                            ems.PrintErrorMessage(errorMentioned);
                        }
                    }else{
                        // Pauses the editor when no ErrorMessageScript is in the scene.
                        Debug.Break();
                    }
                }

                machine.ChangeState<TouchFloorState>();
            }
        }else{
            machine.ChangeState<TouchFloorState>();
        }


    }

    public override void Exit()
    {
        base.Exit();

        circularImage.enabled = false;

        // Emptied so the next Enter rebuilds the list from the player's new position.
        moveableBlocks.Clear();
    }
}
