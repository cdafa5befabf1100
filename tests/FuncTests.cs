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
        Assert.Equal(0.2929f, Func.curve_slowFast(0.5f), 3);
        Assert.Equal(1f, Func.curve_fastSlow(1), 4);
        Assert.Equal(1f, Func.curve_fastSlow(0.2f, 0.5f), 4);
        Assert.Equal(0f, Func.curve_slowFastSlow(0), 4);
        Assert.Equal(1f, Func.curve_slowFastSlow(0.5f), 4);
        Assert.Equal(1f, Func.curve_slowFastFastSlow(0.5f, 0.25f), 4);
    }

    [Fact]
    public void RayMeetsASegmentOnlyAhead()
    {
        Vector2 hit = new Vector2();
        Assert.True(Func.isRayIntersect(new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, -1), new Vector2(2, 1), ref hit));
        Assert.Equal(2f, hit.x, 3);
        Assert.Equal(0f, hit.y, 3);
        Assert.False(Func.isRayIntersect(new Vector2(0, 0), new Vector2(-1, 0), new Vector2(2, -1), new Vector2(2, 1), ref hit));
        Assert.False(Func.isRayIntersect(new Vector2(0, 0), new Vector2(0, 1), new Vector2(2, -1), new Vector2(2, 1), ref hit));
        Assert.False(Func.isRayIntersect(new Vector2(0, 0), new Vector2(1, 0), 1.5f, 0, new Vector2(2, -1), new Vector2(2, 1), ref hit));
        Assert.True(Func.isRayIntersect(new Vector2(3, 0), new Vector2(1, 0), 1.5f, 0, new Vector2(2, -1), new Vector2(2, 1), ref hit));
        Assert.False(Func.isRayIntersect(new Vector2(3, 0), new Vector2(1, 0), 1.5f, 1, new Vector2(2, -1), new Vector2(2, 1), ref hit));
    }

    [Fact]
    public void SegmentsCrossTouchOverlapOrMiss()
    {
        Vector2[] hits;
        Assert.Equal(Func.CrossType.CROSS, Func.isTwoLineIntersect(new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, -1), new Vector2(0, 1), out hits));
        Assert.Equal(0f, hits[0].x, 3);
        Assert.Equal(Func.CrossType.ADJACENT, Func.isTwoLineIntersect(new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 0), new Vector2(1, 1), out hits));
        Assert.Equal(Func.CrossType.CONTAINS, Func.isTwoLineIntersect(new Vector2(0, 0), new Vector2(4, 0), new Vector2(1, 0), new Vector2(2, 0), out hits));
        Assert.Equal(Func.CrossType.COLLINEAR, Func.isTwoLineIntersect(new Vector2(0, 0), new Vector2(4, 0), new Vector2(3, 0), new Vector2(6, 0), out hits));
        Assert.Equal(Func.CrossType.NO_CROSS, Func.isTwoLineIntersect(new Vector2(0, 0), new Vector2(4, 0), new Vector2(0, 1), new Vector2(4, 1), out hits));
        Assert.Null(hits);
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
        Assert.Equal(430f, radius);
        Assert.Equal(430f, two[9].magnitude, 2);
    }

    [Fact]
    public void RandomRangesKeepTheirBounds()
    {
        EngineHost.SeedRandom(7);
        for (int i = 0; i < 500; ++i)
        {
            int z = Func.RandomNumberExclusiveZero(1);
            Assert.True(z == -1 || z == 1);
            int r = Func.RandomNumberRange(1, 3);
            Assert.InRange(r, 1, 3);
            int a = Func.RandomAptitude();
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
        Assert.True(Func.CheckTimeLogic(23, 22, 4));
        Assert.True(Func.CheckTimeLogic(2, 22, 4));
        Assert.False(Func.CheckTimeLogic(10, 22, 4));
        Assert.False(Func.CheckTimeLogic(9, 3, 8));
    }
}
