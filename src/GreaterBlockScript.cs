/*
 * Groups several grid blocks into one unit that moves, shows arrows and animates as a whole.
 * UpdateVariables lays the member blocks out from one origin cell, and the axis queries read those
 * member positions. Movement starts a coroutine that steps the group one tile at a time until a
 * block refuses, the map edge is reached or a laser rule rejects the move. Each step removes the
 * blocks from the tilemap grids, shifts the origin and repopulates them, rolling back to the start
 * if a laser check fails. A surviving move slides the transform to the last accepted cell with
 * tilt, sound and effects. The tilemap's isObstacleOrBridgeMoving flag is held for the whole
 * coroutine, which blocks new moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GreaterBlockScript : MonoBehaviour
{
    /// <summary>
    /// Footprint of the group in tiles; xLength * zLength must equal blockScriptList.Count or
    /// UpdateVariables refuses to place the blocks.
    /// </summary>
    [Range(1, 8)]
    public int xLength = 1;
    [Range(1, 8)]
    public int zLength = 1;
    /// <summary>
    /// Grid cell of the origin block, index 0 of blockScriptList; all members share
    /// yPositionInGrid, and their x and z are derived from the origin.
    /// </summary>
    public int xPositionInGrid, yPositionInGrid, zPositionInGrid;
    [SerializeField]
    private float maxDistanceDelta = 20.0f;
    /// <summary>
    /// Member order is row-major with x varying fastest, e.g. for xLength 2, index 3 sits one tile
    /// right of and one tile above the origin.
    /// </summary>
    public List<BlockScript> blockScriptList;
    /// <summary>
    /// Switched off and back on at each accepted move so its children start again.
    /// </summary>
    public GameObject specialEffectGroup;

    private Vector3 initialLeftArrowEulerAngles;
    private Vector3 initialRightArrowEulerAngles;
    private Vector3 initialUpArrowEulerAngles;
    private Vector3 initialDownArrowEulerAngles;
    /// <summary>
    /// World rotation of the arrow canvas before any tilt; it is a descendant of this object, so
    /// tilting turns it until MakeAllArrowsStraight restores this value.
    /// </summary>
    private Vector3 initialArrowsUIEulerAngles;

    private GameObject tileMapGameObject;
    /// <summary>
    /// Shared with other movers through its isObstacleOrBridgeMoving and isPlayerMoving flags; it
    /// stays null if no object named "Tilemap" exists.
    /// </summary>
    private Tilemap tilemap;

    private GameObject leftArrow;
    private GameObject rightArrow;
    private GameObject downArrow;
    private GameObject upArrow;

    private Animator leftArrowAnimator;
    private Animator rightArrowAnimator;
    private Animator downArrowAnimator;
    private Animator upArrowAnimator;

    private RectTransform arrowsUI;

    private AudioClip push;
    private AudioClip pull;

    /// <summary>
    /// Keeps the push or pull sound to one play per slide; cleared when the slide ends.
    /// </summary>
    private bool isPlayingSfx;

    private ErrorMessageScript ems;
    private ScoreScript scoreScript;

    private void Start()
    {
        // Only obstacle and bridge groups get arrow UI; for other groups the arrow fields stay
        // null. The hiding and blinking methods check them before use; showing does not.
        if((blockScriptList[0] != null && blockScriptList[0] is MoveableObstacleScript) || blockScriptList[0] is BridgeScript)
        {
            // FindChildByRecursive searches below this transform, so the arrow canvas and the four
            // arrows must be descendants with these exact names.
            arrowsUI = transform.FindChildByRecursive("ArrowCanvas") as RectTransform;
            leftArrow = transform.FindChildByRecursive("LeftArrowUI").gameObject;
            rightArrow = transform.FindChildByRecursive("RightArrowUI").gameObject;
            downArrow = transform.FindChildByRecursive("DownArrowUI").gameObject;
            upArrow = transform.FindChildByRecursive("UpArrowUI").gameObject;

            leftArrowAnimator = leftArrow.GetComponent<Animator>();
            rightArrowAnimator = rightArrow.GetComponent<Animator>();
            downArrowAnimator = downArrow.GetComponent<Animator>();
            upArrowAnimator = upArrow.GetComponent<Animator>();

            // Arrows start hidden; MakeArrowsAppear turns them on per direction.
            leftArrow.SetActive(false);
            rightArrow.SetActive(false);
            downArrow.SetActive(false);
            upArrow.SetActive(false);

            // Captured in world space, so the value reflects the canvas before TiltModel has run.
            initialArrowsUIEulerAngles = arrowsUI.transform.eulerAngles;
        }

        // Looked up by object name; the score object must exist for IncreaseMovesTaken after a
        // move, while a missing ErrorMessageScript only changes how refusals are reported.
        scoreScript = GameObject.Find("LevelMusicAndScore").GetComponent<ScoreScript>();
        ems = FindObjectOfType<ErrorMessageScript>();
        push = Resources.Load<AudioClip>("Audio/SFX - Push");
        pull = Resources.Load<AudioClip>("Audio/SFX - Pull");
        tileMapGameObject = GameObject.Find("Tilemap");
        if (tileMapGameObject != null)
        {
            tilemap = tileMapGameObject.GetComponent<Tilemap>();
        }
    }

    /// <summary>
    /// These return null for groups that are neither obstacles nor bridges, since Start assigns the
    /// arrows only for those.
    /// </summary>
    public GameObject TheLeftArrow() { return leftArrow; }
    public GameObject TheRightArrow() { return rightArrow; }
    public GameObject TheDownArrow() { return downArrow; }
    public GameObject TheUpArrow() { return upArrow; }

    /// <summary>
    /// Passed as the OnComplete callback of the un-tilt tweens so the arrows end upright; it does
    /// nothing when arrowsUI was never assigned.
    /// </summary>
    public void MakeAllArrowsStraight()
    {
        if(arrowsUI)
        {
            arrowsUI.transform.eulerAngles = initialArrowsUIEulerAngles;
        }
    }

    /// <summary>
    /// Only arrows that are currently active change: the one matching the direction plays
    /// "Blinking" and the rest "NotBlinking", e.g. (-1, 0) blinks left while right, up and down
    /// stop; a direction of 0 stops both arrows on that axis.
    /// </summary>
    public void MakeArrowsBlink(int xDirection, int zDirection)
    {
        if(leftArrow && leftArrow.activeSelf)
        {
            if(xDirection == -1)
            {
                leftArrowAnimator.Play("Blinking");
            }
            else
            {
                leftArrowAnimator.Play("NotBlinking");
            }
        }

        if(rightArrow && rightArrow.activeSelf)
        {
            if(xDirection == 1)
            {
                rightArrowAnimator.Play("Blinking");
            }
            else
            {
                rightArrowAnimator.Play("NotBlinking");
            }
        }

        if (downArrow && downArrow.activeSelf)
        {
            if (zDirection == -1)
            {
                downArrowAnimator.Play("Blinking");
            }
            else
            {
                downArrowAnimator.Play("NotBlinking");
            }
        }

        if (upArrow && upArrow.activeSelf)
        {
            if (zDirection == 1)
            {
                upArrowAnimator.Play("Blinking");
            }
            else
            {
                upArrowAnimator.Play("NotBlinking");
            }
        }
    }

    /// <summary>
    /// Rounds with Mathf.RoundToInt before delegating, e.g. (0.6, -0.4) becomes (1, 0) and blinks
    /// only the right arrow.
    /// </summary>
    public void MakeArrowsBlink(float xDirection, float zDirection)
    {
        MakeArrowsBlink(Mathf.RoundToInt(xDirection), Mathf.RoundToInt(zDirection));
    }

    public void TiltModel(int xDirection, int zDirection)
    {
        TiltModel((float)xDirection, (float)zDirection);
    }

    /// <summary>
    /// Multi-block groups tilt their first child model and single blocks tilt themselves; e.g.
    /// xDirection 1 gives euler angles (0, 0, -10), and zDirection 1 gives (10, 0, 0). Bridges and
    /// multi-block groups tilt 10 degrees and rise to local y 0.2 through a zero-duration tween;
    /// other single blocks tilt 20 degrees without rising.
    /// </summary>
    public void TiltModel(float xDirection, float zDirection)
    {
        if (blockScriptList.Count > 1)
        {
            Transform child = transform.GetChild(0);
            child.eulerAngles = new Vector3(zDirection * 10.0f, 0.0f, xDirection * -10.0f);
            child.DOLocalMoveY(0.2f, 0.0f);
        }
        else
        {
            if(blockScriptList[0] is BridgeScript)
            {
                transform.eulerAngles = new Vector3(zDirection * 10.0f, 0.0f, xDirection * -10.0f);
                transform.DOLocalMoveY(0.2f, 0.0f);
            }
            else
            {
                transform.eulerAngles = new Vector3(zDirection * 20.0f, 0.0f, xDirection * -20.0f);
            }
        }
    }

    /// <summary>
    /// Undoes TiltModel on the same transform by choosing the same branch, so both methods must
    /// keep matching conditions. Rotation returns to zero with an OutBounce ease, the lift drops
    /// with the default ease, and the arrows are straightened when the rotation tween completes.
    /// </summary>
    public void ReturnToNormalRotationAndPosition(float time)
    {
        TweenParams tweenParams = new TweenParams().SetEase(Ease.OutBounce);
        if (blockScriptList.Count > 1)
        {
            Transform child = transform.GetChild(0);
            child.DOLocalMoveY(0.0f, time);
            child.DORotate(Vector3.zero, time).SetAs(tweenParams).OnComplete(MakeAllArrowsStraight);
        }
        else
        {
            if (blockScriptList[0] is BridgeScript)
            {
                transform.DOLocalMoveY(0.0f, time);
                transform.DORotate(Vector3.zero, time).SetAs(tweenParams).OnComplete(MakeAllArrowsStraight);
            }
            else
            {
                transform.DORotate(Vector3.zero, time).SetAs(tweenParams).OnComplete(MakeAllArrowsStraight);
            }
        }
    }

    /// <summary>
    /// With show true, each of the four directions is tested: an arrow turns on only if every
    /// member can enter the next tile that way and the player shares a row (for left and right) or
    /// a column (for up and down) with some member. Arrows already on are not switched off here;
    /// show false hides them all.
    /// </summary>
    public void MakeArrowsAppear(bool show, int xPositionInGridOfPlayer, int zPositionInGridOfPlayer)
    {
        if(show)
        {
            for (int i = 0; i < 4; i++)
            {
                int x = 0;
                int z = 0;
                GameObject arrow = null;
                bool isAlignedWithPlayer = false;
                // i 1 is right (+x), 2 is left (-x), 3 is up (+z) and 0 falls to the default case,
                // down (-z); this is the same mapping Movement uses for switchCase.
                switch (i)
                {
                    case 1:
                        x = 1;
                        arrow = rightArrow;
                        isAlignedWithPlayer = ContainszPositionInGrid(zPositionInGridOfPlayer);
                        break;
                    case 2:
                        x = -1;
                        arrow = leftArrow;
                        isAlignedWithPlayer = ContainszPositionInGrid(zPositionInGridOfPlayer);
                        break;
                    case 3:
                        z = 1;
                        arrow = upArrow;
                        isAlignedWithPlayer = ContainsxPositionInGrid(xPositionInGridOfPlayer);
                        break;
                    default:
                        z = -1;
                        arrow = downArrow;
                        isAlignedWithPlayer = ContainsxPositionInGrid(xPositionInGridOfPlayer);
                        break;
                }

                bool isBlocked = false;

                // Stops at the first member that cannot enter in that direction; an empty list
                // leaves isBlocked false.
                foreach(BlockScript bs in blockScriptList)
                {
                    isBlocked = !bs.canEnterTile(x, z);
                    if(isBlocked)
                    {
                        break;
                    }
                }

                if (!isBlocked && isAlignedWithPlayer)
                {
                    arrow.SetActive(true);
                }
            }
        }
        else
        {
            // Each arrow is null-checked, so groups without arrows can be asked to hide.
            if (leftArrow && leftArrow.activeSelf)
            {
                leftArrow.SetActive(false);
            }

            if (rightArrow && rightArrow.activeSelf)
            {
                rightArrow.SetActive(false);
            }

            if (downArrow && downArrow.activeSelf)
            {
                downArrow.SetActive(false);
            }
            
            if(upArrow && upArrow.activeSelf)
            {
                upArrow.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets the origin, then places member i at (x + i % xLength, z + i / xLength), e.g. xLength 3
    /// and origin (4, 1) put index 4 at (5, 2). On a count mismatch it logs an error and leaves the
    /// members unplaced, though the origin fields are already updated.
    /// </summary>
    public void UpdateVariables(int XPositionInGrid, int YPositionInGrid, int ZPositionInGrid)
    {
        this.xPositionInGrid = XPositionInGrid;
        this.yPositionInGrid = YPositionInGrid;
        this.zPositionInGrid = ZPositionInGrid;

        int numberOfBlocks = xLength * zLength;
        if( numberOfBlocks != blockScriptList.Count)
        {
            Debug.LogError("Block number does not match. Please check.");
        }
        else
        {
            for (int i = 0; i < blockScriptList.Count; i++)
            {
                int x = xPositionInGrid + (i % xLength);
                int z = zPositionInGrid + (i / xLength);
                blockScriptList[i].UpdateVariables(x, yPositionInGrid, z);
                // Back-reference so each member can reach its group.
                blockScriptList[i].greaterBlockScript = this;
            }
        }
    }

    /// <summary>
    /// True when both the player's and the finger's x match some member's x, or both z values match
    /// some member's z; they need not hit the same member, e.g. a group spanning x 2 to 3 with the
    /// player at x 2 and the finger at x 3 returns true.
    /// </summary>
    public bool PlayerAndFingerOnSameAxis(int xPositionOfPlayer, int zPositionOfPlayer, int xPositionOfFinger, int zPositionOfFinger)
    {
        bool playerXIsOnGreaterBlock,
            playerZIsOnGreaterBlock,
            fingerXIsOnGreaterBlock,
            fingerZIsOnGreaterBlock;

        playerXIsOnGreaterBlock = ContainsxPositionInGrid(xPositionOfPlayer);
        playerZIsOnGreaterBlock = ContainszPositionInGrid(zPositionOfPlayer);
        fingerXIsOnGreaterBlock = ContainsxPositionInGrid(xPositionOfFinger);
        fingerZIsOnGreaterBlock = ContainszPositionInGrid(zPositionOfFinger);

        if( (playerXIsOnGreaterBlock && fingerXIsOnGreaterBlock) || (playerZIsOnGreaterBlock && fingerZIsOnGreaterBlock))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Linear scan of member x values; an empty list returns false.
    /// </summary>
    public bool ContainsxPositionInGrid(int xPositionInGridOfPlayer)
    {
        foreach(BlockScript bs in blockScriptList)
        {
            if(bs.xPositionInGrid == xPositionInGridOfPlayer)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first member in list order that shares either x or z with bs, or null if none
    /// does.
    /// </summary>
    public BlockScript BlockScriptOnSameAxis(BlockScript bs)
    {
        foreach(BlockScript block in blockScriptList)
        {
            if(block.xPositionInGrid == bs.xPositionInGrid || block.zPositionInGrid == bs.zPositionInGrid)
            {
                return block;
            }
        }
        return null;
    }

    /// <summary>
    /// Same search as the other overload, taking raw coordinates.
    /// </summary>
    public BlockScript BlockScriptOnSameAxis(int xPositionInGridOfPlayer, int zPositionInGridOfPlayer)
    {
        foreach (BlockScript block in blockScriptList)
        {
            if (block.xPositionInGrid == xPositionInGridOfPlayer || block.zPositionInGrid == zPositionInGridOfPlayer)
            {
                return block;
            }
        }
        return null;
    }

    public bool ContainszPositionInGrid(int zPositionInGridOfPlayer)
    {
        foreach (BlockScript bs in blockScriptList)
        {
            if (bs.zPositionInGrid == zPositionInGridOfPlayer)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares each member to bs with ==, so only that same block instance matches.
    /// </summary>
    public bool ContainsBlockScript(BlockScript bs)
    {
        foreach(BlockScript block in blockScriptList)
        {
            if(block == bs)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only if every member reports movable; an empty list returns true.
    /// </summary>
    public bool CheckIfMovable()
    {
        foreach(BlockScript bs in blockScriptList)
        {
            if (!bs.CheckIfMovable())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// On refusal errorMentioned holds the first refusing member's message; on success it holds
    /// whatever the last member wrote, and an empty list leaves it empty.
    /// </summary>
    public bool CheckIfMovable(out string errorMentioned)
    {
        errorMentioned = string.Empty;
        foreach (BlockScript bs in blockScriptList)
        {
            if (!bs.CheckIfMovable(out errorMentioned))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Entry point for a move: switchCase 1 is +x, 2 is -x, 3 is +z and any other value is -z, and
    /// playerPosition is a world position used to tell a push from a pull. The request is dropped
    /// while any obstacle, bridge or the player is moving.
    /// </summary>
    public void Movement(int switchCase, Vector3 playerPosition)
    {
        if (!tilemap.isObstacleOrBridgeMoving && !tilemap.isPlayerMoving)
        {
            StartCoroutine(MoveGreaterBlock(switchCase, playerPosition));
        }
    }

    /// <summary>
    /// Runs the whole move: tile-by-tile grid stepping with laser checks first, then one slide
    /// animation to the last accepted cell, then restoring lasers and platforms.
    /// </summary>
    private IEnumerator MoveGreaterBlock(int switchCase, Vector3 playerPosition)
    {
        string errorMentioned = string.Empty;
        List<ActivatorScript> activatorScriptsActivated = new List<ActivatorScript>();
        // Laser objects are found once per move and reused for every step and every rollback.
        LaserSwitchScript[] laserSwitchScripts = FindObjectsOfType<LaserSwitchScript>();
        LaserScript[] laserScripts = FindObjectsOfType<LaserScript>();

        //Reset all lasers just in case
        foreach (LaserScript laserScript in laserScripts)
        {
            // Beams are withdrawn and their lines hidden for the duration of the move; both are
            // restored after the step loop.
            laserScript.SpreadLaser(laserScript.xPositionInGrid, laserScript.zPositionInGrid, laserScript.GetRotation(), false);
            laserScript.TurnLineRendererInvisible();
        }

        // Set before the first yield so any Movement call from this frame on is refused.
        tilemap.isObstacleOrBridgeMoving = true;
        yield return null;

        int xDirection = 0;
        int zDirection = 0;

        switch (switchCase)
        {
            case 1:
                xDirection = 1;
                break;
            case 2:
                xDirection = -1;
                break;
            case 3:
                zDirection = 1;
                break;
            default:
                zDirection = -1;
                break;
        }

        // Stays zero unless a step is accepted; it is read only when moveAtLeastOnce is true.
        Vector3 lastKnownPosition = Vector3.zero;
        bool isMovingAwayFromPlayer = false;
        float lastKnownDistance = Vector3.Distance(playerPosition, transform.position);

        bool moveAtLeastOnce = false;
        // The starting origin, kept so a laser rejection can undo every step of this move, not
        // just the last one.
        int originalXPosition = xPositionInGrid;
        int originalZPosition = zPositionInGrid;

        // Only the origin's next cell is checked against the map bounds; the members' own entry
        // checks run inside the loop.
        while (tilemap.WithinRangeOfTileMapArray(xPositionInGrid + xDirection, zPositionInGrid + zDirection))
        {
            bool isBlocked = false;
            foreach (BlockScript bs in blockScriptList)
            {
                // The refusing member's message is kept and shown later only if no step was
                // accepted.
                isBlocked = !bs.canEnterTile(xDirection, zDirection, out errorMentioned);
                if (isBlocked)
                {
                    break;
                }
            }

            if (!isBlocked)
            {
                //Deactivate all lasers
                foreach (LaserScript laserScript in laserScripts)
                {
                    // Beams are withdrawn before the blocks leave their cells, then each laser
                    // switch re-reads how many beams reach its floor cell.
                    laserScript.SpreadLaser(laserScript.xPositionInGrid, laserScript.zPositionInGrid, laserScript.GetRotation(), false);
                }
                foreach (LaserSwitchScript laserSwitchScript in laserSwitchScripts)
                {
                    laserSwitchScript.TriggerPlatform(tilemap.GetFloorGrid()[laserSwitchScript.xPositionInGrid, laserSwitchScript.zPositionInGrid].lasers.Count > 0);
                }

                foreach (BlockScript bs in blockScriptList)
                {
                    // yPositionInGrid 0 means the group sits in the floor grid, which has no
                    // switch or activator handling; play-grid groups release any switch or
                    // activator before leaving.
                    if (yPositionInGrid == 0)
                    {
                        tilemap.RemoveFromFloorGrid(bs);
                    }
                    else
                    {
                        tilemap.RemoveFromPlayGrid(bs);
                        bs.DeactivateSwitchIfOnSwitch();
                        bs.DeactivateActivatorIfOnActivator();
                    }
                }
                // Commits the step: the origin moves one tile, members are re-laid out, then
                // written back into the matching grid.
                UpdateVariables(xPositionInGrid + xDirection, yPositionInGrid, zPositionInGrid + zDirection);
                foreach (BlockScript bs in blockScriptList)
                {
                    if (yPositionInGrid == 0) { tilemap.PopulateInFloorGrid(bs); }
                    else { tilemap.PopulateInPlayGrid(bs); }
                }

                Vector3 currentPosition = Vector3.zero;
                // Grid index to world position, e.g. grid x 5 gives world x 1.5; y keeps the
                // current height.
                currentPosition.x = xPositionInGrid - 3.5f;
                currentPosition.y = transform.position.y;
                currentPosition.z = zPositionInGrid - 3.5f;

                if (tilemap.GetFloorGrid()[xPositionInGrid, zPositionInGrid] is ActivatorScript)
                {
                    ActivatorScript activatorScript = tilemap.GetFloorGrid()[xPositionInGrid, zPositionInGrid] as ActivatorScript;
                    activatorScriptsActivated.Add(activatorScript);
                }

                bool invalidMove = false;

                //CHECK IF LASER WILL HIT THE PLAYER
                foreach (LaserScript laserScript in laserScripts)
                {
                    // Beams are traced with the group already in its new cells, so a move that
                    // would open a line onto the player is caught before any animation.
                    BlockScript bs = laserScript.DetectObjectHit(laserScript.xPositionInGrid, laserScript.zPositionInGrid, laserScript.GetRotation());
                    if (bs is PlayerScript)
                    {
                        foreach (BlockScript block in blockScriptList)
                        {
                            if (yPositionInGrid == 0) { tilemap.RemoveFromFloorGrid(block); }
                            else { tilemap.RemoveFromPlayGrid(block); }
                        }

                        foreach (LaserScript ls in laserScripts)
                        {
                            ls.SpreadLaser(ls.xPositionInGrid, ls.zPositionInGrid, ls.GetRotation(), false);
                        }
                        foreach (LaserSwitchScript laserSwitchScript in laserSwitchScripts)
                        {
                            laserSwitchScript.TriggerPlatform(tilemap.GetFloorGrid()[laserSwitchScript.xPositionInGrid, laserSwitchScript.zPositionInGrid].lasers.Count > 0);
                        }

                        // Rollback: members are lifted out, beams withdrawn, the origin reset to
                        // where the move began, members repopulated with switches and activators
                        // re-pressed, then beams and switches refreshed. moveAtLeastOnce is
                        // cleared, so earlier accepted steps are discarded too and no move is
                        // counted.
                        UpdateVariables(originalXPosition, yPositionInGrid, originalZPosition);
                        errorMentioned = "Invalid Move - Laser will hit player";
                        moveAtLeastOnce = false;

                        foreach (BlockScript block in blockScriptList)
                        {
                            if (yPositionInGrid == 0)
                            {
                                tilemap.PopulateInFloorGrid(block);
                            }
                            else
                            {
                                tilemap.PopulateInPlayGrid(block);
                                block.ActivateSwitchIfOnSwitch();
                                block.ActivateActivatorIfOnActivator();
                            }
                        }

                        foreach (LaserScript ls in laserScripts)
                        {
                            ls.SpreadLaser(ls.xPositionInGrid, ls.zPositionInGrid, ls.GetRotation(), true);
                        }
                        foreach (LaserSwitchScript laserSwitchScript in laserSwitchScripts)
                        {
                            laserSwitchScript.TriggerPlatform(tilemap.GetFloorGrid()[laserSwitchScript.xPositionInGrid, laserSwitchScript.zPositionInGrid].lasers.Count > 0);
                        }
                        invalidMove = true;
                        break;
                    }
                    else if(laserScript.laserSwitchScript!= null)
                    {
                        // Second rejection rule: the beam hits something other than its own switch
                        // while the switch's synced platform cell in the play grid is occupied; it
                        // rolls back the same way.
                        if(laserScript.laserSwitchScript != bs 
                            && tilemap.GetPlayGrid()[laserScript.laserSwitchScript.syncedPlatform.xPositionInGrid, laserScript.laserSwitchScript.syncedPlatform.zPositionInGrid] != null)
                        {
                            foreach (BlockScript block in blockScriptList)
                            {
                                if (yPositionInGrid == 0) { tilemap.RemoveFromFloorGrid(block); }
                                else { tilemap.RemoveFromPlayGrid(block); }
                            }

                            foreach (LaserScript ls in laserScripts)
                            {
                                ls.SpreadLaser(ls.xPositionInGrid, ls.zPositionInGrid, ls.GetRotation(), false);
                            }
                            foreach (LaserSwitchScript laserSwitchScript in laserSwitchScripts)
                            {
                                laserSwitchScript.TriggerPlatform(tilemap.GetFloorGrid()[laserSwitchScript.xPositionInGrid, laserSwitchScript.zPositionInGrid].lasers.Count > 0);
                            }

                            UpdateVariables(originalXPosition, yPositionInGrid, originalZPosition);
                            errorMentioned = "Invalid move - Something on laser platform";
                            moveAtLeastOnce = false;

                            foreach (BlockScript block in blockScriptList)
                            {
                                if (yPositionInGrid == 0)
                                {
                                    tilemap.PopulateInFloorGrid(block);
                                }
                                else
                                {
                                    tilemap.PopulateInPlayGrid(block);
                                    block.ActivateActivatorIfOnActivator();
                                    block.ActivateSwitchIfOnSwitch();
                                }
                            }

                            foreach (LaserScript ls in laserScripts)
                            {
                                ls.SpreadLaser(ls.xPositionInGrid, ls.zPositionInGrid, ls.GetRotation(), true);
                            }
                            foreach (LaserSwitchScript laserSwitchScript in laserSwitchScripts)
                            {
                                laserSwitchScript.TriggerPlatform(tilemap.GetFloorGrid()[laserSwitchScript.xPositionInGrid, laserSwitchScript.zPositionInGrid].lasers.Count > 0);
                            }
                            invalidMove = true;
                            break;
                        }
                    }
                }

                // A rejection ends stepping; errorMentioned is set, so the message is shown below.
                if (invalidMove)
                {
                    break;
                }

                //Reactivate all lasers
                foreach (LaserScript laserScript in laserScripts)
                {
                    // Beams are restored for the accepted step so the next step's checks see the
                    // current layout.
                    laserScript.SpreadLaser(laserScript.xPositionInGrid, laserScript.zPositionInGrid, laserScript.GetRotation(), true);
                }
                foreach (LaserSwitchScript laserSwitchScript in laserSwitchScripts)
                {
                    laserSwitchScript.TriggerPlatform(tilemap.GetFloorGrid()[laserSwitchScript.xPositionInGrid, laserSwitchScript.zPositionInGrid].lasers.Count > 0);
                }

                // The slide target is the world position of the last accepted step.
                lastKnownPosition = currentPosition;
                //Check if moving away or towards player      
                float currentDistance = Vector3.Distance(playerPosition, lastKnownPosition);
                // lastKnownDistance starts at the block's distance before the move; each step compares
                // with the step before.
                isMovingAwayFromPlayer = (lastKnownDistance < currentDistance) ? true : false;
                lastKnownDistance = currentDistance;
                moveAtLeastOnce = true;
            }
            else
            {
                break;
            }
        }

        // The slide, score and switch activation run only if at least one step survived.
        if (moveAtLeastOnce)
        {
            scoreScript.IncreaseMovesTaken();
            // A push Lerps at a fixed factor from the start; a pull starts at 0 and gains 1 per
            // frame. At 60 fps a push covers about 20 * 0.0167 = 0.33 of the remaining distance
            // per frame, while a pull covers about 0.52 after 30 frames.
            float speed = isMovingAwayFromPlayer ? maxDistanceDelta : 0.0f;

            TiltModel(xDirection, zDirection);

            if (specialEffectGroup != null)
            {
                if(specialEffectGroup.activeSelf)
                {
                    specialEffectGroup.SetActive(false);
                }
                // Off then on so the effects restart even if they were still active from the last
                // move.
                specialEffectGroup.SetActive(true);
            }

            // Lerp never lands exactly, so the loop stops within 0.1 units and snaps to the target
            // afterwards.
            while (Vector3.Distance(lastKnownPosition, transform.position) > 0.1f)
            {
                if (!isMovingAwayFromPlayer)
                {
                    speed += 1; 
                    // The push or pull clip is chosen by the last step's distance comparison and
                    // played only once per slide.
                    if (!isPlayingSfx)
                    {
                        isPlayingSfx = true;
                        MundoSound.Play(pull);
                    }
                }
                else
                {
                    if (!isPlayingSfx)
                    {
                        isPlayingSfx = true;
                        MundoSound.Play(push);
                    }
                }
                transform.position = Vector3.Lerp(transform.position, lastKnownPosition, speed * Time.deltaTime);
                yield return null;
            }

            transform.position = lastKnownPosition;
            isPlayingSfx = false;

            //Activate the switch after the sync tweens are finished
            foreach (BlockScript bs in blockScriptList)
            {
                if (yPositionInGrid == 0)
                {
                    //Nothing should happen to floor
                    //No need to activate switch or deactivate anything
                }
                else
                {
                    // Each play-grid member waits 0.2 s before pressing its activator and switch,
                    // so a four-member group spends 0.8 s here while the moving flag is still set.
                    yield return new WaitForSeconds(0.2f);
                    bs.ActivateActivatorIfOnActivator();
                    bs.ActivateSwitchIfOnSwitch();
                }
            }
            // The tilt is undone only after all the activations.
            ReturnToNormalRotationAndPosition(0.5f);
        }
        else 
        {
            // Reached when no step survived; a map edge on the first step leaves the message
            // empty, so nothing is shown. Without an ErrorMessageScript, Debug.Break pauses the
            // editor.
            if (errorMentioned != string.Empty)
            {
                if(ems != null)
                {
                    ems.PrintErrorMessage(errorMentioned);
                }
                else
                {
                    Debug.Break();
                }
            }
        }

        //reactivate the beams (also after a refused first step) and their link lines
        foreach (LaserScript laserScript in laserScripts)
        {
            laserScript.SpreadLaser(laserScript.xPositionInGrid, laserScript.zPositionInGrid, laserScript.GetRotation(), true);
            laserScript.TurnLineRendererVisible();
        }

        //reactivate all platforms
        foreach (LaserSwitchScript laserSwitchScript in laserSwitchScripts)
        {
            // Every switch's synced platform is told to move, whether or not its state changed in
            // this move.
            laserSwitchScript.syncedPlatform.MovePlatform();
        }

        // Cleared last, after lasers and platforms are restored, which lets Movement accept the
        // next request.
        tilemap.isObstacleOrBridgeMoving = false;
    }
}
