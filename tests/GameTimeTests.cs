/*
 * The tests build a bare GameTime and register minute, hour and day callbacks that record a token
 * and a count in a shared list. This makes both the order and the size of each change visible.
 * Listener stands in for a game object: it reports a minute-of-day slot and logs each onTime step
 * it receives.
 */
using System.Collections.Generic;
using Xunit;

public class GameTimeTests
{
    class Listener : GameWorldManager.GameTime.IGameTimeListener
    {
        public int key;
        public List<int> calls = new List<int>();
        /// <summary>
        /// minuteKey is the slot within the day, from 0 to 1439, at which the clock calls this
        /// listener.
        /// </summary>
        public int minuteKey { get { return key; } }
        public bool newGameActivate { get { return false; } }
        public void onTime(int addMinute) { calls.Add(addMinute); }
    }

    static GameWorldManager.GameTime clock(double sec, List<string> events)
    {
        var gt = new GameWorldManager.GameTime();
        gt.setDayToSeasonRatio(30);
        gt.reset(sec);
        gt.registerMinuteChangedEvent(m => events.Add("m" + m));
        gt.registerHourChangedEvent(h => events.Add("h" + h));
        gt.registerDayChangedEvent(d => events.Add("d" + d));
        return gt;
    }

    [Fact]
    public void UnitsCascadeDownAndFireSmallestFirst()
    {
        var events = new List<string>();
        // The clock starts at 23:59:30. One more minute reaches 00:00:30 the next day, which
        // crosses a minute, an hour and a day, and the callbacks fire smallest unit first.
        var gt = clock(23 * 3600 + 59 * 60 + 30, events);
        gt.update(60);
        Assert.Equal(new[] { "m1", "h1", "d1" }, events);
        Assert.Equal(1, gt.day);
        Assert.Equal(0, gt.hour);
        Assert.Equal(0, gt.minute);

        events.Clear();
        gt.update(2 * 86400);
        // A jump of two days fires each callback once with the whole change: 2880 minutes, 48
        // hours and 2 days.
        Assert.Equal(new[] { "m2880", "h48", "d2" }, events);
    }

    [Fact]
    public void ListenerSlotsAreVisitedAcrossMidnight()
    {
        var events = new List<string>();
        var gt = clock(23 * 3600 + 58 * 60, events);
        var before = new Listener { key = 1439 };
        var after = new Listener { key = 2 };
        var missed = new Listener { key = 3 };
        gt.addListener(before);
        gt.addListener(after);
        gt.addListener(missed);
        // Going from 23:58 to 00:02 passes through slots 1439, 0, 1 and 2. The listeners at 1439
        // and 2 each get one call with the whole 4-minute step, and slot 3 is never reached.
        gt.update(4 * 60);
        Assert.Equal(new[] { 4 }, before.calls);
        Assert.Equal(new[] { 4 }, after.calls);
        Assert.Empty(missed.calls);
    }

    [Fact]
    public void SettersMoveTheClockAndFireTheUnitsCrossed()
    {
        var events = new List<string>();
        var gt = clock(6 * 3600 + 12 * 60, events);
        // Going from 06:12 to hour 8 keeps the minute at 12 and fires 120 minutes and 2 hours.
        gt.hour = 8;
        Assert.Equal(8, gt.hour);
        Assert.Equal(12, gt.minute);
        Assert.Equal(new[] { "m120", "h2" }, events);

        events.Clear();
        // Moving the minute back from 12 to 2 fires a negative count and no hour event. Setting
        // the same minute again fires nothing.
        gt.minute = 2;
        Assert.Equal(new[] { "m-10" }, events);
        gt.minute = 2;
        Assert.Single(events);
    }
}
