/*
 * Each test starts a new game through TestGame, drives it with scripted steps ("type" console
 * lines, "wait" seconds, clicks) and then checks the rendered screen text, the game clock or the
 * save file. The scenarios cover the season and year asides, the ending at age 12 and death when
 * survival hits zero.
 */
using System.IO;
using Xunit;

public class AsideTests
{
    [Fact]
    public void SeasonAsideHoldsTheClockUntilItsCurtainLeaves()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            var gt = TestGame.world.gameTime;
            g.run("type season 1", "wait 1");
            // The minute is taken once the aside is up, so any later change must come from the
            // clock running again.
            int minute = gt.minute;
            Assert.Contains("[AsideText(Clone)] 夏", g.screen());
            g.run("wait 3");
            // Three more seconds pass, yet the minute has not moved while the aside is on screen.
            Assert.Equal(minute, gt.minute);
            // The curtain takes two clicks, and the 0.6 s wait lets it leave before the screen is
            // checked.
            g.run("click Curtain", "click Curtain", "wait 0.6");
            Assert.DoesNotContain("AsideText", g.screen());
            g.run("wait 2");
            Assert.NotEqual(minute, gt.minute);
        }
    }

    [Fact]
    public void YearAsideTellsTheNewAgeAndItsText()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            g.run("type year 1", "wait 2.5");
            string screen = g.screen();
            // A new game starts at age 3 (checked as "[age] 3 岁" in the survival test), so one
            // year step gives 4 in both the aside and the uiAge label.
            Assert.Contains("你4岁了", screen);
            Assert.Contains("你学会了自己穿衣服", screen);
            Assert.Contains("[uiAge] 4", screen);
        }
    }

    [Fact]
    public void TwelveEndsTheGameAndDeletesTheSave()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            // newGame wrote the save, so the later check proves that the ending removed it.
            Assert.True(File.Exists("GameData/data.sav"));
            g.run("type age 12", "wait 0.5");
            Assert.Contains("童年结束了", g.screen());
            Assert.Equal("GameStartupStage", MainGame.instance.currentStage.sName);
            Assert.False(File.Exists("GameData/data.sav"));
        }
    }

    [Fact]
    public void SurvivalAtZeroDiesWithItsCauses()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            p.info.Hunger = 0;
            p.info.Clean = 0;
            g.run("wait 1.1");
            // After just over a second at zero hunger, exactly one HUNGER buff is present.
            // Survival is zeroed only after that, so the death screen can list both causes.
            Assert.Equal(1, p.buffController.getBuffCount(EffectType.HUNGER));
            p.info.Survival = 0;
            g.run("wait 0.5");
            string screen = g.screen();
            Assert.Contains("[cause] 饥饿, 肮脏", screen);
            Assert.Contains("[age] 3 岁", screen);
            Assert.Equal("GameStartupStage", MainGame.instance.currentStage.sName);
        }
    }
}
