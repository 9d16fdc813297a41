/*
 * Starts each level's background music through the shared MundoSound.backgroundMusic and keeps the
 * music and sound switches in PlayerPrefs as 1 or 0.
 */
using UnityEngine;

public class LevelMusic : MonoBehaviour
{
    [SerializeField] private AudioClip audioClip;

    private void Start()
    {
        // The track is replaced only when its name differs from "Sound: " plus this clip's name,
        // so a matching track keeps playing.
        if (MundoSound.backgroundMusic != null &&
            MundoSound.backgroundMusic.name != $"Sound: {audioClip.name}")
        {
            MundoSound.backgroundMusic.Stop();
            MundoSound.backgroundMusic = MundoSound.Play(audioClip, true);
        }
        else if (MundoSound.backgroundMusic == null)
        {
            MundoSound.backgroundMusic = MundoSound.Play(audioClip, true);
        }

        // handle volumes
        if (PlayerPrefs.HasKey("MusicOn"))
        {
            // A missing MusicOn key is saved as 1 and plays at full volume. Any stored value other
            // than 1 mutes the track.
            if (PlayerPrefs.GetInt("MusicOn") != 1)
            {
                MundoSound.backgroundMusic.volume = 0;
            }
        }
        else
        {
            PlayerPrefs.SetInt("MusicOn", 1);
            PlayerPrefs.Save();
            MundoSound.backgroundMusic.volume = 1;
        }


        // SoundOn is only given a default here, and ToggleSound flips it without changing any
        // audio source.
        if (!PlayerPrefs.HasKey("SoundOn"))
        {
            PlayerPrefs.SetInt("SoundOn", 1);
            PlayerPrefs.Save();
        }
    }

    public void ToggleSound()
    {
        if (PlayerPrefs.GetInt("SoundOn") == 1)
        {
            PlayerPrefs.SetInt("SoundOn", 0);
        }
        else
        {
            PlayerPrefs.SetInt("SoundOn", 1);
        }

        PlayerPrefs.Save();
    }

    public void ToggleMusic()
    {
        if (PlayerPrefs.GetInt("MusicOn") == 1)
        {
            PlayerPrefs.SetInt("MusicOn", 0);
            MundoSound.backgroundMusic.volume = 0;
        }
        else
        {
            PlayerPrefs.SetInt("MusicOn", 1);
            MundoSound.backgroundMusic.volume = 1;
        }

        PlayerPrefs.Save();
    }
}
