using System.Linq;
namespace MarketView
{
    internal sealed partial class UiStrings
    {
        internal static string IntelliScanMoveToPreviousTabGroupCommandDescription
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(40411), resourceCulture);
            }
        }
        internal static string IntelliScanMoveToPreviousTabGroupCommandGestures
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(40514), resourceCulture);
            }
        }
        internal static string IntelliScanMoveToPreviousTabGroupCommandGesturesDisplayText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(40611), resourceCulture);
            }
        }
        internal static string IntelliScanMoveToPreviousTabGroupCommandName
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(40730), resourceCulture);
            }
        }
        internal static string IntelliScanMoveToPreviousTabGroupCommandText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(40819), resourceCulture);
            }
        }
        internal static string IntelliScanMoveToPreviousTabGroupCommandTooltip
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(40908), resourceCulture);
            }
        }
        internal static string IntelliScanNameErrorFormat
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(41003), resourceCulture);
            }
        }
        internal static string IntelliScanNewHorizontalTabGroupCommandDescription
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(41056), resourceCulture);
            }
        }
        internal static string IntelliScanNewHorizontalTabGroupCommandGestures
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(41157), resourceCulture);
            }
        }
        internal static string IntelliScanNewHorizontalTabGroupCommandGesturesDisplayText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(41252), resourceCulture);
            }
        }
        internal static string IntelliScanNewHorizontalTabGroupCommandName
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(41369), resourceCulture);
            }
        }
        internal static string IntelliScanNewHorizontalTabGroupCommandText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(41456), resourceCulture);
            }
        }
        internal static string IntelliScanNewHorizontalTabGroupCommandTooltip
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(41543), resourceCulture);
            }
        }
        internal static string IntelliScanNewVerticalTabGroupCommandDescription
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(41636), resourceCulture);
            }
        }
        internal static string IntelliScanNewVerticalTabGroupCommandGestures
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(41733), resourceCulture);
            }
        }
        internal static string IntelliScanNewVerticalTabGroupCommandGesturesDisplayText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(41824), resourceCulture);
            }
        }
        internal static string IntelliScanNewVerticalTabGroupCommandName
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(41937), resourceCulture);
            }
        }
        internal static string IntelliScanNewVerticalTabGroupCommandText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(42020), resourceCulture);
            }
        }
        internal static string IntelliScanNewVerticalTabGroupCommandTooltip
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(42103), resourceCulture);
            }
        }
        internal static string IntelliScanRecentFileMask
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(42192), resourceCulture);
            }
        }
        internal static string IntelliScansFolder
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(42243), resourceCulture);
            }
        }
        internal static string InvalidFilterString
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(42280), resourceCulture);
            }
        }
        internal static string InvalidMarketUrl
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(42319), resourceCulture);
            }
        }
        internal static string InvalidProductKey
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(42352), resourceCulture);
            }
        }
        internal static string InvalidProviderConfiguration
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(42387), resourceCulture);
            }
        }
        internal static string KeyboardChangeToDayBarsCommandDescription
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(42444), resourceCulture);
            }
        }
        internal static string KeyboardChangeToDayBarsCommandGestures
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(42527), resourceCulture);
            }
        }
        internal static string KeyboardChangeToDayBarsCommandGesturesDisplayText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(42604), resourceCulture);
            }
        }
        internal static string KeyboardChangeToDayBarsCommandName
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(42703), resourceCulture);
            }
        }
        internal static string KeyboardChangeToDayBarsCommandText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(42772), resourceCulture);
            }
        }
        internal static string KeyboardChangeToDayBarsCommandTooltip
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(42841), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonthlyBarsCommandDescription
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(42916), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonthlyBarsCommandGestures
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(43007), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonthlyBarsCommandGesturesDisplayText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(43092), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonthlyBarsCommandName
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(43199), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonthlyBarsCommandText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(43276), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonthlyBarsCommandTooltip
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(43353), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_1CommandDescription
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(43436), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_1CommandGestures
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(43521), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_1CommandGesturesDisplayText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(43600), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_1CommandName
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(43701), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_1CommandText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(43772), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_1CommandTooltip
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(43843), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_2CommandDescription
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(43920), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_2CommandGestures
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(44005), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_2CommandGesturesDisplayText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(44084), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_2CommandName
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(44185), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_2CommandText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(44256), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_2CommandTooltip
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(44327), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_3CommandDescription
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(44404), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_3CommandGestures
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(44489), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_3CommandGesturesDisplayText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(44568), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_3CommandName
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(44669), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_3CommandText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(44740), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_3CommandTooltip
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(44811), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_4CommandDescription
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(44888), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_4CommandGestures
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(44973), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_4CommandGesturesDisplayText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(45052), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_4CommandName
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(45153), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_4CommandText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(45224), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_4CommandTooltip
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(45295), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_5CommandDescription
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(45372), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_5CommandGestures
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(45457), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_5CommandGesturesDisplayText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(45536), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_5CommandName
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(45637), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_5CommandText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(45708), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_5CommandTooltip
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(45779), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_6CommandDescription
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(45856), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_6CommandGestures
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(45941), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_6CommandGesturesDisplayText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(46020), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_6CommandName
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(46121), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_6CommandText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(46192), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_6CommandTooltip
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(46263), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_7CommandDescription
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(46340), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_7CommandGestures
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(46425), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_7CommandGesturesDisplayText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(46504), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_7CommandName
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(46605), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_7CommandText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(46676), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_7CommandTooltip
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(46747), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_8CommandDescription
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(46824), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_8CommandGestures
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(46909), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_8CommandGesturesDisplayText
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(46988), resourceCulture);
            }
        }
        internal static string KeyboardChangeToMonths_8CommandName
        {
            get
            {
                return ResourceManager.GetString(ResourceStrings.Lookup(47089), resourceCulture);
            }
        }
    }
}
