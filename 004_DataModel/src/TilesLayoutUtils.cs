/*
 * Maps each TilesLayout to its grid size through two lookup tables indexed by the enum's numeric
 * value, and converts between layouts, tile counts and text forms.
 */
using System;
using Utility.Helpers;

namespace DataModel
{
    public static class TilesLayoutUtils
    {
        /// <summary>
        /// Paired tables: index i gives the rows and columns for the layout whose numeric value is
        /// i, so Count for value 3 is 2 * 3 = 6. Each table has five entries, so any value above 4
        /// throws IndexOutOfRangeException.
        /// </summary>
        private static readonly int[] _rows = { 0, 2, 3, 2, 3 };
        private static readonly int[] _cols = { 0, 2, 2, 3, 3 };

        public static int Rows(this TilesLayout layout) => _rows[(int)layout];
        public static int Cols(this TilesLayout layout) => _cols[(int)layout];
        public static int Count(this TilesLayout layout) => _rows[(int)layout] * _cols[(int)layout];

        /// <summary>
        /// None gives an empty string; any other layout gives rows and columns, such as "3 x 2".
        /// </summary>
        public static string ToText(this TilesLayout layout)
        {
            var str = "";
            if (layout != TilesLayout.None)
            {
                str = $"{layout.Rows()} x {layout.Cols()}";
            }

            return str;
        }

        /// <summary>
        /// Picks the largest grid the count fills: 7 gives ThreeRowsTwoCols, and anything below 4,
        /// including 0 or a negative count, gives None.
        /// </summary>
        public static TilesLayout FromCount(int count)
        {
            if (count >= 9)
                return TilesLayout.ThreeRowsThreeCols;

            if (count >= 6)
                return TilesLayout.ThreeRowsTwoCols;

            if (count >= 4)
                return TilesLayout.TwoRowsTwoCols;

            return TilesLayout.None;
        }

        /// <summary>
        /// Returns the first enum value whose ToText form matches under IsSame, or None when none
        /// does.
        /// </summary>
        public static TilesLayout FromText(string text)
        {
            var layouts = Enum.GetValues(typeof(TilesLayout));
            foreach (var item in layouts)
            {
                if (((TilesLayout)item).ToText().IsSame(text))
                {
                    return (TilesLayout)item;
                }
            }

            return TilesLayout.None;
        }

        /// <summary>
        /// Parses enum names; Enum.TryParse also accepts numeric text, even for a value no member
        /// has.
        /// </summary>
        public static TilesLayout AsTiledChartsLayout(this string text)
        {
            if (Enum.TryParse<TilesLayout>(text, out TilesLayout layout))
                return layout;

            return TilesLayout.None;
        }
    }
}
