// The "CustomLevel" scene, built from the game's components (being written).
using UnityEngine;

namespace Example
{
    public static class CustomLevelScene
    {
        public static void Build()
        {
        }
    }
}
