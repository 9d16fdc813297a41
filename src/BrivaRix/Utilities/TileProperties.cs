using UnityEngine;

namespace BrivaRix.Utilities
{
    /// <summary>
    /// Tile categories. GROUND with an ENDGOAL subcategory is the goal tile.
    /// </summary>
    public enum AssetType
    {
        GROUND = 0,
        NONE,
        WATER,
        PLATFORM,
        SWITCH,
        BRIDGE,
        PROPS,
        LASER,
        START,
        ENDGOAL = 9
    }

    public enum TileLayer
    {
        WALKABLE,
        MOVEABLE
    }

    /// <summary>
    /// One palette entry: the button's text and icon, the prefab it places and the prefab placed
    /// right after it (such as a platform's switch).
    /// </summary>
    [System.Serializable]
    public class TileProperties
    {
        public string buttonText;
        public Sprite icon;
        public GameObject targetPrefab;
        public Vector3 dimension;
        public AssetType category;
        public AssetType subCategory;
        public GameObject childPrefab;
        public AssetType childCategory;
        public bool canRotate;
    }
}
