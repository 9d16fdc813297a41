/*
 * Makes a floor block that pairs itself with the fabricator sharing its activator number and, when
 * triggered, has that fabricator create a block and swaps its own material. Start links the pair
 * before calling base Start, so the block is placed in the tilemap grids before the play grid cell
 * above it is read. If something already stands there at load, the fabricator fires at once.
 */
using UnityEngine;

public class ActivatorScript : BlockScript
{
    [SerializeField] private int activatorNumber;
    AudioClip stepOnSwitch, stepOffSwitch;

    AudioSource lastPlayedAC;

    public int ActivatorNumber
    {
        get
        {
            return activatorNumber;
        }
        set
        {
            activatorNumber = value;
        }
    }

    public FabricatorScript syncedFabricator;

    [SerializeField]
    SwitchMaterialsScript sms;

    // Start is called before the first frame update
    protected override void Start()
    {
        stepOnSwitch = Resources.Load<AudioClip>("Audio/FloorButton Pressed");
        stepOffSwitch = Resources.Load<AudioClip>("Audio/FloorButton Released");
        RelinkSwitch();
        
        canStandOn = true;
        canMove = false;

        if(syncedFabricator == null)
        {
            Debug.LogError("Must have a synced platform on highlighted GameObject", this.gameObject);
        }


        base.Start();
        if (tilemap.GetPlayGrid()[this.xPositionInGrid, this.zPositionInGrid] != null)
        {
            TriggerFabricator(true);
        }
    }

    /// <summary>
    /// Scans every FabricatorScript in the scene. If several share the number, the last one found
    /// becomes syncedFabricator, but each match still gets linkedActivator pointed at this
    /// activator.
    /// </summary>
    public void RelinkSwitch()
    {
        foreach (FabricatorScript fabricator in UnityEngine.Object.FindObjectsOfType<FabricatorScript>())
        {
            if(fabricator.GetActivatorNumber() == this.activatorNumber)
            {
                syncedFabricator = fabricator;
                syncedFabricator.linkedActivator = this;
            }
        }
    }

    /// <summary>
    /// True creates the fabricator's block and sets material 1. False only sets material 0 and
    /// leaves the fabricator alone.
    /// </summary>
    public void TriggerFabricator(bool createBlock)
    {
        if (createBlock)
        {
            syncedFabricator.CreateBlock();

            sms.SwitchMaterial(1);
        }
        else
        {
            sms.SwitchMaterial(0);
        }
    }
}
