using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Utility.Helpers;
using Infragistics.Controls.Charts;
using System.Windows;
using ModelView.Views;
using Utility;
using ModelView;
using System.Collections.Concurrent;
using ModelView.Helpers;
using System.Collections;

namespace MarketView
{
    /// <summary>
    /// Treats two lines as equal when their Id values match, whatever else differs, so a set built
    /// with this comparer keeps one line per Id.
    /// </summary>
    sealed class ItemIdComparer : IEqualityComparer<CustomLine2>
    {
        public bool Equals(CustomLine2 a, CustomLine2 b)
        {
            return a.Id == b.Id;
        }

        /// <summary>
        /// Hashes only the Id, keeping the hash consistent with Equals.
        /// </summary>
        public int GetHashCode(CustomLine2 item)
        {
            long a = item.Id;
            return a.GetHashCode();
        }
    }
}
