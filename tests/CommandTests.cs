/*
 * One test runs the console words in order and checks the state each one changes: speed, age,
 * item, scene, clock fields, money, tips, think/say bubbles, buffs, events and exit. The other
 * test checks that unknown, blank and malformed lines clear or fail without leaving the game
 * scene.
 */
using Xunit;

public class CommandTests
{
    [Fact]
    public void EveryWordDoesWhatItSays()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame().run("wait 2");
            Player p = TestGame.player;
            GameWorldManager w = TestGame.world;
            g.run("type speed 10");
            Assert.Equal(10f, w.system.rate_gameTime);
            // Speed is reset to 1 before the time commands, so the waits that follow run at normal
            // rate.
            g.run("type speed 1", "type age 5");
            Assert.Equal(5f, p.info.Age);
            g.run("type item 3");
            Assert.NotNull(p.findItem(3));
            g.run("type scene 2001", "wait 2");
            Assert.Equal(2001, w.sceneManager.currentScene.sceneID);
            g.run("type minute 30");
            Assert.Equal(30, w.gameTime.minute);
            g.run("type hour 9");
            Assert.Equal(9, w.gameTime.hour);
            g.run("type day 1");
            Assert.Equal(1, w.gameTime.season);
            g.run("type season 2");
            Assert.Equal(2, w.gameTime.season);
            // Age was set to 5 just before, so one year step gives 6. The 8-second wait comes
            // before the checks.
            g.run("type year 1", "wait 8");
            Assert.Equal(1, w.gameTime.year);
            Assert.Equal(6f, p.info.Age);
            g.run("type money 12");
            Assert.Equal(12f, p.money);
            g.run("type tips 今天 天气 好");
            Assert.Contains("[TipsText(Clone)] 今天 天气 好", g.screen());
            g.run("type think 想", "type say 你好");
            Assert.Contains("[Think] 想", g.screen());
            Assert.Contains("[Say] 你好", g.screen());
            g.run("type think");
            Assert.DoesNotContain("[Think]", g.screen());
            // "event 3" both starts an event and leaves the earlier buff in place. Clicking
            // uiEndingGroup then ends the event that the test held.
            g.run("type buff 301", "type event 3");
            Assert.Equal(1, p.buffController.getBuffCount(301));
            Assert.True(w.eventManager.onEvent);
            GameEvent rain = w.eventManager.m_currentEvent;
            g.run("click uiEndingGroup");
            Assert.True(rain == null);
            g.run("type exit");
            Assert.Equal("GameStartupStage", MainGame.instance.currentStage.sName);
        }
    }

    [Fact]
    public void EmptyUnknownAndWrongLinesLeaveTheGameRunning()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            UnityEngine.UI.InputField field = ((GameSceneStage)MainGame.instance.currentStage).gameUI.uiCommand;
            g.run("type jump 3");
            // An unknown word still clears the input field.
            Assert.Equal(string.Empty, field.text);
            g.run("type    ");
            Assert.Equal(string.Empty, field.text);
            int hour = TestGame.world.gameTime.hour;
            // "noon" is not a number. The error is logged as a FormatException while the hour
            // keeps its old value and the game scene stays active.
            g.run("type hour noon", "wait 1");
            Assert.True(g.logged("Exception: System.FormatException"));
            Assert.Equal(hour, TestGame.world.gameTime.hour);
            Assert.Equal("GameSceneStage", MainGame.instance.currentStage.sName);
        }
    }
}
