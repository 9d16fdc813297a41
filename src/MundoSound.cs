using UnityEngine;

/// <summary>
/// Sound pool: every clip plays on an AudioSource under one object that outlives scene loads, each
/// named "Sound: " and its clip's name. A source that has stopped is reused for the next clip.
/// </summary>
public static class MundoSound
{
    public static AudioSource backgroundMusic;

    private static GameObject pool;

    /// <summary>
    /// While the "SoundOn" preference is 0, sound effects are given a source but stay silent. The
    /// music is the loop started while no music plays; any other loop is an effect, such as the
    /// beam's hum.
    /// </summary>
    public static AudioSource Play(AudioClip clip, bool loop = false)
    {
        if (pool == null)
        {
            pool = new GameObject("MundoSound_Audio_Pool");
            Object.DontDestroyOnLoad(pool);
        }

        AudioSource source = null;
        foreach (AudioSource pooledSource in pool.GetComponentsInChildren<AudioSource>())
        {
            if (!pooledSource.isPlaying && pooledSource != backgroundMusic)
            {
                source = pooledSource;
                break;
            }
        }

        if (source == null)
        {
            GameObject sourceObject = new GameObject();
            sourceObject.transform.SetParent(pool.transform);
            source = sourceObject.AddComponent<AudioSource>();
        }

        source.gameObject.name = "Sound: " + (clip != null ? clip.name : string.Empty);
        source.clip = clip;
        source.loop = loop;

        bool isEffect = !loop || (backgroundMusic != null && backgroundMusic.isPlaying);
        if (!isEffect || PlayerPrefs.GetInt("SoundOn", 1) != 0)
        {
            source.Play();
        }

        return source;
    }
}
