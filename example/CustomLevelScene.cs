// The "CustomLevel" scene (build index 2): the custom level list with its loader, sequencer and
// score panel, and the level editor with its tabs, palette, 8x8 grid and panels, each from the
// game's own components. Levels are kept on the level server named by LEVEL_SERVER_URL when it is
// set, else in the local file levels.data.
using System;
using System.Collections.Generic;
using BrivaRix.Core;
using BrivaRix.UI;
using BrivaRix.Utilities;
using BrivaRix.Utilities.Level;
using Core.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class CustomLevelScene
    {
        private static readonly AssetType[] TabOrder =
            { AssetType.GROUND, AssetType.WATER, AssetType.PLATFORM, AssetType.BRIDGE, AssetType.PROPS, AssetType.LASER };

        public static void Build()
        {
            CustomLevelManager manager = Make.Obj("CustomLevelManager", null, typeof(CustomLevelManager)).GetComponent<CustomLevelManager>();
            string url = Environment.GetEnvironmentVariable("LEVEL_SERVER_URL");
            manager.useRESTFulService = !string.IsNullOrEmpty(url);
            DataManager data = Make.Obj("DataManager", null, typeof(DataManager)).GetComponent<DataManager>();
            data.serverURL = url ?? "";

            // The editor is made before the level's Tilemap, so that its board is the one shown
            // while it is open.
            GameObject editor = Make.Obj("LevelEditor");
            LevelBuilder builder = editor.AddComponent<LevelBuilder>();
            Make.Obj("EditorBoard", editor.transform, typeof(Tilemap)).AddComponent<EditorBoardView>().builder = builder;

            Tilemap map = Common.Board();
            Camera camera = Common.CameraRig();
            Common.MusicAndScore(10, 20);
            Transform canvas = Make.Canvas("Canvas").transform;
            Common.ErrorBubble(canvas);
            SimpleSceneSwitcher switcher = Common.LoadingScreen(canvas);
            LevelSequencer sequencer = Common.Dialogue(canvas, null);

            CustomLevelLoader loader = ListGroup(manager, map, camera, sequencer);
            EditorGroup(editor, builder, manager, camera);
            Panels(canvas, loader.levelListUI.transform.parent, manager);
            manager.customLevelGroup = loader.gameObject;
            manager.levelEditorGroup = editor;
            manager.scorePanel = (CustomLevelScoreUI)loader.scoreUI;
            manager.levelListPanel = loader.levelListUI;
            manager.sceneSwitcher = switcher;
            Make.Obj("StartAids", null, typeof(ButtonNames));
        }

        /// <summary>The custom level group: the list of levels with its rows and delete prompt, the
        /// buttons over a level being played, the score panel and the preview panel.</summary>
        private static CustomLevelLoader ListGroup(CustomLevelManager manager, Tilemap map, Camera camera, LevelSequencer sequencer)
        {
            GameObject group = Make.Obj("CustomLevelGroup");
            CustomLevelLoader loader = group.AddComponent<CustomLevelLoader>();
            loader.levelAssetParent = Make.Obj("LevelAssets", group.transform).transform;
            loader.levelSequencer = sequencer;
            loader.ncs = camera.GetComponent<NewControlsScript>();
            loader.tileMap = map;
            loader.targetCamera = camera;
            loader.manager = manager;
            Transform ui = Make.Canvas("CustomLevelCanvas", group.transform).transform;
            loader.curtain = Make.Image("Curtain", ui, Color.clear).gameObject;

            UILevelPanel list = Make.Ui("LevelList", ui).AddComponent<UILevelPanel>();
            Make.Label("ListTitle", list.transform, "Custom Levels");
            Make.Button("Create", list.transform, manager.CreateNewLevel, "Create");
            list.viewportTemplate = Make.Ui("Viewport", list.transform);
            list.listParent = (RectTransform)Make.Ui("Content", list.viewportTemplate.transform).transform;
            LevelItem row = Make.Ui("LevelRow", list.listParent).AddComponent<LevelItem>();
            row.levelNameText = Make.Label("LevelName", row.transform);
            row.dateText = Make.Label("Date", row.transform);
            row.playButton = Make.Button("Play", row.transform, null, "Play");
            row.editButton = Make.Button("Edit", row.transform, null, "Edit");
            row.deleteButton = Make.Button("Delete", row.transform, null, "Delete");
            row.gameObject.SetActive(false);
            list.itemTemplate = row.gameObject;
            list.loader = loader;

            UIPromptPanel prompt = Make.Ui("DeletePrompt", ui).AddComponent<UIPromptPanel>();
            prompt.hideAfterAwake = true;
            Make.Label("PromptText", prompt.transform, "Delete this level?");
            // Yes closes the prompt; the panel's own listener then deletes the level.
            prompt.confirmButton = Make.Button("Yes", prompt.transform, prompt.Hide, "Yes");
            Make.Button("No", prompt.transform, prompt.Hide, "No");
            list.promptPanel = prompt;
            loader.levelListPanel = list;
            loader.levelListUI = list;

            loader.homeButton = Make.Button("HomeButton", ui, manager.OnHomeYesButtonClicked, "Home").gameObject;
            loader.replayButton = Make.Button("ReplayButton", ui, loader.ReplayLevel, "Replay").gameObject;
            // Nothing in the game acts on the settings button but the field: an inert image.
            loader.settingsButton = Make.Image("Settings", ui, Color.white).gameObject;

            PreviewPanelUI preview = Make.Ui("PreviewPanel", ui).AddComponent<PreviewPanelUI>();
            preview.levelManager = manager;
            Make.Label("PreviewTitle", preview.transform, "Previewing");
            Make.Button("StopPreview", preview.transform, preview.OnEndPreviewButtonClicked, "End preview");
            Make.Button("SaveFromPreview", preview.transform, preview.OnSaveLevelButtonClicked, "Save");
            loader.previewPanelUI = preview;

            // The score panel's buttons close it (and the preview panel), then do their part.
            CustomLevelScoreUI score = Make.Ui("ScorePanel", ui).AddComponent<CustomLevelScoreUI>();
            score.isCustomLevelObject = true;
            Make.Label("ScoreTitle", score.transform, "Level complete!");
            score.endGameButtonGroup = Make.Ui("EndGameButtons", score.transform);
            Make.Button("Replay", score.endGameButtonGroup.transform, () => { score.Hide(); loader.ReplayLevel(); }, "Replay");
            Make.Button("Home", score.endGameButtonGroup.transform, () => { score.Hide(); manager.OnHomeYesButtonClicked(); }, "Home");
            score.endPreviewButtonGroup = Make.Ui("EndPreviewButtons", score.transform);
            Make.Button("EndPreview", score.endPreviewButtonGroup.transform, () => { score.Hide(); preview.Hide(); manager.EndPreview(); }, "End preview");
            Make.Button("SavePreview", score.endPreviewButtonGroup.transform, () => { score.Hide(); preview.Hide(); manager.SaveLevel(); }, "Save");
            loader.scoreUI = score;
            View.Watch(list.gameObject, "level list");
            View.Watch(score.gameObject, "score panel");
            View.Watch(preview.gameObject, "preview panel");
            return loader;
        }

        /// <summary>The level editor: its grid, tabs, palette, selected item, notification and save
        /// panel, and the buttons that preview, save, demolish and go back.</summary>
        private static void EditorGroup(GameObject editor, LevelBuilder builder, CustomLevelManager manager, Camera camera)
        {
            builder.tileGroup = Make.Obj("TileGroup", editor.transform).transform;
            Transform grid = Make.Obj("EditorGrid", editor.transform).transform;
            for (int x = 0; x < 8; x++)
                for (int z = 0; z < 8; z++)
                {
                    EditorTileInfo tile = Make.Obj("Grid " + x + "," + z, grid, Tiles.At(x, z, 0)).AddComponent<EditorTileInfo>();
                    tile.xPosition = x;
                    tile.zPosition = z;
                    tile.builder = builder;
                }
            Transform ui = Make.Canvas("EditorCanvas", editor.transform).transform;
            builder.manager = manager;
            builder.worldCamera = camera;
            builder.uiCamera = camera.transform.parent.Find("UI Camera").GetComponent<Camera>();
            builder.availableColour = new List<GridColour>();
            for (int i = 0; i < 32; i++)
                builder.availableColour.Add(new GridColour { Id = i, gridColour = new Color((i % 4) / 3f, (i / 4 % 4) / 3f, (i / 16) * 0.5f + 0.5f) });

            TileUIList palette = Make.Ui("TilePalette", ui).AddComponent<TileUIList>();
            builder.tabsCategory = new List<TabUI>();
            List<Button> toggled = new List<Button>();
            foreach (AssetType category in TabOrder)
            {
                Button button = Make.Button(category.ToString(), ui, null, category.ToString());
                TabUI tab = button.gameObject.AddComponent<TabUI>();
                tab.category = category;
                tab.assetListController = palette;
                tab.notificationBubble = Bubble(category + "Alert", button.transform);
                builder.tabsCategory.Add(tab);
                toggled.Add(button);
            }

            palette.uiParent = (RectTransform)Make.Ui("Content", palette.transform, typeof(GridLayoutGroup)).transform;
            palette.layoutScript = palette.uiParent.GetComponent<GridLayoutGroup>();
            Button template = Make.Button("TileButton", palette.transform);
            TileButtonBehavior behaviour = template.gameObject.AddComponent<TileButtonBehavior>();
            behaviour.buttonText = Make.Label("Text", template.transform);
            behaviour.buttonImage = Make.Image("Icon", template.transform, Color.white);
            behaviour.tileList = palette;
            behaviour.notificationBubble = Bubble("TileAlert", template.transform);
            template.gameObject.SetActive(false);
            palette.buttonPrefab = template.gameObject;
            palette.builder = builder;
            palette.tabs = builder.tabsCategory;
            palette.tileInfos = Palette();
            builder.itemList = palette;

            UISelectedItemPanel selected = Make.Ui("SelectedItem", ui).AddComponent<UISelectedItemPanel>();
            selected.panelImage = Make.Image("SelectedIcon", selected.transform, Color.white);
            selected.panelImage.rectTransform.sizeDelta = new Vector2(80, 80);
            selected.rotateButton = Make.Button("Rotate", selected.transform, builder.RotateObject, "Rotate").gameObject;
            builder.selectedItemPanel = selected;
            toggled.Add(Make.Button("Demolish", ui, builder.OnDemolishButtonClicked, "Demolish"));

            UINotificationPanel note = Make.Ui("NotificationPanel", ui, typeof(CanvasGroup)).AddComponent<UINotificationPanel>();
            note.textObject = Make.Label("Notification", note.transform);
            note.showDuration = 2;
            note.fadeSpeed = 0.1f;
            note.canvasGroup = note.GetComponent<CanvasGroup>();
            note.hideAfterAwake = true;
            builder.notificationPanel = note;
            NoticeLog log = ui.gameObject.AddComponent<NoticeLog>();
            log.panel = note;
            log.text = Make.Label("LastNotice", ui);

            UISaveLevelPanel save = Make.Ui("SavePanel", ui).AddComponent<UISaveLevelPanel>();
            save.hideAfterInitialise = true;
            Make.Label("SaveTitle", save.transform, "Name your level");
            save.saveInputField = Make.Ui("LevelName", save.transform).AddComponent<InputField>();
            save.levelNameTextBox = Make.Label("LevelNameText", save.saveInputField.transform);
            save.saveInputField.textComponent = save.levelNameTextBox;
            save.builder = builder;
            save.manager = manager;
            Make.Button("ConfirmSave", save.transform, () => { save.Hide(); save.SaveLevel(); }, "Save");
            Make.Button("CloseSave", save.transform, save.Hide, "Close");
            View.Watch(save.gameObject, "save panel");

            Button previewButton = Make.Button("Preview", ui, builder.Preview, "Preview");
            builder.previewButton = previewButton.gameObject.AddComponent<PreviewLevelButton>();
            Button saveButton = Make.Button("Save", ui, () => { save.Show(); save.SetupUI(); }, "Save");
            builder.saveButton = saveButton.gameObject.AddComponent<SaveLevelButton>();
            toggled.Add(Make.Button("Back", ui, manager.ShowCustomLevel, "Back"));
            toggled.Add(previewButton);
            toggled.Add(saveButton);
            builder.buttonsToToggle = toggled.ToArray();
            View.Watch(editor, "editor");
        }

        private static UINotificationBubble Bubble(string textName, Transform parent)
        {
            UINotificationBubble bubble = Make.Ui("Bubble", parent).AddComponent<UINotificationBubble>();
            bubble.notificationTextBox = Make.Label(textName, bubble.transform);
            bubble.hideAfterAwake = true;
            return bubble;
        }

        /// <summary>The palette by tab. A child prefab is placed by the next grid tap after its
        /// parent; the rotations that only RotateObject reaches have category NONE, so no tab lists
        /// them and OnTileSelected never picks them.</summary>
        private static TileProperties[] Palette()
        {
            return new[]
            {
                Tile("Ground", AssetType.GROUND, AssetType.GROUND),
                Tile("Goal", AssetType.GROUND, AssetType.ENDGOAL, "Start", AssetType.START),
                Tile("Water", AssetType.WATER, AssetType.WATER),
                Tile("Platform", AssetType.PLATFORM, AssetType.PLATFORM, "Switch", AssetType.SWITCH),
                Tile("Fabricator", AssetType.PLATFORM, AssetType.PLATFORM, "Activator", AssetType.SWITCH),
                Tile("Bridge", AssetType.BRIDGE, AssetType.BRIDGE),
                Tile("Block", AssetType.PROPS, AssetType.PROPS),
                Tile("Mirror_1", AssetType.PROPS, AssetType.PROPS, rotate: true),
                Tile("Mirror_2", AssetType.NONE, AssetType.PROPS, rotate: true),
                Tile("LaserSwitch", AssetType.PROPS, AssetType.SWITCH, "PlatformLaserBlue", AssetType.SWITCH),
                Tile("Laser_1", AssetType.LASER, AssetType.LASER, rotate: true),
                Tile("Laser_2", AssetType.NONE, AssetType.LASER, rotate: true),
                Tile("Laser_3", AssetType.NONE, AssetType.LASER, rotate: true),
                Tile("Laser_4", AssetType.NONE, AssetType.LASER, rotate: true),
            };
        }

        private static TileProperties Tile(string name, AssetType category, AssetType subCategory, string child = null,
            AssetType childCategory = AssetType.GROUND, bool rotate = false)
        {
            return new TileProperties
            {
                buttonText = name, icon = Make.Sprite(name), dimension = new Vector3(1, 1, 1),
                targetPrefab = (GameObject)Resources.Load("Tiles/" + name, typeof(GameObject)),
                category = category, subCategory = subCategory, canRotate = rotate,
                childPrefab = child == null ? null : (GameObject)Resources.Load("Tiles/" + child, typeof(GameObject)),
                childCategory = childCategory,
            };
        }

        /// <summary>Loading and saving panels, the list's load error and the save error, each with
        /// a retry that closes its panel first (a new failure opens it again).</summary>
        private static void Panels(Transform canvas, Transform listCanvas, CustomLevelManager manager)
        {
            UIDataLoadingPanel loading = Make.Ui("DataLoadingPanel", canvas).AddComponent<UIDataLoadingPanel>();
            loading.hideAfterAwake = true;
            Make.Label("LoadingText", loading.transform, "Loading levels...");
            manager.dataLoadingPanel = loading;
            UIDataLoadingPanel saving = Make.Ui("DataSavingPanel", canvas).AddComponent<UIDataLoadingPanel>();
            saving.hideAfterAwake = true;
            Make.Label("SavingText", saving.transform, "Saving level...");
            manager.dataSavingPanel = saving;

            UIBase loadError = Make.Ui("ErrorCustomLevelPanel", listCanvas).AddComponent<UIBase>();
            loadError.hideAfterAwake = true;
            Make.Label("LoadErrorText", loadError.transform, "Unable to load the levels.");
            Make.Button("Retry", loadError.transform, () => { loadError.Hide(); manager.ShowCustomLevel(); }, "Retry");
            manager.errorCustomLevelPanel = loadError;

            UIErrorPanel saveError = Make.Ui("ErrorLevelEditorPanel", canvas).AddComponent<UIErrorPanel>();
            saveError.hideAfterAwake = true;
            Make.Label("SaveErrorText", saveError.transform, "Unable to save the level. Retry?");
            Make.Button("RetrySave", saveError.transform, () => { saveError.Hide(); saveError.OnYesButtonClicked(); }, "Retry");
            Make.Button("CancelSave", saveError.transform, saveError.Hide, "Cancel");
            manager.errorLevelEditorPanel = saveError;
        }
    }

    /// <summary>Not the game's: the start's `press` finds a button by its object's name, but the
    /// palette's buttons are clones all named "TileButton(Clone)" and the list's rows all hold
    /// "Play", "Edit" and "Delete". This names each palette button after its label and numbers the
    /// rows' buttons (Play1, Edit1, Delete1, ...).</summary>
    public class ButtonNames : MonoBehaviour
    {
        private void LateUpdate()
        {
            foreach (TileButtonBehavior b in FindObjectsOfType<TileButtonBehavior>())
                if (b.name.EndsWith("(Clone)")) b.name = b.buttonText.text;
            int row = 0;
            foreach (LevelItem item in FindObjectsOfType<LevelItem>())
            {
                row++;
                item.playButton.name = "Play" + row;
                item.editButton.name = "Edit" + row;
                item.deleteButton.name = "Delete" + row;
            }
        }
    }

    /// <summary>Not the game's: the screen shows the editor's placed tiles; the start draws the
    /// board from a Tilemap, so while the editor is open this fills a board of its own from the
    /// builder's two layers (water has no block and shows as an empty cell).</summary>
    public class EditorBoardView : MonoBehaviour
    {
        public LevelBuilder builder;

        private void LateUpdate()
        {
            Tilemap board = GetComponent<Tilemap>();
            board.ClearGrid();
            foreach (string layer in new[] { "_groundTile", "_moveableTile" })
            {
                GridInfo[,] cells = (GridInfo[,])Make.Get(builder, layer);
                for (int x = 0; x < 8; x++)
                    for (int z = 0; z < 8; z++)
                    {
                        BlockScript b = cells[x, z] != null && cells[x, z].tileObject != null ? cells[x, z].tileObject.GetComponentInChildren<BlockScript>() : null;
                        if (b == null) continue;
                        if (b.yPositionInGrid == 0) board.GetFloorGrid()[x, z] = b;
                        else board.GetPlayGrid()[x, z] = b;
                    }
            }
        }
    }

    /// <summary>Not the game's: the notification panel shows a message for about 2.4 s, and the
    /// start looks at the screen only once every routine has ended, when the panel has closed
    /// again. This keeps the last message, and when it came, in a text of its own.</summary>
    public class NoticeLog : MonoBehaviour
    {
        public UINotificationPanel panel;
        public Text text;
        private bool _wasShown;

        private void LateUpdate()
        {
            bool shown = panel.gameObject.activeSelf;
            if (shown && !_wasShown) text.text = panel.textObject.text + " (at " + Time.time.ToString("0.0") + "s)";
            _wasShown = shown;
        }
    }

}
