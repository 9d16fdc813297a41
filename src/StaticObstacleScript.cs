using UnityEngine;

/// <summary>
/// Controls an obstacle the player cannot interact with. 
/// </summary>
public class StaticObstacleScript : BlockScript
{
    protected override void Start()
    {
        canStandOn = false;
        canMove = false;
        // Only the renderer is removed, so the obstacle is invisible but still blocks its cell.
        Destroy(gameObject.GetComponent<MeshRenderer>());
        base.Start();
    }
}
