using UnityEngine;

/// <summary>
/// A raised tile tied to a laser switch; it starts neither standable nor movable until
/// ChangeCanStandOn allows it.
/// </summary>
public class LaserPlatformScript : BlockScript
{
    [SerializeField]
    private int switchPlatformNumber;
    public LaserSwitchScript linkedSwitch;
    private AudioClip stepOnSwitch;
    private AudioClip stepOffSwitch;
    private AudioSource lastPlayedAC;

    public int SwitchPlatformNumber
    {
        get { return switchPlatformNumber; }
        set { switchPlatformNumber = value; }
    }

    protected override void Start()
    {
        canStandOn = false;
        canMove = false;
        stepOnSwitch = Resources.Load<AudioClip>("Audio/FloorButton Pressed");
        stepOffSwitch = Resources.Load<AudioClip>("Audio/FloorButton Released");
        // Flags are set before base.Start in case the base setup reads them.
        base.Start();
    }

    public int GetSwitchPlatformNumber()
    {
        return switchPlatformNumber;
    }

    public void ChangeCanStandOn(bool standable)
    {
        canStandOn = standable;
    }

    public void MovePlatform()
    {
        //Stop the sound if it is playing
        if(lastPlayedAC != null && lastPlayedAC.isPlaying) { lastPlayedAC.Stop(); }
        Vector3 localPos = transform.localPosition;
        if (canStandOn)
        {
            localPos.y = 0.85f;
            transform.localPosition = localPos;
            lastPlayedAC = MundoSound.Play(stepOnSwitch);
        }
        else
        {
            lastPlayedAC = MundoSound.Play(stepOffSwitch);
            // Lowering waits 0.2 seconds so the release sound leads the motion; the lambda
            // sets y to 0 on the position read here. A platform raised again in the meantime
            // stays up.
            Delay(0.2f, () => 
            {
                if (canStandOn) return;
                localPos.y = 0.0f;
                transform.localPosition = localPos;
            });
        }
        // In the lowering branch this writes the unchanged position, so the platform stays up
        // until the delayed callback runs.
        transform.localPosition = localPos;
    }

    public override void Delay(float duration, System.Action callback)
    {
        base.Delay(duration, callback);
    }
}
