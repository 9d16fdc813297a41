// The start: does the part of the host that Unity would. It builds the scene named on the command
// line from the game's own components, then reads commands on standard input, one a line, and
// prints what the screen shows after each.
using System;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = args.Length > 0 ? args[0] : "LevelSelect";
            Scenes.Register();
            if (!Scenes.Names.Contains(scene))
            {
                Console.Error.WriteLine("Unknown scene '" + scene + "'. Scenes: " + string.Join(", ", Scenes.Names));
                return 2;
            }
            Commands.Start(scene);
            Console.WriteLine(View.Legend);
            Console.WriteLine(View.Describe());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                string problem = Commands.Run(line);
                if (problem != null) Console.WriteLine("! " + problem);
                Console.WriteLine(View.Describe());
                if (UnityEngine.Engine.quitRequested)
                {
                    Console.WriteLine("The game quit.");
                    break;
                }
            }
            return 0;
        }
    }
}
