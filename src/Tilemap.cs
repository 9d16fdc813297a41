/*
 * Keeps two grids of BlockScript references, a floor grid and a play grid. Cells are indexed by
 * each block's own xPositionInGrid and zPositionInGrid. The Populate and Remove methods write a
 * block into its cell or null that cell. WithinRangeOfTileMapArray lets callers check a position
 * before indexing. Both grids are sized once, in the constructor, from mapX and mapZ, so they are
 * 8 by 8. ClearGrid empties both grids without touching the blocks themselves.
 */
using UnityEngine;

public class Tilemap : MonoBehaviour {
    public enum MouseMode
    {
        Rotate = 0,
        Add,
        Remove
    };

    public MouseMode currMode = MouseMode.Add;
    public bool showGrid;
    public Vector3 mapSize;
    public float currentY;
    public bool showGridStatus {
        get { return showGrid; }
        set { showGrid = value; }
    }
    public float mapX {
        get { return mapSize.x; }
        set { mapSize.x = value; }
    }
    public float mapY
    {
        get { return mapSize.y; }
        set { mapSize.y = value; }
    }
    public float mapZ
    {
        get { return mapSize.z; }
        set { mapSize.z = value; }
    }
    public GameObject tileTarget;
    public GameObject currentTile;
    public GameObject segmentNodesTarget;
    public GameObject segmentObjectTarget;
    public int currentSegmentIndex;

    /// <summary>
    /// Indexed as [x, z], so mapX sets the first dimension and mapZ the second.
    /// </summary>
    private BlockScript[,] floorGrid;
    private BlockScript[,] playGrid;

    public bool isObstacleOrBridgeMoving;

    [HideInInspector]
    public bool isPlayerMoving;

    /// <summary>
    /// Init runs in the constructor, so both grids exist before any Unity message is called on this
    /// component.
    /// </summary>
    public Tilemap()
    {
        Init();
    }

    private void Init()
    {
        mapX = 8;
        mapY = 2;
        mapZ = 8;
        // The float sizes are cast to int, so 8 gives 8 cells; mapY sizes neither grid.
        floorGrid = new BlockScript[(int)mapX, (int)mapZ];
        playGrid = new BlockScript[(int)mapX, (int)mapZ];
    }

    public BlockScript [,] GetFloorGrid()
    {
        return floorGrid;
    }

    public BlockScript[,] GetPlayGrid()
    {
        return playGrid;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            for (int i = 0; i < mapZ; i++)
            {
                for (int j = 0; j < mapX; j++)
                {
                }
            }
        }
    }

    void Start()
    {
    }

    public void PopulateInFloorGrid(BlockScript blockScript)
    {
        // Overwrites any block already in that cell. The block's indices must lie within the grid,
        // or the array access throws.
        floorGrid[blockScript.xPositionInGrid, blockScript.zPositionInGrid] = blockScript;
    }

    public void PopulateInPlayGrid(BlockScript blockScript)
    {
        playGrid[blockScript.xPositionInGrid, blockScript.zPositionInGrid] = blockScript;

    }

    public void RemoveFromFloorGrid(BlockScript blockScript)
    {
        // Nulls the cell at this block's position whichever block is stored there.
        floorGrid[blockScript.xPositionInGrid, blockScript.zPositionInGrid] = null;

    }

    public void RemoveFromPlayGrid(BlockScript blockScript)
    {
        playGrid[blockScript.xPositionInGrid, blockScript.zPositionInGrid] = null;

    }

    public bool WithinRangeOfTileMapArray(int xOfTargetPosition, int zOfTargetPosition)
    {
        // Ints are compared against the float sizes; with mapX at 8, x of 7 passes and x of 8
        // fails.
        if (xOfTargetPosition < 0 || xOfTargetPosition >= mapX)
        {

            return false;
        }

        if (zOfTargetPosition < 0 || zOfTargetPosition >= mapZ)
        {
            return false;
        }
        return true;
    }

    public void ClearGrid()
    {
        // Only the references are cleared. The loop bounds come from mapX and mapZ and must not
        // exceed the grid's dimensions.
        for (int i = 0; i < mapX; i++)
        {
            for(int j=0; j<mapZ; j++)
            {
                floorGrid[i, j] = null;
                playGrid[i, j] = null;
            }
            
        }
    }
}
