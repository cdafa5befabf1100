/*
 * Starts the game at its title screen to check what the title shows, the switch between stages,
 * the idle movie, and the settings window with its config.ini. A session made without keepSave
 * starts from an empty GameData folder. A session made with keepSave reads what an earlier session
 * wrote there, and that is how saved settings and a save file are fed in.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class TitleTests
{
    [Fact]
    public void StartShowsTheTitleAndWritesTheSettings()
    {
        using (var g = new TestGame())
        {
            // The startup log reports 14 parts loaded, and with no save file there is no continue
            // button.
            Assert.True(g.logged("Load [14] parts."));
            string screen = g.screen();
            Assert.Contains("[Text] 新游戏", screen);
            Assert.DoesNotContain("继续游戏", screen);
            // Five scenes and two NPCs are set up before any game starts, and the settings file is
            // written at once.
            Assert.Equal(5, TestGame.world.sceneManager.scenes.Count);
            Assert.Equal(2, TestGame.world.characterManager.npcList.Count);
            Assert.True(File.Exists("GameData/config.ini"));

            // Switching to an unknown stage returns false, logs it and leaves the current stage as
            // it was.
            Assert.False(MainGame.instance.changeStage("SceneTestStage"));
            Assert.Equal("GameStartupStage", MainGame.instance.currentStage.sName);
            Assert.True(g.logged("Not found stage! :SceneTestStage"));
        }
    }

    [Fact]
    public void ContinueButtonFollowsTheSaveAndNewGameAsksFirst()
    {
        using (new TestGame())
        {
            // Any file at the save path, even an empty GameData element, makes continue appear.
            File.WriteAllText("GameData/data.sav", "<GameData/>");
        }
        using (var g = new TestGame(keepSave: true))
        {
            Assert.Contains("[Text] 继续游戏", g.screen());
            // With a save present, a new game first asks whether to overwrite it, and answering no
            // stays at the title.
            g.run("click uiNewGameBtn");
            Assert.Contains("覆盖存档", g.screen());
            g.run("click uiNewGameNoBtn");
            Assert.DoesNotContain("覆盖存档", g.screen());
            Assert.Equal("GameStartupStage", MainGame.instance.currentStage.sName);
        }
    }

    [Fact]
    public void IdleMovieWaitsPlaysAndClosesOnAKey()
    {
        using (var g = new TestGame())
        {
            // The idle movie is not up at 11.5 seconds but is playing at full alpha by 13.
            g.run("wait 11.5");
            Assert.DoesNotContain("MovieTexture", g.screen());
            g.run("wait 1.5");
            Assert.Contains("[GUI] MovieTexture alpha 1.00", g.screen());
            // A key press closes the movie and restarts the idle wait: 12 seconds after the press
            // it is still gone, and at 13.5 seconds it is back.
            g.run("key Space", "wait 1");
            Assert.DoesNotContain("MovieTexture", g.screen());
            g.run("keyup Space", "wait 11");
            Assert.DoesNotContain("MovieTexture", g.screen());
            g.run("wait 1.5");
            Assert.Contains("MovieTexture", g.screen());
            // Left alone, the movie ends on its own within 101 seconds.
            g.run("wait 101");
            Assert.DoesNotContain("MovieTexture", g.screen());
            // A click on 新游戏 is a mouse press too: it closes the movie, which is gone back at the title.
            g.run("wait 13");
            Assert.Contains("MovieTexture", g.screen());
            g.run("click uiNewGameBtn", "wait 1", "type exit", "wait 1");
            Assert.DoesNotContain("MovieTexture", g.screen());
        }
    }

    [Fact]
    public void SettingsPauseFollowTheSlidersAndAreSavedOnClose()
    {
        using (var g = new TestGame(guide: false))
        {
            g.run("click uiNewGameBtn", "cancel");
            // After the new-game click and a cancel, the settings window holds the world paused.
            Assert.True(TestGame.world.system.pause);
            // The bgm slider at 3.6 is stored as 4 of 10, a volume of 0.4; a horizon zoom of 2
            // gives the camera an orthographic size of 10.8.
            g.run("set uiSliderBgm 3.6", "set uiSliderUIZoom 1.5", "set uiSliderHorizonZoom 2", "set uiToggleSpeedUpBottom 1");
            Assert.Equal(0.4f, TestGame.world.system.audio_BgmVolume, 3);
            Assert.Equal(1.5f, TestGame.world.system.ui_zoomRate);
            Assert.Equal(10.8f, Camera.main.orthographicSize, 3);
            Assert.True(TestGame.world.system.ui_speedUpBottom);
            // Going back unpauses the world; once the game runs, the music source plays at the
            // stored 0.4 and the file keeps bgm 4.
            g.run("click uiBackBtn");
            Assert.False(TestGame.world.system.pause);
            g.run("wait 7");
            Assert.Equal(0.4f, MainGame.instance.audioPlayer.GetComponent<AudioSource>().volume, 3);
            string ini = File.ReadAllText("GameData/config.ini");
            Assert.Contains("bgm = 4", ini);
            Assert.Contains("speedUpBottom = 1", ini);

            // The guide opened from the settings is walked through its pages to the end.
            g.run("click uiGameSettingBtn", "click uiReviewGuideBtn");
            Assert.Contains("[Page1]", g.screen());
            // The guide's end leaves the game held while the settings stay open.
            g.run("wait 2", "click 下一页", "wait 1", "click 下一页", "click 下一页", "wait 2");
            Assert.DoesNotContain("[Page1]", g.screen());
            Assert.True(TestGame.world.system.pause);
            g.run("click uiExitBtn");
            // The exit button makes the host quit.
            Assert.True(g.host.quit);
        }
    }

    [Fact]
    public void SavedSettingsAreClampedAndAMissingFileGivesDefaults()
    {
        using (new TestGame())
        {
            // Every value here except speedUpBottom and gameGuide is out of range.
            File.WriteAllText("GameData/config.ini", "[System]\nbgm = 15\nsoundEffect = -2\nuiZoom = 5\nhorizonZoom = 0.1\nspeedUpBottom = 1\ngameGuide = 0\n");
        }
        using (var g = new TestGame(keepSave: true))
        {
            GameSetting s = MainGame.instance.gameSetting;
            // On load each value is clamped to its slider: bgm 15 to 10, sound effect -2 to 0,
            // uiZoom 5 to 2 and horizonZoom 0.1 to 0.5.
            Assert.Equal(10f, s.uiSliderBgm.value);
            Assert.Equal(0f, s.uiSliderSoundEffect.value);
            Assert.Equal(2f, s.uiSliderUIZoom.value);
            Assert.Equal(0.5f, s.uiSliderHorizonZoom.value);
            Assert.True(s.uiToggleSpeedUpBottom.isOn);
            // The loaded values reach their labels and the world at once.
            g.run("cancel");
            string screen = g.screen();
            Assert.Contains("[uiTextBgm] 10", screen);
            Assert.Contains("[uiTextSoundEffect] 0", screen);
            Assert.Contains("[uiTextUIZoom] 2", screen);
            Assert.Contains("[uiTextHorizonZoom] 0.5", screen);
            Assert.True(TestGame.world.system.ui_speedUpBottom);
            Assert.False(TestGame.world.system.ui_newGameGuide);
            // A bgm of 10 gives full volume 1, in line with 4 giving 0.4.
            Assert.Equal(1f, TestGame.world.system.audio_BgmVolume);
        }
        // Without keepSave the folder is wiped, so the missing file yields the defaults of zoom 1
        // and the guide on, and a new file is written with gameGuide = 1.
        using (new TestGame())
        {
            Assert.Equal(1f, TestGame.world.system.ui_zoomRate);
            Assert.True(TestGame.world.system.ui_newGameGuide);
            Assert.Contains("gameGuide = 1", File.ReadAllText("GameData/config.ini"));
        }
    }
}
