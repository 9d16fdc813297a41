/*
 * Coordinates the custom-level screens: the level list and player (CustomLevelLoader) and the
 * editor (LevelBuilder), with levels kept on a web service through DataManager or in a local JSON
 * file. RefreshData reloads the list from whichever store useRESTFulService selects, and
 * ShowCustomLevel resets the player and shows the result. SaveLevel and DeleteLevel write to the
 * same store and refresh or update the list. _isPlaying, _isRoot and _currentLevelPreview are
 * shared with the loader. They decide what the home buttons, the list toggle and the score panel
 * do.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using BrivaRix.Core;
using BrivaRix.Core.Level;
using Core.Data;
using BrivaRix.Utilities;
using BrivaRix.UI;

namespace BrivaRix.Core
{
public class CustomLevelManager : MonoBehaviour
{
    public GameObject customLevelGroup;
    public GameObject levelEditorGroup;
    public CustomLevelScoreUI scorePanel;
    public UILevelPanel levelListPanel;
    public UIBase dataLoadingPanel;
    public UIBase dataSavingPanel;
    public UIBase errorCustomLevelPanel;
    public UIErrorPanel errorLevelEditorPanel;

    public SimpleSceneSwitcher sceneSwitcher;

    private CustomLevelLoader _loader;
    private LevelBuilder _builder;
    private string _dataPath;
    private LevelList _levelList;
    /// <summary>
    /// Non-null while a level from the editor is being previewed; it takes priority over any
    /// configuration passed to SaveLevel.
    /// </summary>
    private LevelConfiguration _currentLevelPreview;
    private bool _isPlaying;

    public bool useRESTFulService = true;
    private List<TileConfig> _tileConfigs = new List<TileConfig> ();
    private bool _isRoot = true;

    public bool IsPlaying {
        get { return _isPlaying; }
        set { _isPlaying = value; }
    }

    public bool IsRoot {
        get { return _isRoot; }
        set { _isRoot = value; }
    }

    public LevelList levelList {
        get { return _levelList; }
        set { _levelList = value; }
    }

    /// <summary>
    /// While playing, the home confirmation tears down the level and returns to the list; otherwise
    /// it leaves for the level-select scene.
    /// </summary>
    public void OnHomeYesButtonClicked ()
    {
        if (_isPlaying) {
            _loader.replayButton.SetActive (false);
            _loader.ResetLevel ();
            levelListPanel.Show ();
            _isPlaying = false;
        } else {
            sceneSwitcher.SwitchScene ("LevelSelect");
        }
    }

    public void OnHomeNoButtonClicked ()
    {
        if (!_isPlaying) {
            levelListPanel.Show ();
        }
    }

    /// <summary>
    /// Ignored while a preview or a game is running.
    /// </summary>
    public void ToggleLevelList (bool isActive)
    {
        if ((_currentLevelPreview != null) || (_isPlaying)) {
            return;
        }

        if (isActive) {
            levelListPanel.Show ();
        } else {
            levelListPanel.Hide ();
        }
    }

    private void Awake ()
    {
        // Set in Awake so the path exists before Start calls RefreshData.
        _dataPath = Application.persistentDataPath + "/levels.data";
    }

    /// <summary>
    /// The loader and builder are fetched before ShowCustomLevel, which uses both.
    /// </summary>
    private void Start ()
    {
        if (customLevelGroup != null) {
            _loader = customLevelGroup.GetComponent<CustomLevelLoader> ();
        }

        if (levelEditorGroup != null) {
            _builder = levelEditorGroup.GetComponent<LevelBuilder> ();
        }

        ShowCustomLevel ();
        _isPlaying = false;
        _isRoot = true;
    }

    public void DisplayScore (int numberOfStars)
    {
        // Tells the score panel whether the finished level was a preview.
        scorePanel.DisplayScoreUI (numberOfStars, _currentLevelPreview == null ? false : true);
    }

    public void PreviewLevel (LevelConfiguration levelConfig = null)
    {
        _isPlaying = true;
        _isRoot = false;
        _currentLevelPreview = levelConfig;

        _builder.Hide ();
        _loader.PreviewLevel (levelConfig);
    }

    public void CreateNewLevel ()
    {
        _loader.Hide ();
        _builder.Show (null, true);
    }

    public void ShowCustomLevel ()
    {
        _loader.ResetLevel ();
        _loader.replayButton.SetActive (false);
        _loader.InitialiseScoreUI ();

        _builder.Hide ();
        _loader.levelListUI.HideList ();
        // The list is shown on success and on error; after an error it holds whatever RefreshData
        // left, which is null.
        RefreshData (delegate () {
            _loader.Show (_levelList);
            dataLoadingPanel.Hide ();
        }, delegate (string e) {
            _loader.Show (_levelList);
            errorCustomLevelPanel.Show ();
            dataLoadingPanel.Hide ();
        });
    }

    public void EditLevel (string levelId)
    {
        // String equality through ==, so a level with a null id does not throw here.
        IEnumerable<LevelConfiguration> matches = _levelList.levels.Where (delegate (LevelConfiguration l) {
            return l.levelId == levelId;
        });

        if (matches.Count () > 0) {
            LevelConfiguration lc = matches.First ();
            _builder.Show (lc, true);
            _loader.Hide ();
        }
    }

    public void PlayingGame ()
    {
        _isPlaying = true;
        _isRoot = false;
        _loader.replayButton.SetActive (true);
    }

    public void OnSaveLevelButtonClicked ()
    {
        SaveLevel ((LevelConfiguration) null);
    }

    public void SaveLevel (string levelName)
    {
        if (_currentLevelPreview != null) {
            _currentLevelPreview.levelName = levelName;
        }
        SaveLevel ((LevelConfiguration) null);
    }

    private void OnSaveError (LevelConfiguration levelConfig)
    {
        SaveLevel (levelConfig);
    }

    /// <summary>
    /// The previewed level wins over levelConfig. On the service path, an error shows the editor
    /// error panel, whose retry calls OnSaveError and so SaveLevel again.
    /// </summary>
    public void SaveLevel (LevelConfiguration levelConfig = null)
    {
        LevelConfiguration lc = null;

        if (_currentLevelPreview != null) {
            lc = _currentLevelPreview;
        } else {
            lc = levelConfig;
        }


        if (useRESTFulService) {
            lc.deviceId = SystemInfo.deviceUniqueIdentifier;
            dataSavingPanel.Show ();
            string json = JsonUtility.ToJson (lc);
            DataManager.Instance.PostLevel (json, delegate (string result) {
                dataSavingPanel.Hide ();
                _currentLevelPreview = null;
                ShowCustomLevel ();
            }, delegate (string error) {
                dataSavingPanel.Hide ();
                errorLevelEditorPanel.Show ();
                errorLevelEditorPanel.SetupUI (lc, OnSaveError);
            });
        } else {
            if (levelList == null) {
                levelList = new LevelList ();
                levelList.levels = new List<LevelConfiguration> ();
            }

            // Stored as whole seconds since the Unix epoch.
            lc.createdTimestamp = (long) ((DateTime.UtcNow - new DateTime (1970, 1, 1)).TotalSeconds);

            // A level without an id is new; it gets a GUID and is appended. Otherwise the last
            // entry with the same id is replaced, and an id not in the list leaves the list
            // unchanged.
            if (string.IsNullOrEmpty (lc.levelId)) {
                lc.levelId = Guid.NewGuid ().ToString ();
                levelList.levels.Add (lc);
            } else {
                int index = -1;
                for (int i = 0; i < levelList.levels.Count; i++) {
                    if (levelList.levels[i].levelId.Equals (lc.levelId)) {
                        index = i;
                    }
                }

                if (index > -1) {
                    levelList.levels[index] = lc;
                }
            }

            string json = JsonUtility.ToJson (levelList);

            // The whole list is rewritten each time; an existing file is deleted first, then
            // created again.
            if (!File.Exists (_dataPath)) {
                StreamWriter writer = File.CreateText (_dataPath);

                writer.WriteLine (json);

                writer.Close ();
            } else {
                File.Delete (_dataPath);
                StreamWriter writer = File.CreateText (_dataPath);

                writer.WriteLine (json);

                writer.Close ();
            }

            _currentLevelPreview = null;
            ShowCustomLevel ();
        }
    }

    /// <summary>
    /// Leaves the preview and reopens the builder.
    /// </summary>
    public void EndPreview ()
    {
        _isPlaying = false;
        _currentLevelPreview = null;
        _loader.ResetLevel ();
        _loader.Hide ();
        _builder.Show (null, false);
    }

    /// <summary>
    /// _levelList is cleared first, so a failed or empty load leaves it null. On the service path
    /// an empty result also leaves it null, and errors go straight to onError.
    /// </summary>
    private void RefreshData (UnityAction onComplete = null, UnityAction<string> onError = null)
    {
        _levelList = null;

        dataLoadingPanel.Show ();

        if (useRESTFulService) {
            DataManager.Instance.GetAll (delegate (string result) {
                if (!string.IsNullOrEmpty (result)) {
                    _levelList = JsonUtility.FromJson<LevelList> (result);
                }

                if (onComplete != null) {
                    onComplete ();
                }
            }, onError);
        } else {
            // A missing local file counts as success with no levels; onComplete still runs.
            if (File.Exists (_dataPath)) {
                StreamReader reader = File.OpenText (_dataPath);
                string fileContents = string.Empty;
                // ReadToEnd consumes the rest of the stream, so this loop runs at most once.
                while (!reader.EndOfStream) {
                    fileContents = reader.ReadToEnd ();
                }
                reader.Close ();

                _levelList = JsonUtility.FromJson<LevelList> (fileContents);
            }

            if (onComplete != null) {
                onComplete ();
            }
        }
    }

    public void DeleteLevel (string levelId)
    {
        // Removes the first level with this id and updates the list shown before it is deleted on
        // the service or written.
        IEnumerable<LevelConfiguration> matches = _levelList.levels.Where (delegate (LevelConfiguration l) {
            return l.levelId == levelId;
        });

        if (matches.Count () > 0) {
            LevelConfiguration lc = matches.First ();
            _levelList.levels.Remove (lc);
            _loader.UpdateLevelList (_levelList);
            // The web service keeps its own list, so the deletion goes there; after an error the
            // list is loaded again. Otherwise the shortened list is saved to the local file.
            if (useRESTFulService) {
                // A successful delete needs no follow-up because the shown list was already
                // updated.
                DataManager.Instance.DeleteLevel (levelId, null, delegate (string e) {
                    ShowCustomLevel ();
                });
                return;
            }

            // Same full rewrite of the local file as in SaveLevel.
            string json = JsonUtility.ToJson (_levelList);

            if (!File.Exists (_dataPath)) {
                StreamWriter writer = File.CreateText (_dataPath);

                writer.WriteLine (json);

                writer.Close ();
            } else {
                File.Delete (_dataPath);
                StreamWriter writer = File.CreateText (_dataPath);

                writer.WriteLine (json);

                writer.Close ();
            }
        }
    }
}
}
