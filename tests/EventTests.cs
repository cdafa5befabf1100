/*
 * The tests start a new game without the guide and raise events either with "type event N" console
 * commands or with direct calls on GameEventManager. Each event window is read back from the
 * screen text, and clicking uiEndingGroup closes it and applies the chosen ending. Because the
 * player's stats and money are set before an event is shown, they decide which endings and texts
 * the checks expect.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class EventTests
{
    static string[] endings(TestGame g)
    {
        // Keeps only the lines of cloned EndingText objects in screen order, so index 0 is the
        // first ending shown.
        return g.screen().Split('\n').Where(l => l.StartsWith("[EndingText(Clone)]")).ToArray();
    }

    [Fact]
    public void AnEventShowsItsWindowAndItsEndingApplies()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            // Happiness is set to a known value so the ending's effect can be checked exactly:
            // 5000 goes to 5200, an increase of 200.
            p.info.Happiness = 5000;
            g.run("type event 1");
            Assert.True(TestGame.world.eventManager.onEvent);
            string screen = g.screen();
            Assert.Contains("[uiTitle] 捡到钱包", screen);
            Assert.Contains("[uiText] 路边有一个钱包.", screen);
            Assert.Equal(1, p.flagData.eventCount[1]);
            Assert.Contains("[uiImage] wallet", screen);
            g.run("click uiEndingGroup");
            Assert.Equal(5200f, p.info.Happiness);
            // Either of two player lines is accepted.
            Assert.True(g.logged("Player: 谢谢.") || g.logged("Player: 太好了!"));
            Assert.False(TestGame.world.eventManager.onEvent);
            Assert.DoesNotContain("捡到钱包", g.screen());
            // An id with no event data logs a not-found message instead of opening a window.
            g.run("type event 99");
            Assert.True(g.logged("Not found EventData! ID:99."));
        }
    }

    [Fact]
    public void EndingsAreLaidOutByShowType()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            g.run("type event 1");
            string[] e = endings(g);
            Assert.Equal(2, e.Length);
            Assert.Contains("(需要:无)", e[0]);
            // The requirement of the second ending is wrapped in red color markup.
            Assert.Contains("<color=red>金钱≥10</color>", e[1]);
            g.run("click uiEndingGroup", "type event 3");
            e = endings(g);
            Assert.Single(e);
            Assert.Contains("随机结果", e[0]);
            g.run("click uiEndingGroup", "type event 2");
            e = endings(g);
            Assert.Single(e);
            Assert.StartsWith("[EndingText(Clone)] 写完了", e[0]);
            // Event 2 shows a single ending whose text changes with Happiness, from 写完了 at the
            // game's starting value to 没写 at 100.
            p.info.Happiness = 100;
            g.run("click uiEndingGroup", "type event 2");
            Assert.StartsWith("[EndingText(Clone)] 没写", endings(g)[0]);
            g.run("click uiEndingGroup", "type event 4");
            e = endings(g);
            Assert.Equal(3, e.Length);
            Assert.Contains("交给妈妈", e[2]);
            // The fallback ending keeps an apple in the home's box.
            g.run("click uiEndingGroup");
            Goods box = TestGame.world.sceneManager.findScene(GameSceneManager.SceneType.Home, p).findGoods(2110, 1);
            Assert.Equal(1, box.goodsPack.itemList[0].itemId);
            // With Money at 20, event 4 lists two endings instead of three.
            p.info.Money = 20;
            g.run("type event 4");
            Assert.Equal(2, endings(g).Length);
        }
    }

    [Fact]
    public void FiltersKeepConditionCountPriorityAndWeight()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            GameEventManager em = TestGame.world.eventManager;
            p.info.Happiness = 100;
            // FilterCondition keeps only the ids whose conditions pass. Event 4 drops out at
            // Happiness 100 and comes back once Money is 20.
            Assert.Equal(new List<int> { 1 }, em.FilterCondition(new List<int> { 1, 4 }, p));
            p.info.Money = 20;
            Assert.Equal(new List<int> { 1, 4 }, em.FilterCondition(new List<int> { 1, 4 }, p));

            p.flagData.eventCount[2] = 2;
            // A trigger count of 2 still passes FilterTriggerTime, and a count of 3 is filtered
            // out.
            Assert.Equal(new List<int> { 2 }, em.FilterTriggerTime(new List<int> { 2 }, p));
            p.flagData.eventCount[2] = 3;
            Assert.Empty(em.FilterTriggerTime(new List<int> { 2 }, p));

            Assert.Equal(new List<int> { 4 }, em.FilterPriority(new List<int> { 1, 3, 4 }));
            int first = 0;
            // Out of 400 weighted draws between events 1 and 3, id 1 must come up 250 to 350
            // times, around three draws in four.
            for (int i = 0; i < 400; ++i)
                first += em.FilterProportion(new List<int> { 1, 3 }) == 1 ? 1 : 0;
            Assert.InRange(first, 250, 350);
        }
    }

    [Fact]
    public void CooldownBlocksTimedEventsUntilItRunsOut()
    {
        using (var g = new TestGame(guide: false))
        {
            g.newGame();
            Player p = TestGame.player;
            GameEventManager em = TestGame.world.eventManager;
            Assert.True(em.pushEvent(1, p));
            g.run("wait 0.1", "click uiEndingGroup");
            // Right after event 1 closes, pushing it again fails, and so does pushing with a null
            // player.
            Assert.False(em.pushEvent(1, p));
            Assert.False(em.pushEvent(1, null, false));
            // Advancing the manager by 3600 seconds lets a timed event be pushed again.
            em.update(3600);
            Assert.True(em.pushEvent(3, p));
        }
    }
}
