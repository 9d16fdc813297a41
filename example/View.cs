// What the screen shows, in text: the board (the Tilemap's floor and play grids), the moves, the
// active texts and buttons, the objects a scene asks to show while active, and the sounds playing.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Describe builds a text snapshot of the current frame: the scene name and time, the board,
    /// moves, visible texts, buttons, watched objects, playing sounds and any new engine errors.
    /// Watch and Clear manage the state that persists between calls.
    /// </summary>
    public static class View
    {
        public const string Legend = "cell = floor + thing. floor: . ground, ' ' none/water, G goal, s switch, p/P platform down/up, " +
            "l/L laser platform down/up, a activator, f fabricator, = bridge. thing: @ player, B block, C made block, M mirror, " +
            "^>v< laser, S laser switch, * beam";

        /// <summary>
        /// Entries whose object has been destroyed are dropped on the next Describe.
        /// </summary>
        private static readonly List<(GameObject obj, string label)> watched = new List<(GameObject, string)>();
        /// <summary>
        /// Index of the first entry in Engine.errors that has not been printed yet. It makes each
        /// error appear in only one Describe, until Clear resets it to 0.
        /// </summary>
        private static int errorsShown;

        /// <summary>Shows the object's label in the list while the object is active.</summary>
        public static void Watch(GameObject obj, string label = null) { watched.Add((obj, label ?? obj.name)); }

        public static void Clear()
        {
            watched.Clear();
            errorsShown = 0;
        }

        public static string Describe()
        {
            var s = new StringBuilder();
            s.AppendLine("== " + SceneManager.GetActiveScene().name + "  t=" + Time.time.ToString("0.0") + "s");
            Tilemap map = Object.FindObjectOfType<Tilemap>();
            if (map != null) Board(map, s);

            ScoreScript score = Object.FindObjectOfType<ScoreScript>();
            // Moves are printed only when a board was found as well.
            if (score != null && map != null)
                s.AppendLine("moves: " + score.movesTaken + " (3 stars up to " + score.maxMovesFor3Stars + ", 2 up to " + score.maxMovesFor2Stars + ")");

            List<string> texts = new List<string>();
            foreach (Graphic g in Object.FindObjectsOfType<Graphic>())
            {
                // Skips graphics that are disabled or have alpha of 0.01 or less. Hidden starts at
                // the parent, because the graphic's own alpha has already been checked here.
                if (!g.enabled || g.color.a <= 0.01f || Hidden(g.transform.parent)) continue;
                // A Text whose direct parent has a Button is left out, since the button appears by
                // name in the buttons line.
                if (g is Text t && t.text.Length > 0 && !(t.transform.parent != null && t.transform.parent.GetComponent<Button>() != null))
                    texts.Add(t.name + ": \"" + t.text.Replace("\n", " / ") + "\"");
                if (g is TMP_Text m && m.text.Length > 0)
                {
                    // Shows only the revealed part of the text. For example, "Hello there" with 5
                    // visible characters is printed as "Hello...".
                    string shown = m.maxVisibleCharacters < m.text.Length ? m.text.Substring(0, m.maxVisibleCharacters) + "..." : m.text;
                    texts.Add(m.name + ": \"" + shown.Replace("\n", " / ") + "\"");
                }
            }
            if (texts.Count > 0) s.AppendLine("texts: " + string.Join("; ", texts));

            // Buttons that are not interactable get "(off)" after their name.
            List<string> buttons = Object.FindObjectsOfType<Button>().Select(b => b.name + (b.interactable ? "" : "(off)")).ToList();
            if (buttons.Count > 0) s.AppendLine("buttons: " + string.Join(", ", buttons));

            // Destroyed objects must go first, since reading activeInHierarchy on a destroyed
            // Unity object throws.
            watched.RemoveAll(w => w.obj == null);
            List<string> shownObjects = watched.Where(w => w.obj.activeInHierarchy).Select(w => w.label).ToList();
            if (shownObjects.Count > 0) s.AppendLine("shown: " + string.Join(", ", shownObjects));

            GameObject pool = GameObject.Find("MundoSound_Audio_Pool");
            if (pool != null)
            {
                // Strips the "Sound: " prefix that MundoSound puts on its source names. A source
                // that was never started is not playing, so it is not listed here.
                List<string> sounds = pool.GetComponentsInChildren<AudioSource>().Where(a => a.isPlaying).Select(a => a.name.Replace("Sound: ", "") + (a.volume > 0 ? "" : " (muted)")).ToList();
                if (sounds.Count > 0) s.AppendLine("sounds: " + string.Join(", ", sounds));
            }

            // Prints only the first line of each new error, then advances the index.
            for (; errorsShown < Engine.errors.Count; errorsShown++)
                s.AppendLine("error: " + Engine.errors[errorsShown].Split('\n')[0]);
            return s.ToString().TrimEnd();
        }

        /// <summary>A text on a fully transparent image is not seen.</summary>
        private static bool Hidden(Transform t)
        {
            // Walks from the given transform up to the root and stops at the first graphic that is
            // nearly transparent.
            for (; t != null; t = t.parent)
            {
                Graphic g = t.GetComponent<Graphic>();
                if (g != null && g.color.a <= 0.01f) return true;
            }
            return false;
        }

        private static void Board(Tilemap map, StringBuilder s)
        {
            PlayerScript player = Object.FindObjectOfType<PlayerScript>();
            // Column header for x 0 to 7. Each cell is printed as two characters followed by a
            // space.
            s.AppendLine("    " + string.Join(" ", Enumerable.Range(0, 8).Select(x => " " + x)));
            // Rows run from z 7 down to 0, so higher z is printed on top.
            for (int z = 7; z >= 0; z--)
            {
                s.Append(" " + z + "  ");
                for (int x = 0; x < 8; x++)
                    s.Append(Floor(map.GetFloorGrid()[x, z])).Append(Thing(map.GetPlayGrid()[x, z], map.GetFloorGrid()[x, z])).Append(' ');
                s.AppendLine();
            }
            if (player != null)
                s.AppendLine("player at " + player.xPositionInGrid + "," + player.zPositionInGrid + (player.GetAnimator() != null ? " (" + State(player.GetAnimator()) + ")" : ""));
        }

        public static string State(Animator a)
        {
            // Returns the last played state, or "idle" if there is none.
            return a.playedStates.Count > 0 ? a.playedStates[a.playedStates.Count - 1] : "idle";
        }

        public static char Floor(BlockScript b)
        {
            switch (b)
            {
                // No floor, as on water, prints a blank.
                case null: return ' ';
                case GoalTileScript _: return 'G';
                case CustomLevelGoalTile _: return 'G';
                case SwitchScript _: return 's';
                // An upper-case letter means the platform can be stood on.
                case PlatformScript p: return p.canStandOn ? 'P' : 'p';
                case LaserPlatformScript l: return l.canStandOn ? 'L' : 'l';
                case ActivatorScript _: return 'a';
                case FabricatorScript _: return 'f';
                case BridgeScript _: return '=';
                // Any other floor type, including Ground's FloorScript, prints as '.'.
                default: return '.';
            }
        }

        public static char Thing(BlockScript b, BlockScript floor)
        {
            switch (b)
            {
                // An empty cell shows '*' when its floor holds at least one laser, and a blank
                // otherwise.
                case null: return floor != null && floor.lasers.Count > 0 ? '*' : ' ';
                case PlayerScript _: return '@';
                case MirrorScript _: return 'M';
                // The first matching case wins, so made blocks are tested before plain movable
                // blocks.
                case CreatedMovableObstacleScript _: return 'C';
                case MoveableObstacleScript _: return 'B';
                // The rotation is clamped to 0 to 3 and then used as an index: 0 gives '^', 1 '>',
                // 2 'v' and 3 '<'. For example, a rotation of 5 clamps to 3 and prints '<'.
                case LaserScript l: return "^>v<"[Mathf.Clamp(l.GetRotation(), 0, 3)];
                case LaserSwitchScript _: return 'S';
                // Any other thing prints as '#'.
                default: return '#';
            }
        }
    }
}
