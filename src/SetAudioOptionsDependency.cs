/*
 * Audio options screen. Start shows the on or off icon for music and sound from the PlayerPrefs
 * MusicOn and SoundOn values, and finds the LevelMusic on the object named LevelMusicAndScore. The
 * toggle methods forward to that LevelMusic.
 */
using UnityEngine;

public class SetAudioOptionsDependency : MonoBehaviour {

	[SerializeField] GameObject musicOn;
	[SerializeField] GameObject musicOff;
    [SerializeField] GameObject soundOn;
    [SerializeField] GameObject soundOff;
    LevelMusic audioManager;
    
    // Use this for initialization
    void Start () {

        // Only a stored 1 counts as on; a missing key reads as 0, so the off icons show.
        musicOn.SetActive(PlayerPrefs.GetInt("MusicOn") == 1);
        musicOff.SetActive(!(PlayerPrefs.GetInt("MusicOn") == 1));
        soundOn.SetActive(PlayerPrefs.GetInt("SoundOn") == 1);
        soundOff.SetActive(!(PlayerPrefs.GetInt("SoundOn") == 1));

        audioManager = GameObject.Find("LevelMusicAndScore").GetComponent<LevelMusic>();
    }

    public void ToggleMusic()
    {
        audioManager.ToggleMusic();
    }

    public void ToggleSound()
    {
        audioManager.ToggleSound();
    }

}
