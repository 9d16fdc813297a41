/*
 * Fabricator block that, when its own grid cell is free, places a single prefab-built object on
 * that cell and lifts it with a print-head animation. CreateBlock builds the object once and
 * caches its components; later calls reuse the same object and hide it first.
 * GoToFabricatorPosition takes the object's blocks out of the play grid, moves them and registers
 * them again. Around that move it recomputes every laser and every laser switch in the scene.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class FabricatorScript : BlockScript
{
    [SerializeField]
    private int activatorNumber;
    public ActivatorScript linkedActivator;
    [SerializeField]
    private GameObject toCreate;
    private CreatedMovableObstacleScript cmo;
    private GameObject createdObject;
    private GreaterBlockScript gbsOfCreatedObject;
    [SerializeField]
    private Transform fabricatorHead;
    [SerializeField]
    private Animator anim;
    /// <summary>
    /// Seconds for the head's second, upward tween stage; the object's fade-in uses the same value
    /// so both finish together.
    /// </summary>
    private float timeToGoToTop = 2f;

    public int ActivatorNumber
    {
        get
        {
            return activatorNumber;
        }

        set
        {
            activatorNumber = value;
        }
    }

    protected override void Start()
    {
        // Fabricators can be stood on but never pushed.
        canStandOn = true;
        canMove = false;
        base.Start();
    }

    public int GetActivatorNumber()
    {
        return activatorNumber;
    }

    public void CreateBlock()
    {
        // Nothing is created while something occupies the fabricator's play-grid cell, so an
        // object resting on it prevents a new print.
        if (tilemap.GetPlayGrid()[xPositionInGrid, zPositionInGrid] == null)
        {
            // There is at most one object per fabricator; its parent is set to the fabricator's
            // parent only after it has been positioned.
            if (createdObject == null)
            {
                createdObject = Instantiate(toCreate);
                cmo = createdObject.GetComponentInChildren<CreatedMovableObstacleScript>();                
                gbsOfCreatedObject = createdObject.GetComponent<GreaterBlockScript>();
                GoToFabricatorPosition();
                createdObject.transform.parent = transform.parent;
            }
            else
            {
                // An earlier object is hidden and moved back rather than duplicated.
                cmo.MakeObjectInvisible();
                GoToFabricatorPosition();
            }
        }
    }

    public override void Delay(float duration, Action callback)
    {
        base.Delay(duration, callback);
    }

    public void GoToFabricatorPosition()
    {
        // The lasers and switches are gathered once, so the same set is switched off before the
        // move and restored after it.
        LaserScript[] allLasers = FindObjectsOfType<LaserScript>();
        LaserSwitchScript[] allLaserSwitches = FindObjectsOfType<LaserSwitchScript>();

        foreach (LaserScript laser in allLasers)
        {
            laser.SpreadLaser(laser.xPositionInGrid, laser.zPositionInGrid, laser.GetRotation(), false);
            laser.TurnLineRendererInvisible();
        }

        foreach (LaserSwitchScript laserSwitch in allLaserSwitches)
        {
            laserSwitch.TriggerPlatform(tilemap.GetFloorGrid()[laserSwitch.xPositionInGrid, laserSwitch.zPositionInGrid].lasers.Count > 0);
        }

        // This runs before UpdateVariables changes the blocks' coordinates, so removal and switch
        // release act on the cells where the blocks stood.
        foreach (BlockScript bs in gbsOfCreatedObject.blockScriptList)
        {
            tilemap.RemoveFromPlayGrid(bs);
            bs.DeactivateSwitchIfOnSwitch();
        }

        Vector3 newPos = Vector3.zero;
        // Grid index to world position: cell (4, 6) gives x 0.5 and z 2.5, at height 1.
        newPos.x = xPositionInGrid - 3.5f;
        newPos.y = 1f;
        newPos.z = zPositionInGrid - 3.5f;

        createdObject.transform.position = newPos;


        if (gbsOfCreatedObject != null)
        {
            // The blocks get the fabricator's cell at level 1 before they are re-added, so they
            // register in the play grid there.
            gbsOfCreatedObject.UpdateVariables(xPositionInGrid, 1, zPositionInGrid);
        }


        foreach (BlockScript bs in gbsOfCreatedObject.blockScriptList)
        {
            tilemap.PopulateInPlayGrid(bs);
            bs.ActivateSwitchIfOnSwitch();
        }

        // Lasers are spread again only after the object holds its new cell, and the switches then
        // read the refreshed floor-grid laser lists.
        foreach (LaserScript laser in allLasers)
        {
            laser.SpreadLaser(laser.xPositionInGrid, laser.zPositionInGrid, laser.GetRotation(), true);
            laser.TurnLineRendererVisible();
        }

        foreach (LaserSwitchScript laserSwitch in allLaserSwitches)
        {
            laserSwitch.TriggerPlatform(tilemap.GetFloorGrid()[laserSwitch.xPositionInGrid, laserSwitch.zPositionInGrid].lasers.Count > 0);
        }

        if (fabricatorHead != null)
        {
            anim.Play("3DPrinterAnimation");
            cmo.MakeObjectVisible(timeToGoToTop);
            // The head drops to local y 0.8 in 0.5 s, then rises to 1.3 over timeToGoToTop while
            // the object becomes visible, and the animator then plays "New State".
            fabricatorHead.DOLocalMoveY(0.8f, 0.5f).OnComplete(() => fabricatorHead.DOLocalMoveY(1.3f, timeToGoToTop).OnComplete(() => anim.Play("New State")));
        }

    }
}
