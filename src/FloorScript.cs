/*
 * Fixed, standable ground block that is moved onto the Floor layer after base setup.
 */
using UnityEngine;

public class FloorScript : BlockScript
{
    protected override void Start()
    {
        canStandOn = true;
        canMove = false;
        base.Start();

        gameObject.layer = LayerMask.NameToLayer("Floor");
    }


}
