/*
 * Keeps the player's level progress in PlayerPrefs and loads levels through sceneLoader. Awake
 * sets up one static instance, restores the highest unlocked level and prepares that many stage
 * buttons, and the GoToLevel methods record progress before each load.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelManagerScript : MonoBehaviour
{
    private int currentLevel;
    private int maxUnlockedLevel;

    [SerializeField] private List<GameObject> stageList;
    [SerializeField] private SceneLoader sceneLoader;
    public int score { get; private set; }

    public static LevelManagerScript instance { get; private set; }

    private void Awake()
    {
        // A second copy returns here without touching instance, PlayerPrefs or the stage buttons.
        if (instance != null && instance != this)
        {
            return;
        }
        instance = this;

        currentLevel = 0;
        PlayerPrefs.SetInt("CurrentLevel", 0);

        if (PlayerPrefs.HasKey("MaxUnlockedLevel"))
        {
            maxUnlockedLevel = PlayerPrefs.GetInt("MaxUnlockedLevel");
        }
        else
        {
            PlayerPrefs.SetInt("MaxUnlockedLevel", 1);
            maxUnlockedLevel = 1;
        }

        PlayerPrefs.Save();

        // unlock levels
        for (int i = 0; i < maxUnlockedLevel; i++)
        {
            // Stage i is level i + 1, so stageList needs at least maxUnlockedLevel entries. The
            // last child is hidden, and in the second-to-last child the first previousScore stars
            // turn white. A missing score key reads as 0, so no stars light.
            GameObject stage = stageList[i];
            Button stageButton = stage.GetComponent<Button>();
            stageButton.interactable = true;
            stage.transform.GetChild(stage.transform.childCount - 1).gameObject.SetActive(false);
            // star coloring
            int previousScore = PlayerPrefs.GetInt($"ScoreStage{i + 1}");
            GameObject starPanel = stage.transform.GetChild(stage.transform.childCount - 2).gameObject;
            for (int j = 0; j < previousScore; j++)
            {
                starPanel.transform.GetChild(j).GetComponent<UnityEngine.UI.Image>().color = Color.white;
            }
        }
    }

    public void GoToNextLevel()
    {
        // Pre-increment: from level 2 this loads level 3.
        GoToLevel(++currentLevel);
    }

    public int GetCurrentLevel()
    {
        return currentLevel;
    }

    public void GoToLevel(int levelNumber)
    {
        currentLevel = levelNumber;
        // The unlock mark only grows: with 3 unlocked, going to 5 stores 5, while going to 2 keeps
        // 3.
        if (maxUnlockedLevel < levelNumber)
        {
            maxUnlockedLevel = levelNumber;
            PlayerPrefs.SetInt("MaxUnlockedLevel", maxUnlockedLevel);
        }

        PlayerPrefs.SetInt("CurrentLevel", levelNumber);
        PlayerPrefs.Save();
        sceneLoader.LoadLevelByInt(levelNumber);
    }

    public void GoToLevel(string levelName)
    {
        sceneLoader.LoadLevelByName(levelName);
    }
}
