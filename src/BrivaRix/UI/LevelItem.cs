using UnityEngine;
using UnityEngine.UI;
using BrivaRix.Core;

namespace BrivaRix.UI
{
    /// <summary>
    /// One row of the custom level list: shows a level's name and date and wires its play, edit and
    /// delete buttons.
    /// </summary>
    public class LevelItem : UIBase
    {
        public Text levelNameText;
        public Text dateText;
        public Button playButton;
        public Button editButton;
        public Button deleteButton;

        public void PopulateData(string levelId, string levelName, string deviceId, string date, CustomLevelLoader loader, UILevelPanel panel)
        {
            levelNameText.text = levelName;
            dateText.text = date;

            playButton.onClick.AddListener(delegate {
                panel.Hide();
                loader.StartLevel(levelId);
            });
            editButton.onClick.AddListener(delegate {
                loader.EditLevel(levelId);
            });
            // The prompt's confirm button deletes the level.
            deleteButton.onClick.AddListener(delegate {
                panel.promptPanel.ShowPrompt(loader, levelId);
            });
        }
    }
}
