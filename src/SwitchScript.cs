using DG.Tweening;
using UnityEngine;

/// <summary>
/// Activates the platform when stood on
/// </summary>
public class SwitchScript : BlockScript
{
    #region Public, Constant Parameters
    public int SwitchPlatformNumber
    {
        get
        {
            return switchPlatformNumber;
        }

        set
        {
            switchPlatformNumber = value;
        }
    } 

    #endregion

    #region Private variables
    /// <summary>
    /// The switch number of the platform.
    /// </summary>
    [SerializeField]
    private int switchPlatformNumber;

    /// <summary>
    /// Highlights for the switches
    /// </summary>
    [SerializeField]
    private ParticleSystem[] highlights;

    /// <summary>
    /// The platform that this script is linked to
    /// </summary>
    public PlatformScript syncedPlatform;

    /// <summary>
    /// Audio for the Floor Pressing Action
    /// </summary>
    private AudioClip stepOnSwitch;

    /// <summary>
    /// Audio for the Floor Non Pressing Action
    /// </summary>
    private AudioClip stepOffSwitch;

    /// <summary>
    /// Takes note of last played audio source player (that also contains the sound)
    /// </summary>
    private AudioSource lastPlayedAC;

    /// <summary>
    /// The actual switch
    /// </summary>
    private Transform switchButton;

    /// <summary>
    /// Takes not of original position of switch button, used to launch switch back up
    /// </summary>
    private float originalYOfSwitchButton;

    /// <summary>
    /// Time to toggle switches
    /// </summary>
    [SerializeField]
    private float duration;
    #endregion

    protected override void Start()
    {
        // Resources.Load only finds these clips if they sit under a Resources/Audio folder.
        stepOnSwitch = Resources.Load<AudioClip>("Audio/FloorButton Pressed");
        stepOffSwitch = Resources.Load<AudioClip>("Audio/FloorButton Released");
        // The button child must carry exactly this name.
        switchButton = transform.FindChildByRecursive("switch_round_button01_geo");

        // The released height is captured here, before any tween has moved the button.
        originalYOfSwitchButton = switchButton.localPosition.y;

        canStandOn = true;
        canMove = false;

        // A missing platform is only logged; TriggerPlatform tries RelinkSwitch later.
        if (syncedPlatform == null)
        {
            Debug.LogError("Must have a synced platform on highlighted GameObject", gameObject);
        }

        base.Start();

        foreach(ParticleSystem highlight in highlights)
        {
            highlight.Stop();
        }

        // base.Start() runs first so the grid position is set before this check. If the cell is
        // already occupied at load, the switch starts pressed, with its highlights on.
        if(tilemap.GetPlayGrid()[xPositionInGrid, zPositionInGrid] != null)
        {
            TriggerPlatform(true);
        }
    }
    /// <summary>
    /// Restores Link between Switch and platform back, must have corresponding switch name
    /// </summary>
    public void RelinkSwitch()
    {
        foreach(PlatformScript platform in FindObjectsOfType<PlatformScript>())
        {
            // If several platforms share the number, the last one found wins.
            if(platform.GetSwitchPlatformNumber() == switchPlatformNumber)
            {
                syncedPlatform = platform;
                syncedPlatform.linkedSwitch = this;
            }
        }
    }
    /// <summary>
    /// Trigger playing/ reverse play animations of switch. Also able to toggle the nearest desired platform
    /// </summary>
    /// <param name="pressed">Whether the switch is pressed, which also lets the synced platform be stood on</param>
    public void TriggerPlatform(bool pressed)
    {
        // The previous clip is stopped so the press and release sounds never overlap.
        if (lastPlayedAC != null && lastPlayedAC.isPlaying)
        {
            lastPlayedAC.Stop();
        }

        if (pressed)
        {
            // Pressed means local y 0; release returns the button to the captured original height.
            switchButton.DOLocalMoveY(0, duration);
            lastPlayedAC = MundoSound.Play(stepOnSwitch);

            foreach (ParticleSystem highlight in highlights)
            {
                highlight.Play();
            }
        }
        else
        {
            switchButton.DOLocalMoveY(originalYOfSwitchButton, duration);
            lastPlayedAC = MundoSound.Play(stepOffSwitch);

            foreach (ParticleSystem highlight in highlights)
            {
                highlight.Stop();
            }
        }

        // The link is restored lazily when it has been lost.
        if (syncedPlatform == null)
        {
            RelinkSwitch();
        }

        if (syncedPlatform != null)
        {
            syncedPlatform.ChangeCanStandOn(pressed);
        }
    }


}
