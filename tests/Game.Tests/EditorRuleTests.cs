// The level editor's rules (JOBS 19): LevelBuilder's layer rules and their messages, link numbers
// and colours, rotation, and the pairs that demolish together.
using System.IO;
using System.Text.RegularExpressions;
using BrivaRix.Core;
using BrivaRix.Core.Level;
using BrivaRix.UI;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class EditorRuleTests
    {
        /// <summary>Runs the command and returns the notification it brought ("" for none).</summary>
        private static string Say(string command)
        {
            // Clears the editor's notice text first, so any text there after the command is new; a
            // trailing " (at ...)" part is cut off before it is returned.
            Text notice = Play.Find<CustomLevelManager>().levelEditorGroup.GetComponentInChildren<NoticeLog>(true).text;
            notice.text = "";
            Play.Do(command);
            return Regex.Replace(notice.text, @" \(at .*\)$", "");
        }

        /// <summary>
        /// Reads the number on a floor tile's link label, the number shared by a linked platform
        /// and switch.
        /// </summary>
        private static string Link(int x, int z) { return Play.Floor(x, z).GetComponentInChildren<ObjectLinkUI>().linkString.text; }

        /// <summary>
        /// Reads the tile's material colour; linked tiles are expected to share it.
        /// </summary>
        private static Color Colour(int x, int z) { return Play.Floor(x, z).GetComponent<MeshRenderer>().material.color; }

        [Fact]
        public void PlacementIsRefusedWithTheLayerRulesMessages()
        {
            Play.Start("CustomLevel");
            Play.Do("press Create", "press GROUND");
            // With no ground yet, asking for a goal is refused at once.
            Assert.Equal("Unable to find empty ground tile.", Say("press Goal"));
            Play.Do("press PROPS", "press Block");
            // A block needs ground under it, and 0 0 is still empty.
            Assert.Equal("Object must be placed on an empty ground.", Say("grid 0 0"));
            // Puts water at 1 0; a block there gets the general refusal message.
            Play.Do("press WATER", "press Water", "grid 1 0", "press PROPS", "press Block");
            Assert.Equal("Unable to place object here.", Say("grid 1 0"));
            Assert.Null(Play.Thing(0, 0));
            Assert.Null(Play.Thing(1, 0));

            // Puts ground at 0 0; a goal is then refused on that filled tile and accepted at the
            // empty 2 0.
            Play.Do("press GROUND", "press Ground", "grid 0 0", "press GROUND", "press Goal");
            Assert.Equal("Unable to place object here.", Say("grid 0 0"));
            Play.Do("grid 2 0");
            Assert.IsType<CustomLevelGoalTile>(Play.Floor(2, 0));
            // The next placement is the character: refused on the goal, refused on water, accepted
            // on the ground at 0 0.
            Assert.Equal("Unable to place character on Goal tile.", Say("grid 2 0"));
            Assert.Equal("Unable to place object here.", Say("grid 1 0"));
            Assert.Equal("", Say("grid 0 0"));
            Assert.IsType<PlayerScript>(Play.Thing(0, 0));
            // One start only: the goal that brings it is off while there is one.
            Play.Do("press GROUND");
            Assert.Contains("Ground, Goal(off)", Play.Screen);
            // A switch takes the place of plain ground, not of the goal.
            Play.Do("press PLATFORM", "press Platform", "grid 3 3");
            // A switch is refused on the goal tile at 2 0, and the goal and the player stay in
            // place.
            Assert.Equal("Unable to place object here.", Say("grid 2 0"));
            Assert.IsType<CustomLevelGoalTile>(Play.Floor(2, 0));
            Assert.IsType<PlayerScript>(Play.Thing(0, 0));
        }

        [Fact]
        public void ATileReachingPastTheGridIsRefusedWhenASavedLevelIsRebuilt()
        {
            // Writes a saved file holding one level whose second ground piece starts at x 7 and is
            // 2 wide, so it reaches x 8.
            string folder = Directory.CreateTempSubdirectory("game-test").FullName;
            TileList ground = new TileList { tiles = new System.Collections.Generic.List<TileConfig> { Ground(0, 1), Ground(7, 2) } };
            TileList none = new TileList { tiles = new System.Collections.Generic.List<TileConfig>() };
            LevelList file = new LevelList { levels = new System.Collections.Generic.List<LevelConfiguration> {
                new LevelConfiguration { levelId = "wide", levelName = "Wide", createdTimestamp = 1000000000,
                    groundConfigs = JsonUtility.ToJson(ground), moveableConfigs = JsonUtility.ToJson(none) } } };
            File.WriteAllText(Path.Combine(folder, "levels.data"), JsonUtility.ToJson(file));
            Play.Start("CustomLevel", folder);

            // Editing the level rebuilds it: the piece at x 0 is placed and the one reaching past
            // the grid is refused with the boundary message.
            Assert.Equal("Object has exceeded grid boundary.", Say("press Edit1"));
            Assert.NotNull(Play.Floor(0, 0));
            Assert.Null(Play.Floor(7, 0));
        }

        private static TileConfig Ground(int x, int width)
        {
            // actualPosition centres the column on the grid: x 0 maps to -3.5 and x 7 to 3.5.
            return new TileConfig { assetName = "Ground", category = "GROUND", subcategory = "GROUND",
                actualPosition = new Vector3(x - 3.5f, 0, -3.5f), virtualPosition = new Vector3(x, 0, 0), dimension = new Vector3(width, 0, 1) };
        }

        [Fact]
        public void PlatformsAreNumberedInTurnAndEachSwitchTakesItsPlatformsNumberAndColour()
        {
            Play.Start("CustomLevel");
            Play.Do("press Create", "press GROUND", "press Ground", "grid 3 3");
            // Each Platform press starts a new pair: its first click places a platform and its
            // second a switch, so the four tiles read 1, 1, 2, 2.
            Play.Do("press PLATFORM", "press Platform", "grid 0 0", "grid 1 1", "press PLATFORM", "press Platform", "grid 2 2", "grid 3 3");
            Assert.Equal(new[] { "1", "1", "2", "2" }, new[] { Link(0, 0), Link(1, 1), Link(2, 2), Link(3, 3) });
            // The second switch took the place of the ground it was put on.
            Assert.IsType<SwitchScript>(Play.Floor(3, 3));
            Assert.Equal(Colour(0, 0), Colour(1, 1));
            Assert.Equal(Colour(2, 2), Colour(3, 3));
            // Different pairs are expected to get different colours.
            Assert.NotEqual(Colour(0, 0), Colour(2, 2));
        }

        [Fact]
        public void RotateTurnsALaserThroughItsFourFacingsBackToTheFirst()
        {
            Play.Start("CustomLevel");
            Play.Do("press Create", "press GROUND", "press Ground", "grid 0 0", "grid 1 0", "press LASER", "press Laser_1");
            Assert.Contains("Rotate", Play.Screen);
            // Three rotations from Laser_1 give Laser_4 for the first laser; one more wraps round
            // to Laser_1 for the second.
            Play.Do("press Rotate", "press Rotate", "press Rotate", "grid 0 0", "press Rotate", "grid 1 0");
            Assert.Equal("Laser_4", Play.Thing(0, 0).name);
            Assert.Equal("Laser_1", Play.Thing(1, 0).name);
            Assert.Contains(" 0  .< .^ ", Play.Screen);
            // Choosing a tool that isn't a laser hides the Rotate button.
            Play.Do("press GROUND", "press Ground");
            Assert.DoesNotContain("Rotate", Play.Screen);
        }

        [Fact]
        public void DemolishingOneOfAPairRemovesBothAndTheGoalTakesItsStart()
        {
            Play.Start("CustomLevel");
            // Lays the shared row of tiles from CustomLevelTests, then two platform and switch
            // pairs.
            Play.Do(CustomLevelTests.Row);
            Play.Do("press PLATFORM", "press Platform", "grid 4 4", "grid 5 5", "press PLATFORM", "press Platform", "grid 4 6", "grid 5 6");
            // Demolishing the switch at 5 5 removes its platform at 4 4 as well, and demolishing
            // the platform at 4 6 removes its switch at 5 6.
            Play.Do("press Demolish", "grid 5 5");
            Assert.Null(Play.Floor(4, 4));
            Assert.Null(Play.Floor(5, 5));
            Play.Do("grid 4 6");
            Assert.Null(Play.Floor(5, 6));

            // Demolishing the goal also removes the player start and leaves the ground; with both
            // gone, Preview and Save are off.
            Play.Do("grid 2 0");
            Assert.Null(Play.Floor(2, 0));
            Assert.Null(Play.Thing(0, 0));
            Assert.NotNull(Play.Floor(0, 0));
            Assert.Contains("Preview(off), Save(off)", Play.Screen);
        }
    }
}
