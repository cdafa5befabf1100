/*
 * Gathers stateless static helpers: easing curves over a 0-to-1 factor with their inverses, 2D
 * rotation, ray and segment intersection tests, XML load and save, value clamps and rule checks,
 * point layouts in a sector or in rows, random picks on UnityEngine.Random, and small UI helpers.
 * The geometry tests build on each other: equal_Vector2 feeds isPointInLine, and both back the ray
 * and segment tests, all with one absolute tolerance.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

public static class Func
{
    /// <summary>
    /// Applied both to coordinates and to cross products, so the sideways error isPointInLine
    /// allows is 0.001 divided by the segment length.
    /// </summary>
    public const float TOLERANCE_ZERO = 0.001f;

    /// <summary>
    /// ADJACENT means a shared endpoint, COLLINEAR a partial overlap on one line, CONTAINS one
    /// segment lying wholly inside the other.
    /// </summary>
    public enum CrossType
    {
        NO_CROSS = 0,
        CROSS = 1,
        ADJACENT = 2,
        COLLINEAR = 3,
        CONTAINS = 4,
    }

    /// <summary>
    /// Over [0, range) returns 1 - cos(π/2 · factor/range), starting flat at 0 and reaching 1 at
    /// range; at or past range it returns 1. Factor 0.5 with range 1 gives about 0.293.
    /// </summary>
    public static float curve_slowFast(float factor, float range = 1)
    {
        if (factor < range)
        {
            double d1 = System.Math.PI * (factor / range + 2f) * 0.5;
            return (float)(Math.Cos(d1) + 1);
        }

        return 1;
    }
    /// <summary>
    /// Solves curve_slowFast for the factor with acos: 0.293 with range 1 gives back 0.5.
    /// </summary>
    public static float curve_slowFast_inverse(float factor, float range = 1)
    {
        if (factor < range)
        {
            return -(float)(Math.Acos(factor - 1) / System.Math.PI * 2 - 2) * range;
        }

        return 1;
    }
    /// <summary>
    /// Quarter sine whose phase is zero at factor 1 - range; with the default range 1 it rises for
    /// factors above 0 and reaches 1 at 1, and 0.5 gives about 0.707. Factors at or below 1 -
    /// range, including 0 itself here, return 1.
    /// </summary>
    public static float curve_fastSlow(float factor, float range = 1)
    {
        if (factor > 1f - range)
        {
            double d1 = System.Math.PI * (factor - 1f + range) * 0.5;
            return (float)Math.Sin(d1);
        }

        return 1;
    }
    /// <summary>
    /// Solves curve_fastSlow with asin: 0.707 with range 1 gives 0.5.
    /// </summary>
    public static float curve_fastSlow_inverse(float factor, float range = 1)
    {
        if (factor > 1f - range)
        {
            return (float)(Math.Asin(factor) * 2 / System.Math.PI) + 1f - range;
        }

        return 1;
    }
    /// <summary>
    /// Range is capped at 0.5 so the rising zone [0, range) and the sine zone above 1 - range never
    /// overlap; with range 0.5, factor 0.25 gives about 0.293 and 0.75 gives sin(π/8), about 0.383.
    /// </summary>
    public static float curve_slowFastSlow(float factor, float range = 0.5f)
    {
        if (range > 0.5f)
        {
            range = 0.5f;
        }

        if (factor < range)
        {
            double d1 = System.Math.PI * (factor / range + 2f) * 0.5;
            return (float)(Math.Cos(d1) + 1);
        }
        else if (factor > 1f - range)
        {
            double d1 = System.Math.PI * (factor - 1f + range) * 0.5;
            return (float)Math.Sin(d1);
        }

        return 1;
    }
    /// <summary>
    /// Rescales each end zone to a full 0-to-1 input for the single curves: with slowRange 0.2,
    /// factor 0.1 becomes curve_slowFast(0.5), about 0.293, and 0.9 becomes curve_fastSlow(0.5),
    /// about 0.707. Where the zones overlap the first branch wins.
    /// </summary>
    public static float curve_slowFastFastSlow(float factor, float slowRange)
    {
        if (factor < slowRange)
        {
            return Func.curve_slowFast(factor / slowRange, 1);
        }
        else if (factor > 1f - slowRange)
        {
            return Func.curve_fastSlow((factor - 1f + slowRange) / slowRange, 1);
        }

        return 1;
    }

    /// <summary>
    /// Turns counterclockwise by degrees in the XY plane; z is dropped, so (1, 0, 5) turned by 90
    /// gives about (0, 1, 0).
    /// </summary>
    public static Vector3 vectorRotate(Vector3 vector, float angle)
    {
        float ran = angle * Mathf.PI / 180;
        float cos = (float)Math.Cos(ran);
        float sin = (float)Math.Sin(ran);

        return new Vector3((cos * vector.x - sin * vector.y), (sin * vector.x + cos * vector.y), 0f);

    }

    public static Vector2 vectorRotate(Vector2 vector, float angle)
    {
        float ran = angle * Mathf.PI / 180;
        float cos = (float)Math.Cos(ran);
        float sin = (float)Math.Sin(ran);

        return new Vector2((cos * vector.x - sin * vector.y), (sin * vector.x + cos * vector.y));

    }

    /// <summary>
    /// An origin on either endpoint returns that endpoint at once. Otherwise ret, the cross product
    /// of direction and the segment, rejects parallel, collinear and zero-length cases; the two
    /// infinite lines are then solved in closed form, and the hit counts only if it is on the
    /// segment and at most TOLERANCE_ZERO degrees off direction, that is, ahead of origin.
    /// intersection may be written even when false is returned.
    /// </summary>
    public static bool isRayIntersect(Vector2 origin, Vector2 direction, Vector2 linePointA, Vector2 linePointB, ref Vector2 intersection)
    {
        if (equal_Vector2(origin, linePointA))
        {
            intersection = linePointA;
            return true;
        }
        if (equal_Vector2(origin, linePointB))
        {
            intersection = linePointB;
            return true;
        }

        Vector2 vec1 = linePointB - linePointA;
        Vector2 vec2 = linePointA - origin;

        float ret = (direction.y * vec1.x - (direction.x) * vec1.y);
        if (Math.Abs(ret) < TOLERANCE_ZERO)
            return false;

        // Cramer's rule on cross(P - origin, direction) = 0 and cross(P - A, B - A) = 0; vec2.y
        // supplies A.y - origin.y.
        intersection.x = (direction.x * vec1.x * vec2.y + (direction.y) * vec1.x * origin.x - vec1.y * direction.x * linePointA.x) / ret;
        intersection.y = (-(direction.y * vec1.y * vec2.x + (direction.x) * vec1.y * origin.y - vec1.x * direction.y * linePointA.y)) / ret;

        float angle = Math.Abs(Vector2.Angle(intersection - origin, direction));
        if (angle <= TOLERANCE_ZERO && isPointInLine(intersection, linePointA, linePointB))
            return true;

        return false;
    }

    /// <summary>
    /// Adds a reach limit: the crossing must be on the segment and within length of origin. type 0
    /// accepts either side of origin, type 1 only points ahead, any other type fails. The endpoint
    /// shortcut ignores length and type.
    /// </summary>
    public static bool isRayIntersect(Vector2 origin, Vector2 direction, float length, int type, Vector2 linePointA, Vector2 linePointB, ref Vector2 intersection)
    {
        if (equal_Vector2(origin, linePointA))
        {
            intersection = linePointA;
            return true;
        }
        if (equal_Vector2(origin, linePointB))
        {
            intersection = linePointB;
            return true;
        }

        Vector2 vec1 = linePointB - linePointA;
        Vector2 vec2 = linePointA - origin;

        float ret = (direction.y * vec1.x - (direction.x) * vec1.y);
        if (Math.Abs(ret) < TOLERANCE_ZERO)
            return false;

        intersection.x = (direction.x * vec1.x * vec2.y + (direction.y) * vec1.x * origin.x - vec1.y * direction.x * linePointA.x) / ret;
        intersection.y = (-(direction.y * vec1.y * vec2.x + (direction.x) * vec1.y * origin.y - vec1.x * direction.y * linePointA.y)) / ret;
        if (isPointInLine(intersection, linePointA, linePointB))
        {
            float dis = (intersection - origin).magnitude;
            if(dis <= length)
            {
                switch (type)
                {
                    case 0:
                        return true;
                    case 1:
                        float angle = Math.Abs(Vector2.Angle(intersection - origin, direction));
                        if (angle <= TOLERANCE_ZERO)
                            return true;
                        break;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Compares axis by axis against TOLERANCE_ZERO, so the match region is a square: (0, 0) and
    /// (0.001, 0.001) count as equal though about 0.0014 apart.
    /// </summary>
    public static bool equal_Vector2(Vector2 left, Vector2 right, float tolerance = TOLERANCE_ZERO)
    {
        if ((left.x > right.x + Func.TOLERANCE_ZERO) ||
           (left.x < right.x - Func.TOLERANCE_ZERO) ||
           (left.y > right.y + Func.TOLERANCE_ZERO) ||
           (left.y < right.y - Func.TOLERANCE_ZERO))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// After the endpoint check, a cross product above tolerance rejects points off the line; then
    /// the projection of p - A onto B - A must be positive, equal to the length of p - A and no
    /// longer than the segment. For (0,0)–(10,0), p = (5, 0.00005) passes with a cross product of
    /// 0.0005. When A equals B only the endpoint matches, since the projection is 0/0.
    /// </summary>
    public static bool isPointInLine(Vector2 p, Vector2 linePointA, Vector2 linePointB)
    {
        if (equal_Vector2(p, linePointA) || equal_Vector2(p, linePointB))
        {
            return true;
        }

        Vector2 vec1 = p - linePointA;
        Vector2 vec2 = linePointB - linePointA;

        float ret = vec2.y * vec1.x - (vec2.x) * vec1.y;

        if (Math.Abs(ret) > TOLERANCE_ZERO)
        {
            return false;
        }

        float a1 = vec1.magnitude;
        float m1 = vec2.magnitude;

        float result = Vector2.Dot(vec1, vec2) / m1;

        if (result > 0 && (Math.Abs(result - a1) < (TOLERANCE_ZERO)) && result < (m1 + TOLERANCE_ZERO))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shared endpoints are tested first, so (0,0)–(4,0) against (0,0)–(2,0) reports ADJACENT with
    /// (0,0), not CONTAINS. intersections is null for NO_CROSS.
    /// </summary>
    public static Func.CrossType isTwoLineIntersect(Vector2 a, Vector2 b
                                                    , Vector2 c, Vector2 d
                                                    , out Vector2[] intersections)
    {
        if (equal_Vector2(a, c) || equal_Vector2(a, d))
        {
            intersections = new Vector2[] { a };
            return Func.CrossType.ADJACENT;
        }

        if (equal_Vector2(b, c) || equal_Vector2(b, d))
        {
            intersections = new Vector2[] { b };
            return Func.CrossType.ADJACENT;
        }

        Vector2 vec1 = b - a;
        Vector2 vec2 = d - c;
        Vector2 tmp = c - a;

        float ret = (vec1.y * vec2.x - (vec1.x) * vec2.y);

        // Parallel case: full containment is tried before partial overlap, and parallel segments
        // on different lines or not touching give NO_CROSS. For (0,0)–(4,0) against (2,0)–(6,0), c
        // is on AB and b is on CD, so COLLINEAR returns {(2,0), (4,0)}.
        if (Math.Abs(ret) < TOLERANCE_ZERO)
        {
            if (isPointInLine(c, a, b) && isPointInLine(d, a, b))
            {
                intersections = new Vector2[] { c, d };
                return CrossType.CONTAINS;
            }

            if (isPointInLine(a, c, d) && isPointInLine(b, c, d))
            {
                intersections = new Vector2[] { a, b };
                return CrossType.CONTAINS;
            }


            if (isPointInLine(c, a, b))
            {
                intersections = new Vector2[] { c, isPointInLine(b, c, d) ? b : a };
                return CrossType.COLLINEAR;
            }

            if (isPointInLine(d, a, b))
            {
                intersections = new Vector2[] { d, isPointInLine(a, c, d) ? a : b };
                return CrossType.COLLINEAR;
            }

            intersections = null;
            return CrossType.NO_CROSS;
        }

        Vector2 result = new Vector2();
        result.x = (vec1.x * vec2.x * tmp.y + (vec1.y) * vec2.x * a.x - vec2.y * vec1.x * c.x) / ret;
        result.y = -((vec1.y * vec2.y * tmp.x + (vec1.x) * vec2.y * a.y - vec2.x * vec1.y * c.y)) / ret;

        // The crossing of the infinite lines must lie on both segments to count.
        if (isPointInLine(result, a, b) && isPointInLine(result, c, d))
        {
            intersections = new Vector2[] { result };
            return Func.CrossType.CROSS;
        }
        else
        {
            intersections = null;
            return Func.CrossType.NO_CROSS;
        }
    }

    /// <summary>
    /// The serializer is built from obj's runtime type, so obj must already hold an instance of the
    /// expected type; the reference is then replaced. A null XmlResolver keeps the reader from
    /// fetching external DTDs or entities.
    /// </summary>
    public static void xml_load(string filename, ref System.Object obj)
    {
        using XmlTextReader xml = new XmlTextReader(filename);
        xml.XmlResolver = null;
        XmlSerializer xs1 = new XmlSerializer(obj.GetType());
        obj = xs1.Deserialize(xml);
        xml.Close();
    }

    public static void xml_save(string filename, System.Object obj)
    {
        using XmlTextWriter xml = new XmlTextWriter(filename, null);
        // Uses the runtime type, so a derived instance is written with its own members.
        XmlSerializer xs1 = new XmlSerializer(obj.GetType());
        xs1.Serialize(xml, obj);
        xml.Close();
    }

    //比Used的是大于等于数字0
    public static float ControlValueEqualOrGreaterThanZero(float nowValue, float changeValue)
    {
        // 5 minus 8 gives 0, 8 minus 5 gives 3.
        float temp = nowValue - changeValue;
        if (temp <= 0) { return 0; }
        else { return temp; }

    }

    //数字控制在Zero到Max之间
    public static float ControlValueBetweenZeroToMax(float NowValue, float MaxValue)
    {
        if (NowValue <= 0) { return 0; }
        else if (NowValue >= MaxValue) { return MaxValue; }
        else { return NowValue; }
    }

    //计算两个值之间的百分比差距，并控制差距在百分比之中。%单位为FP单位。
    public static float GetRateBetweenTwoBorder(float nowValue, float targetValue, float minPercent, float maxPercent)
    {
        // Now 30, target 20, bounds 50 and 120: 1.5 clamps to 1.2. Target 0 gives infinity,
        // clamped to the maximum, or NaN when now is also 0, which fails both checks and is
        // returned.
        float FinalRate = nowValue / targetValue;

        if (FinalRate < minPercent / 100f) //这里多写100除，是要考虑%的原因，因为游戏里的%是FP单位
        {
            FinalRate = minPercent / 100f;
        }
        else if (FinalRate > maxPercent / 100f)
        {
            FinalRate = maxPercent / 100f;
        }

        return FinalRate;
    }
    //检查CON逻辑
    public static bool CheckConLogic(float playerValue, float minValue, float MaxValue, bool CheckZero)
    {
        // Without CheckZero a bound of 0 means no limit on that side: value -3 with min 0 and max
        // 50 passes without it and fails with it.
        if (CheckZero)
        {
            if (playerValue < minValue) { return false; }
            if (playerValue > MaxValue) { return false; }
        }
        else
        {
            if (minValue != 0 && playerValue < minValue) { return false; }
            if (MaxValue != 0 && playerValue > MaxValue) { return false; }
        }

        return true;
    }
    //检查TIME逻辑
    public static bool CheckTimeLogic(int NowTime, int MinTime, int MaxTime)
    {
        // A minimum above the maximum means a wrapping window: with 22 and 6, times 23 and 3 pass
        // and 12 fails. Bounds are inclusive.
        if (MinTime <= MaxTime)
        {
            if (NowTime < MinTime) { return false; }
            if (NowTime > MaxTime) { return false; }
        }
        else
        {
            if (NowTime < MinTime && NowTime > MaxTime) { return false; }
        }

        return true;
    }

    //弧长 = 圆心角度数 / 180度 * 半径 * 3.14
    public static float arcLength(float angle, float radius)
    {
        return (angle / 180f * radius * Mathf.PI);
    }

    //进行扇形内位置分配,利用弧长计算，使得目标点被均匀分配在一个扇形内
    //angle 扇形角度, spacing 每个位置间距, minRadius最小填充半径, extendLength 多行间距
    public static Vector2[] posAllotWithSector(int allotNum, float angle, float spacing, float minRadius, float extendLength, out float maxRadius)
    {
        // Each row fits floor(arc length / spacing) slots, spreads them evenly and centres them on
        // the up axis, and the rest spill into a row extendLength further out; maxRadius is the
        // last row's radius. For 5 items, 90°, spacing 1, minRadius 2, extendLength 1: radius 2
        // has arc 3.14, so 3 slots at 30°, 0° and -30°; radius 3 has 4 slots of 22.5°, 2 used at
        // ±11.25°; maxRadius is 3.
        Vector2[] posXY = new Vector2[allotNum];
        int timer = allotNum;

        // Pre-subtracted so the loop's first step lands the first row exactly on minRadius.
        minRadius -= extendLength;
        int cycleTime = 0;
        do
        {
            minRadius += extendLength;
            Vector2 vector = Vector2.up * minRadius;
            // An arc shorter than spacing gives 0 slots; that row places nothing and the loop
            // steps out again.
            int numCount = (int)(Func.arcLength(angle, minRadius) / spacing);
            // 扇形角度 / 个数 = 平均夹角
            float radianAvg = angle / numCount;

            // 在eInLineMax数量上  N 乘 average度数进行 向量的旋转就可以得到 本行所有柱子的坐标 N为索引
            int inLine_Max = timer > numCount ? numCount : timer;

            // The start angle (n - 1)/2 · radianAvg centres the row; it is in degrees, as
            // vectorRotate expects, and positive angles lie left of the up axis.
            float ret = radianAvg * inLine_Max * 0.5f - radianAvg * 0.5f;
            for (int line = 0; line < inLine_Max; line++)
            {
                posXY[cycleTime] = Func.vectorRotate(vector, ret);
                cycleTime++;
                ret -= radianAvg;
            }


            timer -= inLine_Max;
        } while (timer > 0);

        maxRadius = minRadius;

        return posXY;
    }

    //矩形进行按行分配位置
    public static Vector2[] posAllotWithRect(int allotNum, int maxNumOfLine, float spacing, out Vector2 size)
    {
        // Full rows come first, then the remainder as one more centred row; rows centre on x = 0
        // and rise from y = 0. 7 items, 3 per row, spacing 2 give x of -2, 0, 2 at y 0 and 2, then
        // (0, 4); size is (4, 2), covering full rows only.
        Vector2[] posXY = new Vector2[allotNum];
        size = new Vector2();
        int lineNum = allotNum / maxNumOfLine;
        int leftNum = allotNum % maxNumOfLine;

        if (lineNum >= 1)
        {
            size.x = (maxNumOfLine - 1) * spacing;
            size.y = (lineNum - 1) * spacing;
        }
        else
        {
            size.x = (leftNum - 1) * spacing;
            size.y = 0;
        }

        int idx = 0;
        float ret = 0, refY = 0;

        // 平均分配
        for (int line = 0; line < lineNum; line++)
        {
            ret = -size.x * 0.5f;

            for (int elem = 0; elem < maxNumOfLine; elem++)
            {
                idx = line * maxNumOfLine + elem;
                posXY[idx].x = ret;
                posXY[idx].y = refY;

                ret += spacing;
            }
            refY += spacing;
        }

        // Step past the last filled slot; idx is still 0 when there were no full rows, so the
        // remainder starts at the beginning. A single one-point row also leaves 0, but then the
        // remainder is empty.
        if (idx > 0) ++idx;

        // 剩余在此行
        ret = -(leftNum - 1) * spacing * 0.5f;
        for (int elem = 0; elem < leftNum; elem++)
        {
            posXY[idx + elem].x = ret;
            posXY[idx + elem].y = refY;

            ret += spacing;
        }

        return posXY;
    }

    public static T Random<T>(T[] values)
    {
        // Unity's integer Range excludes its upper end, so every element is equally likely.
        if (values == null || values.Length == 0)
            return default(T);
        int idx = UnityEngine.Random.Range(0, values.Length);
        return values[idx];
    }

    public static float RandomNumberRange(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    public static int RandomNumberRange(int min, int max)
    {//max值会输出
        return UnityEngine.Random.Range(min, max + 1);
    }

    public static int RandomNumberExclusiveZero(int RangeNum)
    {//适用对称入口，如：左右极限均为10，输出一个-10~-1和1~10的随机数，不输出0
        // Draws -N to N-1 and shifts 0 and above up by one, so all 2N non-zero values are equally
        // likely: for N = 3, draws 0..2 become 1..3.
        int Value = UnityEngine.Random.Range(RangeNum * -1, RangeNum);

        if (Value >= 0) { Value = Value + 1; }

        return Value;
    }

    /// <summary>
    /// A draw of 0–99 picks 30–50 below 20 (20%), 70–140 from 20 to 89 (70%), else 160–180 (10%);
    /// the + 1 makes each band inclusive.
    /// </summary>
    public static int RandomAptitude()
    {
        int Range1 = 20; int Range2 = 70; int Range3 = 10;
        int min1 = 30; int max1 = 50;
        int min2 = 70; int max2 = 140;
        int min3 = 160; int max3 = 180;
        int Range = Range1 + Range2 + Range3;

        int key = UnityEngine.Random.Range(0, Range);

        if (key < Range1) { return UnityEngine.Random.Range(min1, max1 + 1); }
        else if (key >= Range1 && key < Range1 + Range2) { return UnityEngine.Random.Range(min2, max2 + 1); }
        else { return UnityEngine.Random.Range(min3, max3 + 1); }
    }

    public static bool IsSomeValueInMask(int value, int mask)
    {
        // True only when all bits of mask are set in value; mask 0 is always true, 0b1011 with
        // 0b0011 passes, with 0b0110 fails.
        return mask == (value & mask);
    }

    public static List<int> RemoveAllZeroFromIntList(List<int> BaseList)
    {
        List<int> NewList = new List<int>();

        for (int i = 0; i < BaseList.Count; i++)
        {
            if (BaseList[i] != 0)
            {
                NewList.Add(BaseList[i]);
            }
        }

        return NewList;
    }

    public static bool ChancePass(float Chance, float MaxRate = 100f)
    {
        // The roll spans 1 to MaxRate + 1; with 100 and Chance 50 a pass needs a raw draw of at
        // most 49. A Chance below 1 never passes.
        float Rate = UnityEngine.Random.Range(0, MaxRate) + 1;

        if (Rate <= Chance) { return true; }

        return false;
    }

    public static void SplitNumToMinAndMax(float Num, out float min, out float max)
    {
        // Reads min·10000 + max after truncation: 30050 gives 3 and 50, and -30050 gives -3 and
        // -50.
        min = (int)Num / 10000;
        max = (int)Num % 10000;
    }

    public static string RankValueReturnStarLevel(float Value)
    {
        // Thresholds are strict: 400 gives four stars, 0 or less an empty string.
        if (Value > 400) { return "★★★★★"; }
        else if (Value > 300) { return "★★★★"; }
        else if (Value > 200) { return "★★★"; }
        else if (Value > 100) { return "★★"; }
        else if (Value > 0) { return "★"; }
        else { return string.Empty; }
    }

    public static int TryConvertStringToInt(string StrNum)
    {
        // null gives 0 through Convert.ToInt32; non-integer text throws FormatException and values
        // beyond Int32 throw OverflowException.
        if (StrNum == string.Empty)
        {
            return 0;
        }

        return Convert.ToInt32(StrNum);
    }

    public delegate void eventTriggerCallback(BaseEventData d);
    /// <summary>
    /// Each call adds a new entry, so registering the same type twice fires both callbacks.
    /// </summary>
    public static void addListenerToEventTrigger(EventTrigger et, Func.eventTriggerCallback call, EventTriggerType type)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback.AddListener(call.Invoke);
        et.triggers.Add(entry);
    }

    public static int getValueInRange(int value, int min, int max)
    {
        // max is checked first, so with min above max, value 4 with min 5 and max 3 gives 3.
        if (value > max) { value = max; }
        else if (value < min) { value = min; }
        return value;
    }

    public static float getValueInRange(float value, float min, float max)
    {
        if (value > max) { value = max; }
        else if (value < min) { value = min; }
        return value;
    }

    public static Vector3 ScreenToUICanvasPoint(Vector3 pos, Vector2 canvasSize)
    {
        // Proportional mapping with a bottom-left origin: (960, 540) on a 1920×1080 screen with an
        // 800×600 canvas gives (400, 300).
        float ratioX = pos.x / Screen.width;
        float ratioY = pos.y / Screen.height;

        float uiX = canvasSize.x * ratioX;
        float uiY = canvasSize.y * ratioY;

        Vector3 uiPos = new Vector3(uiX, uiY, 0);

        return uiPos;
    }

    public static List<T> RandomList<T>(List<T> list)
    {
        // Inserting each item at a random slot among Count + 1 gives every ordering an equal
        // chance; the input list is untouched.
        System.Random random = new System.Random();
        List<T> newList = new List<T>();
        foreach (T item in list)
            newList.Insert(random.Next(newList.Count + 1), item);
        return newList;
    }

    public static void setAlpha(float a, GameObject go)
    {
        // Only alpha changes; GetComponentsInChildren by default skips inactive children.
        Image[] images = go.GetComponentsInChildren<Image>();
        foreach (Image img in images)
        {
            Color c = img.color;
            c.a = a;
            img.color = c;
        }
        Text[] texts = go.GetComponentsInChildren<Text>();
        foreach (Text t in texts)
        {
            Color c = t.color;
            c.a = a;
            t.color = c;
        }
    }

    public static byte[] readBytes(string filename)
    {
        byte[] buffer;
        FileStream fs = File.OpenRead(filename);
        buffer = new byte[fs.Length];
        fs.Read(buffer, 0, buffer.Length);
        fs.Close();
        return buffer;
    }
}
