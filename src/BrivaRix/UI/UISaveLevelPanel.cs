using UnityEngine;
using UnityEngine.UI;
using BrivaRix.Core;
using BrivaRix.UI;
using TMPro;
using BrivaRix.Utilities;

namespace BrivaRix.UI
{
  /// <summary>
  /// Save panel that sends the typed level name to the level builder when one is assigned,
  /// otherwise to the custom level manager.
  /// </summary>
  public class UISaveLevelPanel : UIBase
  {
    public Text levelNameTextBox;
    public InputField saveInputField;
    public LevelBuilder builder;
    public CustomLevelManager manager;

    protected override void Start ()
    {
      Initialise ();
    }

    /// <summary>
    /// When the builder already holds a configuration, its name is shown and locked so the level is
    /// saved under the same name; otherwise the field is emptied and opened for a new name.
    /// </summary>
    public void SetupUI(){
      if ((builder != null) && (builder.LevelConfiguration != null)) {
        saveInputField.text = builder.LevelConfiguration.levelName;
        saveInputField.interactable = false;
      } else {
        saveInputField.text = "";
        saveInputField.interactable = true;
      }
    }

    /// <summary>
    /// The name is read from levelNameTextBox, not from saveInputField.
    /// </summary>
    public void SaveLevel () {
      if (builder != null) {
        builder.SaveLevel (levelNameTextBox.text);
      } else if (manager != null) {
        manager.SaveLevel (levelNameTextBox.text);
      }
    }
  }
}
