/*
 * Plain data holder that pairs a tile name with a TileType; the defaults are "NoName" and
 * Disabled.
 */
using UnityEngine;

public class Tile
{
	string tileName;
	TileType tileType;

    public Tile()
    {
        tileName = "NoName";
        tileType = TileType.Disabled;
    }

    public Tile(string name, TileType type)
    {
        tileName = name;
        tileType = type;
    }
}
