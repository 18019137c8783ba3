/*
 * Checks that a fresh start opens on the title, showing a best score of 0 and stage 1.
 */
using FENLEVIA.Libraries;
using FENLEVIA.UI;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void TitleShowsBestAndNextStage()
        {
            Play.Start();
            Assert.Equal(SceneType.Title, Singleton<GameSceneManager>.Instance.CurrSceneType);
            Assert.Equal("Best 0", Play.TextOf("BestText"));
            Assert.Equal("Stage 1", Play.TextOf("StageText"));
        }
    }
}
