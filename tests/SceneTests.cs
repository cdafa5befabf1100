/*
 * Plays short games to check travel through a scene's gateway, the block on leaving under buff
 * 401, and how NPCs are placed, shown, heard and sent home. Scenes and NPCs are looked up by id
 * through the world's scene and character managers, and the assertions read the host's printed
 * screen and its captured log.
 */
using UnityEngine;
using Xunit;

public class SceneTests
{
    [Fact]
    public void GatewayOffersListedScenesAndTheCurtainCarriesThePlayer()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame().run("wait 2");
            Player p = TestGame.player;
            GameSceneManager sm = TestGame.world.sceneManager;
            // An NPC on the gateway leaves its taps to it.
            Npc xiaoming = TestGame.world.characterManager.findNpc(2);
            xiaoming.leaveScene(sm.currentScene);
            xiaoming.transform.position = sm.currentScene.gateway.transform.position;
            // The tap goes to the gateway's screen pixel while the NPC stands on the same point;
            // five seconds later the destination choices are on screen.
            g.run("wait 0.02").tap(sm.currentScene.gateway.transform.position).run("wait 5");
            string screen = g.screen();
            Assert.Contains("[Text] 去商店", screen);
            Assert.Contains("[Text] 回家", screen);
            // 回家 must appear once, as its own choice and nowhere else on the screen.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(screen, "回家"));

            var gt = TestGame.world.gameTime;
            // The clock is taken in minutes since midnight, so the cost of the trip can be
            // measured across a change of hour.
            int minutes = gt.hour * 60 + gt.minute;
            g.run("click 去商店", "wait 1.5");
            // The trip passes through scene 1 at 1.5 seconds and reaches the shop scene 2001 one
            // second later.
            Assert.Equal(1, sm.currentScene.sceneID);
            g.run("wait 1");
            Assert.Equal(2001, sm.currentScene.sceneID);
            // The trip moves the clock forward by 30 to 34 minutes.
            Assert.InRange(gt.hour * 60 + gt.minute - minutes, 30, 34);
            // The player arrives at the x of the shop's own gateway and can act again.
            Assert.Equal(sm.currentScene.gateway.transform.position.x, p.transform.position.x);
            Assert.False(p.actController.locked);
        }
    }

    [Fact]
    public void AGroundedPlayerCannotLeave()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame().run("wait 2", "type buff 401");
            Player p = TestGame.player;
            // With buff 401 active, the same gateway tap only logs the player's line and opens
            // nothing.
            g.tap(TestGame.world.sceneManager.currentScene.gateway.transform.position).run("wait 5");
            Assert.True(g.logged("Player: 还不能离开这里..."));
            Assert.Null(p.currentEnterGoods);
            Assert.DoesNotContain("去商店", g.screen());
        }
    }

    [Fact]
    public void NpcsLiveInTheirScenesSpeakAndWalkHome()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            GameCharacterManager cm = TestGame.world.characterManager;
            GameSceneManager sm = TestGame.world.sceneManager;
            Npc laowang = cm.findNpc(3);
            Assert.Equal(2001, laowang.locatedScene.sceneID);
            // An NPC's object is active only while the player is in that NPC's scene.
            Assert.Equal(sm.currentScene.sceneID == 2001, laowang.gameObject.activeSelf);
            g.run("type scene 2001", "wait 2");
            Assert.True(laowang.gameObject.activeSelf);
            Assert.Contains("<Npc_Laowang>", g.screen());

            g.run("type say 3 欢迎光临");
            Assert.True(g.logged("Npc_Laowang: 欢迎光临"));
            // Saying as id 9, which names no NPC found here, logs nothing.
            g.run("type say 9 没人");
            Assert.False(g.logged("没人"));

            float ei = laowang.info.EI;
            // Resetting the game data keeps each NPC's table values: home, name and a nonzero EI.
            TestGame.world.resetGameData();
            Assert.Equal(2001, laowang.info.homeId);
            Assert.Equal("老王", laowang.info.Name);
            Assert.NotEqual(0f, laowang.info.EI);

            Npc xiaoming = cm.findNpc(2);
            xiaoming.leaveScene(sm.currentScene);
            xiaoming.transform.position = new Vector3(405, -2, -1);
            g.run("wait 0.1");
            Assert.True(xiaoming.gameObject.activeSelf);
            // Left in the current scene, 小明 is shown at first; within eight seconds he is back in
            // scene 1001 and hidden.
            g.run("wait 8");
            Assert.Equal(1001, xiaoming.locatedScene.sceneID);
            Assert.False(xiaoming.gameObject.activeSelf);
        }
    }
}
