/*
 * Builds playable custom levels from stored configurations, tears them down again, and switches
 * the level-list, score and preview panels around them. StartLevel, ReplayLevel and PreviewLevel
 * all go through LoadLevelAssets. It first calls ResetLevel to destroy the previous level's
 * objects and clear the registered switches and activators. It then instantiates ground tiles,
 * then moveable tiles, through CreateLevelTile, which sets grid positions, colours and link
 * numbers. Relinking runs only after every tile exists. After that it activates the curtain,
 * advances the sequencer, enables the controls and reports play to CustomLevelManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using BrivaRix.Core;
using BrivaRix.Core.Level;
using BrivaRix.UI;
using BrivaRix.Utilities.Level;

namespace BrivaRix.Core
{
public class CustomLevelLoader : MonoBehaviour
{
    public Transform levelAssetParent;
    public LevelSequencer levelSequencer;
    public ControlsStateMachineScript stateMachine;
    public NewControlsScript ncs;
    public UILevelPanel levelListPanel;
    public GameObject curtain;
    public UIBase scoreUI;
    public UIBase previewPanelUI;
    public UILevelPanel levelListUI;

    public Tilemap tileMap;
    public Camera targetCamera;

    public bool skipLevelAsset;

    public CustomLevelManager manager;

    public GameObject homeButton;
    public GameObject replayButton;
    public GameObject settingsButton;

    private string _dataPath;
    private string _dataJSON;
    /// <summary>
    /// Keyed by asset name; holds the first prefab loaded for each name, and instantiation always
    /// uses that cached prefab.
    /// </summary>
    private Dictionary<string, GameObject> _prefabPool = new Dictionary<string, GameObject> ();
    /// <summary>
    /// Every root tile instantiated for the current level, kept so ResetLevel can destroy them.
    /// </summary>
    private List<GameObject> _loadedLevelObjects = new List<GameObject> ();

    /// <summary>
    /// Set only by StartLevel, so ReplayLevel never repeats a preview.
    /// </summary>
    private LevelConfiguration _lastStartedLevel;
    private LevelList _levelList;
    /// <summary>
    /// Filled while tiles are created and relinked once the whole level exists; cleared on each
    /// reset.
    /// </summary>
    private List<SwitchScript> switchScripts = new List<SwitchScript> ();
    private List<LaserSwitchScript> laserSwitchScripts = new List<LaserSwitchScript> ();
    private List<ActivatorScript> activatorScripts = new List<ActivatorScript> ();

    public void Start ()
    {
        ncs = FindObjectOfType<NewControlsScript> ();
        previewPanelUI.Hide ();
    }

    public void Hide ()
    {
        levelListUI.Hide ();
        gameObject.SetActive (false);
    }

    /// <summary>
    /// A null list is passed on as null to the panel, so the list still opens when loading failed.
    /// </summary>
    public void Show (LevelList levelList)
    {
        gameObject.SetActive (true);

        curtain.SetActive (false);
        homeButton.SetActive (true);

        if (scoreUI != null) {
            scoreUI.Initialise ();
        }

        levelListUI.Show ();
        levelListPanel.PopulateList (levelList != null ? levelList.levels : null);
    }

    public void InitialiseScoreUI ()
    {
        if (scoreUI != null) {
            scoreUI.Initialise ();
        }
    }

    public void UpdateLevelList (LevelList levelList)
    {
        levelListPanel.PopulateList (levelList != null ? levelList.levels : null);
    }

    /// <summary>
    /// Returns the manager to its root, not-playing state and swaps the score panel for the level
    /// list.
    /// </summary>
    public void EndLevel ()
    {
        manager.IsPlaying = false;
        manager.IsRoot = true;
        scoreUI.Hide ();
        levelListUI.Show ();
    }

    public void ReplayLevel ()
    {
        if (_lastStartedLevel != null) {
            LoadLevelAssets (_lastStartedLevel);
        }
    }

    /// <summary>
    /// Picks the first configuration in the manager's list whose id matches; an unknown id changes
    /// nothing beyond showing the buttons.
    /// </summary>
    public void StartLevel (string levelId)
    {
        homeButton.SetActive (true);
        replayButton.SetActive (true);
        LevelConfiguration lc = null;

        IEnumerable<LevelConfiguration> matches = manager.levelList.levels.Where (delegate (LevelConfiguration l)
        {
            return l.levelId.Equals (levelId);
        });

        if (matches.Count () > 0) {
            lc = matches.First ();
            _lastStartedLevel = lc;
            LoadLevelAssets (lc);
        }
    }

    public void EditLevel (string levelId)
    {
        manager.EditLevel (levelId);
    }

    public void DeleteLevel (string levelId)
    {
        manager.DeleteLevel (levelId);
    }

    /// <summary>
    /// Replay is hidden after loading because LoadLevelAssets ends in manager.PlayingGame, which
    /// turns it back on.
    /// </summary>
    public void PreviewLevel (LevelConfiguration levelConfig)
    {
        homeButton.SetActive (false);
        gameObject.SetActive (true);
        LoadLevelAssets (levelConfig);
        previewPanelUI.Show ();
        replayButton.SetActive (false);
    }

    /// <summary>
    /// The link lists are cleared so the next load registers only its own switches and activators.
    /// Objects, grid and sequencer are reset together so no state from the previous level remains.
    /// The camera goes back to a fixed orthographic size.
    /// </summary>
    public void ResetLevel ()
    {
        switchScripts.Clear ();
        laserSwitchScripts.Clear ();
        activatorScripts.Clear ();

        curtain.SetActive (false);

        foreach (GameObject levelObject in _loadedLevelObjects) {
            Destroy (levelObject);
        }

        _loadedLevelObjects.Clear ();
        tileMap.ClearGrid ();
        // Each level counts its own moves.
        FindObjectOfType<ScoreScript> ().ResetMovesTaken ();
        levelSequencer.ResetSequencer ();
        targetCamera.orthographicSize = 4.55f;
    }

    /// <summary>
    /// Always resets first, even when skipLevelAsset is set or lc is null; in those cases the level
    /// stays empty and controls and manager state are untouched.
    /// </summary>
    private void LoadLevelAssets (LevelConfiguration lc)
    {
        //Reset everything in the level----------
        ResetLevel ();

        if (skipLevelAsset) {
            return;
        }


        if (lc != null) {
            // Both tile lists are stored as JSON strings inside the configuration and parsed here
            // with Unity's JsonUtility.
            TileList groundTiles = JsonUtility.FromJson<TileList> (lc.groundConfigs);

            foreach (TileConfig tileConfig in groundTiles.tiles) {
                CreateLevelTile (tileConfig);
            }

            // Moveable tiles are created after the ground, so they are added to the scene later.
            TileList moveableTiles = JsonUtility.FromJson<TileList> (lc.moveableConfigs);

            foreach (TileConfig tileConfig in moveableTiles.tiles) {
                CreateLevelTile (tileConfig);
            }

            //Start the connections (i.e. switch to platform, activator to fabricator)--------------

            foreach (SwitchScript switchScript in switchScripts) {
                // Runs only once both tile lists exist, so every tile carrying a link number is
                // already in place.
                switchScript.RelinkSwitch ();
            }

            foreach (LaserSwitchScript laserSwitchScript in laserSwitchScripts) {
                laserSwitchScript.RelinkSwitch ();
            }

            foreach (ActivatorScript activatorScript in activatorScripts) {
                activatorScript.RelinkSwitch ();
            }

            // Game state is switched on only after the level is complete: curtain, next sequencer
            // task, controls, then the manager flags.
            curtain.SetActive (true);

            levelSequencer.Next ();

            ncs.enabled = true;
            manager.PlayingGame ();
        }
    }

    /// <summary>
    /// Configurations marked isChild only cache their prefab and produce no object. Root tiles are
    /// parented under levelAssetParent at actualPosition, and the components found on them are set
    /// up.
    /// </summary>
    private void CreateLevelTile (TileConfig tileConfig)
    {
        GameObject tile = (GameObject) Resources.Load ("Tiles/" + tileConfig.assetName, typeof(GameObject));

        if (!_prefabPool.ContainsKey (tileConfig.assetName)) {
            _prefabPool.Add (tileConfig.assetName, tile);
        }

        // Child configurations are skipped here.
        if (!tileConfig.isChild) {
            GameObject obj = GameObject.Instantiate (_prefabPool[tileConfig.assetName], Vector3.zero, Quaternion.identity);
            _loadedLevelObjects.Add (obj);
            obj.transform.SetParent (levelAssetParent);
            obj.transform.localPosition = tileConfig.actualPosition;
            GreaterBlockScript greaterBlock = obj.GetComponent<GreaterBlockScript> ();

            // Grid data is applied to tiles that have a GreaterBlockScript; block positions, colour
            // and link numbers also need its block list.
            if (greaterBlock != null) {
                // Dimension and virtual position are truncated to ints for the grid.
                greaterBlock.xLength = (int) tileConfig.dimension.x;
                greaterBlock.zLength = (int) tileConfig.dimension.z;
                greaterBlock.xPositionInGrid = (int) tileConfig.virtualPosition.x;
                greaterBlock.yPositionInGrid = (int) tileConfig.virtualPosition.y;
                greaterBlock.zPositionInGrid = (int) tileConfig.virtualPosition.z;

                if (greaterBlock.blockScriptList != null) {
                    // Block 0 sits at the tile's grid origin; every other block sits at the far
                    // corner. E.g. origin (2,0,3) with dimension x=2, z=3 gives block 0 at (2,0,3)
                    // and later blocks at (3,0,5).
                    for (int i = 0; i < greaterBlock.blockScriptList.Count; i++) {
                        if (i > 0) {
                            greaterBlock.blockScriptList[i].xPositionInGrid = greaterBlock.xPositionInGrid + (greaterBlock.xLength - 1);
                            greaterBlock.blockScriptList[i].yPositionInGrid = greaterBlock.yPositionInGrid;
                            greaterBlock.blockScriptList[i].zPositionInGrid = greaterBlock.zPositionInGrid + (greaterBlock.zLength - 1);
                        } else {
                            greaterBlock.blockScriptList[i].xPositionInGrid = greaterBlock.xPositionInGrid;
                            greaterBlock.blockScriptList[i].yPositionInGrid = greaterBlock.yPositionInGrid;
                            greaterBlock.blockScriptList[i].zPositionInGrid = greaterBlock.zPositionInGrid;
                        }

                        if (greaterBlock.blockScriptList[i].colourApplicator != null) {
                            // Built channel by channel from the configuration; the colour
                            // applicator then applies it to the block.
                            Color colour = new Color ();
                            colour.r = tileConfig.colorR;
                            colour.g = tileConfig.colorG;
                            colour.b = tileConfig.colorB;
                            colour.a = tileConfig.colorA;

                            greaterBlock.blockScriptList[i].colourApplicator.ApplyColour (colour);
                        }

                        greaterBlock.blockScriptList[i].greaterBlockScript = greaterBlock;

                        // Switches and activators are found on the whole tile object and take the
                        // tile's link identifier. They are registered for relinking, while
                        // platforms and fabricators receive the same number so that matching pairs
                        // share it.
                        SwitchScript switchScript = obj.GetComponentInChildren<SwitchScript> ();

                        if (switchScript != null) {
                            switchScript.SwitchPlatformNumber = tileConfig.linkIdentifier;
                            switchScripts.Add (switchScript);

                        }

                        LaserSwitchScript laserSwitchScript = obj.GetComponentInChildren<LaserSwitchScript> ();

                        if (laserSwitchScript != null) {
                            laserSwitchScript.SwitchPlatformNumber = tileConfig.linkIdentifier;
                            laserSwitchScripts.Add (laserSwitchScript);
                        }

                        ActivatorScript activatorScript = obj.GetComponentInChildren<ActivatorScript> ();

                        if (activatorScript != null) {
                            activatorScript.ActivatorNumber = tileConfig.linkIdentifier;
                            activatorScripts.Add (activatorScript);

                        }

                        PlatformScript platform = obj.GetComponentInChildren<PlatformScript> ();

                        if (platform != null) {
                            platform.SwitchPlatformNumber = tileConfig.linkIdentifier;
                        }

                        LaserPlatformScript laser = obj.GetComponentInChildren<LaserPlatformScript> ();

                        if (laser != null) {
                            laser.SwitchPlatformNumber = tileConfig.linkIdentifier;
                        }

                        FabricatorScript fabricator = obj.GetComponentInChildren<FabricatorScript> ();

                        if (fabricator != null) {
                            fabricator.ActivatorNumber = tileConfig.linkIdentifier;
                        }
                    }
                }
            }

            // Goal tiles get the manager so they can report back to it.
            CustomLevelGoalTile goalTile = obj.GetComponentInChildren<CustomLevelGoalTile> ();

            if (goalTile != null) {
                goalTile.InitialiseGoalTile (manager);
            }

            PlayerScript player = obj.GetComponentInChildren<PlayerScript> ();

            if (player != null) {
                // The player character starts toggled off.
                player.CharacterToggle (false);
            }

            ObjectLinkUI obj_link = obj.GetComponentInChildren<ObjectLinkUI> ();

            if (obj_link != null) {
                obj_link.Hide ();
            }

            LevelSequencerTask task = obj.GetComponent<LevelSequencerTask> ();

            if (task != null) {
                // A tile's sequencer task goes into slot 1 of the task order; a later tile with a
                // task overwrites an earlier one.
                levelSequencer.taskOrder[1] = task;
            }
        }
    }
}
}
