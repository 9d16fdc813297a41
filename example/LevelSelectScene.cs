// The "LevelSelect" scene (build index 0): the stage buttons with their locks and stars, the loading
// screen, the character choice, the audio options, the splash, the back key's quit prompt, the
// version and the social sign-in, built from the game's components.
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Social;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class LevelSelectScene
    {
        public static void Build()
        {
            GameObject cam = Make.Obj("Main Camera", null, new Vector3(0, 0, -10), typeof(Camera), typeof(CameraPanningScript));
            cam.tag = "MainCamera";
            Transform canvas = Make.Canvas("Canvas").transform;
            SimpleSceneSwitcher switcher = LoadingScreen(canvas);
            SceneLoader loader = (SceneLoader)Make.Get(switcher, "sceneLoader");
            Common.MusicAndScore(3, 5);

            // Stages: each button's children are its label, its stars and, last, its lock.
            LevelManagerScript levels = Make.Obj("LevelManager", null, typeof(LevelManagerScript)).GetComponent<LevelManagerScript>();
            Transform stages = Make.Ui("Stages", canvas).transform;
            GameObject stage1 = Stage(stages, "Stage1", "Stage 1", () => levels.GoToLevel(1));
            GameObject stage2 = Stage(stages, "Stage2", "Custom levels", () => levels.GoToLevel(2));
            Make.Set(levels, "stageList", new List<GameObject> { stage1, stage2 });
            Make.Set(levels, "sceneLoader", loader);
            Make.Button("Next", canvas, levels.GoToNextLevel, "Next");
            Make.Button("CustomLevels", canvas, () => switcher.SwitchScene("CustomLevel"), "Custom levels");

            // Character: the popup first, so its Start reads the gender before the switcher seeds it.
            GameObject popup = Make.Image("CharacterPopup", canvas, Color.white).gameObject;
            Make.Set(popup.AddComponent<CharacterSelectOnStartScript>(), "characterPopup", popup);
            Make.Label("Title", popup.transform, "Choose your character");
            Transform target = Make.Ui("ShiftTarget", popup.transform).transform;
            Gender(popup.transform, "Male", 0, new Vector3(-200, 0, 0), target);
            Gender(popup.transform, "Female", 1, new Vector3(200, 0, 0), target);
            View.Watch(popup, "character popup");
            Button sw = Make.Button("SwitchCharacter", canvas, null, "Switch character");
            sw.onClick.AddListener(sw.gameObject.AddComponent<QuickCharacterSwitcher>().SwitchCharacterGender);

            // Audio options: the icons show the saved choice; each button toggles it and flips its icons.
            GameObject options = Make.Ui("Options", canvas);
            SetAudioOptionsDependency audio = options.AddComponent<SetAudioOptionsDependency>();
            GameObject[] music = Toggle(options.transform, "Music", audio.ToggleMusic);
            GameObject[] sound = Toggle(options.transform, "Sound", audio.ToggleSound);
            Make.Set(audio, "musicOn", music[0]);
            Make.Set(audio, "musicOff", music[1]);
            Make.Set(audio, "soundOn", sound[0]);
            Make.Set(audio, "soundOff", sound[1]);
            Make.Button("Login", options.transform, () => SocialManager.Instance.FacebookLogin(), "Log in");
            Make.Button("Logout", options.transform, SocialManager.Logout, "Log out");

            // System: screen kept awake, frame rate, the back key's quit prompt and the version.
            Make.Obj("NoScreenTimeOut", null, typeof(NoScreenTimeOutScript));
            Make.Obj("PreGameSettings", null, typeof(PreGameSettings)).GetComponent<PreGameSettings>().targetFrameRate = 30;
            GameObject quit = Make.Image("QuitPrompt", canvas, Color.white).gameObject;
            Make.Label("Question", quit.transform, "Quit the game?");
            Make.Button("Quit", quit.transform, quit.AddComponent<QuitGameScript>().QuitGame, "Quit");
            Make.Button("Cancel", quit.transform, () => quit.SetActive(false), "Cancel");
            quit.SetActive(false);
            View.Watch(quit, "quit prompt");
            Make.Set(Make.Obj("BackButton", null, typeof(BackButtonScript)).GetComponent<BackButtonScript>(), "gameObjectToCall", quit);
            BuildVersion version = ScriptableObject.CreateInstance<BuildVersion>();
            version.productName = "Puzzle Game";
            version.version = 1;
            version.major = 0;
            version.minor = 3;
            Make.Label("Version", canvas, version.productName + " v" + version.FullVersion);

            // Social: the manager must wake before FacebookActivation calls it.
            Make.Obj("SocialManager", null, typeof(SocialManager));
            Make.Obj("FacebookActivation", null, typeof(FacebookActivation));

            // Splash over the menu: two logos that fade in and out, then the splash hides itself.
            SplashScreenScript splash = Make.Ui("Splash", canvas).AddComponent<SplashScreenScript>();
            Make.Set(splash, "galratraLogo", Logo(splash.transform, "GalratraLogo", "GALRATRA"));
            Make.Set(splash, "unityLogo", Logo(splash.transform, "UnityLogo", "Made with Unity"));
            Make.Set(splash, "fadeInDuration", 0.5f);
            Make.Set(splash, "stayDuration", 1f);
            Make.Set(splash, "fadeOutDuration", 0.5f);
            View.Watch(splash.gameObject, "splash");

            // What no screen shows: the camera's pan, the device settings, the sign-in and the saved character.
            Caption(canvas, "Status", () => "camera " + (Vector2)cam.transform.position + ", sleepTimeout " + Screen.sleepTimeout
                + ", targetFrameRate " + Application.targetFrameRate + ", Facebook " + (FB.IsInitialized ? "initialised" : "off")
                + (FB.IsLoggedIn ? ", logged in" : ", not logged in")
                + ", character " + new[] { "none", "male", "female" }[PlayerPrefs.GetInt("CharacterGender", -1) + 1]);
        }

        private static GameObject Stage(Transform parent, string name, string label, UnityEngine.Events.UnityAction onClick)
        {
            Button b = Make.Button(name, parent, onClick, label);
            b.interactable = false;
            GameObject stars = Make.Ui("Stars", b.transform);
            Image[] star = Enumerable.Range(1, 3).Select(i => Make.Image("Star" + i, stars.transform, Color.gray)).ToArray();
            View.Watch(Make.Image("Lock", b.transform, Color.white).gameObject, name + " locked");
            Caption(parent, name + "Stars", () => star.Count(s => s.color == Color.white) + " of 3 stars");
            return b.gameObject;
        }

        /// <summary>A gender button: saves the choice, slides to the target and reloads the scene.</summary>
        private static void Gender(Transform popup, string name, int gender, Vector3 at, Transform target)
        {
            Button b = Make.Button(name, popup, null, name);
            b.transform.localPosition = at;
            CharacterUITransition move = b.gameObject.AddComponent<CharacterUITransition>();
            Make.Set(move, "shiftTarget", target);
            Make.Set(move, "duration", 0.5f);
            b.onClick.AddListener(() => move.SelectGender(gender));
            b.onClick.AddListener(move.ShiftCharacterButton);
        }

        /// <summary>A toggle button holding its on and off icons.</summary>
        private static GameObject[] Toggle(Transform parent, string name, UnityEngine.Events.UnityAction toggle)
        {
            Button b = Make.Button(name, parent, toggle);
            GameObject on = Make.Image(name + "On", b.transform, Color.white).gameObject, off = Make.Image(name + "Off", b.transform, Color.white).gameObject;
            b.onClick.AddListener(() => { on.SetActive(!on.activeSelf); off.SetActive(!off.activeSelf); });
            View.Watch(on, name.ToLower() + " on");
            View.Watch(off, name.ToLower() + " off");
            return new[] { on, off };
        }

        private static Image Logo(Transform parent, string name, string text)
        {
            Image logo = Make.Image(name, parent, Color.clear);
            Make.Label("Logo", logo.transform, text);
            return logo;
        }

        /// <summary>The shared loading screen, shown while active, with a caption on its runner: the
        /// animation it plays and the bar's progress.</summary>
        public static SimpleSceneSwitcher LoadingScreen(Transform canvas)
        {
            SimpleSceneSwitcher switcher = Common.LoadingScreen(canvas);
            SceneLoader loader = (SceneLoader)Make.Get(switcher, "sceneLoader");
            View.Watch(((Image)Make.Get(loader, "background")).gameObject, "loading screen");
            Image runner = (Image)Make.Get(loader, "player"), slider = (Image)Make.Get(loader, "slider");
            float start = slider.rectTransform.localPosition.x;
            Animator anim = runner.GetComponent<Animator>();
            Caption(runner.transform, "Runner", () => View.State(anim) + ", bar " + Mathf.RoundToInt(100 * (1 - slider.rectTransform.localPosition.x / start)) + "%");
            return switcher;
        }

        public static void Caption(Transform parent, string name, Func<string> read)
        {
            Make.Label(name, parent).gameObject.AddComponent<Caption>().read = read;
        }
    }

    /// <summary>A text the host keeps up to date from the game's state, as a debug overlay would.</summary>
    public class Caption : MonoBehaviour
    {
        public Func<string> read;

        private void LateUpdate() { GetComponent<Text>().text = read(); }
    }
}
