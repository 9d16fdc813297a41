/*
 * Holds enums that tag blocks by category, floor shape and floor type; each one starts at zero,
 * which is its default value.
 */
using UnityEngine;

public class BlockCategory:MonoBehaviour{

    public enum Category
    {
        Misc=0,
        Floor,
        Prop,
        Player
    }

    public enum FloorShape
    {
        Corner=0,
        MiddleEdge,
        Center
    }

    public enum FloorType
    {
        Grass=0,
        Stone,
        Brick
    }

    }
