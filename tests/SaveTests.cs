/*
 * Drives whole games through TestGame's command host to check the save file GameData/data.sav.
 * State built in one session must come back in the next, a save that fails to load must give way
 * to a fresh game, and several actions must each write the file. The sessions are separate using
 * blocks. Only a session made with keepSave keeps the file the one before it wrote, because
 * TestGame's constructor otherwise wipes the GameData folder.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
    [Fact]
    public void APlayedGameIsSavedAndContinued()
    {
        // These values are read before saving in the first session and compared after the reload
        // in the second, so they are declared outside both using blocks.
        int home, minute;
        float happiness, x;
        string scene;
        using (var g = new TestGame(guide: false))
        {
            g.newGame().run("wait 2");
            Player p = TestGame.player;
            p.info.Happiness = 5000;
            // Money 55, item 2, three stacks of buff 601 and event 1 are set here, and each is
            // checked after the load; holding item 2 also brings buff 501, which is checked the
            // same way.
            g.run("type money 55", "type item 2", "type buff 601 3", "type event 1", "click uiEndingGroup");
            // Six apples less one fill two stacks, 4 and 1: one pair goes to the box, one stays.
            string[] twoStacks = { "type item 1", "type item 1", "type item 1", "type item 1", "type item 1", "type item 1", "type item - 1" };
            g.run(twoStacks);
            // Standing on goods 2110 with action 1050 opens the storage box that the clicks below
            // use.
            p.immediatelyMoveTo(2110, 1, 1050);
            // Four apples and then the single one go into the box, so the box holds a 4 and a 1;
            // the hour is set to 19 for the clock check after the load.
            g.run("wait 0.1", "click 苹果 x4", "click uiBtnDeposit", "click 苹果", "click uiBtnDeposit", "click uiBtnClose", "type hour 19", "wait 0.5");
            // Refilling the pack gives it its own 4 and 1 apple stacks, so the pack and the box
            // must both load with that order of counts.
            g.run(twoStacks);
            // Buff 301 is taken off again after the load to see its happiness change undone; buff
            // 201 is the entry renamed in the file below.
            g.run("type buff 301", "type buff 201 2");
            // 小明, put in the shop away from its gateway, is there still when the game goes on.
            Npc xiaoming = TestGame.world.characterManager.findNpc(2);
            xiaoming.leaveScene(TestGame.world.sceneManager.findScene(2001));
            xiaoming.transform.position = new Vector3(405, -2, -1);
            home = p.subInfo.homeId;
            happiness = p.info.Happiness;
            x = p.transform.position.x;
            minute = TestGame.world.gameTime.minute;
            scene = TestGame.world.sceneManager.currentScene.name;
            // Saving is expected to write the file and return to the startup stage, where the next
            // session finds its continue button.
            g.run("click uiSaveBtn");
            Assert.Equal("GameStartupStage", MainGame.instance.currentStage.sName);
        }
        // A buff since dropped from the table is skipped, and the rest of the save still loads.
        File.WriteAllText("GameData/data.sav", File.ReadAllText("GameData/data.sav").Replace("<buff id=\"201\"", "<buff id=\"299\""));
        // keepSave stops the constructor from deleting GameData, so the edited file is the one
        // that loads.
        using (var g = new TestGame(keepSave: true, guide: false))
        {
            g.run("click uiOldGameBtn");
            Assert.True(g.logged("Load GameData."));
            Player p = TestGame.player;
            GameWorldManager w = TestGame.world;
            Assert.Equal(scene, w.sceneManager.currentScene.name);
            Assert.Equal(19, w.gameTime.hour);
            Assert.Equal(minute, w.gameTime.minute);
            Assert.Equal(x, p.transform.position.x);
            Assert.Equal(home, p.subInfo.homeId);
            Assert.Equal(55f, p.money);
            Assert.Equal(happiness, p.info.Happiness);
            Assert.Equal(1, p.flagData.eventCount[1]);
            Assert.Equal(3, p.buffController.getBuffCount(601));
            Assert.Equal(1, p.buffController.getBuffCount(501));
            // The saved 201 was renamed to 299, so adding 201 afresh after the load is expected to
            // succeed.
            Assert.True(p.addBuff(201));
            // A loaded buff undoes what it applied.
            g.run("type buff -301");
            // Happiness was captured while buff 301 was active, so taking it off lowers the loaded
            // value by exactly 500.
            Assert.Equal(happiness - 500, p.info.Happiness);
            Assert.NotNull(p.findItem(2));
            Assert.Equal(new[] { 4, 1 }, p.goodsPack.itemList.FindAll(i => i.itemId == 1).ConvertAll(i => i.count));
            Assert.Equal(2001, w.characterManager.findNpc(2).locatedScene.sceneID);
            Goods box = w.sceneManager.currentScene.findGoods(2110, 1);
            Assert.Equal(new[] { 4, 1 }, box.goodsPack.itemList.FindAll(i => i.itemId == 1).ConvertAll(i => i.count));
            Assert.True(w.sceneManager.currentScene.GetComponentInChildren<LightController>().gameLight.enabled);
        }
    }

    [Fact]
    public void ABrokenSaveIsDeletedAndANewGameStarts()
    {
        // The first session only makes the GameData folder exist; the broken file is written into
        // it, and the second session keeps it with keepSave.
        using (new TestGame())
        {
            // The text is well-formed XML, but its Player element holds an unknown child, so it is
            // expected to fail as a save.
            File.WriteAllText("GameData/data.sav", "<GameData currentScene=\"Home1001\"><Player><Broken/></Player></GameData>");
        }
        using (var g = new TestGame(keepSave: true, guide: false))
        {
            g.run("click uiOldGameBtn");
            Assert.True(g.logged("Load GameData Failed!"));
            Assert.True(g.logged("Create New GameData."));
            Assert.Equal("GameSceneStage", MainGame.instance.currentStage.sName);
            // An age of 3 marks a newly created player, not one read from the file.
            Assert.Equal(3f, TestGame.player.info.Age);
            // The broken file has been replaced by a newly written save.
            Assert.Contains("<GameData", File.ReadAllText("GameData/data.sav"));
        }
    }

    [Fact]
    public void SavesFollowActionsSeasonsAndQuit()
    {
        using (var g = new TestGame(guide: false))
        {
            // Each step below deletes the file after checking it, so the next existence check can
            // only pass if that step wrote a new save.
            g.newGame();
            Assert.True(File.Exists("GameData/data.sav"));
            File.Delete("GameData/data.sav");
            TestGame.player.immediatelyMoveTo(2030, 1, 1020);
            Assert.True(File.Exists("GameData/data.sav"));
            File.Delete("GameData/data.sav");
            TestGame.player.cancelAllAct();
            Assert.True(File.Exists("GameData/data.sav"));
            File.Delete("GameData/data.sav");
            g.run("type season 1");
            Assert.True(File.Exists("GameData/data.sav"));
            File.Delete("GameData/data.sav");
            // Quitting through the host is expected to save as well.
            g.run("quit");
            Assert.True(File.Exists("GameData/data.sav"));
        }
    }
}
