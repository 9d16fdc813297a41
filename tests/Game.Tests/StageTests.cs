// One test per job of the Stage scene (JOBS.md 1-11, 13, 14) on the default stage, driven as a
// player would: player at 2,1; block 2,5 to pull onto the switch 2,2 (platform 5,5); block 4,3 to
// push onto the activator 4,0 (fabricator 0,5); laser 6,0, mirror 6,3, laser switch 7,3, laser
// platform 7,6; bridge 1,7; goal 7,7.
using System.Linq;
using BrivaRix.Effects;
using BrivaRix.UI;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Shared helpers live here and StageRuleTests imports them with using static, so changing At,
    /// Says, Moves, Cell or Touch changes both test classes. Each test starts its own scene through
    /// Play.Start, so no state carries between tests except what a test passes on itself.
    /// </summary>
    public class StageTests
    {
        /// <summary>
        /// Grid coordinates as a tuple, so assertions compare against literal pairs such as (6, 6).
        /// </summary>
        internal static (int, int) At(BlockScript b) { return (b.xPositionInGrid, b.zPositionInGrid); }
        /// <summary>
        /// Matches by substring in View.Describe output, so the check passes if the quoted message
        /// appears anywhere on the described screen, not only as the latest message.
        /// </summary>
        internal static void Says(string message) { Assert.Contains("ErrorMessage: \"" + message + "\"", Play.Screen); }
        /// <summary>
        /// Looks the ScoreScript up on every read, so after a Replay it reads the new scene's
        /// counter. Taps and walks do not add to it; only pushes and pulls do, as the move counts
        /// in these tests show.
        /// </summary>
        internal static int Moves { get { return Play.Find<ScoreScript>().movesTaken; } }
        /// <summary>
        /// Commands.Cell takes its coordinates as strings, the same way the text commands receive
        /// them.
        /// </summary>
        internal static Vector2 Cell(int x, int z) { return Commands.Cell(x.ToString(), z.ToString()); }
        internal static void Touch(Vector2 at, TouchPhase phase, Vector2 delta = default(Vector2))
        {
            // Replaces all touches with exactly this one; deltaPosition stays zero for Began and
            // Ended unless one is given.
            Engine.SetTouches(new UnityEngine.Touch { position = at, deltaPosition = delta, phase = phase });
            // One frame per call, so each Touch is exactly one frame of input.
            Engine.Step();
        }
        static string Anim(Component c) { return View.State(c.GetComponent<Animator>()); }

        /// <summary>Skips the dialogue and pulls the block onto the switch, which ends the tutorial.</summary>
        static void Opened()
        {
            // Dragging from 2,5 towards the player at 2,1 is a pull; the block slides until it
            // stops at 2,2 on the switch.
            Play.Start("Stage");
            Play.Do("press Skip", "drag 2 5 2 3");
        }

        [Fact]
        public void Walk_TapWalksThereOrSaysTheTileCannotBeReached()
        {
            Opened();
            Play.Do("tap 6 6");   // over the raised platform at 5,5
            Assert.Equal((6, 6), At(Play.Player));
            // Walking moves the player's entry in the play grid: the target tile now holds the
            // player and the start tile 2,1 is emptied.
            Assert.Same(Play.Player, Play.Thing(6, 6));
            Assert.Null(Play.Thing(2, 1));
            Play.Do("tap 6 1");   // shut in by the water, the laser and the mirror
            Assert.Equal((6, 6), At(Play.Player));
            Says("Invalid Move - Unable to move to tile");
        }

        [Fact]
        public void MouseControls_ClickWalksAndAHeldBlockIsPulledOrPushed()
        {
            Play.Start("Stage");
            Play.Do("press Skip", "hold 2 5 1 2 3");   // released on the player's side: a pull
            Assert.IsType<MoveableObstacleScript>(Play.Thing(2, 2));
            Play.Do("click 4 1");
            Assert.Equal((4, 1), At(Play.Player));

            // Holding the mouse on the block at 4,3 for 0.25 s should fill the timer to about 0.25
            // / 0.5 = 0.5 of the 0.5 s hold, hence the 0.4 to 0.6 range.
            Image timer = Play.Obj("CircleTimer").GetComponent<Image>();
            Engine.SetMouse(Cell(4, 3), true);
            Engine.Run(0.25f);
            Assert.InRange(timer.fillAmount, 0.4f, 0.6f);
            // Visibility is sampled mid-fill and only asserted at the end.
            bool seen = timer.enabled;
            Engine.Run(0.5f);   // held past 0.5 s: the block is aimed at
            Assert.Equal("Aim", View.State(Play.Player.GetAnimator()));
            // The mouse moves away from the player at 4,1 while still held, then is released on
            // the next frame, which makes this a push.
            Engine.SetMouse(Cell(4, 6), true);
            Engine.Step();
            Engine.SetMouse(Cell(4, 6), false);
            Engine.Step();
            Commands.Settle();
            // Pushed from 4,3, the block slides until it stops at 4,7; the two moves are the
            // earlier pull and this push, the click walk adds none.
            Assert.IsType<MoveableObstacleScript>(Play.Thing(4, 7));
            Assert.Equal(2, Moves);
            Assert.True(seen, "the circle timer is seen while it fills");
        }

        [Fact]
        public void PushPull_DragAimsShowsArrowsAndSlidesTheBlockUntilBlocked()
        {
            Play.Start("Stage");
            Play.Do("press Skip");
            GreaterBlockScript block = Play.Thing(2, 5).greaterBlockScript;
            ParticleSystem beam = Play.Player.beamParticleSystem[0];
            // Begin on the block, make a small 3-pixel move, then move to 2,3 with a delta equal
            // to the offset between the two cells.
            Touch(Cell(2, 5), TouchPhase.Began);
            Touch(Cell(2, 5) + new Vector2(3, 3), TouchPhase.Moved, new Vector2(3, 3));
            Touch(Cell(2, 3), TouchPhase.Moved, Cell(2, 3) - Cell(2, 5));
            Assert.Equal("Aim", View.State(Play.Player.GetAnimator()));
            Assert.True(beam.emission.enabled);
            Assert.Equal(0.4f, beam.main.startLifetime.constant, 3);   // 4 tiles away
            // The drag runs along z, so only the up and down arrows show, and the one pointing
            // towards the player blinks.
            Assert.True(block.TheUpArrow().activeSelf && block.TheDownArrow().activeSelf);
            Assert.False(block.TheLeftArrow().activeSelf || block.TheRightArrow().activeSelf);
            Assert.Equal("Blinking", Anim(block.TheDownArrow().transform));
            Assert.Equal("NotBlinking", Anim(block.TheUpArrow().transform));

            // Lifting the finger releases the block, which slides from 2,5 until it stops at 2,2
            // beside the player at 2,1.
            Touch(Cell(2, 3), TouchPhase.Ended);
            Commands.Settle();
            Assert.Same(block, Play.Thing(2, 2).greaterBlockScript);
            Assert.Null(Play.Thing(2, 5));
            Assert.Equal(1, Moves);
            Assert.False(block.TheDownArrow().activeSelf || beam.emission.enabled);
        }

        [Fact]
        public void SwitchAndPlatform_ABlockOrThePlayerOnTheSwitchRaisesThePlatform()
        {
            Play.Start("Stage");
            Play.Do("press Skip");
            BlockScript platform = Play.Floor(5, 5);
            Assert.False(platform.canStandOn);
            Play.Do("drag 2 5 2 3", "tap 5 5");
            Assert.True(platform.canStandOn);
            Assert.Equal((5, 5), At(Play.Player));
            // Back at 2,1, the player drags the block from the switch away from itself; it slides
            // until it stops at 2,6, and the platform drops to height 0.
            Play.Do("tap 2 1", "drag 2 2 2 4");   // the block is pushed off the switch
            Assert.IsType<MoveableObstacleScript>(Play.Thing(2, 6));
            Assert.False(platform.canStandOn);
            Assert.Equal(0f, platform.transform.localPosition.y);
            // The player standing on the switch raises the platform to 0.85 just as a block does;
            // stepping off at 2,1 lowers it again.
            Play.Do("tap 2 2");
            Assert.True(platform.canStandOn);
            Assert.Equal(0.85f, platform.transform.localPosition.y, 3);
            Play.Do("tap 2 1");
            Assert.False(platform.canStandOn);
        }

        [Fact]
        public void Lasers_TheBeamReflectsOntoTheLaserSwitchWhichRaisesTheLaserPlatform()
        {
            Opened();
            // The beam runs up x=6 from the laser at 6,0 to the mirror at 6,3 and turns onto the
            // laser switch at 7,3; nothing lies past the mirror on x=6, and the lit switch keeps
            // the laser platform at 7,6 raised.
            foreach (var (x, z) in new[] { (6, 1), (6, 2), (6, 3), (7, 3) }) Assert.Single(Play.Floor(x, z).lasers);
            Assert.Empty(Play.Floor(6, 4).lasers);
            Assert.True(Play.Floor(7, 6).canStandOn);
            Play.Do("tap 6 5", "drag 6 3 6 4");   // the mirror now turns the beam along z=4
            Assert.IsType<MirrorScript>(Play.Thing(6, 4));
            Assert.Single(Play.Floor(7, 4).lasers);
            Assert.Empty(Play.Floor(7, 3).lasers);
            // With the switch unlit the laser platform at 7,6 is down, and a tap on the goal is
            // refused.
            Assert.False(Play.Floor(7, 6).canStandOn);
            Play.Do("tap 7 7");
            Says("Invalid Move - Unable to move to tile");
        }

        [Fact]
        public void ActivatorAndFabricator_ABlockOnTheActivatorBuildsAMoveableBlock()
        {
            Opened();
            Assert.Null(Play.Thing(0, 5));
            // Pushed from 4,3 the block slides down onto the activator at 4,0, which builds the
            // block at the fabricator 0,5 and turns the activator's lamp material to On.
            Play.Do("tap 4 4", "drag 4 3 4 1");
            Assert.IsType<MoveableObstacleScript>(Play.Thing(4, 0));
            var made = Assert.IsType<CreatedMovableObstacleScript>(Play.Thing(0, 5));
            Assert.Equal(5f, made.transform.Find("Mask").localPosition.y);
            Assert.Equal("On", Play.Floor(4, 0).transform.Find("Lamp").GetComponent<MeshRenderer>().sharedMaterial.name);
            Play.Do("tap 0 4", "drag 0 5 0 6");   // the built block is pushed to the edge
            Assert.Same(made, Play.Thing(0, 7));
            // Off the activator and on again (the player steps on it): the same block comes back.
            Play.Do("tap 4 4", "drag 4 0 4 2", "tap 4 0");
            // The rebuilt block is the same object back at 0,5, and only one built block exists,
            // so the fabricator reuses it rather than making another.
            Assert.Same(made, Play.Thing(0, 5));
            Assert.Single(Object.FindObjectsOfType<CreatedMovableObstacleScript>());
        }

        [Fact]
        public void Bridges_ABridgeSlidesOverWaterAndIsWalkedOn()
        {
            Opened();
            // The bridge slides over the water from 1,7 to 3,7; the two moves are Opened's pull
            // and this push.
            Play.Do("tap 4 7", "drag 1 7 3 7");
            Assert.IsType<BridgeScript>(Play.Floor(3, 7));
            Assert.Null(Play.Floor(1, 7));
            Assert.Equal(2, Moves);
            Play.Do("tap 3 7");
            Assert.Equal((3, 7), At(Play.Player));
        }

        [Fact]
        public void Goal_AwardsTheStarsSavesProgressZoomsInAndShowsTheScore()
        {
            Opened();
            Play.Do("tap 7 7");
            // One move (Opened's pull) earns three stars for stage 1 and unlocks level 2; the
            // camera zooms in to size 3 and the controls script is disabled.
            Assert.Equal(3, PlayerPrefs.GetInt("ScoreStage1"));
            Assert.Equal(2, PlayerPrefs.GetInt("MaxUnlockedLevel"));
            Assert.Equal(3f, Camera.main.orthographicSize, 3);
            Assert.Equal("Victory", View.State(Play.Player.GetAnimator()));
            Assert.Equal("TeleportOut", View.State(Play.Player.teleportAnimator));
            Assert.Contains("shown: star 1, star 2, star 3, score popup", Play.Screen);
            Assert.Contains("Performance: \"Perfect!\"", Play.Screen);
            Assert.True(Play.Find<ScoreUI>().victoryAudio.isPlaying);
            Assert.False(Play.Find<NewControlsScript>().enabled);
        }

        [Fact]
        public void Hud_MovesCounterStarsThatFadeOncePassedAndTheFollowText()
        {
            Play.Start("Stage");
            // The follow text is read before any move so its later position can be compared to its
            // start.
            RectTransform follow = (RectTransform)Play.Obj("FollowText").transform;
            Vector2 before = follow.anchoredPosition;
            Play.Do("press Skip", "drag 2 5 2 3", "tap 4 4", "drag 4 3 4 1");
            Assert.True(follow.anchoredPosition.x > before.x && follow.anchoredPosition.y > before.y);
            // Anchored on the canvas centre, over the player's point on the screen.
            Vector2 player = Camera.main.WorldToScreenPoint(Play.Player.transform.position);
            // The anchored position is the player's screen point minus half the screen, since the
            // text is anchored on the canvas centre; compared to one decimal place.
            Assert.Equal(player.x - Screen.width / 2f, follow.anchoredPosition.x, 1);
            Assert.Equal(player.y - Screen.height / 2f, follow.anchoredPosition.y, 1);
            // Two moves equal the three-star limit of 2, so the three-star entry is still listed
            // and its icon fully opaque.
            Assert.Contains("Moves: \"2\"; ThreeStarMoves: \"2\"; TwoStarMoves: \"4\"", Play.Screen);
            Image three = Play.Obj("ThreeStarIcon").GetComponent<Image>();
            Assert.Equal(1f, three.color.a);
            Play.Do("drag 4 0 4 2");   // a third move passes the three-star limit
            // At three moves the ThreeStarMoves entry drops out of the description and its icon's
            // alpha falls to 0, while the two-star icon stays opaque.
            Assert.Contains("Moves: \"3\"; TwoStarMoves: \"4\"", Play.Screen);
            Assert.Equal(0f, three.color.a);
            Assert.Equal(1f, Play.Obj("TwoStarIcon").GetComponent<Image>().color.a);
        }

        /// <summary>
        /// Two stationary touches centred on the screen, first `from` then `to` pixels apart, one
        /// frame each, so the camera sees the change in spread between two frames.
        /// </summary>
        static void Pinch(float from, float to)
        {
            Vector2 mid = new Vector2(Screen.width / 2f, Screen.height / 2f);
            foreach (float d in new[] { from, to })
            {
                Engine.SetTouches(new UnityEngine.Touch { position = mid - new Vector2(d / 2, 0), phase = TouchPhase.Stationary },
                    new UnityEngine.Touch { fingerId = 1, position = mid + new Vector2(d / 2, 0), phase = TouchPhase.Stationary });
                Engine.Step();
            }
        }

        [Fact]
        public void Camera_PinchZoomsWithinItsLimitsTheRigFollowsThePlayerAndADragPans()
        {
            Opened();
            Camera camera = Camera.main;
            Transform rig = camera.transform.parent;
            Pinch(100, 120);
            // Zoom divides the size by the spread ratio: 4.55 * 100 / 120 is about 3.79.
            Assert.Equal(4.55f * 100 / 120, camera.orthographicSize, 3);
            // 3.79 * 100 / 400 is about 0.95, below the lower limit, so the size holds at 3.
            Pinch(100, 400);
            Assert.Equal(3f, camera.orthographicSize);
            // Zoomed fully in, after 2 s the camera rig sits on the player and keeps following it
            // after a walk.
            Engine.Run(2f);
            Assert.Equal(Play.Player.transform.position, rig.position);
            Play.Do("tap 0 0");
            Assert.Equal(Play.Player.transform.position, rig.position);
            // 3 * 400 / 10 would be 120, so the size holds at the upper limit of 8, and after 2 s
            // the rig returns to the origin.
            Pinch(400, 10);
            Assert.Equal(8f, camera.orthographicSize);
            Engine.Run(2f);
            Assert.Equal(Vector3.zero, rig.position);

            Transform clouds = Play.Obj("Clouds").transform;
            Vector3 sky = clouds.position;
            // The clouds move by 0.1 of the drag's screen distance, in the opposite direction.
            Play.Do("drag 1 1 3 2");
            Vector2 moved = Cell(3, 2) - Cell(1, 1);
            Assert.True(Vector3.Distance(sky - new Vector3(moved.x, moved.y, 0) * 0.1f, clouds.position) < 1e-3f);
        }

        [Fact]
        public void Tutorial_DimsTheLightHighlightsTheBlockAndIgnoresTapsUntilTheBlockIsOnTheSwitch()
        {
            Play.Start("Stage");
            Play.Do("press Skip");
            GameObject block = Play.Thing(2, 5).gameObject;
            int blockLayer = LayerMask.NameToLayer("MoveableObjects");
            Light light = Play.Obj("Directional Light").GetComponent<Light>();
            Assert.Contains("TutorialLine: \"Drag the glowing block towards you to pull it onto the switch.\"", Play.Screen);
            Assert.Equal(new Color(0.3f, 0.3f, 0.4f), light.color);
            Assert.True(Play.Obj("TutorialLight").activeSelf);
            Assert.Equal(LayerMask.NameToLayer("Tutorial"), block.layer);
            Assert.Equal("Stage7TutorialPart1", Anim(Play.Find<GameplayTutorialScript>().animator));
            // While the tutorial runs a tap is ignored without any error message; the player stays
            // at 2,1.
            Play.Do("tap 4 1");
            Assert.Equal((2, 1), At(Play.Player));
            Assert.DoesNotContain("ErrorMessage", Play.Screen);

            Play.Do("drag 2 5 2 3");
            Assert.DoesNotContain("tutorial text", Play.Screen);
            Assert.Equal(Color.white, light.color);
            Assert.Null(Play.Obj("TutorialLight"));
            // Pulling the block onto the switch ends the tutorial: light back to white, the
            // tutorial light destroyed, and the block with all its children, inactive ones
            // included, off the Tutorial layer.
            Assert.All(block.GetComponentsInChildren<Transform>(true), t => Assert.NotEqual(LayerMask.NameToLayer("Tutorial"), t.gameObject.layer));
            Assert.Equal(blockLayer, block.layer);
            Play.Do("tap 4 1");
            Assert.Equal((4, 1), At(Play.Player));
        }

        internal static AudioSource[] Pool() { return Play.Obj("MundoSound_Audio_Pool").GetComponentsInChildren<AudioSource>(); }

        /// <summary>Notes the pool's sources playing in each frame (effects last one frame here).</summary>
        internal class Ear : MonoBehaviour
        {
            public readonly System.Collections.Generic.HashSet<string> heard = new System.Collections.Generic.HashSet<string>();
            /// <summary>
            /// Runs in LateUpdate so a sound that plays for only one frame is still caught;
            /// Substring(7) strips the 7 characters of "Sound: " from names such as "Sound: Level
            /// Music".
            /// </summary>
            void LateUpdate() { foreach (AudioSource s in Pool()) if (s.isPlaying) heard.Add(s.name.Substring(7)); }
        }

        [Fact]
        public void Sound_MusicPlaysAndCarriesOverEffectsPlayFromThePoolAndTheTogglesAreSavedAndHeeded()
        {
            Play.Start("Stage");
            AudioSource music = MundoSound.backgroundMusic;
            Assert.Equal("Sound: Level Music", music.name);
            Assert.Equal(1, PlayerPrefs.GetInt("SoundOn"));
            Ear ear = new GameObject("Ear").AddComponent<Ear>();
            Play.Do("press Skip", "drag 2 5 2 3");
            // Sorted because a HashSet has no fixed order.
            Assert.Equal(new[] { "FloorButton Pressed", "Level Music", "SFX - Humming", "SFX - Pull" }, ear.heard.OrderBy(n => n));

            // Both toggles are saved to PlayerPrefs as 0; afterwards only the muted music is
            // heard, with no effects.
            Play.Do("press SoundOn", "press MusicOn");
            Assert.Equal(0, PlayerPrefs.GetInt("SoundOn"));
            Assert.Equal(0, PlayerPrefs.GetInt("MusicOn"));
            Assert.Contains("sounds: Level Music (muted)", Play.Screen);
            ear.heard.Clear();
            Play.Do("tap 4 4", "drag 4 3 4 1");
            Assert.Equal(new[] { "Level Music" }, ear.heard);

            // Replay reloads the stage with the move count at 0, but the same music source carries
            // over, still playing at volume 0 with no duplicate in the pool, and the buttons still
            // show the off states.
            Play.Do("tap 7 7", "press Replay");
            Assert.Equal(0, Moves);
            Assert.Same(music, MundoSound.backgroundMusic);
            Assert.True(music.isPlaying);
            Assert.Equal(0f, music.volume);
            Assert.Single(Pool(), s => s.name == "Sound: Level Music");
            Assert.Contains("buttons: Next, Skip, MusicOff, SoundOff", Play.Screen);
        }

        [Fact]
        public void Effects_TouchFeedbackBlastRipplesIslandsFlowerWaterLaserQueueMaterialsAndColours()
        {
            Play.Start("Stage");
            // A mouse press spawns a touch particle under the HUD, which is removed within 1.1 s
            // of the release.
            Engine.SetMouse(Cell(3, 3), true);
            Engine.Step();
            Transform hud = Play.Obj("HUD").transform;
            Assert.NotNull(hud.Find("TouchParticle(Clone)"));
            Engine.SetMouse(Cell(3, 3), false);
            Engine.Run(1.1f);
            Assert.Null(hud.Find("TouchParticle(Clone)"));

            EnergyBlast blast = Play.Find<EnergyBlast>();
            Assert.False(blast.ObjectToControl.activeSelf);
            // ObjectToggle(0) disables the controls; ObjectToggle(2) shows the controlled object
            // and enables them again.
            blast.ObjectToggle(0);
            Assert.False(Play.Find<NewControlsScript>().enabled);
            blast.ObjectToggle(2);
            Assert.True(blast.ObjectToControl.activeSelf && Play.Find<NewControlsScript>().enabled);

            Transform ripples = Play.Obj("Ripples").transform;
            Assert.NotEqual(0, ripples.childCount);
            Assert.Equal(Color.cyan, ripples.GetComponent<UIRipple>().StartColor);

            Transform island = Play.Obj("FloatingIsland1").transform;
            float y = island.localPosition.y;
            // The floating island bobs, so its height changes over half a second.
            Engine.Run(0.5f);
            Assert.NotEqual(y, island.localPosition.y);

            Play.Do("press Skip", "drag 2 5 2 3", "tap 5 5");
            // The plant sits at -0.5 while the player is at 5,5 and at 0.3 once it walks to 6,5.
            Assert.Equal(-0.5f, Play.Obj("Plant").transform.localPosition.y, 3);
            Play.Do("tap 6 5");
            Assert.Equal(0.3f, Play.Obj("Plant").transform.localPosition.y, 3);

            Material water = Play.Obj("Water").GetComponent<MeshRenderer>().material;
            // The water texture scrolls with time at (0.1, -0.1) per second, and the beam texture
            // scrolls towards negative x.
            Assert.Equal(new Vector2(0.1f, -0.1f) * Time.time, water.mainTextureOffset);
            Material beam = Play.Find<LaserScript>().GetComponentInChildren<LineRenderer>().materials[0];
            Assert.True(beam.GetTextureOffset("_MainTex").x < 0);
            // 3000 is Unity's Transparent render queue.
            Assert.Equal(3000, Play.Obj("Clouds").GetComponent<MeshRenderer>().sharedMaterial.renderQueue);
            Assert.Equal("On", Play.Find<LaserSwitchScript>().transform.Find("Lamp").GetComponent<MeshRenderer>().sharedMaterial.name);

            BlockScript platform = Play.Floor(5, 5);
            platform.colourApplicator.ApplyColour(Color.red);
            Color red = platform.GetComponent<MeshRenderer>().material.color;
            // Only RGB is compared; alpha is left out of the check.
            Assert.Equal((1f, 0f, 0f), (red.r, red.g, red.b));
        }
    }
}
