using Infragistics.Controls.Charts;
using System;
using System.Windows;
using System.Windows.Data;
using System.Runtime.CompilerServices;
using DataModel;
using Shared;
using Utility.Helpers;

namespace ModelView.Converters
{

    /// <summary>
    /// Decides chart tooltip visibility. Tooltips on PBar items show only for premiums.
    /// </summary>
    public sealed class ChartToolTipVisiblityConverter : IValueConverter
    {
        public static readonly ChartToolTipVisiblityConverter Default = new ChartToolTipVisiblityConverter();

        ///<summary>
        ///Returns Visible if a tooltip should be shown.
        ///</summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DataContext dataContext = value as DataContext;
            if (dataContext == null)
            {
                // Anything that is not a chart DataContext gets no tooltip.
                return Visibility.Collapsed;
            }

            PBar pBar = dataContext.Item as PBar;
            if (pBar == null)
            {
                // Items other than PBar always show their tooltip.
                return Visibility.Visible;
            }
            else   //We have a PBar context, so next we check if it's a discount or a premium.
            {
                if (pBar.PChArbBasis.IsNegative())
                {
                    return Visibility.Collapsed;
                }
                else   //We want to show the tooltip even if it's 0%.
                {
                    return Visibility.Visible;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
