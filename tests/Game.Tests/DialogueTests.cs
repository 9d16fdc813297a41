// Job 12 (dialogue: the level's and the final lines, DialogTestScript, GameTutorialExample, NextBtn)
// and job 23 (the level sequencer and its dialogue task).
using BrivaRix.Utilities.Level;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DialogueTests
    {
        /// <summary>
        /// True while the player's controls component is enabled; the tests use it to see that
        /// input is held back while lines show and given back afterwards.
        /// </summary>
        static bool ControlsOn { get { return Play.Find<NewControlsScript>().enabled; } }

        /// <summary>
        /// The stage's sequencer is expected to keep the dialogue task in its first slot, so this
        /// task's taskFinished flag tells whether the level dialogue has ended.
        /// </summary>
        static LevelSequencerTask DialogueTask { get { return Play.Find<LevelSequencer>().taskOrder[0]; } }

        /// <summary>
        /// Reads a portrait's tint: the side that is speaking is expected to be plain white and the
        /// other side any other colour.
        /// </summary>
        static Color Tint(string image) { return Play.Obj(image).GetComponent<Image>().color; }

        [Fact]
        public void LevelLinesAreTypedWithTheSpeakerInFocusAndTheLastNextGivesTheControlsBack()
        {
            // The first line is spoken from the left, so only the left name shows and the right
            // portrait is the tinted one.
            Play.Start("Stage");
            Assert.Contains("LeftName: \"Guide\"; DialogText: \"Welcome! Tap a tile to walk there.\"", Play.Screen);
            Assert.DoesNotContain("RightName", Play.Screen);
            Assert.True(Tint("LeftCharacter") == Color.white && Tint("RightCharacter") != Color.white);
            // A drag while the dialogue is up must leave the move count at 0, since the controls
            // are off.
            Play.Do("drag 2 5 2 3");
            Assert.Contains("moves: 0", Play.Screen);

            Play.Do("press Next");
            Assert.Contains("RightName: \"Pilot\"; DialogText: \"And the blocks?\"", Play.Screen);
            Assert.DoesNotContain("LeftName", Play.Screen);
            Assert.True(Tint("RightCharacter") == Color.white && Tint("LeftCharacter") != Color.white);
            Play.Do("press Next");
            Assert.Contains("LeftName: \"Guide\"; DialogText: \"Drag a block in line with you to push or pull it. Few moves earn more stars.\"", Play.Screen);
            // Even on the last line the controls stay off and the task unfinished; only the Next
            // that closes the dialogue releases them.
            Assert.False(ControlsOn);
            Assert.False(DialogueTask.taskFinished);

            Play.Do("press Next");
            Assert.DoesNotContain("dialogue", Play.Screen);
            Assert.True(ControlsOn);
            Assert.True(DialogueTask.taskFinished);
            // The same drag now counts as a move, which shows the controls really were handed
            // back.
            Play.Do("drag 2 5 2 3");
            Assert.Contains("moves: 1", Play.Screen);
        }

        [Fact]
        public void SkipEndsTheLevelDialogueAndTheFinalDialogueLeadsThroughTheCreditsToSceneZero()
        {
            Play.Start("Stage");
            // Skip ends the whole level dialogue at once, with the same result as the last Next.
            Play.Do("press Skip");
            Assert.DoesNotContain("dialogue", Play.Screen);
            Assert.True(ControlsOn);
            Assert.True(DialogueTask.taskFinished);

            // Solves the stage and goes on; the first final line says every stage is cleared, so
            // the final dialogue follows instead of another stage.
            Play.Do("drag 2 5 2 3", "tap 7 7", "wait 5", "press NextStage");
            Assert.Contains("LeftName: \"Guide\"; DialogText: \"You have cleared every stage.\"", Play.Screen);
            Assert.False(ControlsOn);
            Play.Do("press Next");
            Assert.Contains("RightName: \"Pilot\"; DialogText: \"Thanks for the help!\"", Play.Screen);
            Play.Do("press Next");
            // After the last final line the thank-you text shows and the credits are listed with
            // the final sequence.
            Assert.Contains("FinalText: \"The islands are safe again.\"", Play.Screen);
            Assert.Contains("shown: final sequence, credits", Play.Screen);
            Play.Do("wait 2");   // the thank-you text is held for the wait before it fades out
            Assert.Contains("FinalText: \"The islands are safe again.\"", Play.Screen);
            // After this longer wait the thank-you message has taken the place of the credits; 3
            // more seconds load the scene with build index 0.
            Play.Do("wait 8");
            Assert.Contains("ThankYou: \"Thank you for playing!\"", Play.Screen);
            Assert.DoesNotContain("CreditsText", Play.Screen);
            Play.Do("wait 3");
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void NextWhileTypingCompletesTheLineAndSkipEndsTheFinalDialogue()
        {
            Play.Start("Stage");
            RPGDialog dialog = Play.Find<RPGDialog>();
            // Click moves to the second line; after four engine steps that line is only partly
            // typed and shows a trailing ellipsis.
            Play.Click("Next");
            Engine.Step(4);
            Assert.Matches("DialogText: \"And [^\"]*\\.\\.\\.\"", Play.Screen);
            // A Next while typing completes the current line at once instead of moving on, so the
            // full second line is shown and writing has stopped.
            Play.Click("Next");
            Assert.False(dialog.isWriting);
            Assert.Contains("RightName: \"Pilot\"; DialogText: \"And the blocks?\"", Play.Screen);
            Play.Click("Next");
            Engine.Step(2);
            Assert.Matches("LeftName: \"Guide\"; DialogText: \"Dr[^\"]*\\.\\.\\.\"", Play.Screen);

            // Skips the level dialogue, then starts the final dialogue directly and skips it too;
            // that skip still leads to the final sequence, and the controls stay off.
            Play.Do("press Skip");
            Play.Find<DialogLoader>().FinalDialogue();
            Play.Do("wait 1", "press Skip");
            Assert.Contains("shown: final sequence", Play.Screen);
            Assert.False(ControlsOn);
        }

        [Fact]
        public void ALevelWithoutLinesGoesOnAndOnlyLeftOrRightMoveTheFocus()
        {
            // Scene 40 gets no resource under Dialogue, unlike scene 41 below, so its dialogue
            // task must finish on its own with the controls on and no error.
            Engine.RegisterScene("StageWithoutDialogue", 40, StageScene.Build);
            Play.Start("StageWithoutDialogue");
            Assert.DoesNotContain("dialogue", Play.Screen);
            Assert.True(ControlsOn);
            Assert.True(DialogueTask.taskFinished);
            Assert.Empty(Engine.errors);

            Engine.RegisterScene("StageWithSides", 41, StageScene.Build);
            // The second line's side is lower-case "left"; the test expects it to match neither
            // Left nor Right, so the text changes but the right panel, name included, stays as it
            // was.
            Engine.RegisterResource("Dialogue/Level_41", new TextAsset("[{\"Character\":\"Pilot\",\"Side\":\"Right\",\"Emote\":\"\",\"Dialogue\":\"One.\"},"
                + "{\"Character\":\"Guide\",\"Side\":\"left\",\"Emote\":\"\",\"Dialogue\":\"Two.\"}]"));
            Play.Start("StageWithSides");
            Assert.Contains("RightName: \"Pilot\"; DialogText: \"One.\"", Play.Screen);
            Play.Do("press Next");
            Assert.Contains("RightName: \"Pilot\"; DialogText: \"Two.\"", Play.Screen);
            Assert.DoesNotContain("LeftName", Play.Screen);
        }

        /// <summary>
        /// Counts the NextDialog messages it gets; the test places it as the grandparent of the
        /// NextBtn object.
        /// </summary>
        public class NextReceiver : MonoBehaviour
        {
            public int calls;
            void NextDialog() { calls++; }
        }

        [Fact]
        public void SampleScriptsTypeTheTestLineLoadTheDialogPrefabAndPassNextToTheGrandparent()
        {
            Engine.Reset();
            GameObject tutorial = null;
            NextReceiver receiver = null;
            NextBtn next = null;
            RPGDialog box = Engine.Build(() =>
            {
                RPGDialog d = new GameObject("TestLine").AddComponent<TextMeshProUGUI>().gameObject.AddComponent<RPGDialog>();
                // Wires the test script to the dialog through its dialogScript field, as the
                // inspector would.
                Make.Set(new GameObject("DialogTest").AddComponent<DialogTestScript>(), "dialogScript", d);

                tutorial = new GameObject("Tutorial");
                // A looping audio source on the tutorial object lets the test check that the
                // tutorial script starts the music.
                AudioSource music = tutorial.AddComponent<AudioSource>();
                music.clip = AudioClip.Create("Theme", 44100, 1, 44100, false);
                music.loop = true;
                tutorial.AddComponent<GameTutorialExample>();

                // Builds Dialog, then Buttons, then NextBtn, then Label, so the button's
                // grandparent is the receiver and its child Label holds the caption.
                receiver = new GameObject("Dialog").AddComponent<NextReceiver>();
                GameObject row = Make.Obj("Buttons", receiver.transform);
                GameObject button = Make.Obj("NextBtn", row.transform);
                Make.Obj("Label", button.transform, typeof(UILabel));
                next = button.AddComponent<NextBtn>();
                return d;
            });
            // Three steps in the line is still typing; running 8 more seconds lets it finish.
            Engine.Step(3);
            Assert.True(box.isWriting);
            Assert.Matches("TestLine: \"Hi[^\"]*\\.\\.\\.\"", Play.Screen);
            Engine.Run(8);
            Assert.False(box.isWriting);
            Assert.Contains("TestLine: \"Hi! My name is Poop! This is a test of the dialog system!", Play.Screen);

            // The tutorial script is expected to put the dialog prefab under itself as a child
            // named RPGDialog, at zero local position and unit scale.
            Transform made = tutorial.transform.Find("RPGDialog");
            Assert.NotNull(made.GetComponent<RPGDialog>());
            Assert.True(made.localPosition == Vector3.zero && made.localScale == Vector3.one);
            Assert.True(tutorial.GetComponent<AudioSource>().isPlaying);

            next.setText("Go on");
            Assert.Equal("Go on", next.transform.Find("Label").GetComponent<UILabel>().text);
            // A click arrives as an OnClick message; the button is expected to pass NextDialog up
            // to its grandparent, so the receiver counts exactly one call.
            next.gameObject.SendMessage("OnClick");
            Assert.Equal(1, receiver.calls);
            Assert.Empty(Engine.errors);
        }

        [Fact]
        public void StageSequencerStartsWithTheDialogueTaskAndStartsOverAfterAReset()
        {
            Play.Start("Stage");
            LevelSequencer sequencer = Play.Find<LevelSequencer>();
            Assert.Contains("shown: dialogue", Play.Screen);
            Play.Do("press Skip");
            Assert.DoesNotContain("dialogue", Play.Screen);

            // After a reset the sequencer starts over with the dialogue task, which replays the
            // first line and takes the controls away again.
            sequencer.ResetSequencer();
            sequencer.Next();
            Play.Do("wait 2");
            Assert.Contains("LeftName: \"Guide\"; DialogText: \"Welcome! Tap a tile to walk there.\"", Play.Screen);
            Assert.False(ControlsOn);
            Assert.False(DialogueTask.taskFinished);
        }

        /// <summary>A plain task whose step shows an object while it runs and hides it on exit.</summary>
        static LevelSequencerTask Task(string name)
        {
            // The task's step is a DialogueWrapper with its own object to show, so a test can read
            // from that object whether the step is running.
            LevelSequencerTask task = new GameObject(name).AddComponent<LevelSequencerTask>();
            DialogueWrapper step = task.gameObject.AddComponent<DialogueWrapper>();
            step.dialogueObject = new GameObject(name + "Shown");
            task.step = step;
            // Starts as finished, so a cleared flag later proves that the sequencer itself cleared
            // it.
            task.taskFinished = true;
            return task;
        }

        /// <summary>
        /// Reads the shown object's own active flag, which the step turns on while the task runs
        /// and off when it exits.
        /// </summary>
        static bool Shown(LevelSequencerTask task) { return ((DialogueWrapper)task.step).dialogueObject.activeSelf; }

        [Fact]
        public void SequencerPassesEmptySlotsMovesOnOnlyWhenTheTaskFinishesAndResetExitsIt()
        {
            Engine.Reset();
            LevelSequencerTask a = null, b = null;
            LevelSequencer sequencer = Engine.Build(() =>
            {
                a = Task("A");
                b = Task("B");
                LevelSequencer s = new GameObject("Sequencer").AddComponent<LevelSequencer>();
                // The null middle slot checks that the sequencer passes over an empty slot without
                // an error.
                s.taskOrder = new[] { a, null, b };
                return s;
            });
            Engine.Step(2);
            // Before any Next, A is already shown and its preset flag is still true.
            Assert.True(a.taskFinished && Shown(a));

            // Next starts A and clears its flag, so the sequencer waits on it: three steps later A
            // is still shown and B's flag is untouched.
            sequencer.Next();
            Assert.False(a.taskFinished);
            Engine.Step(3);
            Assert.True(Shown(a) && b.taskFinished);

            // Once A is finished, a single step exits it, passes the null slot and starts B,
            // clearing B's flag.
            a.taskFinished = true;
            Engine.Step();
            Assert.False(Shown(a));
            Assert.False(b.taskFinished);

            // Reset exits the running task B, and the next Next starts again at A.
            sequencer.ResetSequencer();
            Assert.False(Shown(b));
            sequencer.Next();
            Assert.False(a.taskFinished);
            // With both flags set, three steps leave B running with its flag cleared, because
            // starting B clears the flag that was set here.
            a.taskFinished = b.taskFinished = true;
            Engine.Step(3);
            Assert.False(b.taskFinished);
            Assert.Empty(Engine.errors);
        }
    }
}
