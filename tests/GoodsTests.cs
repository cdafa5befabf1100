/*
 * The tests start a new game and act mostly through the player. Some tests tap world positions and
 * wait so the player walks over and uses goods. Others call Player and GameScene methods directly
 * and check stats, actions and menus. goods() finds a Goods object by class id in the current
 * scene, always taking instance 1.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GoodsTests
{
    static Goods goods(int classId)
    {
        return TestGame.world.sceneManager.currentScene.findGoods(classId, 1);
    }

    [Fact]
    public void WalkBookEnterAndRunAGoodsAction()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame().run("wait 2");
            Player p = TestGame.player;
            Vector3 ground = p.transform.position + new Vector3(3, 0, 0);
            // The tap is 3 units right on the ground, and after 2 seconds the player stands there.
            g.tap(ground).run("wait 2");
            Assert.Equal(ground.x, p.transform.position.x, 2);

            Goods desk = goods(2030);
            g.tap(desk.transform.position).run("wait 2");
            Assert.Same(desk, p.currentEnterGoods);
            string screen = g.screen();
            Assert.Contains("[Text] 看书", screen);
            // Homework is left off the desk menu because its condition, reading ★1, is not met
            // yet.
            Assert.DoesNotContain("写作业", screen);

            g.run("click 看书", "wait 3.1");
            Assert.Equal(1020, p.actController.currentAct.data.ActionId);
            // After 3.1 seconds of reading, the desk's action 1020 is running and buff 201 holds 3
            // or 4 stacks.
            Assert.InRange(p.buffController.getBuffCount(201), 3, 4);
        }
    }

    [Fact]
    public void AFullGoodsTurnsThePlayerAwayAndThePlayerOpensThePack()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame().run("wait 2");
            Player p = TestGame.player;
            g.run("type item 1", "type item 2");
            // Tapping the player's own position opens the pack menu, which lists the apple given
            // by "type item 1".
            g.tap(p.transform.position).run("wait 0.1");
            string screen = g.screen();
            Assert.Contains("[Text] 吃苹果", screen);
            Assert.Contains("[PackName] [背包]", screen);
            g.run("click 吃苹果");
            Assert.False(g.logged("Exception"));
            Assert.Null(p.findItem(1));

            // Goods 2200 has no room, so the player gives up with a log line and ends up outside
            // any goods.
            g.tap(goods(2200).transform.position).run("wait 9");
            Assert.True(g.logged("Player: 没位置了..."));
            Assert.Null(p.currentEnterGoods);
        }
    }

    [Fact]
    public void CanActFollowsTheGatewayListAndTheStaffedPlace()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            Goods counter = goods(2050);
            Gateway gw = TestGame.world.sceneManager.currentScene.gateway;
            var acts = TableDataManager<TBL_Action>.instance.getTbls(0);
            Assert.True(p.canAct(gw.actionDict[12001]));
            // Exactly one of the home gateway actions 11001 and 11002 is refused: 11002 when
            // homeId is 1001, otherwise 11001.
            Assert.False(p.canAct(gw.actionDict[11001 + (p.subInfo.homeId == 1001 ? 1 : 0)]));
            Assert.False(p.canAct(new Action(new TBL_Action { ActionId = GameScene.actIdFlag }, gw, gw)));

            Action take = new Action(new TBL_Action { ActionId = 4 }, counter, counter);
            Action shop = new Action(new TBL_Action { ActionId = 2 }, counter, counter);
            Assert.False(p.canAct(take));
            // Taking from the counter is refused until the place's userId is the player's id.
            counter.speciaPlace.userId = p.cId;
            Assert.True(p.canAct(take));
            Assert.True(p.canAct(shop));
            // The shop action works while the place is unmanned. Once it is marked staffed, it is
            // refused until an NPC is set as the place's user.
            counter.speciaPlace.unmanned = false;
            Assert.False(p.canAct(shop));
            counter.speciaPlace.userPlace.user = TestGame.world.characterManager.npcList[0];
            Assert.True(p.canAct(shop));
            // Other actions fall back to their condition: 写作业 needs reading ★1.
            Assert.False(p.canAct(new Action(acts[1021], counter, counter)));
            p.addBuff(201, 5);
            Assert.True(p.canAct(new Action(acts[1021], counter, counter)));
        }
    }

    [Fact]
    public void ConditionsCombineAndOrAndNotSlots()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            p.info.Hunger = 500;
            p.info.Sleep = 500;
            // Condition 206 fails at Sleep 500 and passes at Sleep 100, with Hunger held at 500.
            Assert.False(p.CheckCondition(206));
            p.info.Sleep = 100;
            Assert.True(p.CheckCondition(206));
            Assert.False(p.CheckCondition(101));
            p.info.Hunger = 0;
            Assert.True(p.CheckCondition(101));
            p.info.Money = 20;
            p.info.Happiness = 4000;
            // Condition 207 needs more than Money 20: with Happiness at 4000 it still fails, and
            // at 6000 it passes.
            Assert.False(p.CheckCondition(207));
            p.info.Happiness = 6000;
            Assert.True(p.CheckCondition(207));
            // Condition 0 passes and the unknown id 999 fails.
            Assert.True(p.CheckCondition(0));
            Assert.False(p.CheckCondition(999));
            Assert.True(p.CheckCondition(2, 1));
        }
    }

    [Fact]
    public void AttributeReviseKeepsBoundsPercentAndEnergy()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            p.info.Sleep = 990;
            // Sleep at 990 plus 10 is clamped at 1000, and the returned data keeps the value 10.
            Player.AttributeData d = p.AttributeRevise(301);
            Assert.Equal(1000f, p.info.Sleep);
            Assert.Equal(10f, d.value1);
            p.info.Sleep = 1200;
            // A Sleep of 1200, already above the cap, is left as it is.
            p.AttributeRevise(301);
            Assert.Equal(1200f, p.info.Sleep);

            p.info.Amusement = 500;
            p.info.EnergyRate = 50;
            p.AttributeRevise(306);
            // With EnergyRate 50, Amusement goes from 500 to 512.5.
            Assert.Equal(512.5f, p.info.Amusement, 2);
            p.info.EnergyRate = 2;
            p.AttributeRevise(306);
            // At EnergyRate 2, the gain is (5.125 + 20) × 0.05, about 1.26, where 5.125 is 1% of
            // 512.5.
            Assert.Equal(512.5f + (5.125f + 20) * 0.05f, p.info.Amusement, 2);

            // Applying the returned data directly takes Sleep from 1200 to 1190.
            p.AttributeRevise(d);
            Assert.Equal(1190f, p.info.Sleep);
        }
    }

    [Fact]
    public void ActionCyclesCarryTimeAndStopOnABreakCondition()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            p.immediatelyMoveTo(2020, 1, 1010);
            Assert.Equal(1010, p.actController.currentAct.data.ActionId);
            p.info.Hunger = 800;
            // 90 seconds gives one gain of 50 in Hunger, and 30 more seconds gives another. The
            // time left over after the first gain counts toward the next one.
            p.actController.update(90);
            Assert.Equal(850f, p.info.Hunger, 1);
            p.actController.update(30);
            Assert.Equal(900f, p.info.Hunger, 1);
            // Hunger at 900 meets the break condition, so within 5 seconds the action stops, the
            // player leaves the goods and says 吃饱了.
            p.info.Hunger = 900;
            g.run("wait 5");
            Assert.Null(p.actController.currentAct);
            Assert.Null(p.currentEnterGoods);
            Assert.True(g.logged("Player: 吃饱了"));
        }
    }

    [Fact]
    public void ReactionsFollowThePersonality()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            p.info.EI = -40;
            p.info.Feeling = 500;
            Assert.True(p.reaction(1));
            Assert.True(g.logged("Player: 嗯..."));
            // At EI −40, Feeling rises by 10 × ((40 − 1) × 0.7 / 99 + 0.3), about 5.76, so it ends
            // near 505.76.
            Assert.Equal(500f + 10 * ((40 - 1) * 0.7f / 99 + 0.3f), p.info.Feeling, 2);
            p.info.EI = 40;
            g.run("wait 1");
            Assert.True(p.reaction(1));
            Assert.True(g.logged("Player: 好耶!"));
            // Reaction 1 with a second argument of 0 fails, and the unknown reaction 999 fails
            // too.
            Assert.False(p.reaction(1, 0));
            Assert.False(p.reaction(999));
        }
    }

    [Fact]
    public void SceneEffectsChangeWhatGoodsOfferToTheirUsers()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            GameScene scene = TestGame.world.sceneManager.currentScene;
            p.immediatelyMoveTo(2030, 1, 1020);
            // Removing the action the player is running also stops that action.
            scene.removeAction(2030, 1, 1020);
            Assert.Null(p.actController.currentAct);
            Assert.False(goods(2030).actionDict.ContainsKey(1020));
            p.useGoods(goods(2030));
            g.run("wait 0.1");
            scene.addAction(2030, 1, 1020);
            Assert.True(goods(2030).actionDict.ContainsKey(1020));
            g.run("wait 0.1");
            Assert.Contains("[Text] 看书", g.screen());
            p.info.Hunger = 0;
            // With Hunger at 0, temporary condition 111 on the desk keeps the player from
            // entering. Removing the condition lets the player in again.
            scene.addTempCondition(2030, 1, 111);
            p.useGoods(goods(2030));
            g.run("wait 0.1");
            Assert.Null(p.currentEnterGoods);
            scene.removeTempCondition(2030, 1, 111);
            p.useGoods(goods(2030));
            g.run("wait 0.1");
            Assert.NotNull(p.currentEnterGoods);
            Assert.NotNull(scene.createTempGoods(2030, 1, 3));
            // Destroying the temporary goods created for instance 3 leaves the desk's pack empty.
            scene.destroyTempGoods(2030, 1, 3);
            Assert.Empty(goods(2030).goodsPack.itemList);
        }
    }
}
