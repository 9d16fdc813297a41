/*
 * Makes a block that can be stood on and can also be pushed or pulled. After base Start it moves
 * itself to the Bridge layer. It refuses to move while the play grid cell at its position is
 * occupied, and it enters only cells whose floor is empty or belongs to its own group. Highlight
 * toggles an optional particle object.
 */
using UnityEngine;

public class BridgeScript : BlockScript
{
    public GameObject objectHighlightParticle;
    public Material highLightMaterial;
    public MeshRenderer targetMeshRenderer;
    private Material _previousMaterial;
    private Material[] _currentMaterials;

    protected override void Start()
    {
        canStandOn = true;
        canMove = true;
        
        base.Start();

        // This runs after base Start and after OnEnable, which otherwise leaves the object on the
        // Default layer.
        this.gameObject.layer = LayerMask.NameToLayer("Bridge");

    }

    /// <summary>
    /// Unlike BlockScript, no switch lookup is made here. Any play grid block at this bridge's own
    /// x and z blocks the move.
    /// </summary>
    public override bool CheckIfMovable()
    {

        if (tilemap.GetPlayGrid()[xPositionInGrid, zPositionInGrid] != null)
        {
            return false;
        }

        return canMove;
    }

    public override bool CheckIfMovable(out string errorMentioned)
    {
        errorMentioned = string.Empty;
        if (tilemap.GetPlayGrid()[xPositionInGrid, zPositionInGrid] != null)
        {
            errorMentioned = "Cannot Push/Pull when Object on Bridge";
            return false;
        }

        return canMove;
    }

    /// <summary>
    /// Checks the floor grid rather than the play grid. An empty target cell, or one held by a part
    /// of the same group, is allowed; a floor block of another group is not. Targets outside the
    /// grid fail.
    /// </summary>
    public override bool canEnterTile(int xDifference, int zDifference)
    {
        if (!tilemap.WithinRangeOfTileMapArray(this.xPositionInGrid + xDifference, this.zPositionInGrid + zDifference))
            return false;

        BlockScript floorBlock = tilemap.GetFloorGrid()[this.xPositionInGrid + xDifference, this.zPositionInGrid + zDifference];
        if (floorBlock != null)
        {
            #region FloorBlockScript
            //if floorBlock is not of the same object, you can't walk
            if (floorBlock.greaterBlockScript != this.greaterBlockScript)
            {
                return false;
            }
            #endregion
            return true;
        }

        return true;
    }
    public override bool canEnterTile(int xDifference, int zDifference, out string errorMentioned)
    {
        errorMentioned = string.Empty;
        if (!tilemap.WithinRangeOfTileMapArray(this.xPositionInGrid + xDifference, this.zPositionInGrid + zDifference))
            return false;

        BlockScript floorBlock = tilemap.GetFloorGrid()[this.xPositionInGrid + xDifference, this.zPositionInGrid + zDifference];
        if (floorBlock != null)
        {
            #region FloorBlockScript
            //if floorBlock is not of the same object, you can't walk
            if (floorBlock.greaterBlockScript != this.greaterBlockScript)
            {
                return false;
            }
            #endregion
            return true;
        }

        return true;
    }
    public override void Highlight(bool isActive)
    {
        if (objectHighlightParticle != null)
        {
            objectHighlightParticle.SetActive(isActive);
        }
    }
}
