using Xunit;

public class StageManagerTests
{
    [Fact]
    public void OnlyTheCurrentStageRunsAndUnknownNamesAreRefused()
    {
        using (var g = new TestGame())
        {
            MainGame game = MainGame.instance;
            Assert.Equal("GameStartupStage", game.currentStage.sName);
            Assert.Contains("[Text] 新游戏", g.screen());
            Assert.DoesNotContain("uiTime", g.screen());

            Assert.False(game.changeStage("SceneTestStage"));
            Assert.Equal("GameStartupStage", game.currentStage.sName);
            Assert.True(g.logged("Not found stage! :SceneTestStage"));

            g.run("click uiNewGameBtn");
            Assert.Equal("GameSceneStage", game.currentStage.sName);
            Assert.Contains("[uiTime] 06:12", g.screen());
            Assert.DoesNotContain("新游戏", g.screen());
        }
    }
}
