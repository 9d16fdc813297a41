/*
 * Passes scene changes on to a SceneLoader. The int-based methods first save the target build
 * index as "CurrentLevel" in PlayerPrefs. The string-based method first destroys objectToDestroy,
 * and ReloadScene reloads the active scene by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SimpleSceneSwitcher: MonoBehaviour {
	
    [SerializeField]
    private SceneLoader sceneLoader;
    public GameObject [] objectToDestroy;

    public void SwitchScene(int levelNumber)
    {
        PlayerPrefs.SetInt("CurrentLevel",levelNumber);
        // Save writes the preference to disk before the load starts.
        PlayerPrefs.Save();

        sceneLoader.LoadLevelByInt(levelNumber);
    }

    public void SwitchNextScene()
    {
        int levelNumber = SceneManager.GetActiveScene().buildIndex;
        // The next level is the active scene's build index plus one; for example, index 3 loads 4.
        levelNumber++;

        PlayerPrefs.SetInt("CurrentLevel", levelNumber);
        PlayerPrefs.Save();
        sceneLoader.LoadLevelByInt(levelNumber);
    }

    public void SwitchScene(string levelName)
    {
        if (objectToDestroy.Length > 0)
        {
            foreach (GameObject destroyObject in objectToDestroy)
            {
                // Destroy takes effect at the end of the frame, while the loader's fade-in is
                // still running.
                Destroy(destroyObject);
            }
        }
        sceneLoader.LoadLevelByName(levelName);
    }

    public void ReloadScene()
    {
        sceneLoader.LoadLevelByName(SceneManager.GetActiveScene().name);
    }
}
