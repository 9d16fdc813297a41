using Xunit;

namespace Game.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void EveryScenesBuilds()
        {
            foreach (string scene in new[] { "LevelSelect", "Stage", "CustomLevel" })
            {
                Play.Start(scene);
                Assert.Equal(scene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
        }
    }
}
