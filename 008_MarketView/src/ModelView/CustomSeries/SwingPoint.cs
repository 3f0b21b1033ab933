namespace ModelView.CustomSeries
{
    /// <summary>
    /// Only PreviousHighLowValue has logic; all other members are plain storage with no validation.
    /// </summary>
    public class SwingPoint
    {
        /// <summary>
        /// index of datasource collection it came from.
        /// </summary>
        private int index;
        /// <summary>
        /// value of the datasource collection.
        /// i.e., if swing based on highs, then value is the high of the bar
        /// if swing based on closes, then value is close of the bar.
        /// </summary>
        private float value;
        /// <summary>
        /// index of current data element if current element is high, next highest bar of lows 
        /// if current element is low, next lowest bar of highs.
        /// </summary>
        private int nextHighLowIndex;
        /// <summary>
        /// index of previous data element if current element is high, previous low high
        /// if current element is low, previous high low
        /// </summary>
        private int previousHighLowIndex;
        private int originalIndex;
        private float[][] originalValues;

        public int Index { get => index; set => index = value; }
        public float Value { get => this.value; set => this.value = value; }
        public int NextHigLowIndex { get => nextHighLowIndex; set => nextHighLowIndex = value; }
        /// <summary>
        /// Always reads OriginalValues[3], so the fourth array must be the series the previous
        /// opposite point is priced from. Returns NaN when the index is 0, the arrays are null,
        /// fewer than four, or too short, so index 0 doubles as "no previous point".
        /// </summary>
        public float PreviousHighLowValue
        {
            get
            {
                if (PreviousHighLowIndex == 0 || OriginalValues == null || OriginalValues.Length < 4 || OriginalValues[3].Length <= PreviousHighLowIndex)
                    return float.NaN;
                return OriginalValues[3][PreviousHighLowIndex];
            }
        }
        public int PreviousHighLowIndex { get => previousHighLowIndex; set => previousHighLowIndex = value; }
        public int OriginalIndex { get => originalIndex; set => originalIndex = value; }
        /// <summary>
        /// The jagged array is kept by reference, so later edits to it change PreviousHighLowValue.
        /// </summary>
        public float[][] OriginalValues { get => originalValues; set => originalValues = value; }
    }
}
