/*
 * Moves the mask transform along its local Y axis: it jumps it at once to hide the obstacle, or
 * raises it over time and then snaps it higher to reveal it.
 */
using DG.Tweening;
using UnityEngine;

public class CreatedMovableObstacleScript : MoveableObstacleScript
{
    [SerializeField]
    private Transform mask;

    public void MakeObjectInvisible()
    {
        mask.DOLocalMoveY(0.5f, 0f, false);
    }

    public void MakeObjectVisible(float time)
    {
        // The zero-duration tween after the rise is a jump, not an animation: it parks the mask at
        // 5 once the 2 is reached.
        mask.DOLocalMoveY(2f, time).OnComplete(() => mask.DOLocalMoveY(5f, 0f, false));
    }
}
