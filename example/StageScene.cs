// The "Stage" scene (build index 1), the game's last stage: a board built from a text map (the
// legend of View.Legend) with the HUD, score popup, mouse controls, tutorial, dialogue, final
// sequence and credits, music and effects, each from the game's own components.
using System.Collections.Generic;
using BrivaRix.Effects;
using BrivaRix.UI;
using BrivaRix.Utilities.Level;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class StageScene
    {
        /// <summary>Rows z=7 down to z=0, 8 cells of floor char + thing char.</summary>
        public static readonly string[] DefaultMap =
        {
            ". = ~ ~ . ~ ~ G ",
            ". . . . . ~ . l ",
            "f . .B. . p . . ",
            ". . . . . ~ . . ",
            ". . . . .B~ .M.S",
            ". . s . . ~ . . ",
            ". . .@. . ~ . . ",
            ". . . . a ~ .^. ",
        };

        public static void Build() { BuildMap(DefaultMap); }

        /// <summary>Builds the stage on any map; the tutorial (number 5, which highlights the block
        /// at 2,5 and forbids walking until a block fills 2,2) is left out when tutorial is false.</summary>
        public static void BuildMap(string[] rows, bool tutorial = true, int threeStars = 2, int twoStars = 4)
        {
            Common.Board();
            Dictionary<(int, int), GameObject> things = Board(rows);

            Camera camera = Common.CameraRig();
            Common.MusicAndScore(threeStars, twoStars);

            // The mouse scheme: the state machine finds "CircleTimer" on its canvas.
            GameObject controls = Make.Obj("Controls");
            Make.Set(controls.AddComponent<ControlsStateMachineScript>(), "timeToTouchHoldDefaultValue", 0.5f);
            Make.Image("CircleTimer", Make.Canvas("ControlsCanvas").transform, new Color(1, 1, 1, 0.8f));

            Transform hud = Make.Canvas("HUD").transform;
            TextMeshProUGUI moves = Make.Tmp("Moves", hud, "0");
            Make.Set(moves.gameObject.AddComponent<NumberOfMovesTakenDisplayScript>(), "text", moves);
            for (int n = 0; n < 2; n++)
            {
                Image icon = Make.Image(n == 0 ? "ThreeStarIcon" : "TwoStarIcon", hud, Color.yellow);
                StarScript star = icon.gameObject.AddComponent<StarScript>();
                Make.Set(star, "text", Make.Tmp(n == 0 ? "ThreeStarMoves" : "TwoStarMoves", icon.transform));
                Make.Set(star, "img", icon);
                Make.Set(star, "number", n);
                Make.Set(star, "timeToFade", 0.5f);
            }
            // Up 2 s, not 1.5, so a message is still seen when a command's 2.5 s are over.
            Make.Set(Common.ErrorBubble(hud), "timeBeforeDisappear", 2f);

            SimpleSceneSwitcher switcher = Common.LoadingScreen(hud);
            View.Watch(((Image)Make.Get(Make.Get(switcher, "sceneLoader"), "background")).gameObject, "loading screen");
            LevelSequencer sequencer = Common.Dialogue(hud, FinalSequence(hud));
            DialogueWrapper dialogue = (DialogueWrapper)sequencer.taskOrder[0].step;
            View.Watch(dialogue.dialogueObject, "dialogue");
            ScorePopup(hud, switcher, dialogue.dialogueScript);
            FollowText(camera);
            AudioOptions(hud);

            GameplayTutorialScript lesson = tutorial ? Tutorial(hud, things) : null;
            Effects(hud);

            // As CustomLevelLoader does after building a level, and the scene's start-up event.
            Common.OnStart().onStart.AddListener(() =>
            {
                sequencer.Next();
                if (lesson != null) lesson.StartTutorial();
            });
        }

        /// <summary>Places the tiles and links each switch, laser switch and activator with its
        /// platform, laser platform and fabricator as pair number 1. Returns the things by cell.</summary>
        private static Dictionary<(int, int), GameObject> Board(string[] rows)
        {
            Transform level = Make.Obj("Level").transform;
            var things = new Dictionary<(int, int), GameObject>();
            var tiles = new List<GameObject>();
            for (int z = 0; z < 8; z++)
                for (int x = 0; x < 8; x++)
                {
                    string row = rows[7 - z].PadRight(16);
                    char floor = row[2 * x], thing = row[2 * x + 1];
                    if (floor == '~' || floor == '=') Tiles.Place(Tiles.Water(level), x, z);
                    GameObject f = Floor(floor, level);
                    if (f != null) tiles.Add(Tiles.Place(f, x, z));
                    GameObject t = Thing(thing, level);
                    if (t != null) tiles.Add(things[(x, z)] = Tiles.Place(t, x, z));
                }

            List<T> All<T>() where T : Component { return tiles.ConvertAll(t => t.GetComponent<T>()).FindAll(c => c != null); }
            foreach (SwitchScript s in All<SwitchScript>())
                foreach (PlatformScript p in All<PlatformScript>())
                { s.SwitchPlatformNumber = p.SwitchPlatformNumber = 1; s.syncedPlatform = p; p.linkedSwitch = s; }
            foreach (LaserSwitchScript s in All<LaserSwitchScript>())
                foreach (LaserPlatformScript p in All<LaserPlatformScript>())
                { s.SwitchPlatformNumber = p.SwitchPlatformNumber = 1; s.syncedPlatform = p; p.linkedSwitch = s; }
            foreach (ActivatorScript a in All<ActivatorScript>())
                foreach (FabricatorScript f in All<FabricatorScript>())
                { a.ActivatorNumber = f.ActivatorNumber = 1; a.syncedFabricator = f; f.linkedActivator = a; }
            return things;
        }

        private static GameObject Floor(char c, Transform p)
        {
            switch (c)
            {
                case '.': return Tiles.Ground(p);
                case 'G': return Tiles.Goal(p, false);
                case 's': return Tiles.Switch(p);
                case 'p': return Tiles.Platform(p);
                case 'l': return Tiles.LaserPlatform(p);
                case 'a': return Tiles.Activator(p);
                case 'f': return Tiles.Fabricator(p);
                case '=': return Tiles.Bridge(p);
                default: return null;
            }
        }

        private static GameObject Thing(char c, Transform p)
        {
            switch (c)
            {
                case '@': return Tiles.Start(p);
                case 'B': return Tiles.Block(p, "Block");
                case 'M': return Tiles.Mirror(p, 1);
                case 'N': return Tiles.Mirror(p, 2);
                case 'S': return Tiles.LaserSwitch(p);
                default: int r = "^>v<".IndexOf(c); return r >= 0 ? Tiles.Laser(p, r) : null;
            }
        }

        /// <summary>ScoreUI on "Score Popup", left active: GoalTileScript finds it by name and hides it.</summary>
        private static void ScorePopup(Transform hud, SimpleSceneSwitcher switcher, DialogLoader dialog)
        {
            GameObject popup = Make.Image("Score Popup", hud, new Color(0, 0, 0, 0.8f)).gameObject;
            ScoreUI score = popup.AddComponent<ScoreUI>();
            score.stars = new GameObject[3];
            score.performanceText = new GameObject[3];
            string[] said = { "Cleared", "Well done", "Perfect!" };
            for (int i = 0; i < 3; i++)
            {
                score.stars[i] = Make.Image("Star" + (i + 1), popup.transform, Color.yellow).gameObject;
                View.Watch(score.stars[i], "star " + (i + 1));
                score.performanceText[i] = Make.Tmp("Performance", popup.transform, said[i]).gameObject;
            }
            score.victoryAudio = popup.AddComponent<AudioSource>();
            score.victoryAudio.clip = AudioClip.Create("Victory", 3 * 44100, 1, 44100, false);
            score.victoryAudio.playOnAwake = false;
            score.starDelayDuration = 0.5f;
            Make.Button("Replay", popup.transform, switcher.ReloadScene, "Replay");
            Make.Button("Menu", popup.transform, () => switcher.SwitchScene("LevelSelect"), "Menu");
            // The last stage: Next leads to the final dialogue, not to another stage.
            Make.Button("NextStage", popup.transform, dialog.FinalDialogue, "Next");
            View.Watch(popup, "score popup");
        }

        /// <summary>The black screen and thank-you text FinalSequence fades in, then the credits roll.</summary>
        private static FinalSequence FinalSequence(Transform hud)
        {
            FinalSequence final = Make.Ui("FinalSequence", hud).AddComponent<FinalSequence>();
            Image background = Make.Image("FinalBackground", hud, new Color(0, 0, 0, 0));
            TextMeshProUGUI thanks = Make.Tmp("FinalText", background.transform, "The islands are safe again.");
            thanks.color = Color.clear;
            Make.Set(final, "background", background.gameObject);
            Make.Set(final, "text", thanks.gameObject);

            GameObject roll = Make.Ui("Credits", background.transform);
            roll.transform.localPosition = new Vector3(0, -1500, 0);
            CreditsScript credits = roll.AddComponent<CreditsScript>();
            Make.Set(credits, "rectTransform", roll.transform);
            Make.Set(credits, "credits", Make.Label("CreditsText", roll.transform, "Design, code and art: the team"));
            Make.Set(credits, "creditsLegal", Make.Label("Legal", roll.transform, "All rights reserved."));
            Make.Set(credits, "logo", Make.Image("Logo", roll.transform, Color.white));
            TextMeshProUGUI end = Make.Tmp("ThankYou", background.transform, "Thank you for playing!");
            end.color = Color.clear;
            Make.Set(credits, "thankYouForPlaying", end);
            Make.Set(credits, "comingUpDuration", 2f);
            Make.Set(credits, "timeBeforeFadeOutDuration", 1f);
            Make.Set(credits, "fadeOutDuration", 1f);
            Make.Set(credits, "fadeInDuration", 1f);
            Make.Set(final, "creditsScript", credits);
            background.gameObject.SetActive(false);
            View.Watch(background.gameObject, "final sequence");
            View.Watch(roll, "credits");
            return final;
        }

        /// <summary>Music and sound switches: each button toggles and shows its opposite.</summary>
        private static void AudioOptions(Transform hud)
        {
            SetAudioOptionsDependency options = Make.Ui("AudioOptions", hud).AddComponent<SetAudioOptionsDependency>();
            foreach (string kind in new[] { "music", "sound" })
            {
                Button on = Make.Button(kind == "music" ? "MusicOn" : "SoundOn", options.transform);
                Button off = Make.Button(kind == "music" ? "MusicOff" : "SoundOff", options.transform);
                foreach (var (b, other) in new[] { (on, off), (off, on) })
                    b.onClick.AddListener(() =>
                    {
                        if (kind == "music") options.ToggleMusic(); else options.ToggleSound();
                        other.gameObject.SetActive(true);
                        b.gameObject.SetActive(false);
                    });
                Make.Set(options, kind + "On", on.gameObject);
                Make.Set(options, kind + "Off", off.gameObject);
            }
        }

        /// <summary>A label over the player on its own canvas.</summary>
        private static void FollowText(Camera camera)
        {
            Canvas canvas = Make.Canvas("FollowCanvas");
            canvas.worldCamera = camera;
            TextMeshProUGUI label = Make.Tmp("FollowText", canvas.transform, "You");
            TrackPlayerScript track = label.gameObject.AddComponent<TrackPlayerScript>();
            Make.Set(track, "canvas", canvas);
            Make.Set(track, "myRectTransform", label.rectTransform);
            Make.Set(track, "canvasScaler", canvas.GetComponent<CanvasScaler>());
        }

        /// <summary>Tutorial 5: dims the light, highlights the block at 2,5 and forbids walking
        /// until a block fills 2,2.</summary>
        private static GameplayTutorialScript Tutorial(Transform hud, Dictionary<(int, int), GameObject> things)
        {
            GameplayTutorialScript lesson = Make.Obj("GameplayTutorial").AddComponent<GameplayTutorialScript>();
            Make.Set(lesson, "tutorialNumber", 5);
            Make.Set(lesson, "cannotMove", true);
            GameObject box = Make.Ui("TutorialText", hud);
            TextMeshProUGUI text = Make.Tmp("TutorialLine", box.transform);
            box.SetActive(false);
            lesson.tutorialText = box;
            Make.Set(lesson, "textMeshProUGUI", text);
            Make.Set(lesson, "tutorialStrings", new[] { "Drag the glowing block towards you to pull it onto the switch." });
            things.TryGetValue((2, 5), out GameObject block);
            lesson.tutorialObjects = new[] { new TutorialObject { objectsToHighlight = new[] { block } } };
            lesson.originalGlobalLight = Make.Obj("Directional Light", null, typeof(Light)).GetComponent<Light>();
            lesson.targetGlobalLightColor = new Color(0.3f, 0.3f, 0.4f);
            lesson.tutorialLight = Make.Obj("TutorialLight", null, typeof(Light));
            lesson.tutorialLight.SetActive(false);
            lesson.animator = Make.Animator("TutorialHand", lesson.transform);
            View.Watch(box, "tutorial text");
            return lesson;
        }

        private static void Effects(Transform hud)
        {
            TouchFeedback touch = Make.Obj("TouchFeedback").AddComponent<TouchFeedback>();
            touch.particlePrefab = Engine.BuildPrefab(() => Make.Obj("TouchParticle", null, typeof(ParticleSystem), typeof(FeedbackEffect)));
            touch.canvasRect = (RectTransform)hud;
            touch.particleParent = hud;
            touch.durationToDestroy = 1f;

            EnergyBlast blast = Make.Obj("EnergyBlast").AddComponent<EnergyBlast>();
            blast.ObjectToControl = Make.Obj("EnergyField", blast.transform, typeof(ParticleSystem));

            RippleTimer ripples = Make.Ui("Ripples", hud).AddComponent<RippleTimer>();
            ripples.Rate = 2f;
            ripples.Colors = new List<Color> { Color.cyan, Color.white };

            for (int i = 0; i < 2; i++)
            {
                GameObject island = Make.Obj("FloatingIsland" + (i + 1), null, new Vector3(i == 0 ? -7 : 7, -2, 2), typeof(MeshRenderer));
                FloatingIslandTrip trip = island.AddComponent<FloatingIslandTrip>();
                Make.Set(trip, "minSpeed", 0.2f);
                Make.Set(trip, "maxSpeed", 0.4f);
                Make.Set(trip, "minYDistanceToGoTo", 0.3f);
                Make.Set(trip, "maxYDistanceToGoTo", 0.6f);
                Make.Set(trip, "ease", Ease.InOutSine);
            }

            // On the platform at 5,5, which the way to the goal crosses.
            GameObject flower = Make.Obj("Flower", null, Tiles.At(5, 5, 1));
            BoxCollider trigger = flower.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(0.8f, 1, 0.8f);
            Make.Set(flower.AddComponent<FlowerScript>(), "child", Make.Obj("Plant", flower.transform, new Vector3(0, 0.3f, 0)).transform);

            GameObject clouds = Make.Obj("Clouds", null, new Vector3(0, -3, 0), typeof(MeshRenderer));
            clouds.GetComponent<MeshRenderer>().sharedMaterial = Make.Material("Clouds", Color.white);
            clouds.AddComponent<SetRenderQueue>();
            // Drag panning moves the sky behind the board, not the camera the taps are aimed with.
            clouds.AddComponent<CameraPanningScript>();
        }
    }
}
