// Parts that several scenes hold: the board's Tilemap and ray-cast plane, the camera rig with the
// touch controls, music and score, the error bubble, the loading screen and the level's dialogue.
using System.Collections.Generic;
using BrivaRix.Utilities.Level;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builders for parts that several scenes share. Each one creates objects, fills the game
    /// components' fields and returns the piece the caller still has to wire.
    /// CustomLevelScene.Build, for example, takes the camera from CameraRig and the switcher from
    /// LoadingScreen.
    /// </summary>
    public static class Common
    {
        public static Tilemap Board()
        {
            // The Tilemap and the ray-cast plane are both made at the top of the scene with no
            // parent, and only the map is returned.
            Tilemap map = Make.Obj("Tilemap", null, typeof(Tilemap)).GetComponent<Tilemap>();
            // One box under the whole board on the "Cube" layer, which the controls' ray casts hit.
            GameObject plane = Make.Obj("RaycastPlane", null, typeof(RaycastDetectionBlockScript));
            plane.AddComponent<BoxCollider>().size = new Vector3(1.6f, 1f, 1.6f);
            return map;
        }

        /// <summary>The main camera looks straight down on the board from a rig that TouchCamera
        /// moves; it carries the touch controls.</summary>
        public static Camera CameraRig()
        {
            GameObject rig = Make.Obj("CameraRig");
            GameObject main = Make.Obj("Main Camera", rig.transform, new Vector3(0, 10, 0), typeof(Camera));
            // With this tag, Camera.main finds this camera, and Commands.Cell uses it to turn
            // board cells into screen points. Without the tag, Cell falls back to the raw world x
            // and z.
            main.tag = "MainCamera";
            // Turning 90 degrees about x from 10 units up makes the camera face down the y axis,
            // onto the board cells that Cell places at y 0.5.
            main.transform.localEulerAngles = new Vector3(90, 0, 0);
            Camera camera = main.GetComponent<Camera>();
            camera.orthographicSize = 4.55f;
            // The UI camera is given the same height, angle and orthographicSize as the main
            // camera, so the two frame the same view.
            Camera ui = Make.Obj("UI Camera", rig.transform, new Vector3(0, 10, 0), typeof(Camera)).GetComponent<Camera>();
            ui.transform.localEulerAngles = new Vector3(90, 0, 0);
            ui.orthographicSize = 4.55f;

            // The controls and TouchCamera go on the main camera's object because ListGroup later
            // gets NewControlsScript back with camera.GetComponent. Moving them would leave
            // loader.ncs null.
            NewControlsScript controls = main.AddComponent<NewControlsScript>();
            Make.Set(controls, "timeToTouchHoldDefaultValue", 0.5f);
            Make.Set(controls, "minimumChangeInDelta", 1f);
            TouchCamera touch = main.AddComponent<TouchCamera>();
            Make.Set(touch, "myCamera", camera);
            Make.Set(touch, "worldUICamera", ui);
            return camera;
        }

        public static GameObject MusicAndScore(int threeStars, int twoStars)
        {
            // CustomLevelScene passes 10 and 20, so threeStars goes into maxMovesFor3Stars and
            // twoStars into maxMovesFor2Stars, in that order.
            GameObject g = Make.Obj("LevelMusicAndScore", null, typeof(ScoreScript), typeof(LevelMusic));
            ScoreScript score = g.GetComponent<ScoreScript>();
            score.maxMovesFor3Stars = threeStars;
            score.maxMovesFor2Stars = twoStars;
            // The clip is built in code with zero samples, mono, at 44100 Hz. LevelMusic gets a
            // clip without any audio asset.
            Make.Set(g.GetComponent<LevelMusic>(), "audioClip", AudioClip.Create("Level Music", 0, 1, 44100, false));
            return g;
        }

        /// <summary>The error bubble: ErrorMessageScript finds "ErrorMessageBox" and "ErrorMessage".</summary>
        public static ErrorMessageScript ErrorBubble(Transform canvas)
        {
            GameObject holder = Make.Ui("ErrorBubble", canvas);
            ErrorMessageScript errors = holder.AddComponent<ErrorMessageScript>();
            Image bubble = Make.Image("ErrorMessageBox", holder.transform, Color.clear);
            // The bubble sits 650 units above its holder's anchor. Its clear colour means it draws
            // nothing, while the object still exists for the script to find.
            bubble.rectTransform.anchoredPosition = new Vector2(0, 650);
            Make.Label("ErrorMessage", bubble.transform);
            Make.Set(errors, "bubble", bubble);
            return errors;
        }

        /// <summary>The loading screen SceneLoader fades in and out, with a SimpleSceneSwitcher on it.</summary>
        public static SimpleSceneSwitcher LoadingScreen(Transform canvas)
        {
            // Every loading-screen image is Color.clear, so nothing is visible, yet each field the
            // loader sets has an object behind it.
            Image background = Make.Image("LoadingScreen", canvas, Color.clear);
            SceneLoader loader = Make.Ui("SceneLoader", canvas).AddComponent<SceneLoader>();
            Make.Set(loader, "background", background);
            Make.Set(loader, "sliderBoarder", Make.Image("SliderBorder", background.transform, Color.clear));
            Image slider = Make.Image("Slider", background.transform, Color.clear);
            slider.rectTransform.localPosition = new Vector3(-300, 0, 0);
            Make.Set(loader, "slider", slider);
            Image runner = Make.Image("LoadingPlayer", background.transform, Color.clear);
            runner.gameObject.AddComponent<Animator>();
            runner.gameObject.AddComponent<CharacterInLoadingPageScript>();
            Make.Set(loader, "player", runner);
            Make.Set(loader, "star", Make.Image("LoadingStar", background.transform, Color.clear));
            Make.Set(loader, "loadingText", Make.Image("LoadingText", background.transform, Color.clear));
            Text tips = Make.Label("Tips", background.transform);
            tips.color = Color.clear;
            Make.Set(loader, "tips", tips);
            Make.Set(loader, "timeToFadeInAndOut", 0.5f);
            // The tips come from an inline text asset holding a JSON object with a "tipsAndHints"
            // array of two strings, so no tips file is needed.
            loader.quoteSource = new TextAsset("{\"tipsAndHints\":[\"Blocks slide until something stops them.\",\"A beam on a laser switch raises its platform.\"]}");
            // The background starts inactive, so the loading screen stays off until the loader
            // turns it on.
            background.gameObject.SetActive(false);

            // The switcher sits on the loader's object and is returned so that a scene can hand it
            // on, as CustomLevelScene does with manager.sceneSwitcher.
            SimpleSceneSwitcher switcher = loader.gameObject.AddComponent<SimpleSceneSwitcher>();
            Make.Set(switcher, "sceneLoader", loader);
            return switcher;
        }

        /// <summary>The level's dialogue as the first task of a LevelSequencer: a popup with both
        /// speakers, the typed line and Next and Skip buttons.</summary>
        public static LevelSequencer Dialogue(Transform canvas, FinalSequence finalSequence)
        {
            GameObject popup = Make.Ui("Dialogue", canvas);
            DialogLoader loader = Make.Ui("DialogLoader", canvas).AddComponent<DialogLoader>();
            GameObject leftName = Make.Label("LeftName", popup.transform, "Guide").gameObject;
            GameObject rightName = Make.Label("RightName", popup.transform, "Pilot").gameObject;
            TextMeshProUGUI line = Make.Tmp("DialogText", popup.transform);
            RPGDialog dialog = line.gameObject.AddComponent<RPGDialog>();
            // Next and Skip call the DialogLoader's own methods, and Commands' press finds them by
            // these object names.
            Make.Button("Next", popup.transform, loader.NextDialogueSequence, "Next");
            Make.Button("Skip", popup.transform, loader.SkipDialogue, "Skip");

            GameObject taskObject = Make.Obj("DialogueTask");
            LevelSequencerTask task = taskObject.AddComponent<LevelSequencerTask>();
            DialogueWrapper wrapper = taskObject.AddComponent<DialogueWrapper>();
            wrapper.dialogueObject = popup;
            wrapper.dialogueScript = loader;
            task.step = wrapper;

            Make.Set(loader, "dialogScript", dialog);
            Make.Set(loader, "popup", popup);
            Make.Set(loader, "leftCharImage", Make.Image("LeftCharacter", popup.transform, Color.white));
            Make.Set(loader, "rightCharImage", Make.Image("RightCharacter", popup.transform, Color.white));
            Make.Set(loader, "leftCharName", leftName);
            Make.Set(loader, "rightCharName", rightName);
            Make.Set(loader, "inputDisable", Make.Obj("DisableControls", null, typeof(DisableControls)).GetComponent<DisableControls>());
            Make.Set(loader, "sequenceTask", task);
            Make.Set(loader, "finalSeq", finalSequence);
            // The popup starts hidden. The loader holds it through its popup field.
            popup.SetActive(false);

            LevelSequencer sequencer = Make.Obj("LevelSequencer", null, typeof(LevelSequencer)).GetComponent<LevelSequencer>();
            // taskOrder has two entries: the dialogue task first, then null.
            sequencer.taskOrder = new[] { task, null };
            return sequencer;
        }

        /// <summary>A SceneStart made last in a scene, so its Start runs after every other one.</summary>
        public static SceneStart OnStart()
        {
            return Make.Obj("SceneStart", null, typeof(SceneStart)).GetComponent<SceneStart>();
        }
    }
}
