// The "LevelSelect" scene, built from the game's components (being written).
using UnityEngine;

namespace Example
{
    public static class LevelSelectScene
    {
        public static void Build()
        {
        }
    }
}
