using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads touch input each frame: a tap walks the player to the tapped tile, and a drag that starts
/// on a movable block aims a tractor beam and pushes or pulls that block. The State field steps
/// through Enter, Update and Exit, one step per frame.
/// </summary>
public class NewControlsScript : MonoBehaviour
{
    public enum State
    {
        MoveableObjectUndetected,
        MoveableObjectDetectedOnEnter,
        MoveableObjectDetectedOnUpdate,
        MoveableObjectDetectedOnExit
    }

    /// <summary>
    /// Push and pull directions, numbered as GreaterBlockScript.MoveGreaterBlock reads them: 1 is
    /// +x, 2 is -x, 3 is +z and 0 is -z.
    /// </summary>
    public enum Direction
    {
        BACKWARD = 0,
        RIGHT,
        LEFT,
        FORWARD
    }

    [SerializeField]
    private float timeToTouchHoldDefaultValue;
    public Vector3 screenPoint;
    /// <summary>
    /// Holds -1 after a move or a push so that a later Ended without a fresh hit fails the range
    /// check and does not move the player again.
    /// </summary>
    public int xClickedOn; // The region in grid where the user released their finger
    public int zClickedOn; // The region in grid where the user released their finger
    private GameObject _playerGameObject;
    private List<BlockScript> moveableBlocks;

    private BlockScript blockscriptToEnter;
    private BlockScript blockscriptToMove;  

    private string errorMessage = string.Empty;

    private AudioClip hummingSound;
    private AudioSource ac;

    private GameplayTutorialScript gts; //get gameplay tutorial script

    private ErrorMessageScript ems;

    [SerializeField]
    private float minimumChangeInDelta;


    private bool shouldPrintErrorMessage;
    public State state;

    #region Getters and Setters
    /// <summary>
    /// Gets the player script.
    /// </summary>
    public PlayerScript playerScript
    {
        get
        {
            // A player that is no longer active, such as the level editor's start tile during a
            // preview, is looked up again.
            if (_playerGameObject == null || !_playerGameObject.activeInHierarchy)
            {
                _playerGameObject = GameObject.Find("Player");
            }

            if (_playerGameObject != null)
            {
                return _playerGameObject.GetComponent<PlayerScript>();
            }

            return null;
        }
    }
    public Tilemap tilemap { get; private set; }


    #endregion


    void OnEnable()
    {
    }


    public void Awake()
    {
        tilemap = GameObject.Find("Tilemap").GetComponent<Tilemap>();
        hummingSound = Resources.Load<AudioClip>("Audio/SFX - Humming");
        ems = FindObjectOfType<ErrorMessageScript>();
    }

    /// <summary>
    /// Test the coordinates hit in the grid from the raycast.
    /// </summary>
    /// <param name="hit">The data gathered from the raycast.</param>
    /// <param name="xPositionInGrid">The x position of the region hit in grid.</param>
    /// <param name="zPositionInGrid">The z position of the region hit in grid.</param>
    public void CalculateWhichSquareIsHit(RaycastHit hit, out int xPositionInGrid, out int zPositionInGrid)
    {
        // Adding 4 maps world coordinates, which are centred on the origin, to grid indices; a hit
        // at world x = -3.2 floors to -4 and becomes column 0.
        xPositionInGrid = (Mathf.FloorToInt(hit.point.x) + 4);
        zPositionInGrid = (Mathf.FloorToInt(hit.point.z) + 4);
    }
    /// <summary>
    /// Test the coordinates hit in the grid from the vector.
    /// </summary>
    /// <param name="pointInScreen">The location of the touch on screen.</param>
    /// <param name="xPositionInGrid">The x position of the region hit in grid.</param>
    /// <param name="zPositionInGrid">The z position of the region hit in grid.</param>
    public void CalculateWhichSquareIsHit(Vector3 pointInScreen, out int xPositionInGrid, out int zPositionInGrid)
    {
        // The screen y is flipped against the pixel height before converting, so this overload
        // expects a point with a top-left origin.
        Vector3 v3 = new Vector3(pointInScreen.x, Camera.main.pixelHeight - pointInScreen.y, Camera.main.nearClipPlane);
        
        xPositionInGrid = (Mathf.FloorToInt(Camera.main.ScreenToWorldPoint(v3).x) + 4);
        zPositionInGrid = (Mathf.FloorToInt(Camera.main.ScreenToWorldPoint(v3).z) + 4);
    }

    /// <summary>
    /// Return the BlockScript that was clicked on, or return null if none was clicked on. Requires the (x,y) from the pointInScreen.
    /// </summary>
    public BlockScript IdentifyBlockScriptThatWasClickedOn(Vector3 pointInScreen)
    {
        CalculateWhichSquareIsHit(pointInScreen, out xClickedOn, out zClickedOn);

        if (tilemap.WithinRangeOfTileMapArray(xClickedOn, zClickedOn))
        {
            // A block on the play grid takes priority over the floor tile under it, so a floor is
            // returned only when that cell holds nothing.
            return (tilemap.GetPlayGrid()[xClickedOn, zClickedOn] == null ? tilemap.GetFloorGrid()[xClickedOn, zClickedOn] : tilemap.GetPlayGrid()[xClickedOn, zClickedOn]);
        }

        return null;
    }

    /// <summary>
    /// Using Raycasting, determine which BlockScript object was clicked on, and return it. If there are none clicked on, return null.
    /// </summary>
    /// <param name="layerName"></param>
    /// <returns></returns>
    public BlockScript IdentifyBlockScriptThatWasClickedOn(string layerName)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
        // NameToLayer returns a layer index; Raycast takes a mask, so the index is shifted into its bit.
        if (Physics.Raycast(ray, out RaycastHit hit, 100, 1 << LayerMask.NameToLayer(layerName)))
        {
            CalculateWhichSquareIsHit(hit, out xClickedOn, out zClickedOn);

            if (tilemap.WithinRangeOfTileMapArray(xClickedOn, zClickedOn))
            {
                return (tilemap.GetPlayGrid()[xClickedOn, zClickedOn] == null ? tilemap.GetFloorGrid()[xClickedOn, zClickedOn] : tilemap.GetPlayGrid()[xClickedOn, zClickedOn]);
            }
        }
        else
        {
            //"The cube tilemap was clicked on, but there was no Cube in that region.
        }
        return null;
    }

    /// <summary>
    /// Using Raycasting, determine which BlockScript object was clicked on, and return it. If there are none clicked on, return null.
    /// </summary>
    /// <param name="layer">The layer mask in which we want to raycast on.</param>
    public BlockScript IdentifyBlockScriptThatWasClickedOn(int layer)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
        if (Physics.Raycast(ray, out RaycastHit hit, 100, layer))
        {
            CalculateWhichSquareIsHit(hit, out xClickedOn, out zClickedOn);

            if (tilemap.WithinRangeOfTileMapArray(xClickedOn, zClickedOn))
            {
                return (tilemap.GetPlayGrid()[xClickedOn, zClickedOn] == null ? tilemap.GetFloorGrid()[xClickedOn, zClickedOn] : tilemap.GetPlayGrid()[xClickedOn, zClickedOn]);
            }
        }
        else
        {
            //The cube tilemap was clicked on, but there was no Cube in that region.
        }
        return null;
    }

    void Start()
    {
        gts = FindObjectOfType<GameplayTutorialScript>();
    }

    void Update()
    {
        // This is never changed, so the arrow checks below compare activeSelf against true.
        bool lookFor = true;

        //if the player is using the phone, and the tilemap is not looking at the obstacles
        if (Input.touchCount > 0 && !tilemap.isObstacleOrBridgeMoving)
        {
            TouchPhase touchPhase = Input.GetTouch(0).phase;

            int moveableObjectsLayer = LayerMask.NameToLayer("MoveableObjects"), 
                cubeLayer = LayerMask.NameToLayer("Cube"),
                tutorialLayer = LayerMask.NameToLayer("Tutorial");

            // Shifting each layer index into its bit builds a mask that hits movable objects,
            // cubes and tutorial objects together.
            int layerBitMask = (1 << moveableObjectsLayer) | (1 << cubeLayer) | (1 << tutorialLayer); //convert from index to meaningful value
            //Determine the touch phase in this frame.
            switch (touchPhase)
            {
                case TouchPhase.Began:

                    // The blocks that are relevant at the moment the touch begins are captured
                    // once. A later drag can only grab a block from this list.
                    moveableBlocks = playerScript.GetAllRelevantBlockScriptsAtCurrentPosition();
                    goto case TouchPhase.Stationary;

                case TouchPhase.Stationary:

                    blockscriptToEnter = IdentifyBlockScriptThatWasClickedOn(layerBitMask);
                    break;

                case TouchPhase.Moved:

                    // Drags smaller than minimumChangeInDelta are handled as a stationary touch,
                    // so tiny finger jitter never starts a push.
                    if (Input.GetTouch(0).deltaPosition.magnitude > minimumChangeInDelta)
                    {
                        if (!tilemap.isPlayerMoving)
                        {
                            BlockScript blockscriptFromClick = IdentifyBlockScriptThatWasClickedOn(layerBitMask);
                            
                            Debug.Log(blockscriptToMove);
                            if (blockscriptToMove != null)
                            {
                                if (blockscriptToMove.greaterBlockScript.CheckIfMovable(out errorMessage))
                                {

                                }
                                else if(blockscriptFromClick != null && moveableBlocks.Contains(blockscriptFromClick) && blockscriptFromClick.CheckIfMovable()) //If there is a relevant block there, and is movable.
                                {
                                    // A block is grabbed only when it shares a row or a column
                                    // with the player.
                                    if (blockscriptFromClick.greaterBlockScript.ContainsxPositionInGrid(playerScript.xPositionInGrid)
                                        || blockscriptFromClick.greaterBlockScript.ContainszPositionInGrid(playerScript.zPositionInGrid))
                                    {
                                        blockscriptToMove = blockscriptFromClick;
                                        state = State.MoveableObjectDetectedOnEnter;
                                    }
                                }

                                // Whatever error CheckIfMovable wrote is kept and shown only when
                                // the push finishes, in the Exit state.
                                if(errorMessage != string.Empty)
                                {
                                    shouldPrintErrorMessage = true;
                                }
                            }

                            else if (blockscriptFromClick != null && moveableBlocks.Contains(blockscriptFromClick) && blockscriptFromClick.CheckIfMovable()) //If there is a relevant block there, and is movable.
                            {
                                if (blockscriptFromClick.greaterBlockScript.ContainsxPositionInGrid(playerScript.xPositionInGrid) 
                                    || blockscriptFromClick.greaterBlockScript.ContainszPositionInGrid(playerScript.zPositionInGrid))
                                {
                                    blockscriptToMove = blockscriptFromClick;
                                    state = State.MoveableObjectDetectedOnEnter;
                                }
                            }
                        }
                    }
                    else
                    {
                        goto case TouchPhase.Stationary;
                    }
                    break;
                case TouchPhase.Ended:

                    // Lifting the finger during a drag ends the push instead of walking, so a drag
                    // never moves the player to the release tile.
                    if (state == State.MoveableObjectDetectedOnUpdate)
                    {
                        state = State.MoveableObjectDetectedOnExit;
                    }
                    else
                    {
                        // While the tutorial forbids movement, the finger lift is ignored
                        // completely.
                        if (gts != null)
                            if (gts.GetCannotMove())
                                break;

                        string MovementErrorMessage = string.Empty;
                        if (tilemap.WithinRangeOfTileMapArray(xClickedOn, zClickedOn))
                        {
                            playerScript.PlayerMovement(xClickedOn, zClickedOn, out MovementErrorMessage);
                            xClickedOn = -1; //Resets from last touch
                            zClickedOn = -1;
                            
                        }
                        if (ems != null)
                        {
                            if (MovementErrorMessage != string.Empty)
                            {
                                ems.PrintErrorMessageWithoutPause(MovementErrorMessage);
                            }
                            else if (ems.bridgeErrorMessage != string.Empty)
                            {
                                ems.PrintErrorMessageWithoutPause(ems.bridgeErrorMessage);
                            }
                                
                        }
                        else if (MovementErrorMessage != string.Empty)
                        {
                            //good practice incase there is no ems
                        }
                    }

                    break;

                default:
                    break;
            }
        }

        //Execute code for each state.
        switch (state)
        {
            // Enter runs for one frame: it does the setup once and then hands over to
            // Update, which runs until the finger lifts.
            case State.MoveableObjectDetectedOnEnter:
                //Move state to 
                state = State.MoveableObjectDetectedOnUpdate;

                //Play the animation which looks like the player is taking out a gun.
                playerScript.GetAnimator().Play("Aim");

                //Play audio clip for humming sound.
                ac = MundoSound.Play(hummingSound, true);

                //Check if the block that the player clicked on is on the same axis as the player's current position. If so, then there will be a tractor beam aimed at the player. Otherwise, just draw the red dot.
                if (blockscriptToMove.greaterBlockScript.BlockScriptOnSameAxis(playerScript) != null)
                {
                    //Get that block so we can determine how far it is away and in which direction.
                    BlockScript bs = blockscriptToMove.greaterBlockScript.BlockScriptOnSameAxis(playerScript);
                    Vector3 vec = Vector3.up; //y coördinate is the player height so only altering the x and z.
                    // For example, a block at grid (5,2) gives the aim point (1.5, 1, -1.5).
                    vec.x = bs.xPositionInGrid - 3.5f; //-3.5f turns the grid cell into a world position on the board centred on the origin.
                    vec.z = bs.zPositionInGrid - 3.5f; //Same as above.

                    //For length of the three. The player has to be looking at the block.
                    float distance = Vector3.Distance(playerScript.gameObject.transform.position, vec);
                    playerScript.ToggleTractorBeam(true, distance);
                    playerScript.RotateToPosition(vec);

                    //Make the model highlighted.
                    blockscriptToMove.Highlight(true);

                    //Make the  blocks that were clicked on's arrows appear.
                    blockscriptToMove.greaterBlockScript.MakeArrowsAppear(true, playerScript.xPositionInGrid, playerScript.zPositionInGrid);
                }

                break;
            case State.MoveableObjectDetectedOnUpdate:

                // With no finger left on the screen (a cancelled touch, or one lifted while input
                // was ignored) the drag ends as a lift would end it.
                if (Input.touchCount == 0)
                {
                    goto case State.MoveableObjectDetectedOnExit;
                }
                Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                if (Physics.Raycast(ray, out RaycastHit hit, 100))
                {       
                    CalculateWhichSquareIsHit(hit, out xClickedOn, out zClickedOn);
                    /*
                            _____________________________ 
                           | -1,-1 |  0,-1  |  1, -1 |
                           | -1, 0 |  0, 0  |  1,  0 |
                           | -1, 1 |  0, 1  |  1,  1 |  <--coördinate plane
                            ¯¯¯¯¯¯¯¯¯¯¯¯¯¯¯¯¯¯¯¯¯¯¯¯¯

                        (0,0) would be the block it is being pushed in. 
                        (0,1) and (0,-1) GoMMTs would push from left and right.
                        (1,0) and (1,-1) GoMMTs would push from up and down.
                        ...

                        */
                    int xClickedDistanceFromBlockScript = xClickedOn - blockscriptToMove.xPositionInGrid;
                    int zClickedDistanceFromBlockScript = zClickedOn - blockscriptToMove.zPositionInGrid;

                    float xDirection = 0; //0 indicates that the block will not move when y of the vector here is negative.
                    float zDirection = 0; //0 indicates that the block will not move when z of the vector here is negative.

                    //Make sure the arrow is not false
                    bool isLeftArrowActive = blockscriptToMove.greaterBlockScript.TheLeftArrow() != null && blockscriptToMove.greaterBlockScript.TheLeftArrow().activeSelf == lookFor;
                    bool isRightArrowActive = blockscriptToMove.greaterBlockScript.TheRightArrow() != null && blockscriptToMove.greaterBlockScript.TheRightArrow().activeSelf == lookFor;
                    bool isDownArrowActive = blockscriptToMove.greaterBlockScript.TheDownArrow() != null && blockscriptToMove.greaterBlockScript.TheDownArrow().activeSelf == lookFor;
                    bool isUpArrowActive = blockscriptToMove.greaterBlockScript.TheUpArrow() != null && blockscriptToMove.greaterBlockScript.TheUpArrow().activeSelf == lookFor;

                    if (isLeftArrowActive || isRightArrowActive)
                    {
                        if (xClickedDistanceFromBlockScript < 0 && isLeftArrowActive)
                        {
                            xDirection = -1;
                        }
                        else if (xClickedDistanceFromBlockScript > 0 && isRightArrowActive)
                        {
                            xDirection = 1;
                        }

                        else
                        {
                            //Do nothing since the player clicked not on an axis.
                        }
                    }

                    if (isDownArrowActive ||isUpArrowActive)
                    {
                        if (zClickedDistanceFromBlockScript < 0 && isDownArrowActive)
                        {
                            zDirection = -1;
                        }
                        else if (zClickedDistanceFromBlockScript > 0 && isUpArrowActive)
                        {
                            zDirection = 1;
                        }
                        else
                        {
                            //Do nothing since the player clicked not on an axis.
                        }
                    }

                    // Zero on an axis means no movement along it, which tilts the block back level
                    // and stops that arrow blinking.
                    blockscriptToMove.greaterBlockScript.TiltModel(xDirection, zDirection);
                    blockscriptToMove.greaterBlockScript.MakeArrowsBlink(xDirection, zDirection);
                    blockscriptToMove.greaterBlockScript.MakeAllArrowsStraight();
                }
                else
                {
                    //If the player's finger is not hitting any colliders from the touch input, then the player can go back to a later stage so they can move the block properly.
                }


                break;
            case State.MoveableObjectDetectedOnExit:
                //Force coordinates here in case they clicked on too far away in x or z. This will ensure that the player does not go out of bounds.
                xClickedOn = Mathf.Clamp(xClickedOn, 0, 7);
                zClickedOn = Mathf.Clamp(zClickedOn, 0, 7);
                
                //Stop sound.
                if(ac != null)
                {
                    ac.Stop();
                }

                //Make tractor beam gone, and the dot gone as well.
                playerScript.ToggleTractorBeam(false, 0);

                //Make the model no longer highlighted.
                blockscriptToMove.Highlight(false);

                //Make arrows gone, if not already.
                blockscriptToMove.greaterBlockScript.MakeArrowsBlink(0, 0);
                blockscriptToMove.greaterBlockScript.MakeArrowsAppear(false, playerScript.xPositionInGrid, playerScript.zPositionInGrid);

                //Reset the transform and rotation for the cube.
                blockscriptToMove.greaterBlockScript.ReturnToNormalRotationAndPosition(0f);
                blockscriptToMove.greaterBlockScript.MakeAllArrowsStraight();

                //Set player's last direction that they faced.
                blockscriptToMove = blockscriptToMove.greaterBlockScript.BlockScriptOnSameAxis(playerScript.xPositionInGrid, playerScript.zPositionInGrid);
                if (blockscriptToMove != null && blockscriptToMove.greaterBlockScript.CheckIfMovable())
                {
                    playerScript.PushPullBlocks(blockscriptToMove, xClickedOn, zClickedOn);
                }
                else
                {
                    playerScript.GetAnimator().Play("ReverseAim");
                }

                if(shouldPrintErrorMessage)
                {
                    if (ems != null)
                    {
                        ems.PrintErrorMessageWithoutPause(errorMessage);
                    }
                    errorMessage = string.Empty;
                    shouldPrintErrorMessage = false;
                }

                //Reset variables for next time a player wants to attempt to move a block.
                blockscriptToMove = null;
                // The cleared coordinates stop the next Ended from reusing this release point to
                // walk.
                xClickedOn = -1;
                zClickedOn = -1;


                
                //Move state from MoveableObjectDetected to MoveableObjectUndetected now that player has lifted finger and block is back at original state.
                state = State.MoveableObjectUndetected;
                
                break;
            default:
                break;
        }

    }
    
    
}
