using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A switch that, when reached by a beam, makes its numbered platform standable and swaps its
/// materials.
/// </summary>
public class LaserSwitchScript : BlockScript
{
    [SerializeField] private int switchPlatformNumber;
    [SerializeField] private SwitchMaterialsScript[] switchMaterialScripts;

    public LaserPlatformScript syncedPlatform;

    public int SwitchPlatformNumber
    {
        get => switchPlatformNumber;
        set => switchPlatformNumber = value;
    }

    /// <summary>
    /// RelinkSwitch runs before and after base.Start so the platform link is set both before and
    /// after base initialisation.
    /// </summary>
    protected override void Start()
    {
        // Overwrites default Start method from BlockScript....
        RelinkSwitch();
        canStandOn = false;
        canMove = false;
        if (syncedPlatform == null)
        {
            Debug.LogError("Must have a synced platform on highlighted GameObject", gameObject);
            RelinkSwitch();
        }

        base.Start();
        RelinkSwitch();

        // base.Start is called prior to assigning synced platform in the level editor.
        // base.Start is responsible for adding lasers so their must be a method called after the length of time it takes
        // for base.Start to be called....
        StartCoroutine(Delay(() => { StartCoroutine(DelayedTriggerPlatformIfHitByLaser()); }));
    }

    private IEnumerator Delay(UnityAction onComplete)
    {
        yield return new WaitForSeconds(2f);
        onComplete?.Invoke();
    }

    private IEnumerator DelayedTriggerPlatformIfHitByLaser()
    {
        yield return null;
        // Set the platform color based on whether it is on...
        if (tilemap != null && tilemap.GetFloorGrid()[xPositionInGrid, zPositionInGrid] != null &&
            tilemap.GetFloorGrid()[xPositionInGrid, zPositionInGrid].lasers.Count > 0)
        {
            // Skip Animation...
            if (syncedPlatform != null)
            {
                TriggerPlatform(true);
                syncedPlatform.MovePlatform();
            }
        }
    }

    public void RelinkSwitch()
    {
        // Every platform with the same number is visited; if several match, the last one found
        // becomes the synced platform.
        LaserPlatformScript[] platforms = FindObjectsOfType<LaserPlatformScript>();
        // Find synced platform based on number...

        // Search list of "platforms"
        foreach (LaserPlatformScript platform in platforms)
        {
            if (platform.GetSwitchPlatformNumber() == switchPlatformNumber)
            {
                syncedPlatform = platform;
                // Find the platform script that has the equivalent switch platform number
                // and tell that platform what object managers this...
                syncedPlatform.linkedSwitch = this;
            }
        }
    }

    /// <summary>
    /// true makes the platform standable and uses material index 1; false uses index 0. Needs
    /// syncedPlatform set, or this throws.
    /// </summary>
    public void TriggerPlatform(bool isHitByLaser)
    {
        syncedPlatform.ChangeCanStandOn(isHitByLaser);
        int index = 0;

        if (isHitByLaser == true)
        {
            index = 1;
        }

        foreach (SwitchMaterialsScript switchMaterialScript in switchMaterialScripts)
        {
            switchMaterialScript.SwitchMaterial(index);
        }
    }
}
