/*
 * Converters that turn the registration state of tree nodes into a visibility, a color name,
 * tooltip text, an opacity and a bool for WPF bindings. ViewCategory values are checked by
 * IsRegisteredByItself before the general IsRegistered check on ITreeNode. Values that aren't
 * nodes are treated like unregistered nodes for visibility, but like registered ones by every
 * other converter here. DebugHelper.IsDebug changes the output: in debug, unregistered nodes turn
 * red and keep full opacity, and tooltips gain license type and expiration lines. The tooltip and
 * subscription converters run the same stock-club checks on category types, categories and
 * markets, in the same order.
 */
using System;
using Utility;
using Utility.Helpers;
using ModelView.Models;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace ModelView.Converters
{
    /// <summary>
    /// A ViewCategory returns from its own branch and never reaches the ITreeNode test; any other
    /// value, null included, passes true to Switch unless it is an ITreeNode whose IsRegistered is
    /// true.
    /// </summary>
    public class LicenseToVisibilityConverter : IValueConverter
    {
        public LicenseToVisibilityConverter() { }
        public static readonly LicenseToVisibilityConverter Default = new LicenseToVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var licenseNode = value as ViewCategory;
            if (licenseNode != null)
                return (!licenseNode.IsRegisteredByItself).Switch(Visibility.Collapsed);

            var node = value as ITreeNode;
            bool YesNo = value is ITreeNode ? node.IsRegistered : false;
            return (!YesNo).Switch(Visibility.Collapsed);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Returns a color name as a string.
    /// </summary>
    public class LicenseToColorConverter : IValueConverter
    {
        public LicenseToColorConverter() { }
        public static readonly LicenseToColorConverter Default = new LicenseToColorConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Outside debug both Red branches are skipped, so every value gives "DarkOliveGreen".
            if (DebugHelper.IsDebug)
            {
                // In debug, a ViewCategory that isn't registered by itself is red even if
                // IsRegistered is true; otherwise it goes on to the ITreeNode check like any other
                // value.
                var licenseNode = value as ViewCategory;
                if (licenseNode != null)
                {
                    if (!licenseNode.IsRegisteredByItself)
                        return "Red";
                }
            }

            var node = value as ITreeNode;
            if (node != null)
            {
                if (!node.IsRegistered)
                {
                    if (DebugHelper.IsDebug)
                        return "Red";
                }
            }
            return "DarkOliveGreen";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Returns text explaining why a node is locked; registered nodes and values that aren't nodes
    /// get null, which means no tooltip.
    /// </summary>
    public class LicenseToTooltipConverter : IValueConverter
    {
        public LicenseToTooltipConverter() { }
        public static readonly LicenseToTooltipConverter Default = new LicenseToTooltipConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var licenseNode = value as ViewCategory;
            // This branch runs before the stock-club checks, so a ViewCategory that isn't
            // registered by itself always gets the "needs subscription" text and never the email
            // prompt.
            if (licenseNode != null)
            {
                if (!licenseNode.IsRegisteredByItself)
                {
                    if (DebugHelper.IsDebug)
                        return licenseNode.Name + " needs subscription\nLicense type = by Category\nExpiration = " + DateTime.MaxValue.ToString();
                    else
                        return licenseNode.Name + " needs subscription";
                }
            }

            var node = value as ITreeNode;
            if (node != null)
            {
                if (!node.IsRegistered)
                {
                    // The stock-club checks run in the order category type, category, market, and
                    // the first match returns the email prompt for an unregistered node.
                    var categoryType = value as ViewCategoryType;
                    if(categoryType != null)
                    {
                        if(categoryType.IsStockClubCategoryType)
                            return "Require Email to Subscribe";
                    }
                    var category = value as ViewCategory;
                    if (category != null)
                    {
                        if (category.IsStockClubCategory)
                            return "Require Email to Subscribe";
                    }
                    var market = value as ViewMarket;
                    if (market != null)
                    {
                        if (market.IsStockClub)
                            return "Require Email to Subscribe";
                    }

                    if (DebugHelper.IsDebug)
                        return node.Name + " needs subscription\nLicense type = by Category\nExpiration = " + DateTime.MaxValue.ToString();
                    else
                        return node.Name + " needs subscription";
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Dims unregistered nodes to half opacity only outside debug; registered nodes, values that
    /// aren't nodes, and every node in debug stay at 1.0.
    /// </summary>
    public class LicenseToOpacityConverter : IValueConverter
    {
        public LicenseToOpacityConverter() { }
        public static readonly LicenseToOpacityConverter Default = new LicenseToOpacityConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var node = value as ITreeNode;
            if (node != null)
            {
                if (!node.IsRegistered)
                {
                    if (!DebugHelper.IsDebug)
                        return 0.5d;
                }
            }
            return 1.0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// True only for an unregistered node that is a stock-club category type, category or market;
    /// it uses the tooltip converter's three checks but not its IsRegisteredByItself branch.
    /// </summary>
    public class LicenseToSubcriptionConverter : IValueConverter
    {
        public static readonly LicenseToSubcriptionConverter Default = new LicenseToSubcriptionConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var node = value as ITreeNode;
            if (node != null)
            {
                if (!node.IsRegistered)
                {
                    var categoryType = value as ViewCategoryType;
                    if (categoryType != null)
                    {
                        if (categoryType.IsStockClubCategoryType)
                            return true;
                    }
                    var category = value as ViewCategory;
                    if (category != null)
                    {
                        if (category.IsStockClubCategory)
                            return true;
                    }
                    var market = value as ViewMarket;
                    if (market != null)
                    {
                        if (market.IsStockClub)
                            return true;
                    }
                }
            }
            return false;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
