using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRix.Core.Level
{
    /// <summary>
    /// One saved custom level. The two tile layers are held as TileList JSON text, and
    /// createdTimestamp is in seconds since the Unix epoch.
    /// </summary>
    [Serializable]
    public class LevelConfiguration
    {
        public string levelId;
        public string levelName;
        public string deviceId;
        public long createdTimestamp;
        public string groundConfigs;
        public string moveableConfigs;
    }

    [Serializable]
    public class LevelList
    {
        public List<LevelConfiguration> levels;
    }

    [Serializable]
    public class TileList
    {
        public List<TileConfig> tiles;
    }

    /// <summary>
    /// One grid cell of a saved level; category and subcategory hold AssetType names.
    /// </summary>
    [Serializable]
    public class TileConfig
    {
        public string assetName;
        public Vector3 actualPosition;
        public Vector3 virtualPosition;
        public Vector3 dimension;
        public bool isChild;
        public int linkIdentifier;
        public float colorR;
        public float colorG;
        public float colorB;
        public float colorA;
        public bool isLinked;
        public string category;
        public string subcategory;
        public int colorId;
    }
}
