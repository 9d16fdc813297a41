// The rules, branches and error paths the Stage jobs rest on, each on a small map of its own (rows
// from the top down to z=0 in View's notation; missing top rows have no floor) registered as scene
// "RuleMap", build index 5, which has no dialogue.
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Game.Tests.StageTests;

namespace Game.Tests
{
    public class StageRuleTests
    {
        static void Map(string[] rows, int threeStars = 2, int twoStars = 4, string data = null)
        {
            rows = Enumerable.Repeat("", 8 - rows.Length).Concat(rows).ToArray();
            Engine.RegisterScene("RuleMap", 5, () => StageScene.BuildMap(rows, false, threeStars, twoStars));
            Play.Start("RuleMap", data);
        }

        [Fact]
        public void Walk_TakesTheShortestFreePathAndSaysWhenATileWithFloorCannotBeReached()
        {
            Map(new[] {
                ". . . . . . . G ",
                ". . . . . . . . ",
                ". . ~ . . . ~ . ",
                ".@. ~ . . ~ . ~ " });
            // Round the gap at x=2 through z=2: 8 steps.
            Assert.Equal(8, Play.Find<PathfindingScript>().GetShortestPath(4, 0).Count);
            Play.Do("tap 2 0", "tap 0 0");   // no floor, the player's own tile: nothing said
            Assert.DoesNotContain("ErrorMessage", Play.Screen);
            Play.Do("tap 4 0");
            Assert.Equal((4, 0), At(Play.Player));
            Play.Do("tap 6 0");   // an island
            Assert.Equal((4, 0), At(Play.Player));
            Says("Invalid Move - Unable to move to tile");
        }

        [Fact]
        public void SwitchAndPlatform_WalkableOnlyWhileABlockIsOnTheSwitchAndRefusals()
        {
            Map(new[] {
                ". . . . . . . G ",
                ". . . . . . . . ",
                ". . . . . . . . ",
                ". . . . . . . . ",
                ". .B. . . . . . ",
                ". p . . . . . . ",
                "~ s .B.@. . . . ",
                ". . . . . . . . " });
            BlockScript platform = Play.Floor(1, 2);
            Play.Do("tap 1 1", "tap 1 2");   // the player on the switch raises it but may not walk on it
            Assert.True(platform.canStandOn);
            Assert.Equal((1, 1), At(Play.Player));
            Says("Invalid Move - Unable to move to tile");
            Play.Do("drag 1 3 1 2", "tap 3 0");   // a block pulled onto the platform keeps the player on the switch
            Assert.IsType<MoveableObstacleScript>(Play.Thing(1, 2));
            Assert.Equal((1, 1), At(Play.Player));
            Says("Invalid Move - Object On Platform");

            // A block on the switch: the platform can be walked on; that block may not go onto it.
            Play.Do("drag 1 2 1 3", "tap 3 1", "drag 2 1 1 1", "tap 1 2");
            Assert.IsType<MoveableObstacleScript>(Play.Thing(1, 1));
            Assert.Equal((1, 2), At(Play.Player));
            Play.Do("tap 1 0", "drag 1 1 1 2");
            Assert.IsType<MoveableObstacleScript>(Play.Thing(1, 1));
            Says("Invalid Move - Object is on switch that triggers platform");
            Play.Do("wait 1", "tap 3 1", "drag 1 1 2 1", "tap 1 2");   // off the switch: lowered
            Assert.False(platform.canStandOn);
            Assert.Equal((3, 1), At(Play.Player));
            Says("Invalid Move - Unable to move to tile");
            Assert.Equal(4, Moves);
        }

        [Fact]
        public void Platforms_RaisedAgainWithinTheLoweringDelayStayUp()
        {
            Map(new[] {
                ". . . . . . . G ",
                ". p . . . . l . ",
                ". s . . . . .S. ",
                ". .@. . . . .^. " });
            Play.Do("tap 1 1");
            PlatformScript platform = (PlatformScript)Play.Floor(1, 2);
            LaserPlatformScript laserPlatform = (LaserPlatformScript)Play.Floor(6, 2);
            Assert.True(platform.canStandOn && laserPlatform.canStandOn);
            platform.linkedSwitch.TriggerPlatform(false);
            platform.linkedSwitch.TriggerPlatform(true);
            laserPlatform.linkedSwitch.TriggerPlatform(false);
            laserPlatform.MovePlatform();
            laserPlatform.linkedSwitch.TriggerPlatform(true);
            laserPlatform.MovePlatform();
            Play.Do("wait 1");
            Assert.True(platform.canStandOn && laserPlatform.canStandOn);
            Assert.Equal(0.85f, platform.transform.localPosition.y, 3);
            Assert.Equal(0.85f, laserPlatform.transform.localPosition.y, 3);
        }

        [Fact]
        public void PushPull_AFingerLostDuringADragEndsItAsALiftWould()
        {
            Map(new[] {
                ". . . . . . . G ",
                ". .B. . . . . . ",
                ". . . . . . . . ",
                ". .@. . . . . . " });
            Touch(Cell(1, 2), TouchPhase.Began);
            Touch(Cell(1, 2) + new Vector2(3, 3), TouchPhase.Moved, new Vector2(3, 3));
            Touch(Cell(1, 1), TouchPhase.Moved, Cell(1, 1) - Cell(1, 2));
            Engine.Step(3);   // no finger, and no lift seen
            Commands.Settle();
            Assert.Empty(Engine.errors);
            Assert.IsType<MoveableObstacleScript>(Play.Thing(1, 1));
            Assert.Equal(1, Moves);
            Assert.False(Play.Player.beamParticleSystem[0].emission.enabled);
        }

        [Fact]
        public void Lasers_BeamBlocksTilesAndPushesThatCutTheLaserSwitchOrHitThePlayerAreRefused()
        {
            Map(new[] {
                ". . . . . . . G ",
                ".S. . . . . . . ",
                ". . . . . . . . ",
                ". . .M. . . . . ",
                ". . .Bl@. . . . ",
                ". . . . . . . . ",
                ". . . . . . . . ",
                ".^. . . . . . . " });
            BlockScript laserPlatform = Play.Floor(3, 3);
            Play.Do("tap 0 2");
            Says("Invalid Move - Unable to move to tile");
            Play.Do("drag 2 3 1 3");   // the block would cut the beam to the switch under the player
            Assert.IsType<MoveableObstacleScript>(Play.Thing(2, 3));
            Assert.Single(Play.Floor(0, 3).lasers);
            Says("Invalid move - Something on laser platform");

            Play.Do("wait 1", "tap 4 4", "drag 2 4 1 4");   // the mirror would turn the beam onto the player
            Assert.IsType<MirrorScript>(Play.Thing(2, 4));
            Assert.Single(Play.Floor(0, 5).lasers);
            Assert.Empty(Play.Floor(1, 4).lasers);
            Says("Invalid Move - Laser will hit player");
            Assert.Equal(0, Moves);

            Play.Do("wait 1", "tap 4 3", "drag 2 3 1 3");   // nobody on the laser platform: the beam is cut
            Assert.IsType<MoveableObstacleScript>(Play.Thing(0, 3));
            Assert.Empty(Play.Floor(0, 4).lasers);
            Assert.False(laserPlatform.canStandOn);
            Assert.Equal(1, Moves);
        }

        [Fact]
        public void Bridge_CannotBePushedOrPulledWhileSomethingStandsOnIt()
        {
            string[] rows = { ". . . . . . . G ", ". = = . . . . . ", ".@. . . . . . . " };
            // The map with the two bridge tiles in one group, as a longer bridge.
            Engine.RegisterScene("RuleMap", 5, () =>
            {
                StageScene.BuildMap(Enumerable.Repeat("", 5).Concat(rows).ToArray(), false);
                BridgeScript[] tiles = Object.FindObjectsOfType<BridgeScript>();
                GreaterBlockScript bridge = tiles[0].greaterBlockScript;
                bridge.xLength = 2;
                bridge.blockScriptList.Add(tiles[1]);
                tiles[1].greaterBlockScript = bridge;
            });
            Play.Start("RuleMap");
            Play.Do("tap 1 1", "click 2 1");
            Says("Cannot Push/Pull when Object on Bridge");
            Assert.IsType<BridgeScript>(Play.Floor(1, 1));
        }

        /// <summary>Three stars up to 1 move, two up to 2; the saved unlock is already past this stage.</summary>
        static void Finish(string data, int moves, int stars, string said)
        {
            Map(new[] { "G . . . . . . . ", ".@.B. . . . . . " }, 1, 2, data);
            PlayerPrefs.SetInt("MaxUnlockedLevel", 9);
            for (int i = 0; i < moves; i++) Play.Do(i % 2 == 0 ? "drag 1 0 2 0" : "drag 7 0 6 0");
            Play.Do("tap 0 1");
            Assert.Equal(moves, Moves);
            Assert.Contains("Performance: \"" + said + "\"", Play.Screen);
            Assert.Equal(stars, PlayerPrefs.GetInt("ScoreStage5"));
            Assert.Equal(9, PlayerPrefs.GetInt("MaxUnlockedLevel"));
        }

        [Fact]
        public void Goal_StarsByMovesAtTheThresholdsTheBestScoreIsKeptAndTheUnlockOnlyRaised()
        {
            string data = System.IO.Directory.CreateTempSubdirectory("game-test").FullName;
            Finish(data, 2, 2, "Well done");
            Finish(data, 3, 2, "Cleared");    // one star: the saved two are kept
            Finish(data, 1, 3, "Perfect!");
        }
    }
}
