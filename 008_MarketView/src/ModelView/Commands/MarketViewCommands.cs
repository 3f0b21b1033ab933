/*
 * Builds a fixed set of shared commands once, in the static constructor, and exposes them as
 * public static fields. Most are ViewCommand instances made either from UiStrings entries or from
 * inline literal text; PropertiesCommand and WebSearchCommand are plain RoutedUICommand instances.
 * InitializeCommands is meant to run afterwards and ties the visibility of the two IntelliScan add
 * commands to a feature flag, reading that flag only at the moment it is called.
 */
using System.Collections.Generic;
using System.Windows.Input;
using MarketView;
using Utility.Logging;

namespace ModelView.Commands
{
    /// <summary>
    /// Being static, the class cannot be instantiated; the first access to any of its members runs
    /// the static constructor, which fills every field below before that access completes.
    /// </summary>
    public static class MarketViewCommands
    {
        /// <summary>
        /// Readonly, so these two can be assigned only in the static constructor;
        /// InitializeCommands changes a property on AddToIntelliScan but never replaces the
        /// instance.
        /// </summary>
        public static readonly ViewCommand AddToIntelliScan;
        public static readonly ViewCommand AddToIntelliScanDirect;

        /// <summary>
        /// Unlike the readonly fields, this one and the other non-readonly command fields can be
        /// reassigned by any code that can see the class, so the instance built in the static
        /// constructor is not guaranteed to be the one still stored here.
        /// </summary>
        public static ViewCommand AddToPortfolio;
        public static ViewCommand MovePortfolioItemToTop;
        public static ViewCommand MovePortfolioItemToBottom;
        public static ViewCommand RolloverPortfolioMarket;
        public static ViewCommand RolloverAllPortfolioMarket;
        public static ViewCommand OpenPortfolioCorrelation;

        public static ViewCommand CloseAllRelated;
        public static ViewCommand CloseOpenView;

        public static ViewCommand OpenDefault;
        public static ViewCommand OpenAll;
        public static ViewCommand OpenChart;
        public static ViewCommand OpenGrid;

        /// <summary>
        /// OfflineOptions draws its strings from UiStrings, while the three commands after it pass
        /// literal text in every string slot.
        /// </summary>
        public static ViewCommand OfflineOptions;
        public static ViewCommand ExportFxData;
        public static ViewCommand CancelDownload;
        public static ViewCommand MakePortfolioAvailableOffline;

        /// <summary>
        /// All six commands in this group are built from inline literals, with empty strings rather
        /// than null in the third and fourth slots.
        /// </summary>
        public static ViewCommand UploadPortfolioToTODS;
        public static ViewCommand ListOfMobileIntelliscansInTODS;
        public static ViewCommand UploadIntelliscanToTODS;
        public static ViewCommand UploadIASToTODS;
        public static ViewCommand UploadIASForSubscription;
        public static ViewCommand ListOfMobilePortfolioInTODS;


        /// <summary>
        /// A plain RoutedUICommand rather than a ViewCommand, so it is built from only text, name
        /// and owner type.
        /// </summary>
        public static RoutedUICommand PropertiesCommand;

        #region Added for standard commands handling

        /// <summary>
        /// Mutable like most fields above; AddToCorrelation at the end of this region is the one
        /// readonly field in it.
        /// </summary>
        public static ViewCommand RemoveFromPortfolio;
        public static ViewCommand RemoveCategoryFromPortfolio;
        public static ViewCommand RemoveCategoryFromOpenViews;
        public static ViewCommand CloseAllOpenViews;
        public static ViewCommand AddAllToPortfolio;
        public static ViewCommand AddAllToIntelliScan;
        public static ViewCommand OpenAllCharts;
        public static ViewCommand OpenAllGrids;
        /// <summary>
        /// Readonly, so like AddToIntelliScan it can only be assigned in the static constructor.
        /// </summary>
        public static readonly ViewCommand AddToCorrelation;

        #endregion Added for standard commands handling

        /// <summary>
        /// Readonly and, like PropertiesCommand, a RoutedUICommand rather than a ViewCommand.
        /// </summary>
        public static readonly RoutedUICommand WebSearchCommand;

        /// <summary>
        /// Runs once per application domain before the first use of any member. If any constructor
        /// call here throws, the runtime raises a TypeInitializationException and every later
        /// access to the class throws again, so one failing argument makes all of these commands
        /// unreachable.
        /// </summary>
        static MarketViewCommands()
        {
            // The UiStrings entries are passed in Name, Text, null, null, Tooltip, Description
            // order with typeof(ViewCommands) last; the other UiStrings-based ViewCommand calls
            // below keep this same slot order.
            AddToIntelliScan = new ViewCommand(UiStrings.AddToIntelliScanCommandName,
                UiStrings.AddToIntelliScanCommandText, null, null,
                UiStrings.AddToIntelliScanCommandTooltip, UiStrings.AddToIntelliScanCommandDescription,
                typeof (ViewCommands));

            // Uses the Text entry in all four string slots, including the first, where the other
            // UiStrings-based commands pass a Name entry.
            AddToIntelliScanDirect = new ViewCommand(UiStrings.AddToIntelliScanDirectCommandText,
                UiStrings.AddToIntelliScanDirectCommandText,
                null, null,
                UiStrings.AddToIntelliScanDirectCommandText, UiStrings.AddToIntelliScanDirectCommandText,
                typeof (ViewCommands));

            AddToPortfolio = new ViewCommand(UiStrings.AddToPortfolioCommandName,
                UiStrings.AddToPortfolioCommandText, null, null,
                UiStrings.AddToPortfolioCommandTooltip, UiStrings.AddToPortfolioCommandDescription,
                typeof (ViewCommands));

            MovePortfolioItemToTop = new ViewCommand(UiStrings.MovePortfolioItemToTopCommandName,
                UiStrings.MovePortfolioItemToTopCommandText, null, null,
                UiStrings.MovePortfolioItemToTopCommandTooltip,
                UiStrings.MovePortfolioItemToTopCommandDescription, typeof (ViewCommands));

            MovePortfolioItemToBottom = new ViewCommand(UiStrings.MovePortfolioItemToBottomCommandName,
                UiStrings.MovePortfolioItemToBottomCommandText, null, null,
                UiStrings.MovePortfolioItemToBottomCommandTooltip,
                UiStrings.MovePortfolioItemToBottomCommandDescription, typeof (ViewCommands));

            // RolloverPortfolioMarket and RolloverAllPortfolioMarket differ only in their first
            // string; the other four string arguments are identical literals.
            RolloverPortfolioMarket = new ViewCommand("Update Future Value Date", "Updates the 'Future Value Date' for the Intelliscans", "", "",
                "Updates the 'Future Value Date' for the Intelliscans", "Updates the 'Future Value Date' for the Intelliscans", typeof (ViewCommands));
            RolloverAllPortfolioMarket = new ViewCommand("Update Future Value Date For All", "Updates the 'Future Value Date' for the Intelliscans",
                "", "", "Updates the 'Future Value Date' for the Intelliscans", "Updates the 'Future Value Date' for the Intelliscans",
                typeof (ViewCommands));

            // Takes empty strings in the third and fourth slots, where the UiStrings-based
            // commands pass null.
            OpenPortfolioCorrelation = new ViewCommand("Open Correlation Portfolio", "Updates the 'Correlation' for the items in Portfolio", "", "",
                "Updates the 'Correlation' for the items in Portfolio", "Updates the 'Correlation' for the items in Portfolio", typeof (ViewCommands));

            CloseAllRelated = new ViewCommand(UiStrings.CloseAllCommandName, UiStrings.CloseAllRelatedCommandText,
                null, null, UiStrings.CloseAllRelatedCommandTooltip,
                UiStrings.CloseAllRelatedCommandDescription, typeof (ViewCommands));

            CloseOpenView = new ViewCommand(UiStrings.CloseOpenViewCommandName, UiStrings.CloseOpenViewCommandText, null, null,
                UiStrings.CloseOpenViewCommandTooltip, UiStrings.CloseOpenViewCommandDescription, typeof (ViewCommands));

            // Repeats one literal in all four string slots, unlike the three Open commands after
            // it, which take UiStrings entries.
            OpenDefault = new ViewCommand("Open Default", "Open Default", null, null,
                "Open Default", "Open Default", typeof (ViewCommands));
            OpenAll = new ViewCommand(UiStrings.OpenAllCommandName, UiStrings.OpenAllCommandText, null, null,
                UiStrings.OpenAllCommandTooltip, UiStrings.OpenAllCommandDescription, typeof (ViewCommands));
            OpenChart = new ViewCommand(UiStrings.OpenChartCommandName, UiStrings.OpenChartCommandText, null, null,
                UiStrings.OpenChartCommandTooltip, UiStrings.OpenChartCommandDescription, typeof (ViewCommands));
            OpenGrid = new ViewCommand(UiStrings.OpenGridCommandName, UiStrings.OpenGridCommandText, null, null,
                UiStrings.OpenGridCommandTooltip, UiStrings.OpenGridCommandDescription, typeof (ViewCommands));

            OfflineOptions = new ViewCommand(UiStrings.OfflineOptionsCommandName, UiStrings.OfflineOptionsCommandText, null, null,
                UiStrings.OfflineOptionsCommandTooltip, UiStrings.OfflineOptionsCommandDescription, typeof (ViewCommands));

            ExportFxData = new ViewCommand("Export FX Data", "Export FX Data", null, null,
                "Export FX Data", "Export FX Data",
                typeof (ViewCommands));

            // The same sentence fills the second, fifth and sixth slots; only the first string is
            // a short label.
            CancelDownload = new ViewCommand("Cancel Data Download", "Cancel the downloading of fx data for the intelliscans in your portfolio.", "", "",
                "Cancel the downloading of fx data for the intelliscans in your portfolio.",
                "Cancel the downloading of fx data for the intelliscans in your portfolio.",
                typeof (ViewCommands));

            MakePortfolioAvailableOffline = new ViewCommand("Download Fx Data Now", "Download the fx for the intelliscans in your portfolio in the background, if you are working offline these intelliscans should be available and functioning.", "", "",
                "Download the fx for the intelliscans in your portfolio in the background, if you are working offline these intelliscans should be available and functioning.",
                "Download the fx for the intelliscans in your portfolio in the background, if you are working offline these intelliscans should be available and functioning.",
                typeof (ViewCommands));

            UploadPortfolioToTODS = new ViewCommand("Make Current Portfolio Available Offline", "Upload the current portfolio to your mobile desk top service", "", "",
                "Upload the current portfolio to your mobile desk top service",
                "Upload the current portfolio to your mobile desk top service",
                typeof (ViewCommands));

            ListOfMobileIntelliscansInTODS = new ViewCommand("Intelliscans Available Offline", "List all the intelliscans that were previously uploaded to your remote mobile desk top service", "", "", 
                "List all the intelliscans that were previously uploaded to your remote mobile desk top service",
                "List all the intelliscans that were previously uploaded to your remote mobile desk top service",
                typeof (ViewCommands));

            UploadIntelliscanToTODS = new ViewCommand("Make Current Intelliscan Available Offline", "Upload the current portfolio to your mobile desk top service", "", "",
                "Upload the current portfolio to your mobile desk top service",
                "Upload the current portfolio to your mobile desk top service",
                typeof (ViewCommands));

            UploadIASToTODS = new ViewCommand("Make Current IAS Available Offline", "Upload the current IAS to your remote mobile desk top service", "", "",
                "Upload the current IAS to your remote mobile desk top service",
                "Upload the current IAS to your remote mobile desk top service",
                typeof (ViewCommands));

            UploadIASForSubscription = new ViewCommand("Make Current IAS Available Offline For Subscription", "Upload the current IAS to your remote mobile desk top service, include it in any subscriptions", "", "",
                "Upload the current IAS to your remote mobile desk top service, include it in any subscriptions",
                "Upload the current IAS to your remote mobile desk top service, include it in any subscriptions",
                typeof (ViewCommands));

            ListOfMobilePortfolioInTODS = new ViewCommand("Portfolios Available Offline", "List all the portfolios that were previously uploaded to your remote mobile desk top service", "", "", 
                "List all the portfolios that were previously uploaded to your remote mobile desk top service",
                "List all the portfolios that were previously uploaded to your remote mobile desk top service",
                typeof (ViewCommands));


            // RoutedUICommand's constructor takes display text first and name second, which is the
            // order of the two UiStrings entries passed here.
            PropertiesCommand = new RoutedUICommand(UiStrings.MarketPropertiesCommandText, UiStrings.MarketPropertiesCommandName,
                typeof (ViewCommands));

            #region Added for standard commands handling

            RemoveFromPortfolio = new ViewCommand(UiStrings.RemoveFromPortfolioCommandName,
                UiStrings.RemoveFromPortfolioCommandText, null, null,
                UiStrings.RemoveFromPortfolioCommandTooltip,
                UiStrings.RemoveFromPortfolioCommandDescription, typeof (ViewCommands));

            RemoveCategoryFromPortfolio = new ViewCommand(UiStrings.RemoveCategoryFromPortfolioCommandName,
                UiStrings.RemoveCategoryFromPortfolioCommandText, null, null,
                UiStrings.RemoveCategoryFromPortfolioCommandTooltip,
                UiStrings.RemoveCategoryFromPortfolioCommandDescription, typeof(ViewCommands));

            RemoveCategoryFromOpenViews = new ViewCommand(UiStrings.RemoveCategoryFromOpenViewsCommandName,
                UiStrings.RemoveCategoryFromOpenViewsCommandText, null, null,
                UiStrings.RemoveCategoryFromOpenViewsCommandTooltip,
                UiStrings.RemoveCategoryFromOpenViewsCommandDescription, typeof (ViewCommands));

            CloseAllOpenViews = new ViewCommand(UiStrings.CloseAllOpenViewsCommandName,
                UiStrings.CloseAllOpenViewsCommandText, null, null,
                UiStrings.CloseAllOpenViewsCommandTooltip, UiStrings.CloseAllOpenViewsCommandDescription,
                typeof (ViewCommands));

            AddAllToPortfolio = new ViewCommand(UiStrings.AddAllToPortfolioCommandName,
                UiStrings.AddAllToPortfolioCommandText, null, null,
                UiStrings.AddAllToPortfolioCommandTooltip, UiStrings.AddAllToPortfolioCommandDescription,
                typeof (ViewCommands));

            AddAllToIntelliScan = new ViewCommand(UiStrings.AddAllToIntelliScanCommandName,
                UiStrings.AddAllToIntelliScanCommandText, null, null,
                UiStrings.AddAllToIntelliScanCommandTooltip, UiStrings.AddAllToIntelliScanCommandDescription,
                typeof(ViewCommands));

            OpenAllCharts = new ViewCommand(UiStrings.OpenAllChartsCommandName,
                UiStrings.OpenAllChartsCommandText, null, null,
                UiStrings.OpenAllChartsCommandTooltip, UiStrings.OpenAllChartsCommandDescription,
                typeof (ViewCommands));

            OpenAllGrids = new ViewCommand(UiStrings.OpenAllGridsCommandName, UiStrings.OpenAllGridsCommandText, null, null,
                UiStrings.OpenAllGridsCommandTooltip, UiStrings.OpenAllGridsCommandDescription, typeof (ViewCommands));

            // Built from one literal in all four string slots, the same literal
            // OpenPortfolioCorrelation passes as its first argument, so the two commands share
            // that first string.
            AddToCorrelation = new ViewCommand("Open Correlation Portfolio", "Open Correlation Portfolio", null, null, "Open Correlation Portfolio", "Open Correlation Portfolio", typeof (ViewCommands));
            #endregion Added for standard commands handling

            // Text and name are the same literal here, and the owner type is the same
            // typeof(ViewCommands) the other commands pass.
            WebSearchCommand = new RoutedUICommand("Web Search", "Web Search", typeof(ViewCommands));
        }

        /// <summary>
        /// Copies the current feature flag onto two commands; a later change to
        /// IntelliScanViewModel2.IsFeatureEnabled is not reflected until this method is called
        /// again.
        /// </summary>
        public static void InitializeCommands()
        {
            // Logs on every call, before the flag is read.
            Log.Info("Called");

            // Read once into a local, so both commands get the same value even if the flag were to
            // change between the two assignments below.
            var isEnabled = IntelliScanViewModel2.IsFeatureEnabled;

            // AddAllToIntelliScan is not readonly, so it must still hold a ViewCommand here; a
            // null would throw before AddToIntelliScan is updated. AddToIntelliScanDirect is left
            // with whatever Visible value it already had.
            AddAllToIntelliScan.Visible = isEnabled;
            AddToIntelliScan.Visible = isEnabled;
        }
    }
}
