/*
 * The tests start a real new game, and the checks run against the clock, the HUD, daily growth,
 * speed-up controls and the guide. Each test builds a fresh TestGame. The first test writes a
 * minimal save inside one game and reopens it with keepSave, so that the new game has to overwrite
 * an existing save. SpeedAndGuideTests shares this file and drives the speed-up keys, the UI
 * movers and the guide pages through the same command runner.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class NewGameTests
{
    [Fact]
    public void NewGameOverASavePutsThePlayerToBedAtHome()
    {
        using (new TestGame())
        {
            // The file is written while the first game is still open, and keepSave makes the
            // second game keep it.
            File.WriteAllText("GameData/data.sav", "<GameData/>");
        }
        using (var g = new TestGame(keepSave: true, guide: false))
        {
            // A page with no text is skipped; the pages after it still follow in turn.
            MainGame.instance.startupAside.asideCurtainDataList.Insert(0, Prefabs.page());
            // The extra Yes click confirms starting over the existing save.
            g.run("click uiNewGameBtn", "click uiNewGameYesBtn");
            Assert.True(g.logged("Create New GameData."));
            Player p = TestGame.player;
            Assert.Equal(p.subInfo.homeId, TestGame.world.sceneManager.currentScene.sceneID);
            Assert.Contains(p.subInfo.homeId, p.subInfo.sceneList);
            // The new game puts the player in goods 2010, the bed, with an action of class 1000
            // running.
            Assert.Equal(2010, p.currentEnterGoods.classID);
            Assert.Equal(1000, p.actController.currentAct.data.ClassId);
            Assert.Contains("你出生在一个普通的家庭", g.screen());
            Assert.Equal(1, TestGame.world.gameAsideCount);
            int minute = TestGame.world.gameTime.minute;
            g.run("wait 3.5");
            string screen = g.screen();
            Assert.Contains("好好长大吧", screen);
            Assert.DoesNotContain("你出生在一个普通的家庭", screen);
            // The clock does not move while the aside pages are on screen.
            Assert.Equal(minute, TestGame.world.gameTime.minute);
        }
    }

    [Fact]
    public void ClockHudNeedsLightMusicAndLamps()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            var gt = TestGame.world.gameTime;
            Player p = TestGame.player;
            float hunger = p.info.Hunger, amusement = p.info.Amusement;
            int minute = gt.hour * 60 + gt.minute;
            g.run("wait 10");
            // Ten real seconds add ten game minutes, and Hunger and Amusement each fall by 0.5 per
            // minute.
            Assert.Equal(minute + 10, gt.hour * 60 + gt.minute);
            Assert.Equal(hunger - 0.5f * 10, p.info.Hunger, 0);
            Assert.Equal(amusement - 0.5f * 10, p.info.Amusement, 0);
            string screen = g.screen();
            Assert.Contains("[uiTime] 06:" + (gt.minute < 10 ? "0" : "") + gt.minute, screen);
            Assert.Contains("[uiAge] 3", screen);
            Assert.Contains("[uiSurvival] 10000/10000", screen);

            g.run("type hour 12");
            // At hour 12, music track 0 plays, world light is between 0.8 and 0.85, and the scene
            // lamp is off. By 18 the lamp is on, and at 23 music track 1 plays and light reaches
            // 0.
            Assert.Equal(0, MainGame.instance.audioPlayer.playingIndex);
            Assert.InRange(TestGame.world.worldLightValue, 0.8f, 0.85f);
            Light lamp = TestGame.world.sceneManager.currentScene.GetComponentInChildren<LightController>().gameLight;
            Assert.False(lamp.enabled);
            g.run("type hour 18");
            Assert.True(lamp.enabled);
            g.run("type hour 23");
            Assert.Equal(1, MainGame.instance.audioPlayer.playingIndex);
            Assert.Equal(0f, TestGame.world.worldLightValue);
        }
    }

    [Fact]
    public void DayUpdateFeedsGrowthAndClearsNutrition()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            p.info.Nutrition = 150;
            p.info.Exercise = 20;
            float con = p.info.Constitution, wis = p.info.Wisdom;
            // Age 3: rate 0.5. Constitution uses nutrition 150 (rate 70), wisdom always 100.
            float conGain = (0.5f - 0.25f + 0.7f * 0.25f) * p.info.Z_Constitution * 10 / 4;
            float wisGain = 0.5f * p.info.Z_Wisdom * 10 / 4;
            // The day update is called directly, so these checks do not depend on the clock
            // reaching midnight.
            p.ontimeUpdater.onDayUpdate(1);
            Assert.Equal(con + conGain, p.info.Constitution, 1);
            Assert.Equal(wis + wisGain, p.info.Wisdom, 1);
            // After the day's growth is applied, nutrition and exercise are both reset to 0.
            Assert.Equal(0f, p.info.Nutrition);
            Assert.Equal(0f, p.info.Exercise);
        }
    }

    [Fact]
    public void StarsAndBarsFollowTheAgeTable()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            p.info.Constitution = 1250;
            p.info.Wisdom = 100;
            p.info.Charisma = 40000;
            g.run("wait 0.1");
            string screen = g.screen();
            // Constitution 1250 shows a half-full bar and two stars. Wisdom 100 shows 0.2 of the
            // bar and no stars. Charisma 40000 reaches five stars.
            Assert.Contains("[uiConstitution] 0.5/1", screen);
            Assert.Contains("[uiConstitutionStar] ★★", screen);
            Assert.Contains("[uiWisdom] 0.2/1", screen);
            Assert.Contains("[uiWisdomStar] \n", screen);
            Assert.Contains("[uiCharismaStar] ★★★★★", screen);
            p.info.Survival = 2000;
            g.run("wait 0.1");
            // With Survival at 2000, the survival bar turns red.
            Assert.Equal(Color.red, g.host.find("uiSurvivalFillBar").GetComponent<UnityEngine.UI.Image>().color);
        }
    }
}

public class SpeedAndGuideTests
{
    [Fact]
    public void SpeedUpWhileHeldButNotPausedOrAtGoods()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            var sys = TestGame.world.system;
            // In bed from the new game: the bed's action was queued, so speed-up is free.
            g.run("down SpeedUpHour");
            // Holding SpeedUpHour sets the game-time rate to 60. F1 gives 10, and releasing the
            // keys brings it back to 1.
            Assert.Equal(60f, sys.rate_gameTime);
            g.run("up SpeedUpHour", "key F1");
            Assert.Equal(10f, sys.rate_gameTime);
            g.run("keyup F1");
            Assert.Equal(1f, sys.rate_gameTime);

            // After cancel, F2 leaves the rate at 1.
            g.run("cancel", "key F2");
            Assert.Equal(1f, sys.rate_gameTime);
            g.run("keyup F2", "cancel");

            // With speedUpLock set, SpeedUpMinute has no effect.
            sys.speedUpLock = true;
            g.run("down SpeedUpMinute");
            Assert.Equal(1f, sys.rate_gameTime);
        }
    }

    [Fact]
    public void MoversGoDownDuringAnActionWhenSetToTheBottom()
    {
        using (var g = new TestGame(guide: false))
        {
            // The bed's action runs from the start of the game.
            g.run("click uiNewGameBtn", "cancel", "set uiToggleSpeedUpBottom 1", "click uiBackBtn", "wait 1");
            GameSceneUI ui = ((GameSceneStage)MainGame.instance.currentStage).gameUI;
            // While an action runs with the bottom option on, the top mover sits at y = 200 and
            // the hour button hangs under the bottom mover.
            Assert.Equal(200f, ui.uiSpeedUpMoverTop.transform.localPosition.y, 1);
            Assert.Same(ui.uiSpeedUpMoverBottom.transform, ui.uiSpeedUpHourBtn.transform.parent);
            TestGame.player.cancelAllAct();
            g.run("wait 1");
            // Once every action is cancelled, the top mover returns to 0 and takes the hour button
            // back.
            Assert.Equal(0f, ui.uiSpeedUpMoverTop.transform.localPosition.y, 1);
            Assert.Same(ui.uiSpeedUpMoverTop.transform, ui.uiSpeedUpHourBtn.transform.parent);
        }
    }

    [Fact]
    public void GuidePausesTurnsPagesAndTurnsItselfOff()
    {
        using (var g = new TestGame())
        {
            g.run("click uiNewGameBtn", "wait 7.5");
            // After 7.5 seconds the guide pauses the game on its first page, and the
            // ui_newGameGuide flag has already been cleared.
            Assert.True(TestGame.world.system.pause);
            Assert.Contains("[Page1]", g.screen());
            Assert.False(TestGame.world.system.ui_newGameGuide);
            g.run("wait 1", "click 下一页");
            Assert.Contains("[Page2]", g.screen());
            // Two more page turns end the guide, which removes the page from the screen and lifts
            // the pause.
            g.run("click 下一页", "click 下一页");
            Assert.False(TestGame.world.system.pause);
            Assert.DoesNotContain("[Page", g.screen());
        }
    }
}
