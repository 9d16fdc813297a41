// Custom levels (JOBS 19-22, issues "missing classes" and "level server"): the CustomLevel scene
// driven as a user would, saving to the local levels.data or to the level server stand-in.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BrivaRix.Core;
using BrivaRix.Core.Level;
using Core.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CustomLevelTests
    {
        /// <summary>A new level in a row: start on ground at 0,0, ground at 1,0, the goal at 2,0.</summary>
        internal static readonly string[] Row =
            { "press Create", "press GROUND", "press Ground", "grid 0 0", "grid 1 0", "press GROUND", "press Goal", "grid 2 0", "grid 0 0" };

        /// <summary>
        /// The board line the editor shows once Row has been played; several tests check that it
        /// comes back unchanged after preview, edit or reload.
        /// </summary>
        internal const string RowOnBoard = " 0  .@ .  G ";

        /// <summary>
        /// Local saves go to this path under Application.persistentDataPath. The server tests
        /// assert that it does not exist, to prove nothing was written locally.
        /// </summary>
        internal static string DataFile { get { return Path.Combine(Application.persistentDataPath, "levels.data"); } }

        /// <summary>
        /// File.ReadAllText throws when the file is missing, so this helper is only called after a
        /// local save has written it.
        /// </summary>
        internal static LevelList Saved() { return JsonUtility.FromJson<LevelList>(File.ReadAllText(DataFile)); }

        /// <summary>
        /// This is the list the scene holds in memory. After a failed load it is null, as
        /// Server_LoadingWhileItIsDownShowsTheLoadErrorPanel asserts.
        /// </summary>
        internal static LevelList Listed { get { return Play.Find<CustomLevelManager>().levelList; } }

        /// <summary>
        /// groundConfigs and moveableConfigs are JSON strings, so they are parsed before counting.
        /// A level built with Row gives 3 ground tiles and 1 moveable tile here.
        /// </summary>
        internal static int Count(string tiles) { return JsonUtility.FromJson<TileList>(tiles).tiles.Count; }

        /// <summary>How the list shows a createdTimestamp: seconds since 1970 UTC, as a local short date.</summary>
        internal static string Date(long seconds) { return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime.ToShortDateString(); }

        /// <summary>
        /// Compared with InRange(Now - 60, Now + 1): the saved time may be up to a minute earlier,
        /// or one second later because of rounding to whole seconds.
        /// </summary>
        private static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }


        /// <summary>Runs the test with the scene using the level server at this address.</summary>
        private static void WithServer(string url, Action test)
        {
            // Environment variables are process-wide, so the finally block clears this one even
            // when the test throws; otherwise later scenes in the run would still see the server
            // address.
            Environment.SetEnvironmentVariable("LEVEL_SERVER_URL", url);
            try { test(); }
            finally { Environment.SetEnvironmentVariable("LEVEL_SERVER_URL", null); }
        }

        private static string StoppedServerUrl()
        {
            // The using block disposes the server before the address is returned, which gives the
            // tests a server that is down.
            using (LevelServer server = new LevelServer()) return server.Url;
        }

        [Fact]
        public void Job19_EditorPlacesPaletteTilesAndOffersPreviewAndSaveOnceStartAndGoalExist()
        {
            Play.Start("CustomLevel");
            Play.Do("press Create", "press GROUND");
            // Choosing the GROUND category shows its palette: Back, Ground and Goal.
            Assert.Contains("Back, Ground, Goal", Play.Screen);
            Play.Do("press Ground", "grid 0 0", "grid 1 0");
            string s = Play.Screen;
            Assert.Contains(" 0  .  .  ", s);
            // The category keeps its "!" alert while the level has no goal, and Preview and Save
            // stay off until both start and goal exist.
            Assert.Contains("GROUNDAlert: \"!\"", s);
            Assert.Contains("Preview(off), Save(off)", s);

            Play.Do("press GROUND", "press Goal", "grid 2 0");
            // The goal's start comes next: everything else waits for it.
            Assert.Contains("GROUND(off), WATER(off), PLATFORM(off), BRIDGE(off), PROPS(off), LASER(off), Demolish(off), Preview(off), Save(off), Back(off)", Play.Screen);
            Play.Do("grid 0 0");
            s = Play.Screen;
            Assert.Contains(RowOnBoard, s);
            Assert.Contains("Demolish, Preview, Save, Back", s);
            // Once the goal's start is placed, the alert is gone and the other buttons are on
            // again.
            Assert.DoesNotContain("GROUNDAlert", s);
        }

        [Fact]
        public void Job20_PreviewPlaysTheEditedLevelEndsBackInTheEditorAndSavesFromItsPanel()
        {
            Play.Start("CustomLevel");
            Play.Do(Row);
            Play.Do("press Preview");
            string s = Play.Screen;
            Assert.Contains("shown: preview panel", s);
            Assert.Contains("player at 0,0", s);
            // A preview offers no replay button, either while playing or, after the goal is
            // reached, among its panel buttons.
            Assert.DoesNotContain("ReplayButton", s);

            Play.Do("tap 2 0");
            s = Play.Screen;
            Assert.Contains("player at 2,0 (Victory)", s);
            Assert.Contains("EndPreview, SavePreview", s);
            Assert.DoesNotContain(", Replay,", s);

            Play.Do("press EndPreview");
            s = Play.Screen;
            Assert.Contains("shown: editor", s);
            Assert.Contains(RowOnBoard, s);
            // Ending a preview returns to the same board and writes nothing.
            Assert.False(File.Exists(DataFile));

            // Saving from the preview panel writes the level and goes back to the level list,
            // where it appears as Play1.
            Play.Do("press Preview", "press SaveFromPreview");
            LevelConfiguration saved = Assert.Single(Saved().levels);
            Assert.Equal(3, Count(saved.groundConfigs));
            Assert.Equal(1, Count(saved.moveableConfigs));
            Assert.Contains("shown: level list", Play.Screen);
            Assert.Contains("Play1", Play.Screen);
        }

        [Fact]
        public void Job21_SaveWritesTheNamedLevelWithANewGuidToLevelsData()
        {
            Play.Start("CustomLevel");
            Play.Do(Row);
            Play.Do("press Save");
            Assert.Contains("shown: save panel", Play.Screen);
            Play.Do("type LevelName My level", "press ConfirmSave");

            LevelConfiguration saved = Assert.Single(Saved().levels);
            Assert.Equal("My level", saved.levelName);
            // The id must parse as a Guid; the message shows the value when it doesn't.
            Assert.True(Guid.TryParse(saved.levelId, out _), saved.levelId);
            Assert.InRange(saved.createdTimestamp, Now - 60, Now + 1);
            Assert.Equal(3, Count(saved.groundConfigs));
            Assert.Equal(1, Count(saved.moveableConfigs));
            Assert.Contains("LevelName: \"My level\"", Play.Screen);
        }

        [Fact]
        public void Job22_ASavedLevelIsListedWithItsDatePlayedReplayedEditedAndDeletedAfterThePrompt()
        {
            Play.Start("CustomLevel");
            Play.Do(Row);
            Play.Do("press Save", "type LevelName Mine", "press ConfirmSave");
            // The list shows the saved timestamp through the same local short date format that
            // Date uses.
            Assert.Contains("LevelName: \"Mine\"; Date: \"" + Date(Saved().levels[0].createdTimestamp) + "\"", Play.Screen);

            Play.Do("press Play1");
            string s = Play.Screen;
            Assert.Contains("player at 0,0", s);
            Assert.Contains("buttons: HomeButton, ReplayButton", s);
            Play.Do("tap 2 0");
            s = Play.Screen;
            Assert.Contains("shown: score panel", s);
            Assert.Contains("ReplayButton, Replay, Home", s);
            Play.Do("press Replay");
            Assert.Contains("player at 0,0 (idle)", Play.Screen);
            // "tap 1 0" moves the player away from the start, so the following ReplayButton check
            // proves the player is reset to 0,0.
            Play.Do("tap 1 0", "press ReplayButton");
            Assert.Contains("player at 0,0", Play.Screen);
            Play.Do("press HomeButton");
            Assert.Contains("shown: level list", Play.Screen);

            Play.Do("press Edit1");
            s = Play.Screen;
            Assert.Contains("shown: editor", s);
            Assert.Contains(RowOnBoard, s);
            Assert.Contains("Preview, Save", s);

            // Back leaves the editor for the list. Answering No must keep the level in the file,
            // and Yes must remove it from the file and from the screen.
            Play.Do("press Back", "press Delete1");
            Assert.Contains("PromptText: \"Delete this level?\"", Play.Screen);
            Play.Do("press No");
            Assert.Single(Saved().levels);
            Play.Do("press Delete1", "press Yes");
            Assert.Empty(Saved().levels);
            s = Play.Screen;
            Assert.DoesNotContain("Play1", s);
            Assert.DoesNotContain("PromptText", s);

            Play.Do("press HomeButton");
            // HomeButton on the list leaves the CustomLevel scene for LevelSelect.
            Assert.Equal("LevelSelect", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheListShowsTheLevelsOfTheFileWithTheDateOfTheirTimestamp()
        {
            // The file is written to a fresh temporary folder passed to Play.Start, so the scene
            // starts with exactly these two levels. Their ids are plain names, not Guids.
            string folder = Directory.CreateTempSubdirectory("game-test").FullName;
            LevelList file = new LevelList { levels = new[] { ("Old", 1000000000L), ("Newer", 1500000000L) }
                .Select(l => new LevelConfiguration { levelId = l.Item1, levelName = l.Item1, createdTimestamp = l.Item2 }).ToList() };
            File.WriteAllText(Path.Combine(folder, "levels.data"), JsonUtility.ToJson(file));
            Play.Start("CustomLevel", folder);
            string s = Play.Screen;
            Assert.Contains("LevelName: \"Old\"; Date: \"" + Date(1000000000) + "\"", s);
            Assert.Contains("LevelName: \"Newer\"; Date: \"" + Date(1500000000) + "\"", s);
            Assert.Equal(2, Listed.levels.Count);
        }

        [Fact]
        public void LocalSaveReplacesAnEditedLevelAndGivesTheNextNewLevelItsOwnId()
        {
            Play.Start("CustomLevel");
            Play.Do(Row);
            Play.Do("press Save", "type LevelName First", "press ConfirmSave");
            string id = Saved().levels[0].levelId;

            // Edit1 opens the saved level; one more ground tile at 3,0 makes four, and the save
            // panel comes up with the old name already filled in.
            Play.Do("press Edit1", "press GROUND", "press Ground", "grid 3 0", "press Save");
            Assert.Contains("LevelNameText: \"First\"", Play.Screen);
            Play.Do("press ConfirmSave");
            LevelConfiguration edited = Assert.Single(Saved().levels);
            // The edit replaces the level in place: the file still holds a single entry with the
            // same id.
            Assert.Equal(id, edited.levelId);
            Assert.Equal("First", edited.levelName);
            Assert.Equal(4, Count(edited.groundConfigs));

            // After a save the level list is shown, so Row's "press Create" starts a new level
            // from there; this new level must get its own Guid.
            Play.Do(Row);
            Play.Do("press Save", "type LevelName Second", "press ConfirmSave");
            LevelConfiguration[] levels = Saved().levels.ToArray();
            Assert.Equal(2, levels.Length);
            Assert.True(Guid.TryParse(levels[1].levelId, out _));
            Assert.NotEqual(id, levels[1].levelId);
            Assert.Equal("Second", levels[1].levelName);
        }

        [Fact]
        public void Server_ALevelSavedFromTheEditorIsListedWithItsDateAfterTheReloadAndPlays()
        {
            using LevelServer server = new LevelServer();
            WithServer(server.Url, () =>
            {
                Play.Start("CustomLevel");
                Play.Do(Row);
                Play.Do("press Save", "type LevelName Served", "press ConfirmSave");
                LevelConfiguration listed = Assert.Single(Listed.levels);
                Assert.Equal("Served", listed.levelName);
                Assert.InRange(listed.createdTimestamp, Now - 60, Now + 1);
                Assert.Contains("LevelName: \"Served\"; Date: \"" + Date(listed.createdTimestamp) + "\"", Play.Screen);
                // With a server address set, saving writes nothing locally and the list is
                // reloaded from the server.
                Assert.False(File.Exists(DataFile));

                Play.Do("press Play1", "tap 2 0");
                Assert.Contains("shown: score panel", Play.Screen);
            });
        }

        [Fact]
        public void Server_ALevelSavedFromThePreviewPanelIsListedWithItsDateAfterTheReloadAndPlays()
        {
            using LevelServer server = new LevelServer();
            WithServer(server.Url, () =>
            {
                Play.Start("CustomLevel");
                Play.Do(Row);
                Play.Do("press Preview", "press SaveFromPreview");
                LevelConfiguration listed = Assert.Single(Listed.levels);
                Assert.Equal(3, Count(listed.groundConfigs));
                Assert.InRange(listed.createdTimestamp, Now - 60, Now + 1);
                Assert.Contains("Date: \"" + Date(listed.createdTimestamp) + "\"", Play.Screen);
                Assert.False(File.Exists(DataFile));

                Play.Do("press Play1", "tap 2 0");
                Assert.Contains("shown: score panel", Play.Screen);
            });
        }

        [Fact]
        public void Server_ADeletedLevelIsGoneFromTheServerAndADeletionThatFailsLoadsTheListAgain()
        {
            using LevelServer server = new LevelServer();
            WithServer(server.Url, () =>
            {
                Play.Start("CustomLevel");
                Play.Do(Row);
                Play.Do("press Save", "type LevelName Gone", "press ConfirmSave");
                Play.Do(Row);
                // Delete1 removes the first listed level, "Gone". Restarting the scene reloads
                // from the server, which shows that the deletion reached it.
                Play.Do("press Save", "type LevelName Kept", "press ConfirmSave", "press Delete1", "press Yes");
                Assert.False(File.Exists(DataFile));
                Play.Start("CustomLevel");
                Assert.Equal("Kept", Assert.Single(Listed.levels).levelName);

                // With the server disposed, the deletion fails, and the scene's attempt to load
                // the list again fails too, which shows the load error.
                server.Dispose();
                Play.Do("press Delete1", "press Yes");
                Assert.Contains("LoadErrorText: \"Unable to load the levels.\"", Play.Screen);
            });
        }

        [Fact]
        public void Server_LoadingWhileItIsDownShowsTheLoadErrorPanel()
        {
            WithServer(StoppedServerUrl(), () =>
            {
                Play.Start("CustomLevel");
                Assert.True(Play.Find<CustomLevelManager>().errorCustomLevelPanel.gameObject.activeSelf);
                Assert.Contains("LoadErrorText: \"Unable to load the levels.\"", Play.Screen);
                // A failed load leaves no list, yet Create is still offered.
                Assert.Null(Listed);
                Assert.Contains("Create", Play.Screen);
            });
        }

        [Fact]
        public void Server_SavingWhileItIsDownShowsTheEditorErrorPanelWhoseRetryPostsTheSameLevel()
        {
            WithServer(StoppedServerUrl(), () =>
            {
                Play.Start("CustomLevel");
                Play.Do(Row);
                Play.Do("press Save", "type LevelName Retried", "press ConfirmSave");
                Assert.Contains("SaveErrorText: \"Unable to save the level. Retry?\"", Play.Screen);
                // RetrySave closes the panel and posts again: still down, so the panel is back.
                Play.Do("press RetrySave");
                Assert.Contains("SaveErrorText", Play.Screen);

                using LevelServer server = new LevelServer();
                // RetrySave posts to the address held by DataManager, so pointing it at a live
                // server lets the next retry succeed with the same level.
                DataManager.Instance.serverURL = server.Url;
                Play.Do("press RetrySave");
                string s = Play.Screen;
                Assert.DoesNotContain("SaveErrorText", s);
                Assert.Equal("Retried", Assert.Single(Listed.levels).levelName);
                Assert.Contains("LevelName: \"Retried\"", s);
            });
        }

        [Fact]
        public void Server_AFailedReplyGoesToTheErrorPanelsOnLoadingAndSaving()
        {
            using FailingServer server = new FailingServer();
            // The reply here has the default 200 status with the body "Failed"; the scene must
            // still treat it as an error on load and on save.
            WithServer(server.Url, () =>
            {
                Play.Start("CustomLevel");
                Assert.Contains("LoadErrorText", Play.Screen);
                Play.Do(Row);
                Play.Do("press Save", "type LevelName Refused", "press ConfirmSave");
                Assert.Contains("SaveErrorText", Play.Screen);
            });
        }

        /// <summary>A server that answers every request with the body "Failed".</summary>
        private sealed class FailingServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly string Url;

            public FailingServer()
            {
                // Binding to port 0 lets the system pick a free port; the probe is then stopped,
                // and its port is reused for the HttpListener prefix.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                _listener.Prefixes.Add(Url + "/");
                _listener.Start();
                // This runs as a background thread so that it does not keep the test process
                // alive. Dispose closes the listener, which makes GetContext throw, and the empty
                // catch ends the loop.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext c = _listener.GetContext();
                            // The request body is read to the end before the reply is written, so
                            // the client's upload is complete when it gets its answer.
                            c.Request.InputStream.CopyTo(Stream.Null);
                            byte[] body = Encoding.UTF8.GetBytes("Failed");
                            c.Response.ContentLength64 = body.Length;
                            c.Response.OutputStream.Write(body, 0, body.Length);
                            c.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            public void Dispose() { _listener.Close(); }
        }
    }
}
