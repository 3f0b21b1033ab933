/*
 * Scans a bar series for harmonic chart patterns and returns one result object per matching bar.
 * HarmonicPatterns first runs Pivots to mark window-extreme highs and lows and a running
 * direction. It then feeds each bar to ZigZag, which keeps a newest-first list of alternating
 * turning points. When the newest turning point sits on the current bar and at least six exist,
 * DetectHarmonicPattern measures the leg ratios of the last pivots against target bands, sets
 * flags, builds line segments and appends any match. A previousBarPattern reference carried across
 * those calls is used to mark repeats, and the remaining helpers turn flags into names or parse a
 * period list.
 */
using Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;
using TaldaDex.Code.Extensions;
using Log = Utility.Logging.Log;

namespace TaldaDex.Code
{
    /// <summary>
    /// Holds no instance state; everything here is static or a nested type, so separate calls to
    /// HarmonicPatterns share nothing.
    /// </summary>
    public class ZigZagHarmonicPatterns
    {
        /// <summary>
        /// These three lists sort flags into families. HarmonicPattern.WMPattern, ABCDPattern and
        /// DoublePattern test membership here, and DetectHarmonicPattern uses the families to pick
        /// which segments to build and whether to keep the result, so moving a type between lists
        /// changes both.
        /// </summary>
        public static readonly List<HarmonicPatternType> WM_PATTERNS = new List<HarmonicPatternType>
        {
            HarmonicPatternType.Gartley,
            HarmonicPatternType.Crab,
            HarmonicPatternType.DeepCrab,
            HarmonicPatternType.Bat,
            HarmonicPatternType.Butterfly,
            HarmonicPatternType.Shark,
            HarmonicPatternType.Cypher,
            HarmonicPatternType.ThreeDrives,
            HarmonicPatternType.FiveZero,
        };

        public static readonly List<HarmonicPatternType> ABCD_PATTERNS = new List<HarmonicPatternType>
        {
            HarmonicPatternType.Abcd,
            HarmonicPatternType.AbEqCd,
            HarmonicPatternType.AbcdExt
        };

        public static readonly List<HarmonicPatternType> DOUBLE_PATTERNS = new List<HarmonicPatternType>
        {
            HarmonicPatternType.DoubleTopBottom
        };

        private const float ERROR_PERCENT = 10f;

        // Tolerance bounds for ratio comparisons
        private const float MINIMUM_ERROR = 0.9f;
        /// <summary>
        /// Multiplying a target by these bounds gives a ±10% band, e.g. a target of 0.618 accepts
        /// 0.5562 through 0.6798.
        /// </summary>
        private const float MAXIMUM_ERROR = 1.1f;

        /// <summary>
        /// Only NaN counts as missing, matching how Pivots marks bars that are not pivots.
        /// </summary>
        internal static bool HasValue(float v)
        {
            return !float.IsNaN(v);
        }

        /// <summary>
        /// ph keeps a high only where HighestBars yields 0 for that bar and pl keeps a low only
        /// where LowestBars yields 0; every other entry is NaN. dir is sized to ph and starts at 0.
        /// From the second bar on it becomes 1 on a bar with only a pivot high, -1 on a bar with
        /// only a pivot low, and otherwise repeats the previous entry.
        /// </summary>
        public static (Vector dir, Vector ph, Vector pl) Pivots(Vector high, Vector low, int length)
        {
            bool na(float v)
            {
                return float.IsNaN(v);
            }

            var ph = high.HighestBars(length).Zip(high, (hb, h) => hb == 0 ? h : float.NaN);
            var pl = low.LowestBars(length).Zip(low, (lb, l) => lb == 0 ? l : float.NaN);
            var dir = new Vector(ph.Dimension, 0f);
            for (int i = 1; i < ph.Dimension; i++)
            {
                var pl_i = pl[i];
                var ph_i = ph[i];

                // Example: dir[i-1] = 1, ph NaN and pl 95 give sdir -1 and dir[i] -1; with both ph
                // and pl set, or neither, dir[i] stays 1.
                var sdir = HasValue(pl_i) && na(ph_i) ? -1 : dir[i - 1];
                dir[i] = HasValue(ph_i) && na(pl_i) ? 1 : sdir;
            }
            return (dir, ph, pl);
        }

        /// <summary>
        /// Each member is its own bit, so one HarmonicPatternTypes value can record several matches
        /// on one bar, e.g. Gartley | Abcd = 1 + 512 = 513.
        /// </summary>
        [Flags]
        public enum HarmonicPatternType
        {
            None = 0,
            Gartley = 1 << 0,
            Crab = 1 << 1,
            DeepCrab = 1 << 2,
            Bat = 1 << 3,
            Butterfly = 1 << 4,
            Shark = 1 << 5,
            Cypher = 1 << 6,
            ThreeDrives = 1 << 7,
            FiveZero = 1 << 8,
            Abcd = 1 << 9,
            AbEqCd = 1 << 10,
            AbcdExt = 1 << 11,
            DoubleTopBottom = 1 << 12,
        }

        public class HarmonicPatternTypes
        {
            private HarmonicPatternType harmonicPatternType;

            public HarmonicPatternTypes(HarmonicPatternType patternType = HarmonicPatternType.None)
            {
                harmonicPatternType = patternType;
            }

            public uint Bitmap => (uint)this.harmonicPatternType;
            /// <summary>
            /// Walks the enum members in ascending value order and keeps those whose bit is set;
            /// None never appears because ANDing with 0 is never above 0. The name helpers inherit
            /// this order.
            /// </summary>
            public IEnumerable<HarmonicPatternType> Keys
            {
                get
                {
                    var list = new List<HarmonicPatternType>();
                    foreach (HarmonicPatternType type in Enum.GetValues(typeof(HarmonicPatternType)))
                    {
                        if (this[type])
                            list.Add(type);
                    }
                    return list;
                }
            }

            public bool this[HarmonicPatternType patternType]
            {
                // For single-bit members this is true exactly when that member's own bit is set.
                get { return ((int)this.harmonicPatternType & (int)patternType) > 0; }

                set
                {
                    // True ORs the bit in and false clears it with AND NOT; setting None either
                    // way leaves the value unchanged, since its mask is 0.
                    if (value)
                        this.harmonicPatternType |= patternType;
                    else
                        this.harmonicPatternType &= ~patternType;
                }
            }

            public bool HasAnyPattern()
            {
                return this.harmonicPatternType != HarmonicPatternType.None;
            }
        }

        /// <summary>
        /// BarIndex is the bar where D was confirmed and StartIndex the bar of X. Value and d both
        /// hold the D price, and Direction is 1 when C is above D and -1 otherwise.
        /// </summary>
        public class HarmonicPattern
        {
            public int BarIndex { get; set; }
            public DateTime BarDateTime { get; set; }
            public int StartIndex { get; set; }
            public float Value { get; set; }
            public DateTime StartBarDateTime { get; set; }
            public int Direction { get; set; }

            public static bool IsWMPatternType(HarmonicPatternType patternType)
            {
                return ZigZagHarmonicPatterns.WM_PATTERNS.Contains(patternType);
            }

            public static bool IsABCDPatternType(HarmonicPatternType patternType)
            {
                return ZigZagHarmonicPatterns.ABCD_PATTERNS.Contains(patternType);
            }

            public static bool IsADoublePatternType(HarmonicPatternType patternType)
            {
                return ZigZagHarmonicPatterns.DOUBLE_PATTERNS.Contains(patternType);
            }

            /// <summary>
            /// These are computed from PatternTypes on every read, so they follow any later flag
            /// change; HasPattern is true when any family has a bit set.
            /// </summary>
            public bool WMPattern =>  ZigZagHarmonicPatterns.WM_PATTERNS.Any(p => PatternTypes[p]);
            public bool ABCDPattern => ZigZagHarmonicPatterns.ABCD_PATTERNS.Any(p => PatternTypes[p]);
            public bool DoublePattern => ZigZagHarmonicPatterns.DOUBLE_PATTERNS.Any(p => PatternTypes[p]);
            /// <summary>
            /// IsRepeatPattern is set by the next DetectHarmonicPattern call when its pivot prices
            /// equal the ones stored here. IsPredicted is filled in by HarmonicPatterns after the
            /// whole scan.
            /// </summary>
            public bool IsRepeatPattern { get; set; } = false;
            public bool IsPredicted { get; set; } = false;
            public bool HasPattern { get { return WMPattern || ABCDPattern || DoublePattern; } }
            public int Period { get; set; } = 0;
            /// <summary>
            /// Pivot prices captured at detection; the repeat check compares them by exact float
            /// equality.
            /// </summary>
            public float x { get; set; }
            public float a { get; set; }
            public float b { get; set; }
            public float c { get; set; }
            public float d { get; set; }
            /// <summary>
            /// Each segment pairs prices (y1, y2) with bar indexes (x1, x2). Lines gets the eight
            /// XABCD segments, ABCDLines the three A-B-C-D legs and DoubleLines the single B-D
            /// segment.
            /// </summary>
            public List<PSLine> Lines { get; set; } = new List<PSLine>();
            public List<PSLine> ABCDLines { get; set; } = new List<PSLine>();
            public List<PSLine> DoubleLines { get; set; } = new List<PSLine>();
            public HarmonicPatternTypes PatternTypes { get; set; } = new HarmonicPatternTypes();
        }

        /// <summary>
        /// Two patterns are equal when they end on the same bar, start on the same bar and carry
        /// exactly the same flags. The hash XORs both indexes' hashes with each flag's bool hash,
        /// which folds the flags to the parity of their set count, so equal patterns always hash
        /// alike.
        /// </summary>
        public class HarmonicPatternComparer : IEqualityComparer<HarmonicPattern>
        {
            public bool Equals(HarmonicPattern x, HarmonicPattern y)
            {
                return x.BarIndex == y.BarIndex && x.StartIndex == y.StartIndex && AreTypesEqual(x.PatternTypes, y.PatternTypes);
            }

            private static bool AreTypesEqual(HarmonicPatternTypes pattern1, HarmonicPatternTypes pattern2)
            {
                foreach (HarmonicPatternType type in Enum.GetValues(typeof(HarmonicPatternType)))
                {
                    if (pattern1[type] != pattern2[type])
                        return false;
                }
                return true;
            }

            public int GetHashCode(HarmonicPattern obj)
            {
                int hash = obj.BarIndex.GetHashCode() ^ obj.StartIndex.GetHashCode();
                foreach (HarmonicPatternType type in Enum.GetValues(typeof(HarmonicPatternType)))
                {
                    hash ^= obj.PatternTypes[type].GetHashCode();
                }
                return hash;
            }
        }

        /// <summary>
        /// Types without a special case use the enum member's name, e.g. Gartley. For
        /// DoubleTopBottom, direction 1 (C above D, so D is a low) gives Double Bottom and any
        /// other value gives Double Top.
        /// </summary>
        public static string GetSinglePatternName(HarmonicPatternType patternType, int direction, bool predicted)
        {
            string name;
            switch (patternType)
            {
                case HarmonicPatternType.FiveZero:
                    name = "5-0";
                    break;
                case HarmonicPatternType.DeepCrab:
                    name = "Deep Crab";
                    break;
                case HarmonicPatternType.ThreeDrives:
                    name = "3 Drive";
                    break;
                case HarmonicPatternType.Abcd:
                    name = "ABCD Classic";
                    break;
                case HarmonicPatternType.AbEqCd:
                    name = "AB=CD";
                    break;
                case HarmonicPatternType.AbcdExt:
                    name = "ABCD Extended";
                    break;
                case HarmonicPatternType.DoubleTopBottom:
                    name = direction == 1 ? "Double Bottom" : "Double Top";
                    break;
                default:
                    name = patternType.ToString();
                    break;
            }
            return name;
        }

        /// <summary>
        /// Joins the names of all set flags with newlines in ascending flag order, and an empty set
        /// gives the empty string. Gartley plus Abcd yields Gartley, then ABCD Classic on the next
        /// line.
        /// </summary>
        public static string GetPatternName(HarmonicPatternTypes patternTypes, int direction, bool predicted)
        {
            string name = "";
            foreach (HarmonicPatternType key in patternTypes.Keys)
            {
                if (patternTypes[key])
                {
                    name += (name.Length > 0 ? "\n" : "") + GetSinglePatternName(key, direction, predicted);
                }
            }
            return name;
        }

        /// <summary>
        /// Same names and order as GetPatternName, but collected into a list and joined by the
        /// ToCSV extension.
        /// </summary>
        public static string GetPatternNameCSV(HarmonicPatternTypes patternTypes, int direction, bool predicted)
        {
            List<string> names = new List<string>();
            foreach (HarmonicPatternType key in patternTypes.Keys)
            {
                if (patternTypes[key])
                {
                    names.Add(GetSinglePatternName(key, direction, predicted));
                }
            }
            return names.ToCSV();
        }

        /// <summary>
        /// Evaluates one bar against the newest pivots, which must be ordered newest first as
        /// ZigZag leaves them. Enabled types are tested and their flags set on a new
        /// HarmonicPattern; if a family matches, segments are built and the pattern is appended.
        /// Apart from the early returns, previousBarPattern is read for the repeat check and then
        /// replaced even when nothing matched.
        /// </summary>
        public static void DetectHarmonicPattern(
            int length,
            BarVector bars,
            int index,
            ZigZagPivotList pivots,
            List<HarmonicPattern> harmonicPatterns,
            ref HarmonicPattern previousBarPattern,
            bool findGartley,
            bool findCrab,
            bool findDeepCrab,
            bool findBat,
            bool findButterfly,
            bool findShark,
            bool findCypher,
            bool findThreeDrives,
            bool findFiveZero,
            bool findAbcd,
            bool findAbEqCd,
            bool findAbcdExt,
            bool findDoubleTopBottom,
            bool waitForConfirmation = true,
            float maxRiskPerReward = 30.0f)
        {
            // Returns the size of leg p2→p3 over the size of leg p1→p2. X = 100, A = 110, B = 104
            // gives 6/10 = 0.6. Equal p1 and p2 give Infinity or NaN, which fail every two-sided
            // test below.
            float pivotRatio(ZigZagPivot p1, ZigZagPivot p2, ZigZagPivot p3)
            {
                return Math.Abs(p3.Value - p2.Value) / Math.Abs(p1.Value - p2.Value);
            }

            int pivotTime(ZigZagPivot p1, ZigZagPivot p2)
            {
                return Math.Abs(p1.BarIndex - p2.BarIndex);
            }

            float pivotPrice(ZigZagPivot p1, ZigZagPivot p2)
            {
                return Math.Abs(p1.Value - p2.Value);
            }

            // IsCloseEnough accepts x1 within ±10% of x2. IsBetween widens both ends, so
            // IsBetween(r, 0.382, 0.886) accepts 0.3438 through 0.9746.
            bool IsCloseEnough(double x1, double x2) => x1 >= x2 * MINIMUM_ERROR && x1 <= x2 * MAXIMUM_ERROR;
            bool IsGreaterThan(double x1, double x2) => x1 >= x2 * MINIMUM_ERROR;
            bool IsLessThan(double x1, double x2) => x1 <= x2 * MAXIMUM_ERROR;
            bool IsBetween(double value, double x1, double x2) => IsGreaterThan(value, x1) && IsLessThan(value, x2);

            // Six pivots are required because ThreeDrives also reads the pivot before X.
            if (pivots.Count < 6)
                return;

            // Index 0 is the newest pivot, so D is the most recent turn and X the fifth most
            // recent.
            var pointD = pivots[0];
            var pointC = pivots[1];
            var pointB = pivots[2];
            var pointA = pivots[3];
            var pointX = pivots[4];
            var pointBeforeX = pivots[5];

            // Highest and lowest of the five XABCD prices; B must lie strictly between them before
            // the XABCD family is tested at all.
            var leg_PRICE = new List<float> { pointX.Value, pointA.Value, pointB.Value, pointC.Value, pointD.Value };

            var leg_MAXPRICE = leg_PRICE.Max();
            var leg_MINPRICE = leg_PRICE.Min();

            // Gives 1 when C is above D, meaning D is a low, and -1 otherwise, including equal
            // prices.
            var patternDir = pointC.Value > pointD.Value ? 1 : -1;

            // The last bar is never evaluated; returning here leaves previousBarPattern as it was.
            if (index == bars.Count - 1)
                return;

            // An upward pattern needs the bar's PLow above its Low, and a downward one needs PHigh
            // below High; otherwise the bar is skipped with no pattern recorded.
            if (patternDir > 0)
            {
                if (bars[index].PLow <= bars[index].Low)
                    return;
            }
            else
            {
                if (bars[index].PHigh >= bars[index].High)
                    return;
            }

            var pattern = new HarmonicPattern
            {
                BarIndex = index,
                BarDateTime = bars[index].StartTime,
                Value = pointD.Value,
                Direction = patternDir,
                Period = length,
                d = pointD.Value,
                c = pointC.Value,
                b = pointB.Value,
                a = pointA.Value,
                x = pointX.Value,
                StartIndex = pointX.BarIndex,
                StartBarDateTime = bars[pointX.BarIndex].StartTime,
            };

            // ratioXAB is AB over XA, ratioABBC is BC over AB, ratioBCCD is CD over BC, ratioXACD
            // is AD over XA, and ratioXACD_2 is XA over the leg into X from the pivot before it.
            var ratioXAB = pivotRatio(pointX, pointA, pointB);
            var ratioABBC = pivotRatio(pointA, pointB, pointC);
            var ratioBCCD = pivotRatio(pointB, pointC, pointD);
            var ratioXACD = pivotRatio(pointX, pointA, pointD);
            var ratioXACD_2 = pivotRatio(pointBeforeX, pointX, pointA);
            var abTime = pivotTime(pointA, pointB);
            var cdTime = pivotTime(pointC, pointD);
            var abLeg = pivotPrice(pointA, pointB);
            var cdLeg = pivotPrice(pointC, pointD);
            // This is the AB=CD time ratio of the CD leg over the AB leg. A 9-bar CD over a
            // 10-bar AB gives 0.9, which falls within 0.9 to 1.1. A zero abTime gives Infinity or
            // NaN, which fails that range.
            var timeRatio = (float)cdTime / abTime;
            // Gives the CD price move over the AB price move, e.g. an AB of 10 and a CD of 9.5
            // give 0.95.
            var priceRatio = cdLeg / abLeg;
            // 1 needs A < C < B < D, e.g. A = 100, B = 110, C = 105, D = 115. -1 needs the mirror,
            // A > C > B > D. Any other ordering gives 0, which blocks the three ABCD types.
            var abcdDirection = pointA.Value < pointB.Value
                                && pointA.Value < pointC.Value
                                && pointC.Value < pointB.Value
                                && pointC.Value < pointD.Value
                                && pointA.Value < pointD.Value
                                && pointB.Value < pointD.Value
                                   ? 1
                                   : pointA.Value > pointB.Value
                                     && pointA.Value > pointC.Value
                                     && pointC.Value > pointB.Value
                                     && pointC.Value > pointD.Value
                                     && pointA.Value > pointD.Value
                                     && pointB.Value > pointD.Value
                                        ? -1
                                        : 0;
            // Measures how far D is from B relative to the C-D leg. B = 100, D = 101, C = 95 gives
            // 1 × 100 / (1 + 6) ≈ 14.3, which is under the default 30. If both legs are zero the
            // result is NaN and the comparison fails.
            var change_mid_pr = pivotPrice(pointB, pointD);
            var change_len_pr = pivotPrice(pointC, pointD);
            var change_RATIO = change_mid_pr * 100 / (change_mid_pr + change_len_pr);
            // When B is the highest or lowest of the five prices, none of these seven types is
            // assigned and each keeps its default false.
            if (pointB.Value < leg_MAXPRICE && pointB.Value > leg_MINPRICE)
            {
                // With ratioXAB 0.6, ratioABBC 0.5 and ratioBCCD 1.5, every test passes and
                // Gartley is set. A false findGartley short-circuits the rest.
                pattern.PatternTypes[HarmonicPatternType.Gartley] =
                    findGartley
                    && IsCloseEnough(ratioXAB, 0.618)
                    && IsBetween(ratioABBC, 0.382, 0.886)
                    && (IsBetween(ratioBCCD, 1.272, 1.618) || IsCloseEnough(ratioXACD, 0.786));

                pattern.PatternTypes[HarmonicPatternType.Crab] =
                    findCrab
                    && IsBetween(ratioXAB, 0.382, 0.618)
                    && IsBetween(ratioABBC, 0.382, 0.886)
                    && (IsBetween(ratioBCCD, 2.24, 3.618) || IsCloseEnough(ratioXACD, 1.618));

                pattern.PatternTypes[HarmonicPatternType.DeepCrab] =
                    findDeepCrab
                    && IsCloseEnough(ratioXAB, 0.886)
                    && IsBetween(ratioABBC, 0.382, 0.886)
                    && (IsBetween(ratioBCCD, 2.0, 3.618) || IsCloseEnough(ratioXACD, 1.618));

                pattern.PatternTypes[HarmonicPatternType.Bat] =
                    findBat
                    && IsBetween(ratioXAB, 0.382, 0.5)
                    && IsBetween(ratioABBC, 0.382, 0.886)
                    && (IsBetween(ratioBCCD, 1.618, 2.618) || IsCloseEnough(ratioXACD, 0.886));

                pattern.PatternTypes[HarmonicPatternType.Butterfly] =
                    findButterfly
                    && IsCloseEnough(ratioXAB, 0.786)
                    && IsBetween(ratioABBC, 0.382, 0.886)
                    && (IsBetween(ratioBCCD, 1.618, 2.618) || IsBetween(ratioXACD, 1.272, 1.618));

                // Shark alone in this group does not test ratioXAB.
                pattern.PatternTypes[HarmonicPatternType.Shark] =
                    findShark
                    && IsBetween(ratioABBC, 1.13, 1.618)
                    && IsBetween(ratioBCCD, 1.618, 2.24)
                    && IsBetween(ratioXACD, 0.886, 1.13);

                pattern.PatternTypes[HarmonicPatternType.Cypher] =
                    findCypher
                    && IsBetween(ratioXAB, 0.382, 0.618)
                    && IsBetween(ratioABBC, 1.13, 1.414)
                    && (IsBetween(ratioBCCD, 1.272, 2.0) || IsCloseEnough(ratioXACD, 0.786));
            }

            // Tested whatever B's position, and the only type that uses the pivot before X.
            pattern.PatternTypes[HarmonicPatternType.ThreeDrives] =
                findThreeDrives
                && IsCloseEnough(ratioXACD_2, 0.618)
                && IsBetween(ratioXAB, 1.27, 1.618)
                && IsCloseEnough(ratioABBC, 0.618)
                && IsBetween(ratioBCCD, 1.27, 1.618);

            // Uses three leg ratios only; ratioXACD plays no part.
            pattern.PatternTypes[HarmonicPatternType.FiveZero] = findFiveZero
                                                                 && IsBetween(ratioXAB, 1.13, 1.618)
                                                                 && IsBetween(ratioABBC, 1.618, 2.24)
                                                                 && IsCloseEnough(ratioBCCD, 0.5);

            pattern.PatternTypes[HarmonicPatternType.Abcd]
                = findAbcd
                  && IsBetween(ratioABBC, 0.618, 0.786)
                  && IsBetween(ratioBCCD, 1.272, 1.618)
                  && abcdDirection != 0;

            // Both the time and the price ratio must sit in 0.9 to 1.1. For example, AB of 10 bars
            // and 10 points against CD of 9 bars and 10.5 points passes.
            pattern.PatternTypes[HarmonicPatternType.AbEqCd]
                = findAbEqCd
                  && timeRatio >= MINIMUM_ERROR
                  && timeRatio <= MAXIMUM_ERROR
                  && priceRatio >= MINIMUM_ERROR
                  && priceRatio <= MAXIMUM_ERROR
                  && abcdDirection != 0;

            // Tests the CD-over-AB price ratio, not ratioBCCD as Abcd does.
            pattern.PatternTypes[HarmonicPatternType.AbcdExt]
                = findAbcdExt
                  && IsBetween(priceRatio, 1.272, 1.618)
                  && IsBetween(ratioABBC, 0.618, 0.786)
                  && abcdDirection != 0;

            // Relies on ZigZag's direction codes, where ±2 marks a pivot beyond the same-side
            // pivot before it. A top needs B a higher high (2), C a low (-1) and D a high not
            // beyond B (1); a bottom is the mirror. D must also end close to B per change_RATIO.
            pattern.PatternTypes[HarmonicPatternType.DoubleTopBottom]
                = findDoubleTopBottom
                  && ((pointD.Direction == 1 && pointB.Direction == 2 && pointC.Direction == -1) ||
                      (pointD.Direction == -1 && pointB.Direction == -2 && pointC.Direction == 1))
                  && change_RATIO < maxRiskPerReward;

            // The current pivots are compared with the last evaluated pattern, which may have had
            // no flags. WM types check X through C, while the other families check A through C.
            if (previousBarPattern != null)
            {
                if (previousBarPattern.WMPattern &&
                    pointX.Value == previousBarPattern.x &&
                    pointA.Value == previousBarPattern.a &&
                    pointB.Value == previousBarPattern.b &&
                    pointC.Value == previousBarPattern.c)
                {
                    previousBarPattern.IsRepeatPattern = true;
                }

                if (previousBarPattern.ABCDPattern &&
                    pointA.Value == previousBarPattern.a &&
                    pointB.Value == previousBarPattern.b &&
                    pointC.Value == previousBarPattern.c)
                {
                    previousBarPattern.IsRepeatPattern = true;
                }

                if (previousBarPattern.DoublePattern &&
                    pointA.Value == previousBarPattern.a &&
                    pointB.Value == previousBarPattern.b &&
                    pointC.Value == previousBarPattern.c)
                {
                    previousBarPattern.IsRepeatPattern = true;
                }
            }

            // An XABCD match gets its eight segments and is appended once, with ABCD and double
            // segments added alongside if those families also matched.
            if (pattern.WMPattern)
            {
                pattern.Lines.Add(new PSLine { y1 = pointX.Value, y2 = pointA.Value, x1 = pointX.BarIndex, x2 = pointA.BarIndex });
                pattern.Lines.Add(new PSLine { y1 = pointA.Value, y2 = pointB.Value, x1 = pointA.BarIndex, x2 = pointB.BarIndex });
                pattern.Lines.Add(new PSLine { y1 = pointB.Value, y2 = pointC.Value, x1 = pointB.BarIndex, x2 = pointC.BarIndex });
                pattern.Lines.Add(new PSLine { y1 = pointC.Value, y2 = pointD.Value, x1 = pointC.BarIndex, x2 = pointD.BarIndex });
                pattern.Lines.Add(new PSLine { y1 = pointX.Value, y2 = pointB.Value, x1 = pointX.BarIndex, x2 = pointB.BarIndex });
                pattern.Lines.Add(new PSLine { y1 = pointB.Value, y2 = pointD.Value, x1 = pointB.BarIndex, x2 = pointD.BarIndex });
                pattern.Lines.Add(new PSLine { y1 = pointX.Value, y2 = pointD.Value, x1 = pointX.BarIndex, x2 = pointD.BarIndex });
                pattern.Lines.Add(new PSLine { y1 = pointA.Value, y2 = pointC.Value, x1 = pointA.BarIndex, x2 = pointC.BarIndex });

                if (pattern.ABCDPattern)
                {

                    pattern.ABCDLines.Add(new PSLine { y1 = pointA.Value, y2 = pointB.Value, x1 = pointA.BarIndex, x2 = pointB.BarIndex });
                    pattern.ABCDLines.Add(new PSLine { y1 = pointB.Value, y2 = pointC.Value, x1 = pointB.BarIndex, x2 = pointC.BarIndex });
                    pattern.ABCDLines.Add(new PSLine { y1 = pointC.Value, y2 = pointD.Value, x1 = pointC.BarIndex, x2 = pointD.BarIndex });
                }

                if (pattern.DoublePattern)
                {
                    pattern.DoubleLines.Add(new PSLine { y1 = pointB.Value, y2 = pointD.Value, x1 = pointB.BarIndex, x2 = pointD.BarIndex });
                }

                harmonicPatterns.Add(pattern);
            }
            else
            {
                if (pattern.ABCDPattern)
                {
                    pattern.ABCDLines.Add(new PSLine { y1 = pointA.Value, y2 = pointB.Value, x1 = pointA.BarIndex, x2 = pointB.BarIndex });
                    pattern.ABCDLines.Add(new PSLine { y1 = pointB.Value, y2 = pointC.Value, x1 = pointB.BarIndex, x2 = pointC.BarIndex });
                    pattern.ABCDLines.Add(new PSLine { y1 = pointC.Value, y2 = pointD.Value, x1 = pointC.BarIndex, x2 = pointD.BarIndex });
                    harmonicPatterns.Add(pattern);
                }

                if (pattern.DoublePattern)
                {
                    pattern.DoubleLines.Add(new PSLine { y1 = pointB.Value, y2 = pointD.Value, x1 = pointB.BarIndex, x2 = pointD.BarIndex });
                    harmonicPatterns.Add(pattern);
                }
            }

            // Stored even when no flag is set, so the next call compares against this bar whether
            // or not it was kept.
            previousBarPattern = pattern;
        }

        /// <summary>
        /// Folds one bar into the newest-first pivot list, using the pivot high when dir is 1 and
        /// the pivot low otherwise. Bars with neither value are ignored.
        /// </summary>
        private static void ZigZag(int index, float phigh, float plow, float dir, float dirchanged, ZigZagPivotList pivots, int maxPivotSize = 100)
        {
            if (!phigh.IsNumber() && !plow.IsNumber())
                return;

            var value = dir == 1 ? phigh : plow;
            var barIndex = index;
            var direction = dir;

            // With no direction change, the newest pivot is taken out and replaced, keeping
            // whichever price is more extreme. A last high of 110 and a new high of 108 keep 110
            // at its old bar; a new high of 112 moves the pivot to this bar.
            if (dirchanged == 0 && pivots.Count >= 1)
            {
                var lastpivot = pivots.Shift();
                var overWriteLastDir = value * lastpivot.Direction < lastpivot.Value * lastpivot.Direction;
                value = overWriteLastDir ? lastpivot.Value : value;
                barIndex = overWriteLastDir ? lastpivot.BarIndex : barIndex;
            }

            // pivots[1] is the previous pivot on the same side. A high of 120 after an earlier
            // high of 115 gets Direction 2, and a lower one keeps 1.
            if (pivots.Count >= 2)
            {
                var secondlastpivot = pivots[1];
                direction = dir * value > dir * secondlastpivot.Value ? dir * 2 : dir;
            }

            pivots.UnShift(new ZigZagPivot
            {
                Value = value,
                BarIndex = barIndex,
                Direction = (int)direction
            });
        }

        /// <summary>
        /// Direction holds 1 or -1 for a high or low, doubled to ±2 when it goes beyond the
        /// previous same-side pivot.
        /// </summary>
        public class ZigZagPivot
        {
            public float Value { get; set; }
            public int BarIndex { get; set; }
            public int Direction { get; set; }
        }

        /// <summary>
        /// Index 0 is the newest pivot; Shift and UnShift work at that end, and both Shift and Pop
        /// return null when empty.
        /// </summary>
        public class ZigZagPivotList : List<ZigZagPivot>
        {
            public ZigZagPivot Shift()
            {
                if (Count == 0)
                    return null;

                var item = this[0];
                RemoveAt(0);
                return item;
            }

            public void UnShift(ZigZagPivot value)
            {
                Insert(0, value);
            }

            // Optional method to pop the last element
            public ZigZagPivot Pop()
            {
                // Takes from the end, which holds the oldest pivot.
                if (Count == 0)
                    return null;

                var item = this[Count - 1];
                RemoveAt(Count - 1);
                return item;
            }
        }

        /// <summary>
        /// Scans every bar with one pivot list and one previousBarPattern, so detection depends on
        /// bars being visited in order. A length below 1 throws ArgumentException.
        /// </summary>
        public static List<HarmonicPattern> HarmonicPatterns(
            BarVector bars,
            int length,
            bool findGartley,
            bool findCrab,
            bool findDeepCrab,
            bool findBat,
            bool findButterfly,
            bool findShark,
            bool findCypher,
            bool findThreeDrives,
            bool findFiveZero,
            bool findAbcd,
            bool findAbEqCd,
            bool findAbcdExt,
            bool findDoubleTopBottom
            )
        {
            if (length < 1)
                throw new ArgumentException("Invalid length parameter");

            var patterns = new List<HarmonicPattern>();
            var pivots = new ZigZagPivotList();

            // Pivots are found from the High and Low fields of bars, using a window of length
            // bars.
            var (pdir, phigh, plow) = Pivots(bars[Shared.BarField.High], bars[Shared.BarField.Low], length);

            var dirchanged = pdir.Change();
            HarmonicPattern previousBarPattern = null;

            for (var i = 0; i < bars.Count; i++)
            {
                ZigZag(i, phigh[i], plow[i], pdir[i], dirchanged[i], pivots);

                // Detection runs only on a bar that placed or moved the newest pivot; a bar whose
                // merge kept an older pivot is skipped.
                if (pivots.Count >= 6 && pivots[0].BarIndex == i)
                {
                    DetectHarmonicPattern(length, bars, i, pivots, patterns, ref previousBarPattern,
                        findGartley, findCrab, findDeepCrab, findBat, findButterfly, findShark, findCypher, findThreeDrives, findFiveZero,
                        findAbcd, findAbEqCd, findAbcdExt, findDoubleTopBottom);
                }
            }

            // IsPredicted is set from bars.IsFutureBar once the scan is finished.
            patterns.ForEach(p => p.IsPredicted = bars.IsFutureBar(p.BarIndex));
            return patterns;
        }

        /// <summary>
        /// Falls back to 5, 10, 15, 20 when the input is blank, parses to no positive values, or
        /// fails to parse.
        /// </summary>
        public static List<int> GetAllPeriods(string allPeriodsStr)
        {
            var periods = new List<int> { 5, 10, 15, 20 };
            if (allPeriodsStr.IsBlank())
            {
                return periods;
            }
            try
            {
                // Duplicates are removed and non-positive values dropped while first-seen order is
                // kept, so "10, 10, -3,30" gives 10 and 30. One bad entry, such as the empty one
                // in "5,,10", makes int.Parse throw and discards the whole list.
                var intPeriods = allPeriodsStr.Split(',').Select(s => int.Parse(s.Trim())).Distinct().Where(period => period > 0).ToList();
                if (intPeriods.IsNone())
                {
                    return periods;
                }

                return intPeriods;
            }
            catch (Exception ex)
            {
                // The parse error is logged and the defaults are returned, so callers never see
                // the exception.
                Log.Error(ex);

                return periods;
            }
        }
    }
}
