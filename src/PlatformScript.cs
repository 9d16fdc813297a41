using UnityEngine;

/// <summary>
/// Creates objects that have a Linked Switch. Inherits From BlockScript.cs.
/// Platforms will affect the playability of a level. When a player is on one, it is like a bridge; but when they are off, they are like walls which means that they cannot be on them.
/// </summary>
public class PlatformScript : BlockScript
{
    [SerializeField]
    private int switchPlatformNumber;
    public SwitchScript linkedSwitch;
    

    public PlatformScript()
    {

    }

    /// <summary>
    /// Gets or sets the switch platform number from enter number indicator.
    /// </summary>
    public int SwitchPlatformNumber { get { return switchPlatformNumber; } set { switchPlatformNumber = value; } }
    // Use this for initialization
    protected override void Start()
    {
        // A platform starts out as a wall until its switch raises it.
        canStandOn = false;
        canMove = false;
        base.Start();
    }

    /// <summary>
    /// Returns switchPlatformNumber for comparison purposes.
    /// </summary>
    public int GetSwitchPlatformNumber()
    {
        return switchPlatformNumber;
    }

    /// <summary>
    /// Delimits whether the platform can be walked upon or not.
    /// </summary>
    /// <param name="standable"></param>
    public void ChangeCanStandOn(bool standable)
    {
        Vector3 v3 = transform.localPosition;
        canStandOn = standable;
        if (standable)
        {
            // When raised to y = 0.85 the platform sits level as a bridge; it drops back to 0
            // after a 0.2 second delay.
            v3.y = 0.85f;
            transform.localPosition = v3;
        }
        else
        {
            // The lambda captures v3, so the callback sets y to 0 even though the position was
            // already written in the line below. A platform raised again in the meantime stays up.
            Delay(0.2f, () =>
            {
                if (canStandOn) return;
                v3.y = 0;
                transform.localPosition = v3;
            });
        }
        transform.localPosition = v3;
    }

    public override void Delay(float duration, System.Action callback)
    {
        base.Delay(duration, callback);
    }
}
