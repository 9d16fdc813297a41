// The "Intro" scene (build index 3): the intro movie, then LevelSelect through the loading screen.
// There is no video device, so the movie plays nothing and the scene moves straight on.
using UnityEngine;

namespace Example
{
    public static class IntroScene
    {
        public static void Build()
        {
            Make.Obj("Main Camera", null, new Vector3(0, 0, -10), typeof(Camera)).tag = "MainCamera";
            SimpleSceneSwitcher switcher = LevelSelectScene.LoadingScreen(Make.Canvas("Canvas").transform);
            MovieScript movie = Make.Obj("Movie", null, typeof(MovieScript)).GetComponent<MovieScript>();
            Make.Set(movie, "movie", "Intro.mp4");
            Make.Set(movie, "nextSceneName", "LevelSelect");
            Make.Set(movie, "simpleSceneSwitcher", switcher);
        }
    }
}
