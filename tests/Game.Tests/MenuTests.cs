// Jobs 15 to 18 on the LevelSelect scene: level select and loading screen, character, start-up and
// system, social sign-in.
using System;
using System.IO;
using System.Reflection;
using Core.Social;
using Example;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Name of the active scene, used to check where a button or a wait led.
        /// </summary>
        static string Scene { get { return SceneManager.GetActiveScene().name; } }

        /// <summary>A data folder holding these saved preferences, as a returning player's would.</summary>
        static string Saved(params (string key, int value)[] prefs)
        {
            string folder = Directory.CreateTempSubdirectory("game-test").FullName;
            // The data path is set before Engine.Reset, and the prefs are saved into the new
            // folder, so the next start reads them as a returning player's.
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
            Engine.Reset();
            foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
            PlayerPrefs.Save();
            return folder;
        }

        [Fact]
        public void UnlockedStagesShowTheirStarsAndAChosenStageLoadsBehindTheLoadingScreen()
        {
            // MaxUnlockedLevel 2 unlocks stages 1 and 2, and ScoreStage1 2 shows as 2 of 3 stars.
            Play.Start("LevelSelect", Saved(("MaxUnlockedLevel", 2), ("ScoreStage1", 2)));
            Assert.Contains("Stage1Stars: \"2 of 3 stars\"", Play.Screen);
            Assert.Contains("buttons: Stage1, Stage2, Next", Play.Screen);
            Assert.DoesNotContain("locked", Play.Screen);

            Play.Click("Stage1");
            // Running only one second after the click catches the loading screen before the stage
            // opens; the tip may be either of two.
            Engine.Run(1f);
            string screen = Play.Screen;
            Assert.Contains("loading screen", screen);
            Assert.True(screen.Contains("Tips: \"Blocks slide until something stops them.\"") || screen.Contains("Tips: \"A beam on a laser switch raises its platform.\""), screen);
            Assert.Contains("Run, bar 100%", screen);
            Play.Do("wait 3");
            Assert.Equal("Stage", Scene);
            // CurrentLevel records the stage that was chosen.
            Assert.Equal(1, PlayerPrefs.GetInt("CurrentLevel"));
        }

        [Fact]
        public void AFirstRunUnlocksStageOneOnlyNextGoesToItAndChoosingNeverLowersTheUnlock()
        {
            Play.Start("LevelSelect");
            Assert.Contains("Stage2(off)", Play.Screen);
            Assert.Contains("Stage2 locked", Play.Screen);
            // With no saved prefs only stage 1 is unlocked, so the Stage2 button is switched off
            // and Next goes straight to stage 1.
            Assert.Equal("Stage2 is switched off", Commands.Run("press Stage2"));
            Play.Do("press Next");
            Assert.Equal("Stage", Scene);
            Assert.Equal(1, PlayerPrefs.GetInt("CurrentLevel"));
            Assert.Equal(1, PlayerPrefs.GetInt("MaxUnlockedLevel"));

            Play.Start("LevelSelect", Saved(("MaxUnlockedLevel", 2)));
            // Choosing stage 1 while stage 2 is unlocked leaves MaxUnlockedLevel at 2 rather than
            // lowering it to 1.
            Play.Do("press Stage1");
            Assert.Equal("Stage", Scene);
            Assert.Equal(2, PlayerPrefs.GetInt("MaxUnlockedLevel"));
        }

        [Fact]
        public void ChoosingTheCustomLevelsStageLoadsItWithoutAnError()
        {
            Play.Start("LevelSelect", Saved(("MaxUnlockedLevel", 2)));
            Play.Do("press Stage2");
            Assert.Equal("CustomLevel", Scene);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void TheCharacterIsChosenOnFirstStartSwitchedAndRunsOnTheLoadingPageAndInTheStage()
        {
            Play.Start("LevelSelect");
            // Keeps this run's data folder so the second start reads the saved character and skips
            // the popup.
            string folder = Application.persistentDataPath;
            Assert.Contains("Title: \"Choose your character\"", Play.Screen);
            Assert.Contains("character popup", Play.Screen);
            Play.Do("press Female");
            Assert.DoesNotContain("character popup", Play.Screen);
            Assert.Contains("character female", Play.Screen);
            Play.Do("press SwitchCharacter");
            Assert.Contains("character male", Play.Screen);
            Play.Do("press SwitchCharacter");
            Assert.Contains("character female", Play.Screen);

            Play.Start("LevelSelect", folder);
            Assert.DoesNotContain("character popup", Play.Screen);
            Play.Click("Stage1");
            Engine.Run(1f);
            // The loading page runs the chosen character's run animation.
            Assert.Contains("Runner: \"FemaleCharacterRun", Play.Screen);
            Play.Do("wait 3");
            Assert.Equal("FemaleCharacter", Play.Player.CharacterModel.name);
        }

        [Fact]
        public void AnUnknownGenderIsStoredAsMaleResetPutsTheButtonBackAndNoSavedGenderPlaysTheMaleModel()
        {
            Play.Start("LevelSelect");
            PlayerPrefs.SetInt("CharacterGender", 1);
            CharacterUITransition button = Play.Find<CharacterUITransition>();
            // Gender 7 is unknown, so 0 (male) is stored over the 1 saved before.
            button.SelectGender(7);
            Assert.Equal(0, PlayerPrefs.GetInt("CharacterGender", -1));
            Vector3 start = button.transform.localPosition;
            button.transform.localPosition = Vector3.zero;
            // ResetButton puts the button back at the position it had when the scene started.
            button.ResetButton();
            Assert.Equal(start, button.transform.localPosition);

            Play.Start("Stage");
            // A fresh start has no saved gender, and the stage plays the male model.
            Assert.False(PlayerPrefs.HasKey("CharacterGender"));
            Assert.Equal("MaleCharacter", Play.Player.CharacterModel.name);
        }

        [Fact]
        public void StartUpPlaysTheIntroAndTheSplashOnceKeepsTheScreenAwakeAndTheBackKeyOffersQuit()
        {
            // As a fresh process: the splash flag and the device settings are process-wide.
            typeof(SplashScreenScript).GetField("doNotPlaySplashScreen", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            // Sets the sleep timeout and frame rate back to their defaults so the test sees
            // start-up change them to -1 and 30.
            UnityEngine.Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Application.targetFrameRate = -1;
            Play.Start("Intro");
            // The intro goes on to LevelSelect at once, with the splash showing.
            Assert.Equal("LevelSelect", Scene);
            Assert.Contains("splash", Play.Screen);
            Play.Do("wait 4");
            Assert.DoesNotContain("splash", Play.Screen);
            Assert.Contains("sleepTimeout -1, targetFrameRate 30", Play.Screen);
            Assert.Contains("Version: \"Puzzle Game v1.0.3\"", Play.Screen);
            // The splash plays only once: a later action on the same screen doesn't bring it back.
            Play.Do("press SwitchCharacter");
            Assert.DoesNotContain("splash", Play.Screen);

            Play.Do("key Escape");
            Assert.Contains("Question: \"Quit the game?\"", Play.Screen);
            // Cancel closes the quit prompt without asking to quit; only Quit sets quitRequested.
            Play.Do("press Cancel");
            Assert.DoesNotContain("quit prompt", Play.Screen);
            Assert.False(Engine.quitRequested);
            Play.Do("key Escape", "press Quit");
            Assert.True(Engine.quitRequested);
        }

        [Fact]
        public void FacebookIsActivatedOnStartALoginAnswersNotLoggedInAndLogoutIsAccepted()
        {
            // As a fresh process: the sign-in service stays initialised for the process.
            typeof(FB).GetProperty("IsInitialized").GetSetMethod(true).Invoke(null, new object[] { false });
            Play.Start("LevelSelect");
            Assert.Contains("Facebook initialised, not logged in", Play.Screen);
            // Login leaves the state at not logged in and stores no token; Logout is then accepted
            // without an error.
            Play.Do("press Login");
            Assert.Contains("Facebook initialised, not logged in", Play.Screen);
            Assert.Null(SocialManager.Token);
            Play.Do("press Logout");
            Assert.Contains("Facebook initialised, not logged in", Play.Screen);
            Assert.Empty(Engine.errors);
        }
    }
}
