/*
 * Runs an in-game editor for 8 by 8 tile levels. Palette clicks arrive through OnTileSelected and
 * grid clicks through OnGridTileSelected; each placement is checked by IsBlockAvailable before
 * SpawnTile instantiates the prefab and records a GridInfo in every cell of its footprint on the
 * ground or moveable layer. Most private state describes the current brush (prefab, category,
 * subcategory, dimension, target layer and height), and SelectLayer must run after category and
 * subcategory are set because it reads both. Platforms, props and switches share link identifiers
 * and colours, and a brush with a child prefab makes the user place that partner next. SaveLevel
 * and Preview serialize both layers to JSON lists of TileConfig, and ToEditableAsset replays such
 * lists through the same spawn path to rebuild a level.
 */
using System.Collections.Generic;
using System.Linq;
using BrivaRix.Core;
using BrivaRix.Core.Level;
using BrivaRix.UI;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;

namespace BrivaRix.Utilities
{
    public class LevelBuilder : MonoBehaviour
    {
        public Transform tileGroup;
        public UIButton previewButton;
        public UIButton saveButton;
        public CustomLevelManager manager;
        public Camera uiCamera;
        public Camera worldCamera;
        public List<TabUI> tabsCategory;
        public TileUIList itemList;
        public UISelectedItemPanel selectedItemPanel;
        /// <summary>
        /// Indexed by colour id. GetNextColour draws ids 0 to 31 and GetColour indexes by a saved
        /// id, so the list needs at least 32 entries.
        /// </summary>
        public List<GridColour> availableColour;
        public UINotificationPanel notificationPanel;
        /// <summary>
        /// Made non-interactable while the second half of a pair is pending, and interactable again
        /// once it is placed.
        /// </summary>
        public Button[] buttonsToToggle;

        /// <summary>
        /// Cells are indexed [x, z]. A multi-cell object gets its own GridInfo in each cell of its
        /// footprint, all referencing the same tileObject, and only the origin cell holds the
        /// dimension.
        /// </summary>
        private GridInfo[,] _groundTile;
        /// <summary>
        /// Holds whatever stands above the floor: props, the start character, lasers, bridges and
        /// tiles whose subcategory is SWITCH. Demolish checks this layer before the ground layer.
        /// </summary>
        private GridInfo[,] _moveableTile;
        private GridInfo[,] _hazardTile;

        private bool _isBuildMode = true;
        private string _dataPath = string.Empty;
        private GameObject _selectedTileObject;
        private GameObject _selectedChildObject;

        /// <summary>
        /// Refers to _groundTile or _moveableTile itself, not a copy. SelectLayer sets it and
        /// SpawnTile writes through it.
        /// </summary>
        private GridInfo[,] _currentLayer;

        /// <summary>
        /// Used both as the spawned object's local y and as the y of the GridInfo virtual position.
        /// It is 0 for floor tiles and bridges, and 1 for items placed on top.
        /// </summary>
        private int _currentYPosition;

        private Vector3 _currentAssetDimension;

        /// <summary>
        /// WALKABLE or MOVEABLE, as last chosen by SelectLayer. IsBlockAvailable picks its rule set
        /// from this value.
        /// </summary>
        private TileLayer _tileLayer;
        private AssetType _category;
        private AssetType _subCategory;
        private AssetType _childCategory;

        /// <summary>
        /// Set when a goal or start is spawned and cleared when either is demolished. The two are
        /// always removed together.
        /// </summary>
        private GameObject _endGoalTile;
        private GameObject _startTile;

        /// <summary>
        /// Link id and colour handed from a platform to the switch placed after it as its child, so
        /// both share the same number and tint.
        /// </summary>
        private int _linkageIdentifier;
        private Color _linkageColour;

        /// <summary>
        /// True while the builder waits for the child half of a pair. The _original fields hold the
        /// parent brush to restore afterwards.
        /// </summary>
        private bool _isChildActive;
        private GameObject _originalObject;
        private AssetType _originalCategory;
        private AssetType _originalSubCategory;
        private string _newAssetName;
        private int _newOrientation;
        private bool _allowRotate;
        private int _originalWidth;
        private int _originalDepth;

        /// <summary>
        /// Index into availableColour of the current link colour. It is set from saved data while
        /// rebuilding, or by the parent platform before its switch is placed.
        /// </summary>
        private int _colourId;

        /// <summary>
        /// Only true inside ToEditableAsset. There it makes SpawnTile reuse the saved link id and
        /// colour instead of allocating new ones.
        /// </summary>
        private bool _isLinked;
        private LevelConfiguration _levelConfiguration;
        /// <summary>
        /// Colour ids currently taken, keyed by index into availableColour, so GetNextColour avoids
        /// repeating a tint. It stays null until the first colour is assigned, and Show resets it
        /// to null.
        /// </summary>
        private Dictionary<int, GridColour> _usedColour;

        /// <summary>
        /// The loaded level being edited, or null for a new one. When it is set, SaveLevel
        /// overwrites it in place.
        /// </summary>
        public LevelConfiguration LevelConfiguration
        {
            get { return _levelConfiguration; }
        }

        public bool IsBuildMode
        {
            get { return _isBuildMode; }
        }

        public bool IsLinkMode { get; set; }

        #region MonoBehavior Methods

        void Awake()
        {
            // Every loop and bound check below assumes an 8 by 8 grid with indices 0 to 7, so
            // resizing these arrays means changing those constants too.
            _groundTile = new GridInfo[8, 8];
            _moveableTile = new GridInfo[8, 8];
            _hazardTile = new GridInfo[8, 8];

            _dataPath = Application.persistentDataPath + "/levels.data";
        }

        #endregion

        #region Public Methods

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// With removeAssets, all three layers, the start/goal references and the link colours in
        /// use are wiped. Clearing _levelConfiguration makes a later SaveLevel create a new level
        /// instead of overwriting the one that was loaded.
        /// </summary>
        public void Show(LevelConfiguration lc, bool removeAssets = true)
        {
            if (removeAssets)
            {
                ClearLevel(_groundTile);
                ClearLevel(_moveableTile);
                ClearLevel(_hazardTile);
                _startTile = null;
                _endGoalTile = null;
                _usedColour = null;

                _levelConfiguration = null;
            }

            this.gameObject.SetActive(true);

            // The level is rebuilt before VerifyLevel, so its start and goal are registered by the
            // time preview and save are judged. With removeAssets false, the loaded tiles are
            // spawned alongside what is already placed and are subject to the usual occupancy
            // checks.
            if (lc != null)
            {
                ToEditableAsset(lc);
            }

            VerifyLevel();
        }


        /// <summary>
        /// Serializes the current ground and moveable layers into a fresh, unnamed configuration
        /// for the manager to play. _levelConfiguration is left untouched, so a later save still
        /// targets the loaded level.
        /// </summary>
        public void Preview()
        {
            LevelConfiguration newLevel = new LevelConfiguration();
            PopulateList(ref newLevel.groundConfigs, _groundTile);
            PopulateList(ref newLevel.moveableConfigs, _moveableTile);

            manager.PreviewLevel(newLevel);
        }

        /// <summary>
        /// Makes the given prefab the current brush and switches back to build mode. Category
        /// values arrive as ints and are cast to AssetType. A non-null childPrefab is placed right
        /// after the main one, driven by SpawnTile.
        /// </summary>
        public void OnTileSelected(GameObject mainPrefab, int category, int subCategory, Vector3 dimension,
            GameObject childPrefab, int childCategory)
        {
            _isBuildMode = true;
            _selectedTileObject = mainPrefab;

            // The prefab must appear in itemList with a category other than NONE, because First
            // throws on an empty sequence. The matched entry supplies the panel icon and the
            // rotation flag.
            var targetSelection = itemList.tileInfos.Where(t => t.targetPrefab != null &&
            t.targetPrefab.name.Equals(_selectedTileObject.name) && t.category != AssetType.NONE);

            var targetInfo = targetSelection.First();
            selectedItemPanel.UpdatePanelSprite(targetInfo.icon, targetInfo.canRotate);

            _category = (AssetType) category;
            _subCategory = (AssetType) subCategory;
            _currentAssetDimension = dimension;

            _selectedChildObject = childPrefab;
            _childCategory = (AssetType) childCategory;

            // _subCategory is assigned before this call because SelectLayer reads it to choose
            // between the ground and moveable layer.
            SelectLayer(_category);
        }

        /// <summary>
        /// Rebuilds a saved level by replaying each stored tile through SpawnTile, so loaded tiles
        /// pass the same placement rules as hand-placed ones. Ground tiles are replayed before
        /// moveable ones because props, lasers, bridges and the start check what lies beneath them.
        /// </summary>
        public void ToEditableAsset(LevelConfiguration levelConfiguration)
        {
            // A pair's partner still pending from the palette is not placed while rebuilding.
            _selectedChildObject = null;
            _isChildActive = false;
            _levelConfiguration = levelConfiguration;
            // groundConfigs holds JSON written by PopulateList. A tile whose prefab cannot be
            // loaded from Resources/Tiles yields a null prefab, and SpawnTile then places nothing.
            TileList tileConfigList = JsonUtility.FromJson<TileList>(_levelConfiguration.groundConfigs);
            foreach (TileConfig tileConfig in tileConfigList.tiles)
            {
                // Non-origin footprint cells are saved with isChild set. Skipping them works
                // because spawning the origin with its stored dimension fills the whole footprint
                // again.
                if (tileConfig.isChild) continue;

                _selectedTileObject =
                    (GameObject) Resources.Load("Tiles/" + tileConfig.assetName, typeof (GameObject));
                // Categories are saved as enum names, so Enum.Parse throws if a stored name is not
                // an AssetType member.
                _category = (AssetType) System.Enum.Parse(typeof (AssetType), tileConfig.category);
                _subCategory = (AssetType) System.Enum.Parse(typeof (AssetType), tileConfig.subcategory);
                _colourId = tileConfig.colorId;


                _linkageIdentifier = tileConfig.linkIdentifier;
                _currentAssetDimension = tileConfig.dimension;
                // With isLinked set, SpawnTile takes the saved link id and colour id instead of
                // allocating new ones.
                _isLinked = tileConfig.isLinked;

                SelectLayer(_category);

                SpawnTile(tileConfig.actualPosition, tileConfig.virtualPosition);
            }

            TileList movabletiles = JsonUtility.FromJson<TileList>(_levelConfiguration.moveableConfigs);
            foreach (TileConfig tileConfig in movabletiles.tiles)
            {
                if (tileConfig.isChild) continue;

                _selectedTileObject =
                    (GameObject) Resources.Load("Tiles/" + tileConfig.assetName, typeof (GameObject));
                _category = (AssetType) System.Enum.Parse(typeof (AssetType), tileConfig.category);
                _subCategory = (AssetType) System.Enum.Parse(typeof (AssetType), tileConfig.subcategory);
                _colourId = tileConfig.colorId;

                _linkageIdentifier = tileConfig.linkIdentifier;
                _currentAssetDimension = tileConfig.dimension;
                _isLinked = tileConfig.isLinked;

                SelectLayer(_category);
                SpawnTile(tileConfig.actualPosition, tileConfig.virtualPosition);
            }

            // Reset so that later palette placements allocate fresh link ids and colours.
            _isLinked = false;
        }

        /// <summary>
        /// Grid clicks stay in demolish mode until OnTileSelected picks a new brush. Meanwhile the
        /// panel shows no icon.
        /// </summary>
        public void OnDemolishButtonClicked()
        {
            _isBuildMode = false;
            selectedItemPanel.UpdatePanelSprite(null, false);
        }

        // Gets triggered from ground layer
        public void OnGridTileSelected(Vector3 virtualPosition, Vector3 actualPosition)
        {
            if (_isBuildMode)
            {
                SpawnTile(actualPosition, virtualPosition);
            }
            else
            {
                DemolishTile(virtualPosition);
            }
        }

        // Gets triggered from UI
        public void RotateObject()
        {
            // Each rotation is a separate prefab whose name ends in _N, and the next orientation
            // is the same base with N+1. If itemList has no N+1 it wraps back to _1, so for A_4
            // with no A_5 listed the brush becomes A_1 and takes that entry's dimension.
            string[] splitString = _selectedTileObject.name.Split('_');
            string newAssetName = splitString[0];
            // A name without an underscore has no orientation suffix, so the same prefab is simply
            // reloaded.
            if (splitString.Length > 1)
            {
                int orientationLevel = int.Parse(splitString[1]);
                newAssetName = newAssetName + "_" + (orientationLevel + 1).ToString();

                var targetSelection = itemList.tileInfos.Where(t => t.targetPrefab != null &&
                                                                    t.targetPrefab.name.Equals(newAssetName));

                if (targetSelection.Count() > 0)
                {
                    var targetInfo = targetSelection.First();
                    _currentAssetDimension = targetInfo.dimension;
                    selectedItemPanel.UpdatePanelSprite(targetInfo.icon, targetInfo.targetPrefab);
                }
                else
                {
                    var baseAssetSelection = itemList.tileInfos.Where(t => t.targetPrefab != null
                                                                           && t.targetPrefab.name.Equals(splitString[0] + "_1"));
                    if (baseAssetSelection.Count() > 0)
                    {
                        var targetInfo = baseAssetSelection.First();
                        _currentAssetDimension = targetInfo.dimension;
                        newAssetName = targetInfo.targetPrefab.name;
                        selectedItemPanel.UpdatePanelSprite(targetInfo.icon, targetInfo.targetPrefab);
                    }
                }
            }

            // The brush is reloaded by name from Resources/Tiles, so every orientation prefab must
            // exist there as well as in itemList.
            _selectedTileObject =
                (GameObject) Resources.Load("Tiles/" + newAssetName, typeof (GameObject));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Places the current brush with its origin at virtualPosition, then advances the pair
        /// sequence. A brush with a child prefab switches to that child, and placing the child
        /// restores the parent brush. A rejected placement returns early and leaves all selection
        /// state unchanged, including a pending child and the locked buttons.
        /// </summary>
        private void SpawnTile(Vector3 actualPosition, Vector3 virtualPosition)
        {
            // If selected tile is available on the desired position.
            if (!IsBlockAvailable(virtualPosition, _currentAssetDimension) || _selectedTileObject == null) return;

            // Spawned at the world origin, then reparented under tileGroup and positioned and
            // scaled in local space.
            GameObject tempTile = Instantiate(_selectedTileObject, Vector3.zero, Quaternion.identity);
            tempTile.name = _selectedTileObject.name;
            tempTile.transform.SetParent(tileGroup);
            // Objects named PlatformLaserBlue sit at height 0 even on the raised layer. Everything
            // else uses the height chosen by SelectLayer.
            tempTile.transform.localPosition = new Vector3(actualPosition.x,
                (tempTile.name.Equals("PlatformLaserBlue") ? 0 : _currentYPosition), actualPosition.z);
            tempTile.transform.localScale = new Vector3(1, 1, 1);

            for (int i = 0; i < _currentAssetDimension.x; i++)
            {
                for (int j = 0; j < _currentAssetDimension.z; j++)
                {
                    GridInfo newGridItem = new GridInfo();
                    newGridItem.category = _category;
                    newGridItem.subCategory = _subCategory;
                    newGridItem.tileObject = tempTile;

                    var tileNameSplit = tempTile.name.Split('_');
                    newGridItem.prefabIdentifier = tileNameSplit[0];

                    // Cater for rotation
                    if (tileNameSplit.Length > 1)
                    {
                        // The suffix after '_' becomes the stored orientation, so a name such as
                        // A_3 records orientation 3.
                        int orientationIndex = int.Parse(tileNameSplit[1]);
                        newGridItem.currentOrientation = orientationIndex;
                    }

                    // Set Position in Grid
                    newGridItem.virtualPosition = new Vector3(virtualPosition.x, _currentYPosition, virtualPosition.z);

                    // Only the origin cell (i = 0, j = 0) carries the dimension and link data. For
                    // a 2 by 1 object at x = 3, the cell at x = 4 is a child with zero dimension.
                    if (i > 0 || j > 0)
                    {
                        newGridItem.isChild = true;
                        newGridItem.dimension = Vector3.zero;
                    }
                    else
                    {
                        // Linkable objects are platforms, switches, and props whose subcategory is
                        // PLATFORM or SWITCH.
                        if (_category == AssetType.PLATFORM || _category == AssetType.SWITCH ||
                            (_category == AssetType.PROPS && _subCategory == AssetType.PLATFORM) ||
                            (_category == AssetType.PROPS && _subCategory == AssetType.SWITCH))
                        {
                            // Rebuild path: colour id, link id and tint come from the saved tile,
                            // and GetColour marks the colour as used.
                            if (_isLinked)
                            {
                                GridColour colour = GetColour(_colourId);
                                newGridItem.linkColour = colour.gridColour;
                                newGridItem.colourIdentifier = _colourId;
                                newGridItem.linkIdentifier = _linkageIdentifier;
                                newGridItem.isLinked = true;

                                ApplyColour(tempTile, newGridItem.linkColour);
                            }
                            else


                            {
                                // A switch reuses the identifier left by the platform placed
                                // before it. Every other linkable gets one more than the highest
                                // platform or prop identifier in use.
                                newGridItem.linkIdentifier = _category == AssetType.SWITCH
                                    ? _linkageIdentifier
                                    : GetNextIdentifier(_currentLayer);

                                // When a child prefab follows, this identifier is remembered so
                                // the child switch is placed with the same number.
                                if (_selectedChildObject != null)
                                {
                                    _linkageIdentifier = newGridItem.linkIdentifier;
                                }

                                if (_category == AssetType.PLATFORM ||
                                    (_category == AssetType.PROPS && _subCategory == AssetType.PLATFORM) ||
                                    (_category == AssetType.PROPS && _subCategory == AssetType.SWITCH))
                                {
                                    // A random colour not yet in _usedColour. It is passed on to
                                    // the child in the same way as the identifier.
                                    GridColour gridColour = GetNextColour();
                                    newGridItem.colourIdentifier = gridColour.Id;
                                    newGridItem.linkColour = gridColour.gridColour;
                                    if (_selectedChildObject != null)
                                    {
                                        _linkageColour = gridColour.gridColour;
                                        _colourId = newGridItem.colourIdentifier;
                                    }

                                    ApplyColour(tempTile, newGridItem.linkColour);
                                    newGridItem.isLinked = true;
                                }
                                else if (_category == AssetType.SWITCH)
                                {
                                    // A switch takes the colour its parent platform left in
                                    // _colourId and _linkageColour.
                                    newGridItem.colourIdentifier = _colourId;
                                    newGridItem.linkColour = _linkageColour;

                                    ApplyColour(tempTile, newGridItem.linkColour);
                                    newGridItem.isLinked = true;
                                }
                            }

                            ObjectLinkUI link = tempTile.GetComponentInChildren<ObjectLinkUI>();
                            if (link != null)
                            {
                                link.UpdateLinkValue(newGridItem.linkIdentifier, worldCamera, uiCamera);
                            }
                        }
                        else if (_category == AssetType.LASER)
                        {
                            // Force child object to hidden
                            LaserScript ls = tempTile.GetComponentInChildren<LaserScript>();
                            if (ls != null)
                            {
                                ls.hideLaserAtStart = true;
                            }
                        }

                        // The stored dimension keeps only the x and z footprint sizes; its y is
                        // zeroed.
                        newGridItem.dimension = new Vector3(_currentAssetDimension.x, 0, _currentAssetDimension.z);
                    }

                    // Writes into whichever layer SelectLayer chose, offset by i and j.
                    // IsBlockAvailable has already confirmed these indices are at most 7.
                    _currentLayer[(int) virtualPosition.x + i, (int) virtualPosition.z + j] = newGridItem;

                    PlayerScript player = tempTile.GetComponentInChildren<PlayerScript>();
                    if (player != null)
                    {
                        player.CharacterToggle(true);
                    }

                    // Keeping the goal and start objects lets VerifyLevel and
                    // ClearObjectAtPosition find them without scanning the grids.
                    if (_category == AssetType.GROUND && _subCategory == AssetType.ENDGOAL)
                    {
                        _endGoalTile = tempTile;
                        tempTile.GetComponentInChildren<CustomLevelGoalTile>()
                            .InitialiseGoalTile(manager);
                    }
                    else if (_category == AssetType.START)
                    {
                        _startTile = tempTile;
                    }
                }
            }

            // Cater for 'child object'.
            if (_isChildActive)
            {
                // The child just placed completes the pair. The parent brush and layer are
                // restored and the toggled buttons are re-enabled.
                _isChildActive = false;
                _selectedTileObject = _originalObject;
                _category = _originalCategory;
                _subCategory = _originalSubCategory;

                SelectLayer(_category);
                DisableButtons(true);
            }
            else if (_selectedChildObject != null)
            {
                // The parent was just placed and has a partner. The parent brush is saved, the
                // brush switches to the child prefab, and the toggled buttons lock until the child
                // is placed. _currentAssetDimension is not changed, so the child uses the parent's
                // footprint size.
                _originalObject = _selectedTileObject;
                _originalCategory = _category;
                _originalSubCategory = _subCategory;

                _selectedTileObject = _selectedChildObject;
                _category = _childCategory;

                // A START child needs the raised moveable layer, so the layer is reselected. Other
                // children keep the parent's layer unless the parent's subcategory was SWITCH.
                if (_category == AssetType.START)
                {
                    SelectLayer(_category);
                }

                // A parent with subcategory SWITCH hands over as GROUND. For a GROUND, WATER,
                // PLATFORM or SWITCH child, SelectLayer then picks the ground layer at height 0
                // instead of the raised one.
                if (_subCategory == AssetType.SWITCH)
                {
                    _subCategory = AssetType.GROUND;
                    SelectLayer(_category);
                }
                _isChildActive = true;

                DisableButtons(false);
            }


            // Verification post spawning.
            if (_endGoalTile == null || _startTile == null)
            {
                // VerifyLevel disables preview and save and posts the missing-tile notice.
                VerifyLevel();
            }

            if (_endGoalTile != null && _startTile != null)
            {
                // This branch only dismisses the notice. Preview and save are switched on only
                // inside VerifyLevel, when it finds both tiles.
                itemList.DismissNotification(null);
            }
        }

        /// <summary>
        /// Sets every button in buttonsToToggle to the given state: true makes them interactable
        /// and false locks them.
        /// </summary>
        private void DisableButtons(bool isInteractable)
        {
            foreach (Button toggleButton in buttonsToToggle)
            {
                toggleButton.interactable = isInteractable;
            }
        }

        /// <summary>
        /// Enables preview and save only when both a start and a goal tile are tracked. Otherwise
        /// it disables them and asks the tile list to show its ground notice.
        /// </summary>
        private void VerifyLevel()
        {
            bool canActivate = true;
            if (_endGoalTile == null || _startTile == null)
            {
                itemList.UpdateNotification(AssetType.GROUND, null);
                canActivate = false;
            }

            ButtonsToggle(canActivate);
        }


        /// <summary>
        /// Either button may be unassigned; an unassigned button is skipped.
        /// </summary>
        private void ButtonsToggle(bool isActive)
        {
            if (previewButton != null)
            {
                previewButton.InteractableToggle(isActive);
            }

            if (saveButton != null)
            {
                saveButton.InteractableToggle(isActive);
            }
        }

        /// <summary>
        /// Tries the moveable layer first, so an object on top is removed before the ground under
        /// it. The ground layer is tried only when the moveable call returns false.
        /// </summary>
        private void DemolishTile(Vector3 virtualPosition)
        {
            if (!ClearObjectAtPosition((int) virtualPosition.x, (int) virtualPosition.z, _moveableTile))
            {
                ClearObjectAtPosition((int) virtualPosition.x, (int) virtualPosition.z, _groundTile);
            }

            VerifyLevel();
        }

        /// <summary>
        /// Chooses the target layer, height and rule set for the current brush from its category
        /// and _subCategory. A category without a case here leaves the previous layer selected.
        /// </summary>
        private void SelectLayer(AssetType assetType)
        {
            switch (assetType)
            {
                case AssetType.GROUND:
                case AssetType.WATER:
                case AssetType.PLATFORM:
                case AssetType.SWITCH:
                    // Tiles with subcategory SWITCH go one level up on the moveable layer. All
                    // other floor tiles sit at height 0 on the ground layer.
                    if (_subCategory == AssetType.SWITCH)
                    {
                        _currentYPosition = 1;
                        _currentLayer = _moveableTile;
                        _tileLayer = TileLayer.MOVEABLE;
                    }
                    else
                    {
                        _currentYPosition = 0;
                        _currentLayer = _groundTile;
                        _tileLayer = TileLayer.WALKABLE;
                    }
                    break;

                // Bridges sit at height 0 but live on the moveable layer, above water tiles of the
                // ground layer.
                case AssetType.BRIDGE:
                    _currentYPosition = 0;
                    _currentLayer = _moveableTile;
                    _tileLayer = TileLayer.MOVEABLE;
                    break;

                case AssetType.PROPS:
                case AssetType.LASER:
                    _currentYPosition = 1;
                    _currentLayer = _moveableTile;
                    _tileLayer = TileLayer.MOVEABLE;
                    break;

                case AssetType.START:
                    _currentYPosition = 1;
                    _currentLayer = _moveableTile;
                    _tileLayer = TileLayer.MOVEABLE;
                    break;
            }
        }

        /// <summary>
        /// Scans all 64 ground cells for a GROUND tile with subcategory ENDGOAL. It does not use
        /// the cached _endGoalTile.
        /// </summary>
        public bool IsGoalFound()
        {
            bool hasGoal = false;
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    if (_groundTile[i, j] != null && _groundTile[i, j].category == AssetType.GROUND &&
                        _groundTile[i, j].subCategory == AssetType.ENDGOAL)
                    {
                        hasGoal = true;
                    }
                }
            }
            return hasGoal;
        }

        /// <summary>
        /// True when some plain ground cell has nothing above it on the moveable layer. Otherwise
        /// it shows a message and returns false.
        /// </summary>
        public bool IsGroundAvailable()
        {
            bool foundGround = false;
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    if (_groundTile[i, j] != null && _groundTile[i, j].category == AssetType.GROUND &&
                        _groundTile[i, j].subCategory == AssetType.GROUND && _moveableTile[i, j] == null)
                    {
                        foundGround = true;
                    }
                }
            }

            if (!foundGround)
            {
                notificationPanel.DisplayMessage("Unable to find empty ground tile.");
            }

            return foundGround;
        }

        /// <summary>
        /// Checks a whole footprint starting at virtualPosition against the grid bounds and against
        /// the rules for the current layer and category. It shows a message and returns false on
        /// the first violation. For example, a 2 by 2 object at x = 7 fails because 7 + 1 exceeds
        /// 7.
        /// </summary>
        private bool IsBlockAvailable(Vector3 virtualPosition, Vector3 dimension)
        {
            for (int i = 0; i < dimension.x; i++)
            {
                if (((int) virtualPosition.x + i) > 7)
                {
                    notificationPanel.DisplayMessage("Object has exceeded grid boundary.");
                    return false;
                }

                for (int j = 0; j < dimension.z; j++)
                {
                    if ((int) virtualPosition.z + j > 7)
                    {
                        notificationPanel.DisplayMessage("Object has exceeded grid boundary.");
                        return false;
                    }
                }
            }

            // Into layer specific checking instead of global checking.
            for (int x = 0; x < dimension.x; x++)
            {
                for (int z = 0; z < dimension.z; z++)
                {
                    // Check for space.
                    if (_tileLayer == TileLayer.WALKABLE)
                    {
                        // Selected block is not ground
                        if (_moveableTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z] != null)
                        {
                            // Selected block is not a bridge
                            if (_moveableTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z].category !=
                                AssetType.BRIDGE)
                            {
                                // A floor tile may go under a moveable object only when that
                                // object is a bridge, and even then not when the tile's
                                // subcategory is GROUND.
                                notificationPanel.DisplayMessage("Unable to place object here.");
                                return false;
                            }
                            // Selected block is a bridge and selected tile is a plain ground
                            if (_moveableTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z].category ==
                                AssetType.BRIDGE && _subCategory == AssetType.GROUND)
                            {
                                notificationPanel.DisplayMessage("Unable to place object here.");
                                return false;
                            }
                        }
                        else if (_groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z] != null &&
                                 _groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z].category ==
                                 AssetType.GROUND &&
                                 _groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z].subCategory ==
                                 AssetType.GROUND &&
                                 _category == AssetType.SWITCH)
                        {
                            // Remove the plain ground as it will be swapped out with a switch; the
                            // goal is not swapped.
                            ClearObjectAtPosition((int) virtualPosition.x + x, (int) virtualPosition.z + z, _groundTile);
                            // Returning here accepts the switch as soon as one plain ground cell
                            // is swapped out. The remaining cells and the final occupancy check
                            // are not examined for it.
                            return true;
                        }
                    }
                    else if (_tileLayer == TileLayer.MOVEABLE)
                    {
                        // Ground object
                        if (_category == AssetType.GROUND)
                        {
                            // A GROUND brush on the moveable layer, which happens when its
                            // subcategory is SWITCH, needs empty floor below.
                            if (_groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z] != null)
                            {
                                notificationPanel.DisplayMessage("Unable to place object here.");
                                return false;
                            }
                        }
                        // Prop object
                        else if (_category == AssetType.PROPS)
                        {
                            // There needs to be a ground placed.
                            if (_groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z] == null)
                            {
                                notificationPanel.DisplayMessage("Object must be placed on an empty ground.");
                                return false;
                            }


                            // The ground tile must be a plain ground (Not water)
                            if (_groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z].category !=
                                AssetType.GROUND || _groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z].subCategory == AssetType.WATER)
                            {
                                notificationPanel.DisplayMessage("Unable to place object here.");
                                return false;
                            }


                            // The ground tile must not be a switch tile
                            if (_groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z] != null &&
                                _groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z].category ==
                                AssetType.SWITCH)
                            {
                                notificationPanel.DisplayMessage("Unable to place object here.");
                                return false;
                            }
                        }
                        // Bridge object
                        else if (_category == AssetType.BRIDGE)
                        {
                            // The ground tile must be a water tile
                            if (_groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z] == null ||
                                _groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z].subCategory !=
                                AssetType.WATER)
                            {
                                notificationPanel.DisplayMessage("Unable to place object here.");
                                return false;
                            }
                        }
                        // Switch object
                        else if (_category == AssetType.SWITCH)
                        {
                            // Placing in non-ground
                            if (_groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z] != null)
                            {
                                notificationPanel.DisplayMessage("Unable to place object here.");
                                return false;
                            }
                        }
                        // Character object
                        else if (_category == AssetType.START)
                        {
                            if (_groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z] == null)
                            {
                                notificationPanel.DisplayMessage("Unable to place object here.");
                                return false;
                            }

                            // Placing on non-ground
                            if (_groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z].category !=
                                AssetType.GROUND || _groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z].subCategory == AssetType.WATER)
                            {
                                notificationPanel.DisplayMessage("Unable to place object here.");
                                return false;
                            }

                            // Placing on goaltile
                            if (_groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z] != null &&
                                _groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z].category ==
                                AssetType.GROUND &&
                                _groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z].subCategory ==
                                AssetType.ENDGOAL)
                            {
                                notificationPanel.DisplayMessage("Unable to place character on Goal tile.");
                                return false;
                            }
                            // Only one start is allowed; the existing start must be demolished
                            // first.
                            if (_startTile != null)
                            {
                                notificationPanel.DisplayMessage("Unable to place object here.");
                                return false;
                            }
                        }
                        else if (_category == AssetType.LASER)
                        {
                            // There needs to be a ground placed.
                            if (_groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z] == null)
                            {
                                notificationPanel.DisplayMessage("Unable to place object here.");
                                return false;
                            }


                            // The ground tile must be a plain ground (Not water)
                            if (_groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z].category !=
                                AssetType.GROUND || _groundTile[(int) virtualPosition.x + x, (int) virtualPosition.z + z].subCategory == AssetType.WATER)
                            {
                                notificationPanel.DisplayMessage("Unable to place object here.");
                                return false;
                            }
                        }
                    }

                    // Final check for every rule set: the cell on the target layer itself must be
                    // empty.
                    if (_currentLayer[(int) virtualPosition.x + x, (int) virtualPosition.z + z] != null)
                    {
                        notificationPanel.DisplayMessage("Unable to place object here.");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// When a level is loaded, its configs are overwritten and levelName is ignored, so the
        /// loaded name is kept. Otherwise a new configuration is created under levelName. The
        /// manager stores the result either way.
        /// </summary>
        public void SaveLevel(string levelName)
        {
            LevelConfiguration newLevel = _levelConfiguration;

            if (newLevel != null)
            {
                // update old
                PopulateList(ref newLevel.groundConfigs, _groundTile);
                PopulateList(ref newLevel.moveableConfigs, _moveableTile);
            }
            else
            {
                // create new
                newLevel = new LevelConfiguration();
                newLevel.levelName = levelName;
                PopulateList(ref newLevel.groundConfigs, _groundTile);
                PopulateList(ref newLevel.moveableConfigs, _moveableTile);
            }

            manager.SaveLevel(newLevel);
        }

        /// <summary>
        /// Serializes every occupied cell of one layer, footprint children included, into a JSON
        /// TileList and writes it through the ref parameter. Cells are visited x-major, so the list
        /// runs (0,0), (0,1) and so on up to (7,7).
        /// </summary>
        private void PopulateList(ref string targetList, GridInfo[,] targetLayer)
        {
            TileList tileList = new TileList();
            tileList.tiles = new List<TileConfig>();

            for (int x = 0; x < 8; x++)
            {
                for (int z = 0; z < 8; z++)
                {
                    if (targetLayer[x, z] != null)
                    {
                        GridInfo obj = targetLayer[x, z];

                        TileConfig tile = new TileConfig();
                        tile.actualPosition = obj.tileObject.transform.localPosition;
                        // The saved position uses the cell's own index rather than the origin
                        // stored in GridInfo, and forces y to 0 for bridges.
                        tile.virtualPosition = new Vector3(x, (obj.category == AssetType.BRIDGE ? 0 : obj.virtualPosition.y), z);
                        // SpawnTile copies the prefab's name onto the object, and ToEditableAsset
                        // uses this name to load the prefab from Resources/Tiles.
                        tile.assetName = obj.tileObject.name;
                        tile.dimension = obj.dimension;
                        tile.isChild = obj.isChild;
                        tile.linkIdentifier = obj.linkIdentifier;
                        tile.colorR = obj.linkColour.r;
                        tile.colorG = obj.linkColour.g;
                        tile.colorB = obj.linkColour.b;
                        tile.colorA = obj.linkColour.a;
                        tile.isLinked = obj.isLinked;
                        // Enums are written as names so that ToEditableAsset can Enum.Parse them
                        // back.
                        tile.category = obj.category.ToString();
                        tile.subcategory = obj.subCategory.ToString();
                        tile.colorId = obj.colourIdentifier;

                        tileList.tiles.Add(tile);
                    }
                }
            }

            targetList = JsonUtility.ToJson(tileList);

            tileList = null;
        }


        /// <summary>
        /// Removes the object at (x, z) of the given layer together with everything tied to it, and
        /// returns true. It returns false when the cell is empty, or when a linked switch still has
        /// something on the other layer; in that case nothing is destroyed.
        /// </summary>
        private bool ClearObjectAtPosition(int x, int z, GridInfo[,] targetLayer)
        {
            if (targetLayer[x, z] == null)
            {
                return false;
            }
            GridInfo gridInfo = targetLayer[x, z];
            var toRemoveObjects = new List<GameObject>();
            toRemoveObjects.Add(gridInfo.tileObject);

            if (gridInfo.category == AssetType.GROUND)
            {
                // Removing the goal also removes the start object, and the START branch below does
                // the reverse, so the pair always disappears together.
                if (gridInfo.subCategory == AssetType.ENDGOAL)
                {
                    _endGoalTile = null;
                    ClearGridPosition(_moveableTile, _startTile);
                    _startTile = null;
                }
            }
            else if (gridInfo.category == AssetType.START)
            {
                _startTile = null;
                ClearGridPosition(_groundTile, _endGoalTile);
                _endGoalTile = null;
            }
            else if (gridInfo.category == AssetType.PLATFORM ||
                     gridInfo.category == AssetType.SWITCH)
            {
                // Gathers every tile on either layer that shares this link identifier. OfType
                // skips empty cells, which are null.
                int linkId = gridInfo.linkIdentifier;

                var query = from g in _groundTile.OfType<GridInfo>()
                    where g.linkIdentifier == linkId
                    select g;

                if (query.Count() > 0)
                {
                    foreach (GridInfo gi in query)
                    {
                        if (gi.category == AssetType.SWITCH)
                        {
                            // Check switch if has props.
                            if (_moveableTile[(int) gi.virtualPosition.x, (int) gi.virtualPosition.z] != null)
                            {
                                // A switch with anything on the other layer at its position blocks
                                // the whole removal. The method returns false before anything is
                                // destroyed.
                                return false;
                            }
                            if (_usedColour != null && _usedColour.ContainsKey(gridInfo.colourIdentifier))
                            {
                                // Frees the clicked tile's colour id so GetNextColour can hand it
                                // out again.
                                _usedColour.Remove(gridInfo.colourIdentifier);
                            }
                        }

                        if (!toRemoveObjects.Contains(gi.tileObject))
                        {
                            toRemoveObjects.Add(gi.tileObject);
                        }
                    }
                }

                var moveableResult = from g in _moveableTile.OfType<GridInfo>()
                    where g.linkIdentifier == linkId
                    select g;
                if (moveableResult.Count() > 0)
                {
                    foreach (GridInfo gi in moveableResult)
                    {
                        if (gi.category == AssetType.SWITCH)
                        {
                            // Check switch if has props.
                            if (_groundTile[(int) gi.virtualPosition.x, (int) gi.virtualPosition.z] != null)
                            {
                                return false;
                            }
                            if (_usedColour != null && _usedColour.ContainsKey(gridInfo.colourIdentifier))
                            {
                                _usedColour.Remove(gridInfo.colourIdentifier);
                            }
                        }
                        if (!toRemoveObjects.Contains(gi.tileObject))
                        {
                            toRemoveObjects.Add(gi.tileObject);
                        }
                    }
                }
            }
            // Wipes each collected object from both layers, clearing every footprint cell that
            // references it.
            foreach (GameObject tileObject in toRemoveObjects)
            {
                ClearGridPosition(_groundTile, tileObject);
                ClearGridPosition(_moveableTile, tileObject);
            }

            toRemoveObjects.Clear();
            toRemoveObjects = null;
            gridInfo = null;

            return true;
        }

        /// <summary>
        /// Destroys and nulls every cell on the layer whose tileObject is the given object, so a
        /// multi-cell object disappears from all its cells. Destroy is requested once per matching
        /// cell.
        /// </summary>
        private void ClearGridPosition(GridInfo[,] targetLayer, GameObject targetObject)
        {
            for (int x = 0; x < 8; x++)
            {
                for (int z = 0; z < 8; z++)
                {
                    if (targetLayer[x, z] != null && targetLayer[x, z].tileObject == targetObject)
                    {
                        Destroy(targetLayer[x, z].tileObject);
                        targetLayer[x, z] = null;
                    }
                }
            }
        }

        /// <summary>
        /// The same sweep, but matching by GameObject name, so it removes every instance that
        /// carries that name.
        /// </summary>
        private void ClearGridPosition(GridInfo[,] targetLayer, string targetObjectName)
        {
            for (int x = 0; x < 8; x++)
            {
                for (int z = 0; z < 8; z++)
                {
                    if (targetLayer[x, z] != null && targetLayer[x, z].tileObject.name.Equals(targetObjectName))
                    {
                        Destroy(targetLayer[x, z].tileObject);
                        targetLayer[x, z] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Destroys every object on the layer and empties all 64 cells.
        /// </summary>
        private void ClearLevel(GridInfo[,] targetLayer)
        {
            for (int x = 0; x < 8; x++)
            {
                for (int z = 0; z < 8; z++)
                {
                    if (targetLayer[x, z] != null)
                    {
                        GridInfo gridInfo = targetLayer[x, z];
                        Destroy(gridInfo.tileObject);
                        targetLayer[x, z] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns one more than the largest link identifier held by any PLATFORM or PROPS tile on
        /// either layer, so an empty level starts at 1. With platforms tagged 2 and 5, the next
        /// gets 6. Switches are not counted because they reuse their platform's number.
        /// </summary>
        private int GetNextIdentifier(GridInfo[,] targetLayer)
        {
            int maxIdentifierIndex = 0;
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    if (_groundTile[i, j] != null)
                    {
                        GridInfo obj = _groundTile[i, j];
                        if (obj.linkIdentifier > maxIdentifierIndex)
                        {
                            if (obj.category == AssetType.PLATFORM ||
                                obj.category == AssetType.PROPS)
                            {
                                maxIdentifierIndex = obj.linkIdentifier;
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    if (_moveableTile[i, j] != null)
                    {
                        GridInfo obj = _moveableTile[i, j];
                        if (obj.linkIdentifier > maxIdentifierIndex)
                        {
                            if (obj.category == AssetType.PLATFORM ||
                                obj.category == AssetType.PROPS)
                            {
                                maxIdentifierIndex = obj.linkIdentifier;
                            }
                        }
                    }
                }
            }

            return maxIdentifierIndex + 1;
        }

        /// <summary>
        /// Draws random indices from 0 to 31 until one is not in _usedColour, records it, and
        /// returns that entry of availableColour. When all 32 ids are taken, it returns entry 0
        /// without recording it.
        /// </summary>
        private GridColour GetNextColour()
        {
            int selectIndex = 0;
            bool found = false;

            if (_usedColour != null)
            {
                if (_usedColour.Count == 32)
                {
                    return availableColour[selectIndex];
                }
            }

            while (!found)
            {
                int tempIndex = Random.Range(0, 32);

                if (_usedColour == null)
                {
                    _usedColour = new Dictionary<int, GridColour>();
                }

                // _usedColour is keyed by colour id, so this looks for the drawn index among the
                // ids already taken.
                var query = from c in _usedColour
                    where c.Key == tempIndex
                    select c;
                if (query.Count() == 0)
                {
                    found = true;
                    selectIndex = tempIndex;
                    _usedColour.Add(tempIndex, availableColour[selectIndex]);
                }
            }

            return availableColour[selectIndex];
        }

        /// <summary>
        /// Returns the colour at a saved id and marks that id as used, so GetNextColour avoids it
        /// later. An id outside availableColour makes the list indexer throw.
        /// </summary>
        private GridColour GetColour(int colorId)
        {
            if (_usedColour == null)
            {
                _usedColour = new Dictionary<int, GridColour>();
            }

            if (!_usedColour.ContainsKey(colorId))
            {
                _usedColour.Add(colorId, availableColour[colorId]);
            }


            return availableColour[colorId];
        }

        /// <summary>
        /// Tints the first BlockScript found on the object or its children through its colour
        /// applicator. An object lacking either is left as it is.
        /// </summary>
        private void ApplyColour(GameObject targetObject, Color targetColour)
        {
            BlockScript targetBlock = targetObject.GetComponentInChildren<BlockScript>();
            if (targetBlock != null)
            {
                if (targetBlock.colourApplicator != null)
                {
                    targetBlock.colourApplicator.ApplyColour(targetColour);
                }
            }
        }


        #endregion
    }
}
