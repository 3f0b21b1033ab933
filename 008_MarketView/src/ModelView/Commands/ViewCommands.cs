/*
 * Builds the application's shared set of view commands as static read-only ViewCommand objects.
 * Each one is made from a name, display text, two gesture slots, a tooltip, a description and the
 * owner type typeof(ViewCommands). The field initializers run once, when the type is first
 * initialized. Every UiStrings value is read at that moment, and the resulting objects are shared
 * by all code that refers to these fields. Most entries pass null for both gesture slots; the
 * entries marked as keyboard shortcuts, HelpAbout and MainPrint pass strings there. After creation
 * the only change made here is in InitializeCommands, which logs a start message and ties the
 * Visible flag of nine IntelliScan-related commands to one feature switch.
 */
using MarketView;
using Utility.Logging;

namespace ModelView.Commands
{
    /// <summary>
    /// Static holder with no instance state. The fields cannot be reassigned once initialized, but
    /// the ViewCommand objects they reference stay mutable, as the Visible assignments in
    /// InitializeCommands show. Static field initializers run in textual order, so an initializer
    /// that read a field declared further down would see null. None of the shown initializers refer
    /// to each other, so their order does not matter today.
    /// </summary>
    public static class ViewCommands
    {
        /// <summary>
        /// The UiStrings member names give the argument order: command name, display text, gesture,
        /// gesture display text, tooltip, description, owner type. This entry passes null for both
        /// gesture slots, like most commands without a keyboard shortcut. It is one of the nine
        /// commands whose Visible flag InitializeCommands sets from
        /// IntelliScanViewModel2.IsFeatureEnabled.
        /// </summary>
        public static readonly ViewCommand AddAllToIntelliScan = new ViewCommand(
                                UiStrings.AddAllToIntelliScanCommandName,
                                UiStrings.AddAllToIntelliScanCommandText,
                                null, null,
                                UiStrings.AddAllToIntelliScanCommandTooltip,
                                UiStrings.AddAllToIntelliScanCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Portfolio counterpart of AddAllToIntelliScan, built the same way with null gesture
        /// slots. InitializeCommands does not touch its visibility, so it is not affected by the
        /// IntelliScan feature switch.
        /// </summary>
        public static readonly ViewCommand AddAllToPortfolio = new ViewCommand(
                                UiStrings.AddAllToPortfolioCommandName,
                                UiStrings.AddAllToPortfolioCommandText,
                                null, null,
                                UiStrings.AddAllToPortfolioCommandTooltip,
                                UiStrings.AddAllToPortfolioCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Hidden together with the other IntelliScan entry points when the feature flag is false.
        /// Its four strings are reused unchanged by AddNewIntelliScanTab just below.
        /// </summary>
        public static readonly ViewCommand AddNewIntelliScan = new ViewCommand(
                                UiStrings.AddNewIntelliScanCommandName,
                                UiStrings.AddNewIntelliScanCommandText,
                                null, null,
                                UiStrings.AddNewIntelliScanCommandTooltip,
                                UiStrings.AddNewIntelliScanCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Passes exactly the same name, text, tooltip and description as AddNewIntelliScan, but
        /// `new` makes it a separate object. Code that must tell the two apart has to compare the
        /// fields, not the strings. InitializeCommands sets Visible on AddNewIntelliScan but not on
        /// this one, so the feature switch leaves this instance's visibility as it was created.
        /// </summary>
        public static readonly ViewCommand AddNewIntelliScanTab = new ViewCommand(
                                UiStrings.AddNewIntelliScanCommandName,
                                UiStrings.AddNewIntelliScanCommandText,
                                null, null,
                                UiStrings.AddNewIntelliScanCommandTooltip,
                                UiStrings.AddNewIntelliScanCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Included in the InitializeCommands visibility list, so it is hidden whenever
        /// IntelliScanViewModel2.IsFeatureEnabled is false when that method runs.
        /// </summary>
        public static readonly ViewCommand AddSymbolsFromTabsToIntelliScan = new ViewCommand(
                                UiStrings.AddSymbolsFromTabsToIntelliScanCommandName,
                                UiStrings.AddSymbolsFromTabsToIntelliScanCommandText,
                                null, null,
                                UiStrings.AddSymbolsFromTabsToIntelliScanCommandTooltip,
                                UiStrings.AddSymbolsFromTabsToIntelliScanCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// The name argument is a string literal instead of a UiStrings member. One UiStrings
        /// value, RolloverIntelliscanMarketCommand, fills the text, tooltip and description, so
        /// editing that resource changes all three at once. Despite the IntelliScan wording,
        /// InitializeCommands does not set this command's visibility.
        /// </summary>
        public static readonly ViewCommand RolloverIntelliscanMarket = new ViewCommand(
                                "RolloverIntelliscanMarket",
                                UiStrings.RolloverIntelliscanMarketCommand,
                                null, null,
                                UiStrings.RolloverIntelliscanMarketCommand,
                                UiStrings.RolloverIntelliscanMarketCommand,
                                typeof(ViewCommands));

        /// <summary>
        /// Portfolio counterpart of AddSymbolsFromTabsToIntelliScan, with the same argument
        /// pattern. Nothing in this file changes its visibility after creation.
        /// </summary>
        public static readonly ViewCommand AddSymbolsFromTabsToPortfolio = new ViewCommand(
                                UiStrings.AddSymbolsFromTabsToPortfolioCommandName,
                                UiStrings.AddSymbolsFromTabsToPortfolioCommandText,
                                null, null,
                                UiStrings.AddSymbolsFromTabsToPortfolioCommandTooltip,
                                UiStrings.AddSymbolsFromTabsToPortfolioCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Uses its own set of four UiStrings members with null gesture slots. Unlike the
        /// IntelliScan add commands, it is not part of the feature-flag visibility list.
        /// </summary>
        public static readonly ViewCommand AddSymbolsToPortfolio = new ViewCommand(
                                UiStrings.AddSymbolsToPortfolioCommandName,
                                UiStrings.AddSymbolsToPortfolioCommandText,
                                null, null,
                                UiStrings.AddSymbolsToPortfolioCommandTooltip,
                                UiStrings.AddSymbolsToPortfolioCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Single-target counterpart of AddAllToIntelliScan. It is listed in InitializeCommands, so
        /// its Visible flag follows the IntelliScan feature switch.
        /// </summary>
        public static readonly ViewCommand AddToIntelliScan = new ViewCommand(
                                UiStrings.AddToIntelliScanCommandName,
                                UiStrings.AddToIntelliScanCommandText,
                                null, null,
                                UiStrings.AddToIntelliScanCommandTooltip,
                                UiStrings.AddToIntelliScanCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Portfolio counterpart of AddToIntelliScan. Its visibility is left alone by
        /// InitializeCommands, so portfolio commands stay available whatever the IntelliScan flag
        /// says.
        /// </summary>
        public static readonly ViewCommand AddToPortfolio = new ViewCommand(
                                UiStrings.AddToPortfolioCommandName,
                                UiStrings.AddToPortfolioCommandText,
                                null, null,
                                UiStrings.AddToPortfolioCommandTooltip,
                                UiStrings.AddToPortfolioCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Standard pattern of four distinct UiStrings members and null gesture slots. Nothing here
        /// changes this command after creation.
        /// </summary>
        public static readonly ViewCommand AllowChartInteractions = new ViewCommand(
                                UiStrings.AllowChartInteractionsCommandName,
                                UiStrings.AllowChartInteractionsCommandText,
                                null, null,
                                UiStrings.AllowChartInteractionsCommandTooltip,
                                UiStrings.AllowChartInteractionsCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Built from its own UiStrings name, text, tooltip and description, with no gesture
        /// strings, so no shortcut text is supplied for it here.
        /// </summary>
        public static readonly ViewCommand ApplyDurationRange = new ViewCommand(
                                UiStrings.ApplyDurationRangeCommandName,
                                UiStrings.ApplyDurationRangeCommandText,
                                null, null,
                                UiStrings.ApplyDurationRangeCommandTooltip,
                                UiStrings.ApplyDurationRangeCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Uses the ordinary pattern with null gesture slots. Whatever process it refers to is
        /// decided by the code bound to it, not by anything in this file.
        /// </summary>
        public static readonly ViewCommand CancelProcess = new ViewCommand(
                                UiStrings.CancelProcessCommandName,
                                UiStrings.CancelProcessCommandText,
                                null, null,
                                UiStrings.CancelProcessCommandTooltip,
                                UiStrings.CancelProcessCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Ordinary entry with four UiStrings values. InitializeCommands does not touch it, so its
        /// visibility is whatever the ViewCommand constructor leaves.
        /// </summary>
        public static readonly ViewCommand EnterProductKey = new ViewCommand(
                                UiStrings.EnterProductKeyCommandName,
                                UiStrings.EnterProductKeyCommandText,
                                null, null,
                                UiStrings.EnterProductKeyCommandTooltip,
                                UiStrings.EnterProductKeyCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Standard pattern; the display strings are read from UiStrings once, when the static
        /// fields are initialized.
        /// </summary>
        public static readonly ViewCommand ClearCache = new ViewCommand(
                                UiStrings.ClearCacheCommandName,
                                UiStrings.ClearCacheCommandText,
                                null, null,
                                UiStrings.ClearCacheCommandTooltip,
                                UiStrings.ClearCacheCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// All four string arguments come from the single member
        /// CheckCommandConnectionsCommandText. Its name therefore equals its display text, tooltip
        /// and description, and none of these strings reflect the field name WorkOffline. Changing
        /// that one resource renames the command and changes its text together.
        /// </summary>
        public static readonly ViewCommand WorkOffline = new ViewCommand(
                                UiStrings.CheckCommandConnectionsCommandText,
                                UiStrings.CheckCommandConnectionsCommandText,
                                null, null,
                                UiStrings.CheckCommandConnectionsCommandText,
                                UiStrings.CheckCommandConnectionsCommandText,
                                typeof(ViewCommands));

        /// <summary>
        /// Owns the CloseAllCommandName value that CloseAllRelated below also uses as its name.
        /// </summary>
        public static readonly ViewCommand CloseAll = new ViewCommand(
                                UiStrings.CloseAllCommandName,
                                UiStrings.CloseAllCommandText,
                                null, null,
                                UiStrings.CloseAllCommandTooltip,
                                UiStrings.CloseAllCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Passes CloseAllCommandName, the same name value as CloseAll, while its text, tooltip and
        /// description come from its own CloseAllRelated members. Code that needs to tell the two
        /// commands apart must compare the fields, because the name alone does not differ.
        /// </summary>
        public static readonly ViewCommand CloseAllRelated = new ViewCommand(
                                UiStrings.CloseAllCommandName,
                                UiStrings.CloseAllRelatedCommandText,
                                null, null,
                                UiStrings.CloseAllRelatedCommandTooltip,
                                UiStrings.CloseAllRelatedCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Carries IntelliScan in its name, but it is not in the InitializeCommands list. Turning
        /// the IntelliScan feature off therefore does not hide it here.
        /// </summary>
        public static readonly ViewCommand CloseIntelliScan = new ViewCommand(
                                UiStrings.CloseIntelliScanCommandName,
                                UiStrings.CloseIntelliScanCommandText,
                                null, null,
                                UiStrings.CloseIntelliScanCommandTooltip,
                                UiStrings.CloseIntelliScanCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Ordinary entry with four UiStrings values and null gesture slots.
        /// </summary>
        public static readonly ViewCommand CloseRegion = new ViewCommand(
                                UiStrings.CloseRegionCommandName,
                                UiStrings.CloseRegionCommandText,
                                null, null,
                                UiStrings.CloseRegionCommandTooltip,
                                UiStrings.CloseRegionCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Standard pattern; the plural name matches its UiStrings members, and the same file also
        /// holds the single-line LinkCustomLine and UnLinkCustomLine commands.
        /// </summary>
        public static readonly ViewCommand DeleteCustomLines = new ViewCommand(
                                UiStrings.DeleteCustomLinesCommandName,
                                UiStrings.DeleteCustomLinesCommandText,
                                null, null,
                                UiStrings.DeleteCustomLinesCommandTooltip,
                                UiStrings.DeleteCustomLinesCommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToDayBars = new ViewCommand(
                                UiStrings.KeyboardChangeToDayBarsCommandName,
                                UiStrings.KeyboardChangeToDayBarsCommandText,
                                UiStrings.KeyboardChangeToDayBarsCommandGestures,
                                UiStrings.KeyboardChangeToDayBarsCommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToDayBarsCommandTooltip,
                                UiStrings.KeyboardChangeToDayBarsCommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToWeeklyBars = new ViewCommand(
                                UiStrings.KeyboardChangeToWeeklyBarsCommandName,
                                UiStrings.KeyboardChangeToWeeklyBarsCommandText,
                                UiStrings.KeyboardChangeToWeeklyBarsCommandGestures,
                                UiStrings.KeyboardChangeToWeeklyBarsCommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToWeeklyBarsCommandTooltip,
                                UiStrings.KeyboardChangeToWeeklyBarsCommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToMonthlyBars = new ViewCommand(
                                UiStrings.KeyboardChangeToMonthlyBarsCommandName,
                                UiStrings.KeyboardChangeToMonthlyBarsCommandText,
                                UiStrings.KeyboardChangeToMonthlyBarsCommandGestures,
                                UiStrings.KeyboardChangeToMonthlyBarsCommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToMonthlyBarsCommandTooltip,
                                UiStrings.KeyboardChangeToMonthlyBarsCommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToMonths_1 = new ViewCommand(
                                UiStrings.KeyboardChangeToMonths_1CommandName,
                                UiStrings.KeyboardChangeToMonths_1CommandText,
                                UiStrings.KeyboardChangeToMonths_1CommandGestures,
                                UiStrings.KeyboardChangeToMonths_1CommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToMonths_1CommandTooltip,
                                UiStrings.KeyboardChangeToMonths_1CommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToMonths_2 = new ViewCommand(
                                UiStrings.KeyboardChangeToMonths_2CommandName,
                                UiStrings.KeyboardChangeToMonths_2CommandText,
                                UiStrings.KeyboardChangeToMonths_2CommandGestures,
                                UiStrings.KeyboardChangeToMonths_2CommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToMonths_2CommandTooltip,
                                UiStrings.KeyboardChangeToMonths_2CommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToMonths_3 = new ViewCommand(
                                UiStrings.KeyboardChangeToMonths_3CommandName,
                                UiStrings.KeyboardChangeToMonths_3CommandText,
                                UiStrings.KeyboardChangeToMonths_3CommandGestures,
                                UiStrings.KeyboardChangeToMonths_3CommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToMonths_3CommandTooltip,
                                UiStrings.KeyboardChangeToMonths_3CommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToMonths_4 = new ViewCommand(
                                UiStrings.KeyboardChangeToMonths_4CommandName,
                                UiStrings.KeyboardChangeToMonths_4CommandText,
                                UiStrings.KeyboardChangeToMonths_4CommandGestures,
                                UiStrings.KeyboardChangeToMonths_4CommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToMonths_4CommandTooltip,
                                UiStrings.KeyboardChangeToMonths_4CommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToMonths_5 = new ViewCommand(
                                UiStrings.KeyboardChangeToMonths_5CommandName,
                                UiStrings.KeyboardChangeToMonths_5CommandText,
                                UiStrings.KeyboardChangeToMonths_5CommandGestures,
                                UiStrings.KeyboardChangeToMonths_5CommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToMonths_5CommandTooltip,
                                UiStrings.KeyboardChangeToMonths_5CommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToMonths_6 = new ViewCommand(
                                UiStrings.KeyboardChangeToMonths_6CommandName,
                                UiStrings.KeyboardChangeToMonths_6CommandText,
                                UiStrings.KeyboardChangeToMonths_6CommandGestures,
                                UiStrings.KeyboardChangeToMonths_6CommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToMonths_6CommandTooltip,
                                UiStrings.KeyboardChangeToMonths_6CommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToMonths_7 = new ViewCommand(
                                UiStrings.KeyboardChangeToMonths_7CommandName,
                                UiStrings.KeyboardChangeToMonths_7CommandText,
                                UiStrings.KeyboardChangeToMonths_7CommandGestures,
                                UiStrings.KeyboardChangeToMonths_7CommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToMonths_7CommandTooltip,
                                UiStrings.KeyboardChangeToMonths_7CommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToMonths_8 = new ViewCommand(
                                UiStrings.KeyboardChangeToMonths_8CommandName,
                                UiStrings.KeyboardChangeToMonths_8CommandText,
                                UiStrings.KeyboardChangeToMonths_8CommandGestures,
                                UiStrings.KeyboardChangeToMonths_8CommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToMonths_8CommandTooltip,
                                UiStrings.KeyboardChangeToMonths_8CommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToMonths_9 = new ViewCommand(
                                UiStrings.KeyboardChangeToMonths_9CommandName,
                                UiStrings.KeyboardChangeToMonths_9CommandText,
                                UiStrings.KeyboardChangeToMonths_9CommandGestures,
                                UiStrings.KeyboardChangeToMonths_9CommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToMonths_9CommandTooltip,
                                UiStrings.KeyboardChangeToMonths_9CommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToYears_1 = new ViewCommand(
                                UiStrings.KeyboardChangeToYears_1CommandName,
                                UiStrings.KeyboardChangeToYears_1CommandText,
                                UiStrings.KeyboardChangeToYears_1CommandGestures,
                                UiStrings.KeyboardChangeToYears_1CommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToYears_1CommandTooltip,
                                UiStrings.KeyboardChangeToYears_1CommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToYears_2 = new ViewCommand(
                                UiStrings.KeyboardChangeToYears_2CommandName,
                                UiStrings.KeyboardChangeToYears_2CommandText,
                                UiStrings.KeyboardChangeToYears_2CommandGestures,
                                UiStrings.KeyboardChangeToYears_2CommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToYears_2CommandTooltip,
                                UiStrings.KeyboardChangeToYears_2CommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToYears_3 = new ViewCommand(
                                UiStrings.KeyboardChangeToYears_3CommandName,
                                UiStrings.KeyboardChangeToYears_3CommandText,
                                UiStrings.KeyboardChangeToYears_3CommandGestures,
                                UiStrings.KeyboardChangeToYears_3CommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToYears_3CommandTooltip,
                                UiStrings.KeyboardChangeToYears_3CommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToYears_4 = new ViewCommand(
                                UiStrings.KeyboardChangeToYears_4CommandName,
                                UiStrings.KeyboardChangeToYears_4CommandText,
                                UiStrings.KeyboardChangeToYears_4CommandGestures,
                                UiStrings.KeyboardChangeToYears_4CommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToYears_4CommandTooltip,
                                UiStrings.KeyboardChangeToYears_4CommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand KeyboardChangeToYears_5 = new ViewCommand(
                                UiStrings.KeyboardChangeToYears_5CommandName,
                                UiStrings.KeyboardChangeToYears_5CommandText,
                                UiStrings.KeyboardChangeToYears_5CommandGestures,
                                UiStrings.KeyboardChangeToYears_5CommandGesturesDisplayText,
                                UiStrings.KeyboardChangeToYears_5CommandTooltip,
                                UiStrings.KeyboardChangeToYears_5CommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Ordinary entry with four UiStrings values. It has no gesture strings, unlike the
        /// keyboard-shortcut block just above it.
        /// </summary>
        public static readonly ViewCommand DisplayDataServiceAccount = new ViewCommand(
                                UiStrings.DisplayDataServiceAccountCommandName,
                                UiStrings.DisplayDataServiceAccountCommandText,
                                null, null,
                                UiStrings.DisplayDataServiceAccountCommandTooltip,
                                UiStrings.DisplayDataServiceAccountCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Standard pattern with null gesture slots. Its text values are read once at type
        /// initialization.
        /// </summary>
        public static readonly ViewCommand ShowExchangeSchedule = new ViewCommand(
                                UiStrings.ShowExchangeScheduleCommandName,
                                UiStrings.ShowExchangeScheduleCommandText,
                                null, null,
                                UiStrings.ShowExchangeScheduleCommandTooltip,
                                UiStrings.ShowExchangeScheduleCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Ordinary entry built from its own DisplayStartPage strings.
        /// </summary>
        public static readonly ViewCommand DisplayStartPage = new ViewCommand(
                                UiStrings.DisplayStartPageCommandName,
                                UiStrings.DisplayStartPageCommandText,
                                null, null,
                                UiStrings.DisplayStartPageCommandTooltip,
                                UiStrings.DisplayStartPageCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Standard pattern; no shortcut strings are given, so any keyboard binding for export
        /// would have to come from elsewhere.
        /// </summary>
        public static readonly ViewCommand Export = new ViewCommand(
                                UiStrings.ExportCommandName,
                                UiStrings.ExportCommandText,
                                null, null,
                                UiStrings.ExportCommandTooltip,
                                UiStrings.ExportCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Plain Help passes null gesture slots. HelpAbout, just below, is the help command that
        /// passes gesture and gesture display strings.
        /// </summary>
        public static readonly ViewCommand Help = new ViewCommand(
                                UiStrings.HelpCommandName,
                                UiStrings.HelpCommandText,
                                null, null,
                                UiStrings.HelpCommandTooltip,
                                UiStrings.HelpCommandDescription,
                                typeof(ViewCommands));

        //keyboard shortcuts
        public static readonly ViewCommand HelpAbout = new ViewCommand(
                                UiStrings.HelpAboutCommandName,
                                UiStrings.HelpAboutCommandText,
                                UiStrings.HelpAboutCommandGestures,
                                UiStrings.HelpAboutCommandGesturesDisplayText,
                                UiStrings.HelpAboutCommandTooltip,
                                UiStrings.HelpAboutCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Ordinary entry with null gesture slots. The trailing space after the second null does
        /// not change the call.
        /// </summary>
        public static readonly ViewCommand HelpRemoteSupport = new ViewCommand(
                                UiStrings.HelpRemoteSupportCommandName,
                                UiStrings.HelpRemoteSupportCommandText,
                                null, null, 
                                UiStrings.HelpRemoteSupportCommandTooltip,
                                UiStrings.HelpRemoteSupportCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Standard pattern with its own HelpSupportConnectionAssistance strings.
        /// </summary>
        public static readonly ViewCommand HelpSupportConnectionAssistance = new ViewCommand(
                                UiStrings.HelpSupportConnectionAssistanceCommandName,
                                UiStrings.HelpSupportConnectionAssistanceCommandText,
                                null, null,
                                UiStrings.HelpSupportConnectionAssistanceCommandTooltip,
                                UiStrings.HelpSupportConnectionAssistanceCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Singular indicator command. It sits alongside RemoveIndicator and RemoveIndicators, each
        /// with its own UiStrings members, so their texts can differ.
        /// </summary>
        public static readonly ViewCommand HideIndicator = new ViewCommand(
                                UiStrings.HideIndicatorCommandName,
                                UiStrings.HideIndicatorCommandText,
                                null, null,
                                UiStrings.HideIndicatorCommandTooltip,
                                UiStrings.HideIndicatorCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Not in the InitializeCommands list, so this IntelliScan tab-group command keeps its
        /// visibility when the feature flag is false.
        /// </summary>
        public static readonly ViewCommand IntelliScanMoveToNextTabGroup = new ViewCommand(
                                UiStrings.IntelliScanMoveToNextTabGroupCommandName,
                                UiStrings.IntelliScanMoveToNextTabGroupCommandText,
                                null, null,
                                UiStrings.IntelliScanMoveToNextTabGroupCommandTooltip,
                                UiStrings.IntelliScanMoveToNextTabGroupCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Mirror of IntelliScanMoveToNextTabGroup with its own Previous strings; the feature
        /// switch does not hide it either.
        /// </summary>
        public static readonly ViewCommand IntelliScanMoveToPreviousTabGroup = new ViewCommand(
                                UiStrings.IntelliScanMoveToPreviousTabGroupCommandName,
                                UiStrings.IntelliScanMoveToPreviousTabGroupCommandText,
                                null, null,
                                UiStrings.IntelliScanMoveToPreviousTabGroupCommandTooltip,
                                UiStrings.IntelliScanMoveToPreviousTabGroupCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// IntelliScan-specific horizontal split with its own UiStrings members.
        /// MainViewNewHorizontalTabGroup below is a separate object with its own strings.
        /// </summary>
        public static readonly ViewCommand IntelliScanNewHorizontalTabGroup = new ViewCommand(
                                UiStrings.IntelliScanNewHorizontalTabGroupCommandName,
                                UiStrings.IntelliScanNewHorizontalTabGroupCommandText,
                                null, null,
                                UiStrings.IntelliScanNewHorizontalTabGroupCommandTooltip,
                                UiStrings.IntelliScanNewHorizontalTabGroupCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Vertical counterpart of the entry above. Like it, it is not included in the feature-flag
        /// visibility list.
        /// </summary>
        public static readonly ViewCommand IntelliScanNewVerticalTabGroup = new ViewCommand(
                                UiStrings.IntelliScanNewVerticalTabGroupCommandName,
                                UiStrings.IntelliScanNewVerticalTabGroupCommandText,
                                null, null,
                                UiStrings.IntelliScanNewVerticalTabGroupCommandTooltip,
                                UiStrings.IntelliScanNewVerticalTabGroupCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Paired with UnLinkCustomLine below. Each command has its own four UiStrings members, so
        /// their labels can be changed independently.
        /// </summary>
        public static readonly ViewCommand LinkCustomLine = new ViewCommand(
                                UiStrings.LinkCustomLineCommandName,
                                UiStrings.LinkCustomLineCommandText,
                                null, null,
                                UiStrings.LinkCustomLineCommandTooltip,
                                UiStrings.LinkCustomLineCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Counterpart of LinkCustomLine, built with the same argument pattern.
        /// </summary>
        public static readonly ViewCommand UnLinkCustomLine = new ViewCommand(
                                UiStrings.UnLinkCustomLineCommandName,
                                UiStrings.UnLinkCustomLineCommandText,
                                null, null,
                                UiStrings.UnLinkCustomLineCommandTooltip,
                                UiStrings.UnLinkCustomLineCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Main-view horizontal split. It is distinct from IntelliScanNewHorizontalTabGroup even
        /// though the two are built with the same argument pattern.
        /// </summary>
        public static readonly ViewCommand MainViewNewHorizontalTabGroup = new ViewCommand(
                                UiStrings.MainViewNewHorizontalTabGroupCommandName,
                                UiStrings.MainViewNewHorizontalTabGroupCommandText,
                                null, null,
                                UiStrings.MainViewNewHorizontalTabGroupCommandTooltip,
                                UiStrings.MainViewNewHorizontalTabGroupCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Uses string literals for name and text, and empty strings for both gesture slots and for
        /// tooltip and description, where most entries use null or UiStrings. These values are
        /// non-null, so any check for null on these arguments sees them as set. Its text is not
        /// taken from UiStrings.
        /// </summary>
        public static readonly ViewCommand MainViewArrangeTabGroup = new ViewCommand(
                                "MainViewArrangeTabGroupCommand",
                                "MainViewArrangeTabGroupCommand",
                                "", "", "", "", typeof(ViewCommands));

        /// <summary>
        /// Uses UiStrings for all four strings, unlike the neighbouring literal-built MainView
        /// commands.
        /// </summary>
        public static readonly ViewCommand MainViewNewVerticalGroup = new ViewCommand(
                                UiStrings.MainViewNewVerticalGroupCommandName,
                                UiStrings.MainViewNewVerticalGroupCommandText,
                                null, null,
                                UiStrings.MainViewNewVerticalGroupCommandTooltip,
                                UiStrings.MainViewNewVerticalGroupCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Same literal-and-empty-string pattern as MainViewArrangeTabGroup. Name and text are the
        /// same literal.
        /// </summary>
        public static readonly ViewCommand MainViewMoveToPreviousGroup = new ViewCommand(
                                "MainViewMoveToPreviousGroupCommand",
                                "MainViewMoveToPreviousGroupCommand",
                                "", "", "", "", typeof(ViewCommands));

        /// <summary>
        /// Mirror of MainViewMoveToPreviousGroup, with the same literal name and text and four
        /// empty strings.
        /// </summary>
        public static readonly ViewCommand MainViewMoveToNextGroup = new ViewCommand(
                                "MainViewMoveToNextGroupCommand",
                                "MainViewMoveToNextGroupCommand",
                                "", "", "", "", typeof(ViewCommands));

        /// <summary>
        /// One of the nine commands InitializeCommands hides when
        /// IntelliScanViewModel2.IsFeatureEnabled is false.
        /// </summary>
        public static readonly ViewCommand NewIntelliScan = new ViewCommand(
                                UiStrings.NewIntelliScanCommandName,
                                UiStrings.NewIntelliScanCommandText,
                                null, null,
                                UiStrings.NewIntelliScanCommandTooltip,
                                UiStrings.NewIntelliScanCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Ordinary entry with null gesture slots; its counterpart PreviousTab appears further
        /// down.
        /// </summary>
        public static readonly ViewCommand NextTab = new ViewCommand(
                                UiStrings.NextTabCommandName,
                                UiStrings.NextTabCommandText,
                                null, null,
                                UiStrings.NextTabCommandTooltip,
                                UiStrings.NextTabCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Standard pattern. The more specific OpenAllCharts and OpenAllGrids follow as separate
        /// commands with their own strings.
        /// </summary>
        public static readonly ViewCommand OpenAll = new ViewCommand(
                                UiStrings.OpenAllCommandName,
                                UiStrings.OpenAllCommandText,
                                null, null,
                                UiStrings.OpenAllCommandTooltip,
                                UiStrings.OpenAllCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Chart-only variant next to OpenAll, built from its own OpenAllCharts strings.
        /// </summary>
        public static readonly ViewCommand OpenAllCharts = new ViewCommand(
                                UiStrings.OpenAllChartsCommandName,
                                UiStrings.OpenAllChartsCommandText,
                                null, null,
                                UiStrings.OpenAllChartsCommandTooltip,
                                UiStrings.OpenAllChartsCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Grid-only variant, parallel to OpenAllCharts.
        /// </summary>
        public static readonly ViewCommand OpenAllGrids = new ViewCommand(
                                UiStrings.OpenAllGridsCommandName,
                                UiStrings.OpenAllGridsCommandText,
                                null, null,
                                UiStrings.OpenAllGridsCommandTooltip,
                                UiStrings.OpenAllGridsCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Separate from OpenChart below; the two commands use different UiStrings members even
        /// though both mention charts.
        /// </summary>
        public static readonly ViewCommand OpenAsChart = new ViewCommand(
                                UiStrings.OpenAsChartCommandName,
                                UiStrings.OpenAsChartCommandText,
                                null, null,
                                UiStrings.OpenAsChartCommandTooltip,
                                UiStrings.OpenAsChartCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Grid counterpart of OpenAsChart, with its own strings.
        /// </summary>
        public static readonly ViewCommand OpenAsGrid = new ViewCommand(
                                UiStrings.OpenAsGridCommandName,
                                UiStrings.OpenAsGridCommandText,
                                null, null,
                                UiStrings.OpenAsGridCommandTooltip,
                                UiStrings.OpenAsGridCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Ordinary entry with four UiStrings values; nothing here sets its state.
        /// </summary>
        public static readonly ViewCommand OpenAtStartup = new ViewCommand(
                                UiStrings.OpenAtStartupCommandName,
                                UiStrings.OpenAtStartupCommandText,
                                null, null,
                                UiStrings.OpenAtStartupCommandTooltip,
                                UiStrings.OpenAtStartupCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Distinct from OpenAsChart. Each has its own name, so bindings can target either one.
        /// </summary>
        public static readonly ViewCommand OpenChart = new ViewCommand(
                                UiStrings.OpenChartCommandName,
                                UiStrings.OpenChartCommandText,
                                null, null,
                                UiStrings.OpenChartCommandTooltip,
                                UiStrings.OpenChartCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Standard pattern with null gesture slots.
        /// </summary>
        public static readonly ViewCommand OpenDefaultView = new ViewCommand(
                                UiStrings.OpenDefaultViewCommandName,
                                UiStrings.OpenDefaultViewCommandText,
                                null, null,
                                UiStrings.OpenDefaultViewCommandTooltip,
                                UiStrings.OpenDefaultViewCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Listed in InitializeCommands, so it is hidden when the IntelliScan feature flag is
        /// false.
        /// </summary>
        public static readonly ViewCommand OpenIntelliScan = new ViewCommand(
                                UiStrings.OpenIntelliScanCommandName,
                                UiStrings.OpenIntelliScanCommandText,
                                null, null,
                                UiStrings.OpenIntelliScanCommandTooltip,
                                UiStrings.OpenIntelliScanCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Grid counterpart of OpenChart, built the same way.
        /// </summary>
        public static readonly ViewCommand OpenGrid = new ViewCommand(
                                UiStrings.OpenGridCommandName,
                                UiStrings.OpenGridCommandText,
                                null, null,
                                UiStrings.OpenGridCommandTooltip,
                                UiStrings.OpenGridCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Ordinary entry with its own OpenView strings.
        /// </summary>
        public static readonly ViewCommand OpenView = new ViewCommand(
                                UiStrings.OpenViewCommandName,
                                UiStrings.OpenViewCommandText,
                                null, null,
                                UiStrings.OpenViewCommandTooltip,
                                UiStrings.OpenViewCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Standard pattern; no shortcut strings are supplied.
        /// </summary>
        public static readonly ViewCommand Options = new ViewCommand(
                                UiStrings.OptionsCommandName,
                                UiStrings.OptionsCommandText,
                                null, null,
                                UiStrings.OptionsCommandTooltip,
                                UiStrings.OptionsCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Counterpart of NextTab, with its own PreviousTab strings.
        /// </summary>
        public static readonly ViewCommand PreviousTab = new ViewCommand(
                                UiStrings.PreviousTabCommandName,
                                UiStrings.PreviousTabCommandText,
                                null, null,
                                UiStrings.PreviousTabCommandTooltip,
                                UiStrings.PreviousTabCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// The name is the literal "SectorFlowCommand". UiStrings.OpenSectorFlowCommand fills text,
        /// tooltip and description, so all three show the same wording.
        /// </summary>
        public static readonly ViewCommand SectorFlow = new ViewCommand(
                                "SectorFlowCommand",
                                UiStrings.OpenSectorFlowCommand,
                                null, null, 
                                UiStrings.OpenSectorFlowCommand,
                                UiStrings.OpenSectorFlowCommand,
                                typeof(ViewCommands));

        /// <summary>
        /// First of the portfolio editing commands. Each has its own UiStrings members and null
        /// gesture slots.
        /// </summary>
        public static readonly ViewCommand RemoveFromPortfolio = new ViewCommand(
                                UiStrings.RemoveFromPortfolioCommandName,
                                UiStrings.RemoveFromPortfolioCommandText,
                                null, null,
                                UiStrings.RemoveFromPortfolioCommandTooltip,
                                UiStrings.RemoveFromPortfolioCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Paired with MovePortfolioItemToBottom, built with the same argument pattern.
        /// </summary>
        public static readonly ViewCommand MovePortfolioItemToTop = new ViewCommand(
                                UiStrings.MovePortfolioItemToTopCommandName,
                                UiStrings.MovePortfolioItemToTopCommandText,
                                null, null,
                                UiStrings.MovePortfolioItemToTopCommandTooltip,
                                UiStrings.MovePortfolioItemToTopCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Counterpart of MovePortfolioItemToTop.
        /// </summary>
        public static readonly ViewCommand MovePortfolioItemToBottom = new ViewCommand(
                                UiStrings.MovePortfolioItemToBottomCommandName,
                                UiStrings.MovePortfolioItemToBottomCommandText,
                                null, null,
                                UiStrings.MovePortfolioItemToBottomCommandTooltip,
                                UiStrings.MovePortfolioItemToBottomCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Category-level removal, separate from RemoveFromPortfolio and with its own strings.
        /// </summary>
        public static readonly ViewCommand RemoveCategoryFromPortfolio = new ViewCommand(
                                UiStrings.RemoveCategoryFromPortfolioCommandName,
                                UiStrings.RemoveCategoryFromPortfolioCommandText,
                                null, null,
                                UiStrings.RemoveCategoryFromPortfolioCommandTooltip,
                                UiStrings.RemoveCategoryFromPortfolioCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Plural form; RemoveIndicator just below is a separate object with its own UiStrings
        /// members.
        /// </summary>
        public static readonly ViewCommand RemoveIndicators = new ViewCommand(
                                UiStrings.RemoveIndicatorsCommandName,
                                UiStrings.RemoveIndicatorsCommandText,
                                null, null,
                                UiStrings.RemoveIndicatorsCommandTooltip,
                                UiStrings.RemoveIndicatorsCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Singular counterpart of RemoveIndicators.
        /// </summary>
        public static readonly ViewCommand RemoveIndicator = new ViewCommand(
                                UiStrings.RemoveIndicatorCommandName,
                                UiStrings.RemoveIndicatorCommandText,
                                null, null,
                                UiStrings.RemoveIndicatorCommandTooltip,
                                UiStrings.RemoveIndicatorCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// IntelliScan-named but not in the InitializeCommands list, so renaming stays visible when
        /// the feature flag is false.
        /// </summary>
        public static readonly ViewCommand RenameIntelliScan = new ViewCommand(
                                UiStrings.RenameIntelliScanCommandName,
                                UiStrings.RenameIntelliScanCommandText,
                                null, null,
                                UiStrings.RenameIntelliScanCommandTooltip,
                                UiStrings.RenameIntelliScanCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Ordinary entry with four UiStrings values.
        /// </summary>
        public static readonly ViewCommand Renew = new ViewCommand(
                                UiStrings.RenewCommandName,
                                UiStrings.RenewCommandText,
                                null, null,
                                UiStrings.RenewCommandTooltip,
                                UiStrings.RenewCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Literal name "LicenseInfoCommand", with one UiStrings value reused for text, tooltip and
        /// description.
        /// </summary>
        public static readonly ViewCommand LicenseInfo = new ViewCommand(
                                "LicenseInfoCommand",
                                UiStrings.LicenseInfoCommand,
                                null, null, 
                                UiStrings.LicenseInfoCommand,
                                UiStrings.LicenseInfoCommand,
                                typeof(ViewCommands));

        /// <summary>
        /// Standard pattern with null gesture slots.
        /// </summary>
        public static readonly ViewCommand Resume = new ViewCommand(
                                UiStrings.ResumeCommandName,
                                UiStrings.ResumeCommandText,
                                null, null,
                                UiStrings.ResumeCommandTooltip,
                                UiStrings.ResumeCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Hidden by InitializeCommands when the IntelliScan feature flag is false.
        /// </summary>
        public static readonly ViewCommand SaveIntelliScan = new ViewCommand(
                                UiStrings.SaveIntelliScanCommandName,
                                UiStrings.SaveIntelliScanCommandText,
                                null, null,
                                UiStrings.SaveIntelliScanCommandTooltip,
                                UiStrings.SaveIntelliScanCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Also in the InitializeCommands list, so Save and SaveAs for IntelliScan are always shown
        /// or hidden together.
        /// </summary>
        public static readonly ViewCommand SaveAsIntelliScan = new ViewCommand(
                                UiStrings.SaveAsIntelliScanCommandName,
                                UiStrings.SaveAsIntelliScanCommandText,
                                null, null,
                                UiStrings.SaveAsIntelliScanCommandTooltip,
                                UiStrings.SaveAsIntelliScanCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Every string, name, text, tooltip and description, is the literal "SaveTemplate". No
        /// UiStrings lookup is involved, so these values stay the same whatever UiStrings returns.
        /// </summary>
        public static readonly ViewCommand SaveTemplate = new ViewCommand(
                                "SaveTemplate",
                                "SaveTemplate",
                                null, null, 
                                "SaveTemplate",
                                "SaveTemplate",
                                typeof(ViewCommands));

        /// <summary>
        /// Same all-literal pattern as SaveTemplate, using "RestoreTemplate" for all four strings.
        /// </summary>
        public static readonly ViewCommand RestoreTemplate = new ViewCommand(
                                "RestoreTemplate",
                                "RestoreTemplate",
                                null, null, 
                                "RestoreTemplate",
                                "RestoreTemplate",
                                typeof(ViewCommands));

        /// <summary>
        /// The name and text are literals, while the tooltip and description both come from
        /// UiStrings.RestoreFactoryTemplateWarningMsg, so wherever this command shows its tooltip
        /// or description, that warning text is what appears.
        /// </summary>
        public static readonly ViewCommand RestoreFactoryTemplate = new ViewCommand(
                                "RestoreFactoryTemplate",
                                "RestoreFactoryTemplate",
                                null, null, 
                                UiStrings.RestoreFactoryTemplateWarningMsg,
                                UiStrings.RestoreFactoryTemplateWarningMsg,
                                typeof(ViewCommands));

        /// <summary>
        /// The name argument is UiStrings.SaveTemplateCommandName, not a SaveAsTemplate member,
        /// while its text, tooltip and description come from the SaveAsTemplate members. This name
        /// value is separate from the literal "SaveTemplate" used by the SaveTemplate field.
        /// </summary>
        public static readonly ViewCommand SaveAsTemplate = new ViewCommand(
                                UiStrings.SaveTemplateCommandName,
                                UiStrings.SaveAsTemplateCommandText,
                                null, null,
                                UiStrings.SaveAsTemplateCommandTooltip,
                                UiStrings.SaveAsTemplateCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Ordinary entry with four UiStrings values.
        /// </summary>
        public static readonly ViewCommand ShowFilters = new ViewCommand(
                                UiStrings.ShowFiltersCommandName,
                                UiStrings.ShowFiltersCommandText,
                                null, null,
                                UiStrings.ShowFiltersCommandTooltip,
                                UiStrings.ShowFiltersCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// The tooltip member is spelled ShowGridlinesCommandToolTip, with a capital T, unlike most
        /// entries; it is a different member name, not a different argument slot.
        /// </summary>
        public static readonly ViewCommand ShowGridlines = new ViewCommand(
                                UiStrings.ShowGridlinesCommandName,
                                UiStrings.ShowGridlinesCommandText,
                                null, null,
                                UiStrings.ShowGridlinesCommandToolTip,
                                UiStrings.ShowGridlinesCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Horizontal crosshair toggle command. Its UiStrings members are spelled CrossHair, unlike
        /// the field name, and it is paired with ShowVerticalCrosshair below.
        /// </summary>
        public static readonly ViewCommand ShowHorizontalCrosshair = new ViewCommand(
                                UiStrings.ShowHorizontalCrossHairCommandName,
                                UiStrings.ShowHorizontalCrossHairCommandText,
                                null, null,
                                UiStrings.ShowHorizontalCrossHairCommandTooltip,
                                UiStrings.ShowHorizontalCrossHairCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Uses the ToolTip spelling for its tooltip member, like ShowGridlines and
        /// ShowTargetShooter.
        /// </summary>
        public static readonly ViewCommand ShowProfitCalc = new ViewCommand(
                                UiStrings.ShowProfitCalcCommandName,
                                UiStrings.ShowProfitCalcCommandText,
                                null, null,
                                UiStrings.ShowProfitCalcCommandToolTip,
                                UiStrings.ShowProfitCalcCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Standard pattern with its own ShowTargetShooter strings.
        /// </summary>
        public static readonly ViewCommand ShowTargetShooter = new ViewCommand(
                                UiStrings.ShowTargetShooterCommandName,
                                UiStrings.ShowTargetShooterCommandText,
                                null, null,
                                UiStrings.ShowTargetShooterCommandToolTip,
                                UiStrings.ShowTargetShooterCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Vertical counterpart of ShowHorizontalCrosshair, with the same argument pattern.
        /// </summary>
        public static readonly ViewCommand ShowVerticalCrosshair = new ViewCommand(
                                UiStrings.ShowVerticalCrossHairCommandName,
                                UiStrings.ShowVerticalCrossHairCommandText,
                                null, null,
                                UiStrings.ShowVerticalCrossHairCommandTooltip,
                                UiStrings.ShowVerticalCrossHairCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Ordinary entry with null gesture slots.
        /// </summary>
        public static readonly ViewCommand TemplateManagement = new ViewCommand(
                                UiStrings.TemplateManagementCommandName,
                                UiStrings.TemplateManagementCommandText,
                                null, null,
                                UiStrings.TemplateManagementCommandTooltip,
                                UiStrings.TemplateManagementCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Standard pattern with its own MobileDeviceManagement strings.
        /// </summary>
        public static readonly ViewCommand MobileDeviceManagement = new ViewCommand(
                                UiStrings.MobileDeviceManagementCommandName,
                                UiStrings.MobileDeviceManagementCommandText,
                                null, null,
                                UiStrings.MobileDeviceManagementCommandTooltip,
                                UiStrings.MobileDeviceManagementCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Ordinary entry. Nothing in this file changes it after creation.
        /// </summary>
        public static readonly ViewCommand ResetMarketTree = new ViewCommand(
                                UiStrings.ResetMarketTreeCommandName,
                                UiStrings.ResetMarketTreeCommandText,
                                null, null,
                                UiStrings.ResetMarketTreeCommandTooltip,
                                UiStrings.ResetMarketTreeCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Standard pattern; the display strings are read once at type initialization.
        /// </summary>
        public static readonly ViewCommand ToggleDrawing = new ViewCommand(
                                UiStrings.ToggleDrawingCommandName,
                                UiStrings.ToggleDrawingCommandText,
                                null, null,
                                UiStrings.ToggleDrawingCommandTooltip,
                                UiStrings.ToggleDrawingCommandDescription,
                                typeof(ViewCommands));

        //indicator commands (contextual)
        public static readonly ViewCommand AddIndicatorToChart = new ViewCommand(
                                UiStrings.AddIndicatorToChartCommandName,
                                UiStrings.AddIndicatorToChartCommandText,
                                null, null,
                                UiStrings.AddIndicatorToChartCommandTooltip,
                                UiStrings.AddIndicatorToChartCommandDescription,
                                typeof(ViewCommands));

        //indicator commands (contextual)
        public static readonly ViewCommand AddIndicatorToHistoryGrid = new ViewCommand(
                                UiStrings.AddIndicatorToHistoryGridCommandName,
                                UiStrings.AddIndicatorToHistoryGridCommandText,
                                null, null,
                                UiStrings.AddIndicatorToHistoryGridCommandTooltip,
                                UiStrings.AddIndicatorToHistoryGridCommandDescription,
                                typeof(ViewCommands));

        //indicator commands (contextual)
        public static readonly ViewCommand AddIndicatorToIntelliScan = new ViewCommand(
                                UiStrings.AddIndicatorToIntelliScanCommandName,
                                UiStrings.AddIndicatorToIntelliScanCommandText,
                                null, null,
                                UiStrings.AddIndicatorToIntelliScanCommandTooltip,
                                UiStrings.AddIndicatorToIntelliScanCommandDescription,
                                typeof(ViewCommands));

        //indicator commands (contextual)
        public static readonly ViewCommand AddIndicatorToAllCharts = new ViewCommand(
                                UiStrings.AddIndicatorToAllChartsCommandName,
                                UiStrings.AddIndicatorToAllChartsCommandText,
                                null, null,
                                UiStrings.AddIndicatorToAllChartsCommandTooltip,
                                UiStrings.AddIndicatorToAllChartsCommandDescription,
                                typeof(ViewCommands));

        //indicator commands (contextual)
        public static readonly ViewCommand AddIndicatorToAllHistoryGrids = new ViewCommand(
                                UiStrings.AddIndicatorToAllHistoryGridsCommandName,
                                UiStrings.AddIndicatorToAllHistoryGridsCommandText,
                                null, null,
                                UiStrings.AddIndicatorToAllHistoryGridsCommandTooltip,
                                UiStrings.AddIndicatorToAllHistoryGridsCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Shares all four UiStrings values with GridProperties and IndicatorProperties, but each
        /// is a separate object. Code has to use the specific field to know which context is meant.
        /// </summary>
        public static readonly ViewCommand ChartProperties = new ViewCommand(
                                UiStrings.PropertiesCommandName,
                                UiStrings.PropertiesCommandText,
                                null, null,
                                UiStrings.PropertiesCommandTooltip,
                                UiStrings.PropertiesCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// Identical arguments to ChartProperties. Only the field reference tells the two apart.
        /// </summary>
        public static readonly ViewCommand GridProperties = new ViewCommand(
                                UiStrings.PropertiesCommandName,
                                UiStrings.PropertiesCommandText,
                                null, null,
                                UiStrings.PropertiesCommandTooltip,
                                UiStrings.PropertiesCommandDescription,
                                typeof(ViewCommands));

        //indicator commands (contextual)
        public static readonly ViewCommand IndicatorProperties = new ViewCommand(
                                UiStrings.PropertiesCommandName,
                                UiStrings.PropertiesCommandText,
                                null, null,
                                UiStrings.PropertiesCommandTooltip,
                                UiStrings.PropertiesCommandDescription,
                                typeof(ViewCommands));

        /// <summary>
        /// The name and text are the same literal, while the tooltip and description come from
        /// UiStrings.RetryLoadDataCommand.
        /// </summary>
        public static readonly ViewCommand RetryLoadData = new ViewCommand(
                                "RetryLoadDataCommand",
                                "RetryLoadDataCommand",
                                null, null,
                                UiStrings.RetryLoadDataCommand,
                                UiStrings.RetryLoadDataCommand,
                                typeof(ViewCommands));

        /// <summary>
        /// Same pattern as RetryLoadData: a literal name and text, and one UiStrings value for
        /// tooltip and description.
        /// </summary>
        public static readonly ViewCommand IgnoreLoadDataError = new ViewCommand(
                                "IgnoreLoadDataErrorCommand",
                                "IgnoreLoadDataErrorCommand",
                                null, null,
                                UiStrings.IgnoreLoadDataErrorCommand,
                                UiStrings.IgnoreLoadDataErrorCommand,
                                typeof(ViewCommands));

        /// <summary>
        /// The name is a literal. UiStrings.KeepWaitingCommandText supplies the text, tooltip and
        /// description.
        /// </summary>
        public static readonly ViewCommand KeepWaiting = new ViewCommand(
                                "KeepWaitingCommand",
                                UiStrings.KeepWaitingCommandText,
                                null, null,
                                UiStrings.KeepWaitingCommandText,
                                UiStrings.KeepWaitingCommandText,
                                typeof(ViewCommands));

        /// <summary>
        /// Counterpart of KeepWaiting, built the same way from StopWaitingCommandText.
        /// </summary>
        public static readonly ViewCommand StopWaiting = new ViewCommand(
                                "StopWaitingCommand",
                                UiStrings.StopWaitingCommandText,
                                null, null,
                                UiStrings.StopWaitingCommandText,
                                UiStrings.StopWaitingCommandText,
                                typeof(ViewCommands));

        /// <summary>
        /// Literal name and text, with the NowOnlineAndRetryLoadTooltip resource used for both
        /// tooltip and description.
        /// </summary>
        public static readonly ViewCommand OnlineAndRetryLoadData = new ViewCommand(
                                "OnlineAndRetryLoadDataCommand",
                                "OnlineAndRetryLoadDataCommand",
                                null, null,
                                UiStrings.NowOnlineAndRetryLoadTooltip,
                                UiStrings.NowOnlineAndRetryLoadTooltip,
                                typeof(ViewCommands));

        /// <summary>
        /// All four strings are the literal "ClearLayoutCommand", and both gesture slots are null.
        /// </summary>
        public static readonly ViewCommand ClearLayout = new ViewCommand("ClearLayoutCommand",
                                                                         "ClearLayoutCommand",
                                                                         null,
                                                                         null,
                                                                         "ClearLayoutCommand",
                                                                         "ClearLayoutCommand",
                                                                         typeof(ViewCommands));

        /// <summary>
        /// The only entry outside the keyboard-shortcut block and HelpAbout that passes a gesture
        /// value: UiStrings.MainPrint fills the gesture slot. Its gesture display text is an empty
        /// string, not null, and its other four strings are the literal "PrintViewCommand".
        /// </summary>
        public static readonly ViewCommand MainPrint =
            new ViewCommand("PrintViewCommand", "PrintViewCommand", UiStrings.MainPrint, "", "PrintViewCommand", "PrintViewCommand",
                            typeof(ViewCommands));

        /// <summary>
        /// All-literal print preview command with null gesture slots, unlike MainPrint above.
        /// </summary>
        public static readonly ViewCommand MainPrintPreview = new ViewCommand("PrintPreviewViewCommand",
                                                                              "PrintPreviewViewCommand",
                                                                              null,
                                                                              null,
                                                                              "PrintPreviewViewCommand",
                                                                              "PrintPreviewViewCommand",
                                                                              typeof(ViewCommands));

        /// <summary>
        /// Same all-literal pattern as MainPrintPreview, using "PrintPageSetupViewCommand".
        /// </summary>
        public static readonly ViewCommand PrintPageSetup = new ViewCommand("PrintPageSetupViewCommand",
                                                                            "PrintPageSetupViewCommand",
                                                                            null,
                                                                            null,
                                                                            "PrintPageSetupViewCommand",
                                                                            "PrintPageSetupViewCommand",
                                                                            typeof(ViewCommands));

        /// <summary>
        /// The name is the literal "ZoomInViewCommand". UiStrings.ZoomInCommand supplies the text,
        /// tooltip and description.
        /// </summary>
        public static readonly ViewCommand ZoomIn = new ViewCommand("ZoomInViewCommand",
                                                                    UiStrings.ZoomInCommand,
                                                                    null,
                                                                    null,
                                                                    UiStrings.ZoomInCommand,
                                                                    UiStrings.ZoomInCommand,
                                                                    typeof(ViewCommands));

        /// <summary>
        /// Counterpart of ZoomIn, built the same way from ZoomOutCommand.
        /// </summary>
        public static readonly ViewCommand ZoomOut = new ViewCommand("ZoomOutViewCommand",
                                                                     UiStrings.ZoomOutCommand,
                                                                     null,
                                                                     null,
                                                                     UiStrings.ZoomOutCommand,
                                                                     UiStrings.ZoomOutCommand,
                                                                     typeof(ViewCommands));

        /// <summary>
        /// All four strings are the literal "SelectTrendViewCommand"; none come from UiStrings.
        /// </summary>
        public static readonly ViewCommand SelectTrend = new ViewCommand("SelectTrendViewCommand",
                                                                         "SelectTrendViewCommand",
                                                                         null,
                                                                         null,
                                                                         "SelectTrendViewCommand",
                                                                         "SelectTrendViewCommand",
                                                                         typeof(ViewCommands));

        /// <summary>
        /// All-literal entry. It is one of three custom-view commands, with LoadCustomView and
        /// SaveCustomView below.
        /// </summary>
        public static readonly ViewCommand SelectCustomView = new ViewCommand("SelectCustomViewViewCommand",
                                                                              "SelectCustomViewViewCommand",
                                                                              null,
                                                                              null,
                                                                              "SelectCustomViewViewCommand",
                                                                              "SelectCustomViewViewCommand",
                                                                              typeof(ViewCommands));

        /// <summary>
        /// Same all-literal pattern, using "LoadCustomViewViewCommand".
        /// </summary>
        public static readonly ViewCommand LoadCustomView = new ViewCommand("LoadCustomViewViewCommand",
                                                                            "LoadCustomViewViewCommand",
                                                                            null,
                                                                            null,
                                                                            "LoadCustomViewViewCommand",
                                                                            "LoadCustomViewViewCommand",
                                                                            typeof(ViewCommands));

        /// <summary>
        /// Same all-literal pattern, using "SaveCustomViewViewCommand".
        /// </summary>
        public static readonly ViewCommand SaveCustomView = new ViewCommand("SaveCustomViewViewCommand",
                                                                            "SaveCustomViewViewCommand",
                                                                            null,
                                                                            null,
                                                                            "SaveCustomViewViewCommand",
                                                                            "SaveCustomViewViewCommand",
                                                                            typeof(ViewCommands));

        /// <summary>
        /// All-literal entry, paired with ShowInChart below.
        /// </summary>
        public static readonly ViewCommand ShowInDashboard = new ViewCommand("ShowInDashboardViewCommand",
                                                                             "ShowInDashboardViewCommand",
                                                                             null,
                                                                             null,
                                                                             "ShowInDashboardViewCommand",
                                                                             "ShowInDashboardViewCommand",
                                                                             typeof(ViewCommands));

        /// <summary>
        /// Counterpart of ShowInDashboard, built the same way.
        /// </summary>
        public static readonly ViewCommand ShowInChart = new ViewCommand("ShowInChartViewCommand",
                                                                         "ShowInChartViewCommand",
                                                                         null,
                                                                         null,
                                                                         "ShowInChartViewCommand",
                                                                         "ShowInChartViewCommand",
                                                                         typeof(ViewCommands));

        /// <summary>
        /// All four strings are the literal "MarketDetailsViewCommand".
        /// </summary>
        public static readonly ViewCommand MarketDetails = new ViewCommand("MarketDetailsViewCommand",
                                                                           "MarketDetailsViewCommand",
                                                                           null,
                                                                           null,
                                                                           "MarketDetailsViewCommand",
                                                                           "MarketDetailsViewCommand",
                                                                           typeof(ViewCommands));

        /// <summary>
        /// All-literal entry; the name value "LocateInMarketTreeViewCommand" differs from the field
        /// name only by its suffix.
        /// </summary>
        public static readonly ViewCommand LocateInMarketTree = new ViewCommand("LocateInMarketTreeViewCommand",
                                                                                "LocateInMarketTreeViewCommand",
                                                                                null,
                                                                                null,
                                                                                "LocateInMarketTreeViewCommand",
                                                                                "LocateInMarketTreeViewCommand",
                                                                                typeof(ViewCommands));

        /// <summary>
        /// Literal name and text, while the tooltip and description come from
        /// UiStrings.RequestForAddSymbolCommand.
        /// </summary>
        public static readonly ViewCommand RequestAddSymbol = new ViewCommand("RequestAddSymbolViewCommand",
                                                                              "RequestAddSymbolViewCommand",
                                                                              null,
                                                                              null,
                                                                              UiStrings.RequestForAddSymbolCommand,
                                                                              UiStrings.RequestForAddSymbolCommand,
                                                                              typeof(ViewCommands));

        /// <summary>
        /// Last command field. All four strings are the literal "DeletePortfolioFileViewCommand",
        /// and both gesture slots are null.
        /// </summary>
        public static readonly ViewCommand DeletePortfolioFile = new ViewCommand("DeletePortfolioFileViewCommand",
                                                                                 "DeletePortfolioFileViewCommand",
                                                                                 null,
                                                                                 null,
                                                                                 "DeletePortfolioFileViewCommand",
                                                                                 "DeletePortfolioFileViewCommand",
                                                                                 typeof(ViewCommands));
        /// <summary>
        /// Can be called more than once; each call reapplies the current feature flag to the same
        /// nine commands, so a later call with the flag true makes them visible again. Reading any
        /// field here forces the static initializers to have run first, so all the commands it
        /// touches already exist. Commands with IntelliScan in their names that are not listed
        /// below, such as AddNewIntelliScanTab, CloseIntelliScan, RenameIntelliScan and the
        /// IntelliScan tab-group commands, keep their visibility.
        /// </summary>
        public static void InitializeCommands()
        {
            // Writes the start message to the diagnostics log before any visibility is changed.
            Log.Diagnostics(UiStrings.ViewCommandsInitializeStartMsg);

            // Hide IntelliScan commands if not supported
            bool intellsupported = IntelliScanViewModel2.IsFeatureEnabled;
            // The flag is read once into intellsupported, so all nine assignments get the same
            // value, even if IsFeatureEnabled could change while they run. For example, with the
            // flag false, each of these nine commands gets Visible = false in the order listed.
            AddAllToIntelliScan.Visible = intellsupported;
            // AddIndicatorToIntelliScan is declared in the contextual indicator block, but it is
            // hidden here with the other IntelliScan commands.
            AddIndicatorToIntelliScan.Visible = intellsupported;
            // Only AddNewIntelliScan is listed here; AddNewIntelliScanTab, which passes the same
            // strings, is not.
            AddNewIntelliScan.Visible = intellsupported;
            AddSymbolsFromTabsToIntelliScan.Visible = intellsupported;
            AddToIntelliScan.Visible = intellsupported;
            NewIntelliScan.Visible = intellsupported;
            OpenIntelliScan.Visible = intellsupported;
            // Save and SaveAs are set from the same flag, so they are always shown or hidden
            // together.
            SaveAsIntelliScan.Visible = intellsupported;
            SaveIntelliScan.Visible = intellsupported;
        }
    }
}
