using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PathfindingScript is used to implement the A* algorithm when we need to compute the desired route to get from one point to another.
/// We need this for the error message for "cube cannot be reached", and also the conditions for the new Game Objects. 
/// </summary>
public class PathfindingScript : MonoBehaviour
{
    private Tilemap tilemap;
    [SerializeField]
    private PlayerScript playerScript;

    public PathfindingScript()
    {

    }

    #region Setup
    // Use this for initialization
    void Start()
    {
        GameObject obj = GameObject.Find("Tilemap");
        if (obj != null)
            tilemap = obj.GetComponent<Tilemap>();

        if (playerScript == null)
        {
            Debug.LogError("No Player Script. Please add.");
            // This pauses the editor so the missing reference is noticed before any pathfinding
            // runs.
            Debug.Break();
        }
    }

    public Tilemap GetTilemap()
    {
        return tilemap;
    }
    #endregion

    private bool isTileValid(int xOfTargetPosition, int yOfTargetPosition)
    {
        // A cell is walkable only if it is on the board, has a floor, holds nothing on the play
        // grid, can be stood on and has no lasers.
        if(!tilemap.WithinRangeOfTileMapArray(xOfTargetPosition, yOfTargetPosition) || tilemap.GetFloorGrid()[xOfTargetPosition, yOfTargetPosition] == null)
        {
            return false;
        }
        bool tileHasPlayObject = tilemap.GetPlayGrid()[xOfTargetPosition, yOfTargetPosition] != null;
        if(tileHasPlayObject)
        {
            return false;
        }

        BlockScript bs = tilemap.GetFloorGrid()[xOfTargetPosition, yOfTargetPosition];

        if(bs.canStandOn == false)
        {
            return false;
        }

        if(bs.lasers.Count > 0)
        {
            return false;
        }

        // A platform is walkable only while its linked switch cell holds a block that is not the
        // player, for example a pushed cube.
        if(bs is PlatformScript) //if the floor tile has a platform, then we need to take into consideration whether the platform is on the same parity as the switch
        {
            PlatformScript platform = (PlatformScript)bs;
            BlockScript switchOccupant = tilemap.GetPlayGrid()[platform.linkedSwitch.xPositionInGrid, platform.linkedSwitch.zPositionInGrid]; //get the block on the switch from playgrid
            if(switchOccupant == null || switchOccupant is PlayerScript) //if no block is on the switch or the block is the player, then this tile is invalid
            {
                return false;
            }
            return true;
        }
        return true;
    }
    
    /// <summary>
    /// A* a star algorithm. Checks if within reasonable distance. Returns null if cannot.
    /// </summary>
    /// <param name="xOfTargetPosition"></param>
    /// <param name="yOfTargetPosition"></param>
    /// <returns></returns>
    public List<BlockScript> GetShortestPath(int xOfTargetPosition, int yOfTargetPosition)
    {
        //uses A* star algorithm. differences -> diagonal is not needed
        //very similar to Dijkstra's but you need to consider every possible route to get to goal.
        //need to update scores.
        if (isTileValid(xOfTargetPosition, yOfTargetPosition))
        {
            List<BlockScript> OpenSet = new List<BlockScript>();
            List<BlockScript> ClosedSet = new List<BlockScript>();
            OpenSet.Add(tilemap.GetFloorGrid()[playerScript.xPositionInGrid, playerScript.zPositionInGrid]); //begin at starting level
            // The scores are stored on the tiles themselves, so every search overwrites the values
            // left by the last one.
            OpenSet[0].gScore = 0;
            OpenSet[0].fScore = CalculateManhattenDistance(xOfTargetPosition, yOfTargetPosition,
                playerScript.xPositionInGrid, playerScript.zPositionInGrid) + OpenSet[0].gScore;
            while (OpenSet.Count > 0) //if it's 0, then it's unable to find a way
            {
                BlockScript current = FindBlockScriptLowestfScore(OpenSet);
                if (current.xPositionInGrid == xOfTargetPosition && current.zPositionInGrid == yOfTargetPosition)//egt path and return the path
                {
                    List<BlockScript> path = new List<BlockScript>();

                    BlockScript tmp = current;
                    path.Add(tmp);
                    int loopCounter = 0;
                    while (tmp.xPositionInGrid != playerScript.xPositionInGrid || tmp.zPositionInGrid != playerScript.zPositionInGrid)
                    {
                        // This caps the walk back at 65 steps, which stops a broken cameFrom chain
                        // from looping forever.
                        if(loopCounter > 64) //if cube cannot be reached... this shouldn't happen.
                        {
                            break;
                        }
                        tmp = tmp.cameFrom;
                        if (tmp.xPositionInGrid != playerScript.xPositionInGrid || tmp.zPositionInGrid != playerScript.zPositionInGrid)
                        {
                            path.Add(tmp);
                        }
                        loopCounter += 1;
                    }
                    return path;
                }
                //if it has not found it yet
                OpenSet.Remove(current);
                ClosedSet.Add(current);
                // The neighbours are checked in the order left, right, up, down, which settles
                // ties between routes of equal length.
                for (int i = 0; i < 4; i++)
                {
                    BlockScript neighbour;
                    //loop through 4
                    switch(i)
                    {
                        case 0:
                            neighbour = GetLeftNeighbour(current);
                            break;
                        case 1:
                            neighbour = GetRightNeighbour(current);
                            break;
                        case 2:
                            neighbour = GetUpNeighbour(current);
                            break;
                        default:
                            neighbour = GetDownNeighbour(current);
                            break;
                    }
                    if (neighbour == null || ClosedSet.Contains(neighbour))
                    {
                        continue;
                    }
                    //set the scores
                    if (!OpenSet.Contains(neighbour))
                    {
                        OpenSet.Add(neighbour);
                        neighbour.cameFrom = current;
                        neighbour.gScore = current.gScore + 1;
                        // The heuristic here is measured from the player's tile instead of the
                        // neighbour, so it is the same for every tile and the search ranks tiles
                        // by gScore alone.
                        neighbour.fScore = CalculateManhattenDistance(xOfTargetPosition, yOfTargetPosition,
                            playerScript.xPositionInGrid, playerScript.zPositionInGrid) + neighbour.gScore;
                    }
                    else //reassign if there is a better path
                    {
                        int tmpGScore = current.gScore + 1;
                        if (neighbour.gScore > tmpGScore)
                        {
                            neighbour.cameFrom = current;
                            neighbour.gScore = current.gScore + 1;
                            neighbour.fScore = CalculateManhattenDistance(xOfTargetPosition, yOfTargetPosition,
                            playerScript.xPositionInGrid, playerScript.zPositionInGrid) + neighbour.gScore;
                        }
                    }
                }
            }
        }
        return null;
    }

    private int CalculateManhattenDistance(int xOfTargetPosition, int yOfTargetPosition, int xPositionInGrid, int yPositionInGrid)
    {
        return Mathf.Abs(yOfTargetPosition - yPositionInGrid)
            + Mathf.Abs(xOfTargetPosition - xPositionInGrid);
    }

    private BlockScript FindBlockScriptLowestfScore(List<BlockScript> blockScriptList)
    {
        // When scores tie, the tile that comes first in the list is chosen.
        int lowestfScore = int.MaxValue;
        BlockScript blockScriptToReturn = null;

        foreach(BlockScript bs in blockScriptList)
        {
            if(bs.fScore < lowestfScore)
            {
                blockScriptToReturn = bs;
                lowestfScore = bs.fScore;
            }
        }
        return blockScriptToReturn;
    }

    private BlockScript GetLeftNeighbour(BlockScript currentBlockScript)
    {
        if (isTileValid(currentBlockScript.xPositionInGrid - 1, currentBlockScript.zPositionInGrid))
        {
            return tilemap.GetFloorGrid()[currentBlockScript.xPositionInGrid - 1, currentBlockScript.zPositionInGrid];
        }
        return null;
    }
    private BlockScript GetRightNeighbour(BlockScript currentBlockScript)
    {
        if (isTileValid(currentBlockScript.xPositionInGrid + 1, currentBlockScript.zPositionInGrid))
        {
            return tilemap.GetFloorGrid()[currentBlockScript.xPositionInGrid + 1, currentBlockScript.zPositionInGrid];
        }
        return null;
    }
    private BlockScript GetUpNeighbour(BlockScript currentBlockScript)
    {
        if (isTileValid(currentBlockScript.xPositionInGrid, currentBlockScript.zPositionInGrid + 1))
        {
            return tilemap.GetFloorGrid()[currentBlockScript.xPositionInGrid, currentBlockScript.zPositionInGrid + 1];
        }
        return null;
    }
    private BlockScript GetDownNeighbour(BlockScript currentBlockScript)
    {
        if (isTileValid(currentBlockScript.xPositionInGrid, currentBlockScript.zPositionInGrid - 1))
        {
            return tilemap.GetFloorGrid()[currentBlockScript.xPositionInGrid, currentBlockScript.zPositionInGrid - 1];
        }
        return null;
    }
}
