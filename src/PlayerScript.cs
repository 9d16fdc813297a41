using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Controls teleport in, tracking player's position, animations of player
/// </summary>
public class PlayerScript : BlockScript
{
    /// <summary>
    /// Animator of the selected character
    /// </summary>
    private Animator animator;

    /// <summary>
    /// Animator for male
    /// </summary>
    [SerializeField]
    private Animator maleAnimator;

    /// <summary>
    /// Animator for female
    /// </summary>
    [SerializeField]
    private Animator femaleAnimator;

    /// <summary>
    /// Actual model of the character
    /// </summary>
    public GameObject CharacterModel { get; set; }
    
    /// <summary>
    /// Pathfiinding Script speciifc for this script, contains the Tilemap containing the states of each tile
    /// </summary>
    [SerializeField]
    private PathfindingScript pathfindingScript;

    /// <summary>
    /// Takes note of number of moves
    /// </summary>
    private ScoreScript scoreScript;

    /// <summary>
    /// The path the player must traverse, populated when player is currently able to move
    /// </summary>
    private List<BlockScript> path;

    /// <summary>
    /// Max Theoretical Distance the player can be in one move. 
    /// Paths may be shorter as player can ALSO move 
    /// </summary>
    [SerializeField]
    private float maxDistanceDelta = 20f;

    /// <summary>
    /// Beam object for ray cast
    /// </summary>
    public GameObject beamObject;

    /// <summary> 
    /// Animator for teleport in and out of character
    /// </summary>
    public Animator teleportAnimator;

    /// <summary>
    /// Particle Systems for arm highlights.
    /// </summary>
    public ParticleSystem[] beamParticleSystem;

    /// <summary>
    /// Converts distance of ray cast 
    /// </summary>
    public float beamDistanceOffset = 0.1f;

    /// <summary>
    /// Called when script is awoken, sets player character
    /// </summary>
    protected void Awake()
    {
        // PlayerPrefs.GetInt returns 0 when the key is missing, so the male model is the default
        // and any nonzero value picks the female one.
        if (PlayerPrefs.GetInt("CharacterGender") == 0)
        {
            CharacterModel = maleAnimator.gameObject;
            animator = maleAnimator;
        }
        else
        {
            CharacterModel = femaleAnimator.gameObject;
            animator = femaleAnimator;
        }
    }

    protected override void Start()
    {
        // Start runs after Awake, so CharacterModel is already chosen here. The scene must contain
        // an object named exactly "LevelMusicAndScore" that carries a ScoreScript.
        scoreScript = GameObject.Find("LevelMusicAndScore").GetComponent<ScoreScript>();

        // The player occupies a play-grid cell but can neither be stood on nor pushed. Both flags
        // are set before base.Start() runs.
        canStandOn = false;
        canMove = false;

        CharacterModel.SetActive(true);
        base.Start();
    }

    /// <summary>
    /// Player teleports in
    /// </summary>
    /// <param name="onComplete"></param>
    public void EnterScene(UnityAction onComplete = null)
    {
        // With no teleportAnimator assigned nothing happens, not even the highlight refresh.
        if (teleportAnimator != null)
        {
            IdentifyMoveableBlocks();
            teleportAnimator.SetTrigger("TeleportIn");
        }
    }

    /// <summary>
    /// Toggle Tractor beam
    /// </summary>
    /// <param name="isActive">whether to turn on or off</param>
    /// <param name="distance">how long ray cast goes for</param>
    public void ToggleTractorBeam(bool isActive, float distance = 0)
    {
        // Particle lifetime scales with beam length: a distance of 20 with the default offset of
        // 0.1 gives a lifetime of 2 seconds.
        foreach (ParticleSystem beamParticles in beamParticleSystem)
        {
            // Particle modules are struct wrappers that write through to the system, so assigning
            // through this copy takes effect.
            var main = beamParticles.main;

            if (!isActive)
            {
                // Turning the beam off removes live particles at once instead of letting them
                // expire.
                beamParticles.Clear();
            }

            main.startLifetime = distance * beamDistanceOffset;

            var emission = beamParticles.emission;
            emission.enabled = isActive;
        }
    }

    /// <summary>
    /// Disable player model when teleporting in/out
    /// </summary>
    /// <param name="isActive">Whether to tick on or off</param>
    public void CharacterToggle(bool isActive)
    {
        // Scale 0 hides the model without deactivating it. The teleport animator is enabled only
        // while the model is hidden.
        int scale = isActive ? 1 : 0;
        teleportAnimator.enabled = isActive ? false : true;
        CharacterModel.transform.localScale = new Vector3(scale, scale, scale);
    }

    /// <summary>
    /// Gets Animator of player
    /// </summary>
    /// <returns>The correct animator</returns>
    public Animator GetAnimator()
    {
        return animator;
    }

    /// <summary>
    /// Where the movement of the player is controlled. This function is called when a tile is selected.
    /// </summary>
    /// <param name="xOfTargetPosition">XPosition of Selected Tile</param>
    /// <param name="zOfTargetPosition">ZPosition of Selected Tile</param>
    /// <param name="errorMessage">Messages displayed when player does something wrong, such as being unable to path to the selected grid</param>
    public void PlayerMovement(int xOfTargetPosition, int zOfTargetPosition, out string errorMessage)
    {
        // An empty message means no error. It also stays empty when input is ignored because an
        // obstacle or bridge is moving.
        errorMessage = string.Empty;

        if (!tilemap.isObstacleOrBridgeMoving)
        {
            // This local shadows the inherited canMove property, which this method leaves unchanged.
            bool canMove = true;
            
            // Leaving a switch is refused while the cell of its synced platform is occupied in the
            // play grid.
            BlockScript currFloorGrid = tilemap.GetFloorGrid()[xPositionInGrid, zPositionInGrid];
            
            if (currFloorGrid is SwitchScript)
            {
                SwitchScript switchScript = currFloorGrid as SwitchScript;
                if (tilemap.GetPlayGrid()[switchScript.syncedPlatform.xPositionInGrid, switchScript.syncedPlatform.zPositionInGrid] != null)
                {
                    canMove = false;
                }
            }

            if (canMove)
            {
                // Movement consumes this list from its last element, so the next step must be
                // stored last.
                List<BlockScript> tempPath = pathfindingScript.GetShortestPath(xOfTargetPosition, zOfTargetPosition);

                if (tempPath != null && tempPath.Count > 0)
                {
                    path = tempPath;
                    animator.Play("Run");
                }
                else
                {
                    // Out-of-range coordinates throw here. The catch pauses the editor and leaves
                    // errorMessage empty.
                    try
                    {
                        // No message is shown when the target has no floor, is the player's own
                        // cell, or is a static obstacle.
                        if (tilemap.GetFloorGrid()[xOfTargetPosition, zOfTargetPosition] != null
                        && !(tilemap.GetPlayGrid()[xOfTargetPosition, zOfTargetPosition] is PlayerScript)
                        && !(tilemap.GetFloorGrid()[xOfTargetPosition, zOfTargetPosition] is StaticObstacleScript))
                        {
                            errorMessage = "Invalid Move - Unable to move to tile";
                        }
                    }
                    catch
                    {
                        Debug.Break();
                    }
                }
            }
            else
            {
                errorMessage = "Invalid Move - Object On Platform";
            }
        }
    }

    /// <summary>
    /// Controls the movement and animation when moving an obstacle
    /// </summary>
    /// <param name="initialBlockScript">BlockScript of initial tile</param>
    /// <param name="xClickedOn">x position of Obstacle to move</param>
    /// <param name="zClickedOn">z position of Obstacle to move</param>
    public void PushPullBlocks(BlockScript initialBlockScript, int xClickedOn, int zClickedOn)
    {
        int xDiff = initialBlockScript.xPositionInGrid - this.xPositionInGrid;
        int zDiff = initialBlockScript.zPositionInGrid - this.zPositionInGrid;

        // Clicking any tile of the clicked block's own group only plays the aim animation and
        // moves nothing.
        if (initialBlockScript.greaterBlockScript.blockScriptList.Contains(tilemap.GetFloorGrid()[xClickedOn, zClickedOn]))
        {
            animator.Play("ReverseAim");
        }
        else if (xDiff == 0 ^ zDiff == 0)
        {

            // Reached only when the block shares exactly one axis with the player. For example,
            // player (2,2) and block (2,5) give xDiff 0 and zDiff 3.
            int xDiffClickPosition = xClickedOn - initialBlockScript.xPositionInGrid;
            int zDiffClickPosition = zClickedOn - initialBlockScript.zPositionInGrid;

            // Direction follows the side of the block that was clicked, not the player's side.
            // With the player at x=1, the block at x=4 and a click at x=6, the click offset is 2,
            // so the block moves RIGHT, away from the player.
            if (xDiff != 0)
            {
                if (xDiffClickPosition < 0)
                {
                    animator.Play("Shoot");
                    initialBlockScript.greaterBlockScript.Movement((int)NewControlsScript.Direction.LEFT, gameObject.transform.position);
                }
                else if (xDiffClickPosition > 0)
                {
                    animator.Play("Shoot");
                    initialBlockScript.greaterBlockScript.Movement((int)NewControlsScript.Direction.RIGHT, gameObject.transform.position);
                }
                else
                {
                    animator.Play("ReverseAim");
                }
            }
            else
            {
                // Same rule on the z axis: a negative offset is BACKWARD and a positive one
                // FORWARD.
                if (zDiffClickPosition < 0)
                {
                    animator.Play("Shoot");
                    initialBlockScript.greaterBlockScript.Movement((int)NewControlsScript.Direction.BACKWARD, gameObject.transform.position);
                }
                else if (zDiffClickPosition > 0)
                {
                    animator.Play("Shoot");
                    initialBlockScript.greaterBlockScript.Movement((int)NewControlsScript.Direction.FORWARD, gameObject.transform.position);
                }
                else
                {
                    animator.Play("ReverseAim");
                }
            }
        }
        else
        {
            animator.Play("ReverseAim");
        }

        // Highlights are recomputed straight after the move is issued, from the player's unchanged
        // cell.
        IdentifyMoveableBlocks();
    }

    /// <summary>
    /// This will return the nearest obstacle in the given direction.
    /// </summary>
    /// <param name="switchCase">The direction in which to check from the player's current position</param>
    /// <returns>Returns the obstacle, or null if there is none</returns>
    public BlockScript GetNearestMoveableObstacle(int switchCase)
    {
        // RIGHT is +x, LEFT is -x and FORWARD is +z. Any other value scans -z.
        int xMul = 0;
        int zMul = 0;

        switch (switchCase)
        {
            case (int)NewControlsScript.Direction.RIGHT:
                xMul = 1;
                break;
            case (int)NewControlsScript.Direction.LEFT:
                xMul = -1;
                break;
            case (int)NewControlsScript.Direction.FORWARD:
                zMul = 1;
                break;
            default:
                zMul = -1;
                break;
        }

        // Scanning starts at offset 0, the player's own cell, which the PlayerScript test skips.
        // The first occupied cell is returned whatever its type; movability is not checked here.
        int i = 0;
        BlockScript initialBlockScript = null;

        while (tilemap.WithinRangeOfTileMapArray(xPositionInGrid + i * xMul, zPositionInGrid + i * zMul))
        {
            initialBlockScript = tilemap.GetPlayGrid()[xPositionInGrid + i * xMul, zPositionInGrid + i * zMul];

            if (initialBlockScript != null && !(initialBlockScript is PlayerScript))
            {
                return initialBlockScript;
            }

            i++;
        }

        return null;
    }

    /// <summary>
    /// This will return the bridges in the given direction.
    /// </summary>
    /// <param name="switchCase">The direction in which to check from the player's current position</param>
    /// <returns>Returns the bridges, nearest first</returns>
    public List<BlockScript> GetBridges(int switchCase)
    {
        // Unlike the obstacle scan this does not stop at the first hit. It collects every bridge
        // tile in the direction whose play cell is empty, nearest first, including tiles past
        // obstacles.
        List<BlockScript> list = new List<BlockScript>();

        int xMul = 0;
        int zMul = 0;

        switch (switchCase)
        {
            case (int)NewControlsScript.Direction.RIGHT:
                xMul = 1;
                break;
            case (int)NewControlsScript.Direction.LEFT:
                xMul = -1;
                break;
            case (int)NewControlsScript.Direction.FORWARD:
                zMul = 1;
                break;
            default:
                zMul = -1;
                break;
        }

        int i = 0;
        BlockScript playBlockScript = null;
        BlockScript floor = null;

        while (tilemap.WithinRangeOfTileMapArray(xPositionInGrid + i * xMul, zPositionInGrid + i * zMul))
        {
            floor = tilemap.GetFloorGrid()[xPositionInGrid + i * xMul, zPositionInGrid + i * zMul];
            playBlockScript = tilemap.GetPlayGrid()[xPositionInGrid + i * xMul, zPositionInGrid + i * zMul];

            if (floor is BridgeScript && playBlockScript == null)
            {
                list.Add(floor);
            }

            i++;
        }


        return list;
    }

    /// <summary>
    /// Return nearest blocks in all directions. If there is no obstacle/is impossible to move obstacle, return the nearest movable bridge
    /// </summary>
    /// <returns>List of every block scripts from the four directions of the player</returns>
    public List<BlockScript> GetAllRelevantBlockScriptsAtCurrentPosition()
    {
        List<BlockScript> allBlockScripts = new List<BlockScript>();

        // Directions 0 to 3 are passed as the direction values.
        for (int i = 0; i < 4; i++)
        {
            BlockScript initialBlockScript = GetNearestMoveableObstacle(i);
            List<BlockScript> bridges = GetBridges(i);

            // Unity's object-to-bool conversion is also false for destroyed objects.
            if (initialBlockScript)
            {
                // The obstacle's whole group is added without a movability check.
                foreach (BlockScript blockScript in initialBlockScript.greaterBlockScript.blockScriptList)
                {
                    allBlockScripts.Add(blockScript);
                }

                foreach (BlockScript bridge in bridges)
                {
                    // Squared distances avoid a square root, and only bridges strictly nearer than
                    // the obstacle count. An obstacle 3 cells away (9) keeps a bridge 2 away (4).
                    // A bridge at equal distance is dropped.
                    if (Mathf.Pow(initialBlockScript.xPositionInGrid - xPositionInGrid, 2) + Mathf.Pow(initialBlockScript.zPositionInGrid - zPositionInGrid, 2) >
                        Mathf.Pow(bridge.xPositionInGrid - xPositionInGrid, 2) + Mathf.Pow(bridge.zPositionInGrid - zPositionInGrid, 2))
                    {
                        foreach (BlockScript blockScript in bridge.greaterBlockScript.blockScriptList)
                        {
                            // The Contains check keeps a group from being added twice when several
                            // of its tiles lie in the scanned lines.
                            if (!allBlockScripts.Contains(blockScript) && blockScript.greaterBlockScript.CheckIfMovable())
                            {
                                allBlockScripts.Add(blockScript);
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (BlockScript bridge in bridges)
                {
                    foreach (BlockScript blockScript in bridge.greaterBlockScript.blockScriptList)
                    {
                        if (!allBlockScripts.Contains(blockScript) && blockScript.greaterBlockScript.CheckIfMovable())
                        {
                            allBlockScripts.Add(blockScript);
                        }
                    }
                }
            }
        }

        return allBlockScripts;
    }

    /// <summary>
    /// Identifies which objects can be moved at the moment. This will change the color of the movable object if highlighting is activated in the TileManager.
    /// </summary>
    private void IdentifyMoveableBlocks()
    {
        #region Reset Highlight For All Possible Moveable Blocks
        // Every moveable obstacle and bridge is un-highlighted grid-wide first, so blocks that
        // fell out of reach lose their highlight.
        BlockScript blockScript;
        BlockScript[,] playGrid = tilemap.GetPlayGrid();

        int rows = playGrid.GetLength(0);
        int columns = playGrid.GetLength(1);

        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < columns; j++)
            {
                blockScript = playGrid[i, j];
                if (blockScript != null && blockScript is MoveableObstacleScript)
                {
                    blockScript.IdentifyAsMoveable(false);
                }
            }
        }

        BlockScript floorScript;
        BlockScript[,] floorGrid = tilemap.GetFloorGrid();

        int rows2 = floorGrid.GetLength(0);
        int columns2 = floorGrid.GetLength(1);

        for (int i = 0; i < rows2; i++)
        {
            for (int j = 0; j < columns2; j++)
            {
                floorScript = floorGrid[i, j];
                if (floorScript != null && floorScript is BridgeScript)
                {
                    floorScript.IdentifyAsMoveable(false);
                }
            }
        }

        #endregion

        #region Highlight The Moveable Blocks

        List<BlockScript> allRelevantBlockScripts = GetAllRelevantBlockScriptsAtCurrentPosition();

        foreach (BlockScript relevantBlock in allRelevantBlockScripts)
        {
            relevantBlock.IdentifyAsMoveable(true);
        }

        #endregion
    }

    /// <summary>
    /// Begins recurrent calling of the player's movement
    /// </summary>
    void Update()
    {
        PlayerMovingToDestination();
    }

    /// <summary>
    /// This will control the actual movement of the character towards its destination. Furthermore, this will send information to TileManager once the character
    /// reaches its destination.
    /// </summary>
    void PlayerMovingToDestination()
    {
        // A null path means idle; a non-null empty path means the player has just arrived.
        if (path != null)
        {
            tilemap.isPlayerMoving = true;

            if (path.Count > 0)
            {
                // Only y comes from the transform. Grid indices map to world x and z as index -
                // 3.5, so index 0 gives -3.5 and index 7 gives 3.5.
                Vector3 targetPosition = path[path.Count - 1].transform.position;
                
                targetPosition.x = path[path.Count - 1].xPositionInGrid - 3.5f;

                // Goal tiles use a fixed height of 1.1. Other tiles keep the current y, so
                // ordinary steps never move vertically.
                if (tilemap.GetFloorGrid()[ path[path.Count - 1].xPositionInGrid, path[path.Count - 1].zPositionInGrid] is GoalTileScript)
                {
                    targetPosition.y = 1.1f;
                }
                else
                {
                    targetPosition.y = this.transform.position.y;
                }
               
                targetPosition.z = path[path.Count - 1].zPositionInGrid - 3.5f;

                RotateToPosition(targetPosition);

                // Within 0.1 units the player snaps to the target. At the default speed of 20 and
                // 60 frames per second, each frame moves about 0.33 units, and MoveTowards never
                // overshoots.
                if (Vector3.Distance(this.transform.position, targetPosition) > 0.1f)
                {
                    this.transform.position = Vector3.MoveTowards(this.transform.position, targetPosition, maxDistanceDelta * Time.deltaTime);
                }
                else
                {
                    // Deactivation and removal run while the grid coordinates still name the old
                    // cell. Activation and re-population run after they name the new one, so
                    // reordering these calls would act on the wrong cell.
                    this.transform.position = targetPosition;

                    DeactivateSwitchIfOnSwitch();
                    DeactivateActivatorIfOnActivator();

                    tilemap.RemoveFromPlayGrid(this);
                    xPositionInGrid = path[path.Count - 1].xPositionInGrid;
                    zPositionInGrid = path[path.Count - 1].zPositionInGrid;
                    ActivateSwitchIfOnSwitch();
                    ActivateActivatorIfOnActivator();
                    tilemap.PopulateInPlayGrid(this);

                    // At most one step completes per frame.
                    path.RemoveAt(path.Count - 1);
                }
            }
            else
            {
                // The player's current cell must have a floor tile, since its GameObject is read
                // for both goal component types.
                animator.Play("Stop");
                GoalTileScript goalTileScript = pathfindingScript.GetTilemap().GetFloorGrid()[xPositionInGrid, zPositionInGrid].gameObject.GetComponent<GoalTileScript>();
                if (goalTileScript != null)
                {
                    goalTileScript.PlayerOnGoalTile(animator, teleportAnimator);
                }

                CustomLevelGoalTile customGoalTileScript = pathfindingScript.GetTilemap().GetFloorGrid()[xPositionInGrid, zPositionInGrid].gameObject.GetComponent<CustomLevelGoalTile>();
                if (customGoalTileScript != null)
                {
                    customGoalTileScript.PlayerOnGoalTile(animator, teleportAnimator);
                }

                // The moving flag is cleared before highlights are recomputed. The path is reset
                // to null so the next frame is idle.
                tilemap.isPlayerMoving = false;
                IdentifyMoveableBlocks();

                path = null;
            }
        }
    }

    /// <summary>
    /// Rotates the player towards the position of the currently selected GridComponent.
    /// </summary>
    /// <param name="targetPosition">Position to face the front of the object towards</param>
    public void RotateToPosition(Vector3 targetPosition)
    {
        transform.LookAt(targetPosition);
        // LookAt would tilt toward targets at another height, such as the 1.1 used on goal tiles,
        // so only yaw is kept.
        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
    }
}
