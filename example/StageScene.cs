// The "Stage" scene, built from the game's components (being written).
using UnityEngine;

namespace Example
{
    public static class StageScene
    {
        public static void Build()
        {
        }
    }
}
