/// <summary>
/// An enum with a single member, Disabled, whose underlying value is 0.
/// </summary>
public enum TileType
{
    Disabled
}
