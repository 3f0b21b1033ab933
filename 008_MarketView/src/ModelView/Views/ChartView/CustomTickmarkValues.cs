using Infragistics.Controls.Charts;
using System.Linq;
using System.Collections.Generic;
using System;

namespace ModelView.Views.ChartView
{
    // Derived from LinearTickmarkValues
    public class CustomTickmarkValues : LinearTickmarkValues
    {
        private double portValue;
        private double starboardValue;

        public CustomTickmarkValues()
        {
            // Default constructor
        }

        // Override with port and starboard values
        public override void Initialize(TickmarkValuesInitializationParameters initializationParameters)
        {
            base.Initialize(initializationParameters);
            // Kept for MajorValues, which shifts and filters ticks against these bounds.
            portValue = initializationParameters.PortValue;
            starboardValue = initializationParameters.StarboardValue;
        }

        // Override to filter major values within bounds
        public override IEnumerable<double> MajorValues()
        {
            // Get smallest major value for offset
            List<double> values;
            values = base.MajorValues().ToList();

            // Check if port and starboard have same sign (both negative or both positive)
            if (Utility.Helpers.LinqHelper.IsNone(values) || this.portValue * this.starboardValue >= 0)
            {
                return values;
            }

            var smallestValue = values[0];
            foreach (var item in values)
            {
                // On equal magnitudes, such as -5 and 5, the first one found is kept.
                if (Math.Abs(item) < Math.Abs(smallestValue)) smallestValue = item; // Find value with smallest magnitude
            }

            // A zero tick needs no shift. Example: ticks -7, 3, 13 with range -10..15 give
            // smallest 3, shifted to -10, 0, 10; -10 and 10 stay.
            if (smallestValue != 0)
            {
                // Subtract offset from all values
                values = values
                    .Select(a => a - smallestValue).ToList();
                // Filter to only include values within port-starboard range
                values = values
                    .Where(a => a >= portValue && a <= starboardValue).ToList();
            }

            return values;
        }
    }
}
