using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid block that fires a beam along one of four directions, follows mirror reflections and
/// records which floor tiles it crosses and which switch it ends on.
/// </summary>
public class LaserScript : BlockScript
{
    /// <summary>
    /// Direction index: 0 steps +z, 1 steps +x, 2 steps -z, 3 steps -x; values outside 0..3 fall to
    /// the default branch, which behaves like 0.
    /// </summary>
    [SerializeField, Range(0, 3)] private int rotation;
    [SerializeField] private LineRenderer lineRenderer;
    public LaserSwitchScript laserSwitchScript;
    public bool hideLaserAtStart;
    // Use this script to define the path of the laser
    private List<Vector3> laserPositions = new List<Vector3>();

    /// <summary>
    /// Flags are set before base.Start so the base sees a block that can neither be stood on nor
    /// moved.
    /// </summary>
    protected override void Start()
    {
        // call base start
        // Spread Laser
        canStandOn = false;
        canMove = false;
        base.Start();
        if (hideLaserAtStart == false)
        {
            lineRenderer.enabled = true;
            // laser will always be spread at level start
            StartCoroutine(DelayedSpreadLaser());
        }
        else
        {
            lineRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Waits one frame so every other block has run Start and placed itself in the play grid before
    /// the beam is traced; tracing earlier could pass through blocks not yet registered.
    /// </summary>
    private IEnumerator DelayedSpreadLaser()
    {
        yield return null;
        SpreadLaser(xPositionInGrid, zPositionInGrid, rotation, true);
    }

    public int GetRotation()
    {
        return rotation;
    }

    /// <summary>
    /// Read-only trace that returns the first player or switch the beam reaches, following mirrors
    /// recursively; returns null when the beam hits any other block or leaves the 8x8 board. It
    /// changes no floor or line state.
    /// </summary>
    public BlockScript DetectObjectHit(int currentX, int currentZ, int rotation)
    {
        BlockScript blockScript = null;
        switch (rotation)
        {
            // Rotation 0 and any unexpected value walk +z from the cell after the start up to
            // index 7.
            default:
                // loop through datagrid, (to the right-hand side of this laser)
                // and find the nearest obstacle/player/mirror
                for (int i = currentZ + 1; i < 8; i++)
                {
                    // Empty cells and this laser's own cell are transparent; the loop keeps going
                    // past them.
                    if (tilemap.GetPlayGrid()[currentX, i] == null || tilemap.GetPlayGrid()[currentX, i] == this)
                        continue;

                    if (tilemap.GetPlayGrid()[currentX, i] is MirrorScript)
                    {
                        MirrorScript temp = (MirrorScript) tilemap.GetPlayGrid()[currentX, i];
                        // The mirror's cell becomes the new origin and the reflected direction is
                        // traced from there; a closed loop of mirrors would recurse without end.
                        blockScript = DetectObjectHit(currentX, i, temp.GetAppropriateReflection(rotation));
                        break;
                    }

                    if (tilemap.GetPlayGrid()[currentX, i] is PlayerScript ||
                        tilemap.GetPlayGrid()[currentX, i] is LaserSwitchScript)
                    {
                        blockScript = tilemap.GetPlayGrid()[currentX, i];
                    }

                    // Any block other than a mirror stops the beam, whether or not it was
                    // returned.
                    break;
                }

                break;
            case 1:
                // loop through datagrid, (to the bottom of this laser)
                // and find the nearest obstacle/player/mirror
                for (int i = currentX + 1; i < 8; i++)
                {
                    if (tilemap.GetPlayGrid()[i, currentZ] == null || tilemap.GetPlayGrid()[i, currentZ] == this)
                        continue;

                    if (tilemap.GetPlayGrid()[i, currentZ] is MirrorScript)
                    {
                        MirrorScript temp = (MirrorScript) tilemap.GetPlayGrid()[i, currentZ];
                        blockScript = DetectObjectHit(i, currentZ, temp.GetAppropriateReflection(rotation));
                        break;
                    }

                    if (tilemap.GetPlayGrid()[i, currentZ] is PlayerScript ||
                        tilemap.GetPlayGrid()[i, currentZ] is LaserSwitchScript)
                    {
                        blockScript = tilemap.GetPlayGrid()[i, currentZ];
                    }

                    break;
                }

                break;
            case 2:
                // loop through datagrid, (to left-hand side of this laser)
                // and find the nearest obstacle/player/mirror
                for (int i = currentZ - 1; i >= 0; i--)
                {
                    if (tilemap.GetPlayGrid()[currentX, i] == null || tilemap.GetPlayGrid()[currentX, i] == this)
                        continue;

                    if (tilemap.GetPlayGrid()[currentX, i] is MirrorScript)
                    {
                        MirrorScript temp = (MirrorScript) tilemap.GetPlayGrid()[currentX, i];
                        blockScript = DetectObjectHit(currentX, i, temp.GetAppropriateReflection(rotation));
                        break;
                    }

                    if (tilemap.GetPlayGrid()[currentX, i] is PlayerScript ||
                        tilemap.GetPlayGrid()[currentX, i] is LaserSwitchScript)
                    {
                        blockScript = tilemap.GetPlayGrid()[currentX, i];
                    }

                    break;
                }

                break;
            case 3:
                // loop through datagrid, (to the top of this laser)
                // and find the nearest obstacle/player/mirror
                for (int i = currentX - 1; i >= 0; i--)
                {
                    if (tilemap.GetPlayGrid()[i, currentZ] == null || tilemap.GetPlayGrid()[i, currentZ] == this)
                        continue;

                    if (tilemap.GetPlayGrid()[i, currentZ] is MirrorScript)
                    {
                        MirrorScript temp = (MirrorScript) tilemap.GetPlayGrid()[i, currentZ];
                        blockScript = DetectObjectHit(i, currentZ, temp.GetAppropriateReflection(rotation));
                        break;
                    }

                    if (tilemap.GetPlayGrid()[i, currentZ] is PlayerScript ||
                        tilemap.GetPlayGrid()[i, currentZ] is LaserSwitchScript)
                    {
                        blockScript = tilemap.GetPlayGrid()[i, currentZ];
                    }

                    break;
                }

                break;
        }

        return blockScript;
    }

    /// <summary>
    /// Pass in own x and z position
    /// </summary>
    public void SpreadLaser(int currentX, int currentZ, int rotation, bool isSpreading)
    {
        // run this laser script in this game object's transform position and also take in account the direction it is facing
        // if the laser spreads from one block scrip to another,
        // it will simply stop at that block script (with the exception of objects - like a mirror)
        Vector3 lineRendPosition = transform.position;
        // Grid cell to world position: the board is 8 cells centred on the origin, so cell 0 maps
        // to -3.5 and cell 7 to 3.5; y sits half a unit above this laser.
        Vector3 startingPosition =
            new Vector3(currentX - 3.5f,  transform.position.y + 0.5f, currentZ - 3.5f);
        switch (rotation)
        {
            case 0:
                // The beam starts one cell past the origin so the origin cell itself is never
                // marked.
                for (int i = currentZ + 1; i < 8; i++)
                {
                    lineRendPosition.x = currentX - 3.5f;
                    lineRendPosition.y = transform.position.y + 0.5f;
                    lineRendPosition.z = i - 3.5f;
                    // When isSpreading is true the beam is laid down: floor tiles gain this laser
                    // and laserSwitchScript ends as the switch hit, or null.
                    if (isSpreading == true)
                    {
                        if (tilemap.GetPlayGrid()[currentX, i] == null || tilemap.GetPlayGrid()[currentX, i] == this)
                        {
                            // if block is equal to null
                            // add this laserscript to the block script 
                            AddLasers(tilemap.GetFloorGrid()[currentX, i]);
                            // Cleared on every empty cell so a switch is only kept when the beam
                            // actually ends on it.
                            laserSwitchScript = null;
                            continue;
                        }

                        if (tilemap.GetPlayGrid()[currentX, i] is MirrorScript)
                        {
                            // if block is a mirror, aka has the mirror script
                            AddLasers(tilemap.GetFloorGrid()[currentX, i]);
                            MirrorScript temp = (MirrorScript) tilemap.GetPlayGrid()[currentX, i];
                            // add position to the line renderer
                            laserPositions.Add(startingPosition);
                            laserSwitchScript = null;
                            SpreadLaser(currentX, i, temp.GetAppropriateReflection(rotation), true);
                            return;
                        }

                        if (tilemap.GetPlayGrid()[currentX, i] is LaserSwitchScript)
                        {
                            AddLasers(tilemap.GetFloorGrid()[currentX, i]);
                            laserSwitchScript = (LaserSwitchScript) tilemap.GetPlayGrid()[currentX, i];
                        }
                        else
                        {
                            laserSwitchScript = null;
                        }

                        // Any solid block stops the beam; lineRendPosition holds that block's
                        // cell, so the line ends at the block's centre.
                        break;
                    }
                    else
                    {
                        // If you want to disable the blocks from being spread (for example, if you want to
                        // hide the laser...
                        RemoveLasers(tilemap.GetFloorGrid()[currentX, i]);
                        // Removal walks the whole lane without stopping at blocks and follows
                        // every mirror in it, so tiles past a blocker are cleared as well.
                        if (tilemap.GetPlayGrid()[currentX, i] != null && tilemap.GetPlayGrid()[currentX, i] is MirrorScript temp)
                        {
                            // recursion
                            SpreadLaser(currentX, i, temp.GetAppropriateReflection(rotation), isSpreading);
                        }
                    }
                }

                break;
            case 1:
                for (int i = currentX + 1; i < 8; i++)
                {
                    lineRendPosition.x = i - 3.5f;
                    lineRendPosition.y = transform.position.y + 0.5f;
                    lineRendPosition.z = currentZ - 3.5f;

                    if (isSpreading == true)
                    {
                        if (tilemap.GetPlayGrid()[i, currentZ] == null || tilemap.GetPlayGrid()[i, currentZ] == this)
                        {
                            AddLasers(tilemap.GetFloorGrid()[i, currentZ]);
                            laserSwitchScript = null;
                            continue;
                        }

                        if (tilemap.GetPlayGrid()[i, currentZ] is MirrorScript)
                        {
                            MirrorScript temp = (MirrorScript) tilemap.GetPlayGrid()[i, currentZ];
                            AddLasers(tilemap.GetFloorGrid()[i, currentZ]);
                            // add position to the line renderer
                            laserPositions.Add(startingPosition);
                            laserSwitchScript = null;
                            SpreadLaser(i, currentZ, temp.GetAppropriateReflection(rotation), true);
                            return;
                        }

                        if (tilemap.GetPlayGrid()[i, currentZ] is LaserSwitchScript)
                        {
                            AddLasers(tilemap.GetFloorGrid()[i, currentZ]);
                            laserSwitchScript = (LaserSwitchScript) tilemap.GetPlayGrid()[i, currentZ];
                        }
                        else
                        {
                            laserSwitchScript = null;
                        }

                        break;
                    }
                    else
                    {
                        // If you want to disable the blocks from being spread (for example, if you want to
                        // hide the laser...
                        RemoveLasers(tilemap.GetFloorGrid()[i, currentZ]);
                        if (tilemap.GetPlayGrid()[i, currentZ] != null && tilemap.GetPlayGrid()[i, currentZ] is MirrorScript temp)
                        {
                            SpreadLaser(i, currentZ, temp.GetAppropriateReflection(rotation), isSpreading);
                        }
                    }
                }

                break;
            case 2:
                for (int i = currentZ - 1; i >= 0; i--)
                {
                    lineRendPosition.x = currentX - 3.5f;
                    lineRendPosition.y = transform.position.y + 0.5f;
                    lineRendPosition.z = i - 3.5f;

                    if (isSpreading == true)
                    {
                        if (tilemap.GetPlayGrid()[currentX, i] == null || tilemap.GetPlayGrid()[currentX, i] == this)
                        {
                            AddLasers(tilemap.GetFloorGrid()[currentX, i]);
                            laserSwitchScript = null;
                            continue;
                        }

                        if (tilemap.GetPlayGrid()[currentX, i] is MirrorScript)
                        {
                            AddLasers(tilemap.GetFloorGrid()[currentX, i]);
                            MirrorScript temp = (MirrorScript) tilemap.GetPlayGrid()[currentX, i];
                            // add position to the line renderer
                            laserPositions.Add(startingPosition);
                            laserSwitchScript = null;
                            SpreadLaser(currentX, i, temp.GetAppropriateReflection(rotation), true);
                            return;
                        }

                        if (tilemap.GetPlayGrid()[currentX, i] is LaserSwitchScript)
                        {
                            AddLasers(tilemap.GetFloorGrid()[currentX, i]);
                            laserSwitchScript = (LaserSwitchScript)tilemap.GetPlayGrid()[currentX, i];
                        }
                        else
                        {
                            laserSwitchScript = null;
                        }

                        break;
                    }
                    else
                    {
                        // If you want to disable the blocks from being spread (for example, if you want to
                        // hide the laser...
                        RemoveLasers(tilemap.GetFloorGrid()[currentX, i]);
                        if (tilemap.GetPlayGrid()[currentX, i] != null && tilemap.GetPlayGrid()[currentX, i] is MirrorScript temp)
                        {
                            // recursion
                            SpreadLaser(currentX, i, temp.GetAppropriateReflection(rotation), isSpreading);
                        }
                    }
                }

                break;
            case 3:
                for (int i = currentX - 1; i >= 0; i--)
                {
                    lineRendPosition.x = i - 3.5f;
                    lineRendPosition.y = transform.position.y + 0.5f;
                    lineRendPosition.z = currentZ - 3.5f;

                    if (isSpreading == true)
                    {
                        if (tilemap.GetPlayGrid()[i, currentZ] == null || tilemap.GetPlayGrid()[i, currentZ] == this)
                        {
                            AddLasers(tilemap.GetFloorGrid()[i, currentZ]);
                            laserSwitchScript = null;
                            continue;
                        }

                        if (tilemap.GetPlayGrid()[i, currentZ] is MirrorScript)
                        {
                            AddLasers(tilemap.GetFloorGrid()[i, currentZ]);
                            MirrorScript temp = (MirrorScript) tilemap.GetPlayGrid()[i, currentZ];
                            // add position to the line renderer
                            laserPositions.Add(startingPosition);
                            laserSwitchScript = null;
                            SpreadLaser(i, currentZ, temp.GetAppropriateReflection(rotation), true);
                            return;
                        }

                        if (tilemap.GetPlayGrid()[i, currentZ] is LaserSwitchScript)
                        {
                            AddLasers(tilemap.GetFloorGrid()[i, currentZ]);
                            laserSwitchScript = (LaserSwitchScript) tilemap.GetPlayGrid()[i, currentZ];
                        }
                        else
                        {
                            laserSwitchScript = null;
                        }

                        break;
                    }
                    else
                    {
                        // If you want to disable the blocks from being spread (for example, if you want to
                        // hide the laser...
                        RemoveLasers(tilemap.GetFloorGrid()[i, currentZ]);
                        if (tilemap.GetPlayGrid()[i, currentZ] != null && tilemap.GetPlayGrid()[i, currentZ] is MirrorScript temp)
                        {
                            SpreadLaser(i, currentZ, temp.GetAppropriateReflection(rotation), isSpreading);
                        }
                    }
                }

                break;
            default:
                for (int i = currentZ + 1; i < 8; i++)
                {
                    lineRendPosition.x = currentX - 3.5f;
                    lineRendPosition.y = transform.position.y + 0.5f;
                    lineRendPosition.z = i - 3.5f;
                    if (isSpreading == true)
                    {
                        if (tilemap.GetPlayGrid()[currentX, i] == null || tilemap.GetPlayGrid()[currentX, i] == this)
                        {
                            AddLasers(tilemap.GetFloorGrid()[currentX, i]);
                            laserSwitchScript = null;
                            continue;
                        }

                        if (tilemap.GetPlayGrid()[currentX, i] is MirrorScript)
                        {
                            AddLasers(tilemap.GetFloorGrid()[currentX, i]);
                            MirrorScript temp = (MirrorScript) tilemap.GetPlayGrid()[currentX, i];
                            // add position to the line renderer
                            laserPositions.Add(startingPosition);
                            laserSwitchScript = null;
                            SpreadLaser(currentX, i, temp.GetAppropriateReflection(rotation), true);
                            return;
                        }

                        if (tilemap.GetPlayGrid()[currentX, i] is LaserSwitchScript)
                        {
                            AddLasers(tilemap.GetFloorGrid()[currentX, i]);
                            laserSwitchScript = (LaserSwitchScript) tilemap.GetPlayGrid()[currentX, i];
                        }
                        else
                        {
                            laserSwitchScript = null;
                        }

                        break;
                    }
                    else
                    {
                        // If you want to disable the blocks from being spread (for example, if you want to
                        // hide the laser...
                        RemoveLasers(tilemap.GetFloorGrid()[currentX, i]);
                        if (tilemap.GetPlayGrid()[currentX, i] != null && tilemap.GetPlayGrid()[currentX, i] is MirrorScript temp)
                        {
                            // recursion
                            SpreadLaser(currentX, i, temp.GetAppropriateReflection(rotation), isSpreading);
                        }
                    }
                }

                break;
        }

        // After the recursion has finished, (i.e it has hit a mirror or a block),
        // render the line from the laserPositions list
        laserPositions.Add(startingPosition);
        laserPositions.Add(lineRendPosition);
        // Lines are only drawn when spreading; on removal the positions are still built but
        // dropped.
        if (isSpreading == true)
        {
            DrawLine(laserPositions);
        }

        // Cleared after each segment so the next SpreadLaser call starts from an empty list.
        laserPositions.Clear();
        // If recursion occurs, laser positions is cleared so don't worry about
        // having repeated positions in the lineRendered line
    }

    public void TurnLineRendererInvisible()
    {
        lineRenderer.enabled = false;
    }

    public void TurnLineRendererVisible()
    {
        lineRenderer.enabled = true;
    }

    /// <summary>
    /// Renders the list of positions in this lasers Line Renderer...
    /// </summary>
    private void DrawLine(List<Vector3> listOfPositions)
    {
        // make sure you clear the laserPositions list before calling this method again...
        lineRenderer.positionCount = listOfPositions.Count;
        for (int i = 0; i < listOfPositions.Count; i++)
        {
            lineRenderer.SetPosition(i, listOfPositions[i]);
        }
    }

    private void AddLasers(BlockScript blockScript)
    {
        // Unity's bool operator skips destroyed or missing floor tiles; the Contains check stops
        // the same laser being listed twice on one tile.
        if (blockScript && !blockScript.lasers.Contains(this))
        {
            blockScript.lasers.Add(this);
        }
    }

    private void RemoveLasers(BlockScript blockScript)
    {
        if (blockScript && blockScript.lasers.Contains(this))
        {
            blockScript.lasers.Remove(this);
        }
    }
}
