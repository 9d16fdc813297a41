/*
 * Provides the base behaviour for grid blocks. On Start it gathers its halo particle systems and
 * sparks child, finds the scene object named Tilemap, and registers itself in the floor grid (y 0)
 * or the play grid (y 1). The x and z grid positions then index both grids, which the movement
 * checks read to inspect the tile beneath or beside the block. Subclasses set canStandOn and
 * canMove before calling base Start and override the movability, entry and highlight checks. The
 * switch and activator helpers let a block press or release whatever floor tile lies under it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrivaRix.Utilities;
using UnityEngine;
using ByTheTale.StateMachine;

public class BlockScript : MonoBehaviour
{
    public int xLength, yLength;

    public int xPositionInGrid, yPositionInGrid, zPositionInGrid;
    [HideInInspector]
    public BlockScript cameFrom;
    [HideInInspector]
    public int gScore, fScore;
    public List<LaserScript> lasers = new List<LaserScript>();
    GameObject tileMapGameObject;
    protected Tilemap tilemap;
    [HideInInspector]
    public GreaterBlockScript greaterBlockScript;
    Mesh mesh;

    [SerializeField]
    float shearSpeed = 10f;

    public ColourApplicator colourApplicator;
    ParticleSystem ps;
    Transform sparks;
    List<ParticleSystem> psList = new List<ParticleSystem>();
    /// <summary>
    /// Both colours stay clear until Start finds at least one halo. IdentifyAsMoveable then swaps
    /// the halos' start colour between them.
    /// </summary>
    Color originalColor = Color.clear;
    Color moveableColor = Color.clear;
    public bool canStandOn { get; protected set; }
    public bool canMove { get; protected set; }

    /// <summary>
    /// Resets the layer each time the object is enabled. Because OnEnable runs before Start,
    /// subclasses such as BridgeScript can still set their own layer in Start.
    /// </summary>
    protected virtual void OnEnable()
    {
        this.gameObject.layer = LayerMask.NameToLayer("Default");
    }
    // Start is called before the first frame update
    protected virtual void Start()
    {
        sparks = transform.FindChildByRecursive("sparks");
        if (sparks != null)
            sparks.gameObject.SetActive(false);

        List<Transform> allPs = transform.FindChildrenByRecursive("Halo");
        if (allPs.Count > 0)
        {
            foreach (var halo in allPs)
            {
                psList.Add(halo.GetComponent<ParticleSystem>());
            }
        }
        // The normal colour is copied from the first halo only. Both alphas are forced low (0.04
        // normal, 0.07 moveable).
        if (psList.Count > 0)
        {
            Color mC = Color.magenta;
            mC.a = 0.07f;
            moveableColor = mC;
            originalColor = psList[0].main.startColor.color;
            originalColor.a = 0.04f;
        }


        MeshFilter meshFilter = this.GetComponent<MeshFilter>();
        if (meshFilter != null)
            mesh = meshFilter.mesh;


        // Without a GameObject named Tilemap, the block never registers in a grid. tilemap then
        // stays null until an Underneath lookup fetches it.
        tileMapGameObject = GameObject.Find("Tilemap");

        if (tileMapGameObject != null)
        {
            tilemap = tileMapGameObject.GetComponent<Tilemap>();
            this.PopulateInGrid();
        }
    }

    /// <summary>
    /// Only y 0 and y 1 are handled. Any other value logs an error with this object highlighted and
    /// leaves the block out of both grids.
    /// </summary>
    public void PopulateInGrid()
    {
        if (this.yPositionInGrid == 0)
        {
            tilemap.PopulateInFloorGrid(this);
        }
        else if (this.yPositionInGrid == 1)
        {
            tilemap.PopulateInPlayGrid(this);
        }
        else
            Debug.LogError("Something went wrong with setting the level. yPositionInGrid is " + yPositionInGrid, this.gameObject);
    }
    public void UpdateVariables(int XPositionInGrid, int YPositionInGrid, int ZPositionInGrid)
    {
        this.xPositionInGrid = XPositionInGrid;
        this.yPositionInGrid = YPositionInGrid;
        this.zPositionInGrid = ZPositionInGrid;
    }

    /// <summary>
    /// Presses the switch in the floor grid cell at this block's x and z, if there is one.
    /// DeactivateSwitchIfOnSwitch releases it the same way.
    /// </summary>
    public void ActivateSwitchIfOnSwitch()
    {
        SwitchScript switchScript;

        switchScript = SwitchScriptUnderneath();

        if (switchScript)
            switchScript.TriggerPlatform(true);
    }

    public void DeactivateSwitchIfOnSwitch()
    {
        SwitchScript switchScript;

        switchScript = SwitchScriptUnderneath();

        if (switchScript)
            switchScript.TriggerPlatform(false);
    }

    /// <summary>
    /// Follows the same pattern for activators. Activate makes the linked fabricator create a
    /// block, while Deactivate only resets the activator's material.
    /// </summary>
    public void ActivateActivatorIfOnActivator()
    {
        ActivatorScript activator;

        activator = ActivatorScriptUnderneath();

        if (activator)
            activator.TriggerFabricator(true);
    }

    public void DeactivateActivatorIfOnActivator()
    {
        ActivatorScript activator;

        activator = ActivatorScriptUnderneath();
        if (activator)
            activator.TriggerFabricator(false);
    }

    /// <summary>
    /// Reads the floor grid cell at this block's x and z, fetching the Tilemap first if Start never
    /// set it. An empty cell or any floor block that is not an ActivatorScript gives null;
    /// SwitchScriptUnderneath does the same for switches.
    /// </summary>
    public ActivatorScript ActivatorScriptUnderneath()
    {
        if (!tilemap)
        {
            tilemap = GameObject.Find("Tilemap").GetComponent<Tilemap>();
        }
        BlockScript floorBlock = tilemap.GetFloorGrid()[xPositionInGrid, zPositionInGrid];

        if (floorBlock is ActivatorScript)
        {
            return (ActivatorScript)floorBlock;
        }

        return null;
    }

    public SwitchScript SwitchScriptUnderneath()
    {
        if (!tilemap)
        {
            tilemap = GameObject.Find("Tilemap").GetComponent<Tilemap>();
        }
        BlockScript floorBlock = tilemap.GetFloorGrid()[xPositionInGrid, zPositionInGrid];

        if (floorBlock is SwitchScript)
        {
            return (SwitchScript)floorBlock;
        }

        return null;
    }

    protected virtual void Movement()
    {

    }

    /// <summary>
    /// A block standing on a switch is frozen while anything occupies the play grid cell of that
    /// switch's synced platform; otherwise canMove decides. Example: on a switch whose platform
    /// sits at (3,5), a crate at play grid (3,5) makes this return false.
    /// </summary>
    public virtual bool CheckIfMovable()
    {
        SwitchScript switchScript = SwitchScriptUnderneath();
        if (switchScript)
        {
            if (tilemap.GetPlayGrid()[switchScript.syncedPlatform.xPositionInGrid, switchScript.syncedPlatform.zPositionInGrid] != null)
            {
                return false;
            }
        }

        return canMove;
    }

    /// <summary>
    /// Applies the same rule as the overload above. Only the platform case gets a message; a false
    /// from canMove leaves it empty.
    /// </summary>
    public virtual bool CheckIfMovable(out string errorMentioned)
    {
        errorMentioned = string.Empty;
        SwitchScript switchScript = SwitchScriptUnderneath();
        if (switchScript)
        {
            if (tilemap.GetPlayGrid()[switchScript.syncedPlatform.xPositionInGrid, switchScript.syncedPlatform.zPositionInGrid] != null)
            {
                errorMentioned = "Invalid Move - Object on Platform";
                return false;
            }
        }

        return canMove;
    }

    /// <summary>
    /// Tests the cell offset by xDifference and zDifference; for example, (1,0) from (2,2) checks
    /// (3,2). The move fails when the cell is off the grid, has no floor or an unstandable floor,
    /// or holds a platform whose linked switch is occupied by part of this block's own group. A
    /// play grid block in the target is allowed only if it belongs to this group.
    /// </summary>
    public virtual bool canEnterTile(int xDifference, int zDifference)
    {
        if (!tilemap.WithinRangeOfTileMapArray(this.xPositionInGrid + xDifference, this.zPositionInGrid + zDifference))
            return false;

        BlockScript playBlock;
        playBlock = tilemap.GetPlayGrid()[this.xPositionInGrid + xDifference, this.zPositionInGrid + zDifference];
        BlockScript floorBlock;
        floorBlock = tilemap.GetFloorGrid()[this.xPositionInGrid + xDifference, this.zPositionInGrid + zDifference];

        #region FloorBlockScript

        if (floorBlock == null)
        {
            return false;
        }

        if (!floorBlock.canStandOn)
        {
            return false;
        }
        #endregion
        if (floorBlock is PlatformScript)
        {

            PlatformScript platform = floorBlock as PlatformScript;
            //Check if platform is triggered
            if (greaterBlockScript.ContainsBlockScript(tilemap.GetPlayGrid()[platform.linkedSwitch.xPositionInGrid, platform.linkedSwitch.zPositionInGrid]))
            {
                return false;
            }
        }
        if (playBlock != null)
        {
            #region PlayBlockScript
            //if playBlock is not of the same object, you can't walk
            if (playBlock.greaterBlockScript != this.greaterBlockScript)
            {
                return false;
            }
            #endregion
            return true;
        }


        return true;
    }

    /// <summary>
    /// Runs the same checks as the overload above. Only the platform refusal fills errorMentioned.
    /// </summary>
    public virtual bool canEnterTile(int xDifference, int zDifference, out string errorMentioned)
    {
        errorMentioned = string.Empty;
        if (!tilemap.WithinRangeOfTileMapArray(this.xPositionInGrid + xDifference, this.zPositionInGrid + zDifference))
            return false;

        BlockScript playBlock;
        playBlock = tilemap.GetPlayGrid()[this.xPositionInGrid + xDifference, this.zPositionInGrid + zDifference];
        BlockScript floorBlock;
        floorBlock = tilemap.GetFloorGrid()[this.xPositionInGrid + xDifference, this.zPositionInGrid + zDifference];

        #region FloorBlockScript

        if (floorBlock == null)
        {
            return false;
        }

        if (!floorBlock.canStandOn)
        {

            return false;
        }
        #endregion
        if (floorBlock is PlatformScript)
        {

            PlatformScript platform = floorBlock as PlatformScript;
            //Check if platform is triggered
            if (greaterBlockScript.ContainsBlockScript(tilemap.GetPlayGrid()[platform.linkedSwitch.xPositionInGrid, platform.linkedSwitch.zPositionInGrid]))
            {
                errorMentioned = "Invalid Move - Object is on switch that triggers platform";
                return false;
            }
        }
        if (playBlock != null)
        {
            #region PlayBlockScript
            //if playBlock is not of the same object, you can't walk
            if (playBlock.greaterBlockScript != this.greaterBlockScript)
            {
                return false;
            }
            #endregion

            return true;
        }


        return true;
    }

    public virtual void Highlight(bool isActive)
    {

    }

    /// <summary>
    /// The callback runs on a coroutine of this MonoBehaviour, so it is dropped if the object is
    /// deactivated or destroyed first. A null callback just waits out the duration.
    /// </summary>
    public virtual void Delay(float duration, Action callback)
    {
        StartCoroutine(DelayTrigger(duration, callback));
    }

    IEnumerator DelayTrigger(float duration, Action callback)
    {
        yield return new WaitForSeconds(duration);

        if (callback != null)
            callback();
    }

    /// <summary>
    /// Does nothing on blocks without halos. Otherwise it sets every halo's start colour, which
    /// changes newly emitted particles, and shows or hides sparks to match.
    /// </summary>
    public void IdentifyAsMoveable(bool isMoveable)
    {
        if (isMoveable)
        {
            if (psList.Count > 0)
            {
                foreach (var ps in psList)
                {
                    var main = ps.main;
                    main.startColor = new ParticleSystem.MinMaxGradient(moveableColor);

                    if (sparks != null)
                        sparks.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            if (psList.Count > 0)
            {
                foreach (var ps in psList)
                {
                    var main = ps.main;
                    main.startColor = new ParticleSystem.MinMaxGradient(originalColor);

                    if (sparks != null)
                        sparks.gameObject.SetActive(false);
                }
            }
        }
    }
}
