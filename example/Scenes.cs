// The scenes the game names, registered with the engine stand-in under their build index, and the
// tile prefabs that the level editor and the custom level loader load from Resources "Tiles/...".
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Example
{
    public static class Scenes
    {
        public static readonly List<string> Names = new List<string> { "LevelSelect", "Stage", "CustomLevel", "Intro" };

        public static void Register()
        {
            Engine.RegisterScene("LevelSelect", 0, LevelSelectScene.Build);
            Engine.RegisterScene("Stage", 1, StageScene.Build);
            Engine.RegisterScene("CustomLevel", 2, CustomLevelScene.Build);
            Engine.RegisterScene("Intro", 3, IntroScene.Build);
            Tiles.Register();
        }
    }

    /// <summary>What a scene does once it has loaded and every object has woken, as an animation
    /// event or a start-up UnityEvent in the scene would: it calls onStart from its Start.</summary>
    public class SceneStart : MonoBehaviour
    {
        public UnityEvent onStart = new UnityEvent();

        private void Start()
        {
            onStart.Invoke();
        }
    }
}
