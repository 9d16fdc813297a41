/*
 * Maps an incoming beam direction to its outgoing one through reflectionDirection.
 */
using UnityEngine;

public class MirrorScript : MoveableObstacleScript
{
    [SerializeField] private int[] reflectionDirection;

    public int GetAppropriateReflection(int input)
    {
        return reflectionDirection[input];
    }
}
