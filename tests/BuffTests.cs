/*
 * Buffs are exercised through the Player and its BuffController, and through the console "buff"
 * command. The tests cover the UI they create, the limits on stacking, attribute effects and how
 * these are undone, timed expiry, and the states that block acts or scene changes.
 */
using Xunit;

public class BuffTests
{
    [Fact]
    public void BuffCommandsShowButtonsSlidersAndTips()
    {
        using (var g = new TestGame(guide: false))
        {
            // "buff 202 3" passes a second argument. The screen then shows this buff as a 50/100
            // slider and a text with ★2.
            g.newGame().run("type buff 301", "type buff 202 3", "wait 0.1");
            string screen = g.screen();
            Assert.Contains("[Text] 开心", screen);
            Assert.Contains("[作业] 50/100", screen);
            Assert.Contains("[Text] 作业 ★2", screen);
            // Holding a press on the buff's button shows its tip, and "up" releases the press
            // before the removal commands run.
            g.run("down 开心");
            Assert.Contains("[TipsText(Clone)] 心情不错", g.screen());
            g.run("up 开心", "type buff -301", "type buff -c 202", "wait 0.1");
            screen = g.screen();
            Assert.DoesNotContain("开心", screen);
            Assert.DoesNotContain("作业", screen);
        }
    }

    [Fact]
    public void StacksFollowMaxCountAndClassLevels()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            BuffController bc = p.buffController;
            // Adding 101 once and then twice leaves one stack. 601 reaches 10 from 5 + 5, and 301
            // stops at 3 after 2 + 2, so each id keeps its own maximum.
            p.addBuff(101);
            p.addBuff(101, 2);
            Assert.Equal(1, bc.getBuffCount(101));
            p.addBuff(601, 5);
            p.addBuff(601, 5);
            Assert.Equal(10, bc.getBuffCount(601));
            p.addBuff(301, 2);
            p.addBuff(301, 2);
            Assert.Equal(3, bc.getBuffCount(301));
            // A very large second argument with 1 as the third removes only one stack here: 3
            // becomes 2.
            p.removeBuff(301, 999999, 1);
            Assert.Equal(2, bc.getBuffCount(301));

            // Adding 302 clears 301 entirely, and 301 cannot be added back afterwards. 303 can
            // still join, which leaves two entries under class 300.
            Assert.True(p.addBuff(302));
            Assert.Equal(0, bc.getBuffCount(301));
            Assert.False(p.addBuff(301));
            Assert.True(p.addBuff(303));
            Assert.Equal(2, bc.buffClassDict[300].Count);
            // Called with 1 as the second argument, removal from class 300 fails, while the
            // one-argument form succeeds.
            Assert.False(p.removeBuffsWithClass(300, 1));
            Assert.True(p.removeBuffsWithClass(300));
        }
    }

    [Fact]
    public void EffectsAreUndoneTimersExpireAndCyclesApply()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            // Each stack of 301 adds 500: 5000 → 5500 → 6000. removeBuff(301) with no count undoes
            // both stacks and returns to 5000.
            p.info.Happiness = 5000;
            p.addBuff(301);
            Assert.Equal(5500f, p.info.Happiness);
            p.addBuff(301);
            Assert.Equal(6000f, p.info.Happiness);
            p.removeBuff(301);
            Assert.Equal(5000f, p.info.Happiness);

            p.addBuff(301);
            p.addBuff(601, 2);
            // 301 survives 59 minutes and is gone after the 60th.
            p.buffController.onMinuteUpdate(59);
            Assert.Equal(1, p.buffController.getBuffCount(301));
            p.buffController.onMinuteUpdate(1);
            Assert.Equal(0, p.buffController.getBuffCount(301));
            float happy = p.info.Happiness;
            // With two stacks of 601, one day adds 2 × 200 happiness.
            p.buffController.onDayUpdate(1);
            Assert.Equal(happy + 2 * 200, p.info.Happiness);

            // A decrease stopped at its floor records the change it made, so undoing it restores.
            var af = TableDataManager<TBL_AttributeFunction>.instance.getTbls(0);
            // Row 999 exists only for this call and is removed before the asserts, so other code
            // never sees it.
            af[999] = new TBL_AttributeFunction { MainType1 = 1, SubType1 = 3, Value1_1 = -15, Value1_2 = 20 };
            p.money = 30;
            Player.AttributeData data = p.AttributeRevise(999);
            af.Remove(999);
            // 30 − 15 would give 15, but the floor of 20 holds money at 20. The recorded change is
            // therefore −10, and undoing it gives back exactly 30.
            Assert.Equal(20f, p.money);
            p.AttributeRevise(data);
            Assert.Equal(30f, p.money);
        }
    }

    [Fact]
    public void StateBuffsBlockActsAndSceneChanges()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame().run("wait 2");
            Player p = TestGame.player;
            p.addBuff(402);
            Assert.False(p.canDoAct);
            var pos = p.transform.position;
            // While 402 is active, tapping 3 units to the right leaves the player's x where it
            // was.
            g.tap(pos + new UnityEngine.Vector3(3, 0, 0)).run("wait 1");
            Assert.Equal(pos.x, p.transform.position.x);
            p.removeBuff(402);
            Assert.True(p.canDoAct);
            p.addBuff(401);
            Assert.False(p.canChangeScene);
            // A day change lifts the scene block set by 401.
            g.run("type day 1");
            Assert.True(p.canChangeScene);
        }
    }
}
