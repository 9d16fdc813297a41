// The commands the start reads: touches and mouse over board cells, buttons, typing, the editor's
// grid, keys and waiting. Each input command then lets the game run until it settles.
using System;
using System.Globalization;
using System.Linq;
using BrivaRix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static class Commands
    {
        /// <summary>Game time run after each input before the screen is shown, at the least.</summary>
        public static float settleSeconds = 2.5f;

        /// <summary>Starts afresh in the named scene.</summary>
        public static void Start(string scene)
        {
            Engine.Reset();
            View.Clear();
            Engine.Load(scene);
            Settle();
        }

        /// <summary>Runs one command line; returns what was wrong with it, or null.</summary>
        public static string Run(string line)
        {
            string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (w[0])
                {
                    case "tap": Tap(Cell(w[1], w[2])); break;
                    case "drag": Drag(Cell(w[1], w[2]), Cell(w[3], w[4])); break;
                    case "click": Hold(Cell(w[1], w[2]), 0f, Cell(w[1], w[2])); break;
                    case "hold": Hold(Cell(w[1], w[2]), Number(w[3]), Cell(w[4], w[5])); break;
                    case "press": return Press(w[1]);
                    case "type": return Type(w[1], string.Join(" ", w.Skip(2)));
                    case "grid": return Grid((int)Number(w[1]), (int)Number(w[2]));
                    case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); Engine.Step(); Settle(); break;
                    case "wait": Engine.Run(Number(w[1])); break;
                    case "show": break;
                    default: return "unknown command " + w[0];
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                return "cannot read '" + line + "'";
            }
            return null;
        }

        public static void Settle()
        {
            Engine.Run(settleSeconds);
            Engine.RunUntil(() => !Engine.Busy, 30f);
        }

        private static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>Where the centre of board cell x,z is on the screen.</summary>
        public static Vector2 Cell(string x, string z)
        {
            Vector3 world = new Vector3(Number(x) - 3.5f, 0.5f, Number(z) - 3.5f);
            Camera cam = Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : new Vector2(world.x, world.z);
        }

        private static void Touch(Vector2 at, Vector2 delta, TouchPhase phase)
        {
            Engine.SetTouches(new UnityEngine.Touch { position = at, deltaPosition = delta, phase = phase });
            Engine.Step();
        }

        public static void Tap(Vector2 at)
        {
            Touch(at, Vector2.zero, TouchPhase.Began);
            Touch(at, Vector2.zero, TouchPhase.Ended);
            Settle();
        }

        /// <summary>A finger that lands on one cell, slides to the other in a few frames and lifts.</summary>
        public static void Drag(Vector2 from, Vector2 to)
        {
            Touch(from, Vector2.zero, TouchPhase.Began);
            Vector2 last = from;
            Vector2 nudge = from + new Vector2(3, 3);
            Touch(nudge, nudge - last, TouchPhase.Moved);
            last = nudge;
            for (int i = 1; i <= 5; i++)
            {
                Vector2 p = Vector2.Lerp(nudge, to, i / 5f);
                Touch(p, p - last, TouchPhase.Moved);
                last = p;
            }
            Touch(to, Vector2.zero, TouchPhase.Ended);
            Settle();
        }

        /// <summary>The mouse pressed over one cell, kept down for some seconds, moved over the other
        /// and released.</summary>
        public static void Hold(Vector2 from, float seconds, Vector2 to)
        {
            Engine.SetMouse(from, true);
            Engine.Step();
            Engine.Run(seconds);
            for (int i = 1; i <= 3; i++)
            {
                Engine.SetMouse(Vector2.Lerp(from, to, i / 3f), true);
                Engine.Step();
            }
            Engine.SetMouse(to, false);
            Engine.Step();
            Settle();
        }

        private static string Press(string name)
        {
            Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
            if (button == null) return "no button " + name + " on screen";
            if (!button.interactable) return name + " is switched off";
            button.onClick.Invoke();
            Settle();
            return null;
        }

        private static string Type(string name, string text)
        {
            InputField field = UnityEngine.Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.name == name);
            if (field == null) return "no input field " + name + " on screen";
            if (!field.interactable) return name + " is switched off";
            field.text = text;
            return null;
        }

        private static string Grid(int x, int z)
        {
            EditorTileInfo tile = UnityEngine.Object.FindObjectsOfType<EditorTileInfo>().FirstOrDefault(t => t.xPosition == x && t.zPosition == z);
            if (tile == null) return "no editor grid tile " + x + "," + z;
            tile.OnPointerUp(new PointerEventData(null));
            Settle();
            return null;
        }
    }
}
