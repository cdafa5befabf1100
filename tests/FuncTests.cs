/*
 * The tests check the static helpers in Func directly, with no game running: easing curves,
 * positions on a sector, bounded random values, and condition and time-window checks.
 */
using System;
using UnityEngine;
using Xunit;

public class FuncTests
{
    [Fact]
    public void CurvesEndWhereTheirWindowsSay()
    {
        Assert.Equal(0f, Func.curve_slowFast(0), 4);
        Assert.Equal(1f, Func.curve_slowFast(1), 4);
        // At the halfway point the curve is still below 0.5, at 0.2929, so it starts slow and
        // finishes fast.
        Assert.Equal(0.2929f, Func.curve_slowFast(0.5f), 3);
        Assert.Equal(1f, Func.curve_fastSlow(1), 4);
        Assert.Equal(1f, Func.curve_fastSlow(0.2f, 0.5f), 4);
    }

    [Fact]
    public void SectorAllotFillsRowsOutward()
    {
        float radius;
        Vector2[] one = Func.posAllotWithSector(3, 160, 130, 300, 130, out radius);
        Assert.Equal(300f, radius);
        Assert.Equal(0f, one[1].x, 3);
        Assert.Equal(300f, one[1].y, 3);
        Assert.Equal(-one[0].x, one[2].x, 3);
        Vector2[] two = Func.posAllotWithSector(10, 160, 130, 300, 130, out radius);
        // Three positions fit on the first row at radius 300. Ten positions overflow into a second
        // row at 430, which is 300 plus 130, and the last position lies on that outer row.
        Assert.Equal(430f, radius);
        Assert.Equal(430f, two[9].magnitude, 2);
    }

    [Fact]
    public void RandomRangesKeepTheirBounds()
    {
        // A fixed seed makes the 500 draws the same on every run.
        EngineHost.SeedRandom(7);
        for (int i = 0; i < 500; ++i)
        {
            int z = Func.RandomNumberExclusiveZero(1);
            Assert.True(z == -1 || z == 1);
            int a = Func.RandomAptitude();
            // Aptitude must fall in one of three separate bands, never in the gaps between them.
            Assert.True((a >= 30 && a <= 50) || (a >= 70 && a <= 140) || (a >= 160 && a <= 180));
        }
        Assert.False(Func.ChancePass(0));
        Assert.True(Func.ChancePass(101));
    }

    [Fact]
    public void ConditionAndTimeLogic()
    {
        Assert.True(Func.CheckConLogic(-5, 0, 0, false));
        Assert.False(Func.CheckConLogic(-5, 0, 0, true));
        Assert.False(Func.CheckConLogic(11, 0, 10, false));
        Assert.True(Func.CheckConLogic(10, 10, 10, true));
        // The window from 22 to 4 wraps past midnight, so both 23 and 2 are inside it and 10 is
        // outside.
        Assert.True(Func.CheckTimeLogic(23, 22, 4));
        Assert.True(Func.CheckTimeLogic(2, 22, 4));
        Assert.False(Func.CheckTimeLogic(10, 22, 4));
        Assert.False(Func.CheckTimeLogic(9, 3, 8));
    }
}
