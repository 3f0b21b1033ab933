/*
 * Holds a threshold, a list of (long, float) pairs and an OptionStrikePrices object as three
 * settable properties that nothing here links together.
 */
namespace MarketView
{
    using DataModel;

    using System.Collections.Generic;


    internal sealed class ThresholdLineState
    {
        private float threshold;

        private OptionStrikePrices data;

        /// <summary>
        /// Starts as an empty list, so Lines is non-null until someone assigns null; Data starts
        /// null and Threshold starts at zero.
        /// </summary>
        private List<(long, float)> lines = new List<(long, float)>();

        public float Threshold
        {
            get
            {
                return this.threshold;
            }
            set
            {
                this.threshold = value;
            }
        }

        public List<(long, float)> Lines
        {
            get
            {
                return this.lines;
            }
            set
            {
                this.lines = value;
            }
        }

        public OptionStrikePrices Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.data = value;
            }
        }
    }
}
