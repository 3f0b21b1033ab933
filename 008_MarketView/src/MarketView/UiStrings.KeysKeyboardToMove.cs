namespace MarketView
{
    internal sealed partial class UiStrings
    {
        /// <summary>
        /// Each property is an expression-bodied getter, so every read looks the text up again
        /// through ResourceManager with the current resourceCulture. Nothing is cached here, so a
        /// culture change shows up on the next read. The number passed to ResourceStrings.Lookup
        /// picks the resource key; each property must keep its own number, or it returns another
        /// entry's text.
        /// </summary>
        internal static string KeyboardChangeToMonths_8CommandText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(47160), UiStrings.resourceCulture);

        internal static string KeyboardChangeToMonths_8CommandTooltip => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(47231), UiStrings.resourceCulture);

        /// <summary>
        /// The Lookup arguments in this file rise strictly in the order the properties are
        /// declared. Copying a neighbour's property and forgetting to change its number makes two
        /// properties return the same text, and the compiler does not catch it.
        /// </summary>
        internal static string KeyboardChangeToMonths_9CommandDescription => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(47308), UiStrings.resourceCulture);

        /// <summary>
        /// Gestures and GesturesDisplayText come from two separate keys, so the two strings can be
        /// translated or changed independently. Keep them consistent with each other when editing
        /// the resources.
        /// </summary>
        internal static string KeyboardChangeToMonths_9CommandGestures => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(47393), UiStrings.resourceCulture);

        internal static string KeyboardChangeToMonths_9CommandGesturesDisplayText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(47472), UiStrings.resourceCulture);

        internal static string KeyboardChangeToMonths_9CommandName => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(47573), UiStrings.resourceCulture);

        internal static string KeyboardChangeToMonths_9CommandText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(47644), UiStrings.resourceCulture);

        internal static string KeyboardChangeToMonths_9CommandTooltip => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(47715), UiStrings.resourceCulture);

        /// <summary>
        /// The weekly-bars group follows the same six-entry pattern as the numbered period groups:
        /// Description, Gestures, GesturesDisplayText, Name, Text and Tooltip.
        /// </summary>
        internal static string KeyboardChangeToWeeklyBarsCommandDescription => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(47792), UiStrings.resourceCulture);

        internal static string KeyboardChangeToWeeklyBarsCommandGestures => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(47881), UiStrings.resourceCulture);

        internal static string KeyboardChangeToWeeklyBarsCommandGesturesDisplayText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(47964), UiStrings.resourceCulture);

        internal static string KeyboardChangeToWeeklyBarsCommandName => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(48069), UiStrings.resourceCulture);

        internal static string KeyboardChangeToWeeklyBarsCommandText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(48144), UiStrings.resourceCulture);

        internal static string KeyboardChangeToWeeklyBarsCommandTooltip => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(48219), UiStrings.resourceCulture);

        /// <summary>
        /// The year groups _1 to _5 differ only in their suffix and their Lookup numbers. Adding a
        /// group means adding all six entries with new numbers that are not already used.
        /// </summary>
        internal static string KeyboardChangeToYears_1CommandDescription => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(48300), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_1CommandGestures => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(48383), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_1CommandGesturesDisplayText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(48460), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_1CommandName => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(48559), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_1CommandText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(48628), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_1CommandTooltip => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(48697), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_2CommandDescription => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(48772), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_2CommandGestures => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(48855), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_2CommandGesturesDisplayText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(48932), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_2CommandName => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(49031), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_2CommandText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(49100), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_2CommandTooltip => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(49169), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_3CommandDescription => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(49244), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_3CommandGestures => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(49327), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_3CommandGesturesDisplayText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(49404), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_3CommandName => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(49503), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_3CommandText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(49572), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_3CommandTooltip => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(49641), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_4CommandDescription => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(49716), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_4CommandGestures => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(49799), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_4CommandGesturesDisplayText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(49876), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_4CommandName => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(49975), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_4CommandText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(50044), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_4CommandTooltip => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(50113), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_5CommandDescription => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(50188), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_5CommandGestures => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(50271), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_5CommandGesturesDisplayText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(50348), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_5CommandName => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(50447), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_5CommandText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(50516), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_5CommandTooltip => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(50585), UiStrings.resourceCulture);

        /// <summary>
        /// The Text and Tooltip properties return whatever the resource holds for the current
        /// culture. If a translation is missing, what comes back depends on ResourceManager's
        /// culture fallback and on what GetString does with it.
        /// </summary>
        internal static string LinkCustomLineCommandDescription => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(50660), UiStrings.resourceCulture);

        internal static string LinkCustomLineCommandGestures => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(50725), UiStrings.resourceCulture);

        internal static string LinkCustomLineCommandGesturesDisplayText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(50784), UiStrings.resourceCulture);

        internal static string LinkCustomLineCommandName => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(50865), UiStrings.resourceCulture);

        internal static string LinkCustomLineCommandText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(50916), UiStrings.resourceCulture);

        internal static string LinkCustomLineCommandTooltip => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(50967), UiStrings.resourceCulture);

        /// <summary>
        /// MainHelpFile holds a single resource string, not a six-part command group. Changing this
        /// entry changes the value for every caller that reads the property.
        /// </summary>
        internal static string MainHelpFile => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(51024), UiStrings.resourceCulture);

        internal static string MainViewNewHorizontalTabGroupCommandDescription => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(51049), UiStrings.resourceCulture);

        internal static string MainViewNewHorizontalTabGroupCommandGestures => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(51144), UiStrings.resourceCulture);

        internal static string MainViewNewHorizontalTabGroupCommandGesturesDisplayText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(51233), UiStrings.resourceCulture);

        internal static string MainViewNewHorizontalTabGroupCommandName => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(51344), UiStrings.resourceCulture);

        internal static string MainViewNewHorizontalTabGroupCommandText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(51425), UiStrings.resourceCulture);

        internal static string MainViewNewHorizontalTabGroupCommandTooltip => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(51506), UiStrings.resourceCulture);

        internal static string MainViewNewVerticalGroupCommandDescription => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(51593), UiStrings.resourceCulture);

        internal static string MainViewNewVerticalGroupCommandGestures => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(51678), UiStrings.resourceCulture);

        internal static string MainViewNewVerticalGroupCommandGesturesDisplayText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(51757), UiStrings.resourceCulture);

        internal static string MainViewNewVerticalGroupCommandName => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(51858), UiStrings.resourceCulture);

        internal static string MainViewNewVerticalGroupCommandText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(51929), UiStrings.resourceCulture);

        internal static string MainViewNewVerticalGroupCommandTooltip => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52000), UiStrings.resourceCulture);

        /// <summary>
        /// This entry is named as a format string. Callers that pass it to string.Format depend on
        /// its placeholders, so a translation that drops or renumbers them can make formatting
        /// fail.
        /// </summary>
        internal static string MarketLookupFormat => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52077), UiStrings.resourceCulture);

        /// <summary>
        /// MarketNameChoices, MarketPath and MarketLookupFormat are individual strings with no
        /// command group around them.
        /// </summary>
        internal static string MarketNameChoices => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52114), UiStrings.resourceCulture);

        internal static string MarketPath => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52149), UiStrings.resourceCulture);

        /// <summary>
        /// The market-properties command has only Name and Text entries, unlike the six-part groups
        /// around it.
        /// </summary>
        internal static string MarketPropertiesCommandName => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52170), UiStrings.resourceCulture);

        internal static string MarketPropertiesCommandText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52225), UiStrings.resourceCulture);

        /// <summary>
        /// The spreadsheet formats each come as a pair: an extension string and a label string.
        /// Keep every label in step with its extension when editing the resources, so the label and
        /// extension for one format stay together.
        /// </summary>
        internal static string MicrosoftExcel2007FileExtension => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52280), UiStrings.resourceCulture);

        internal static string MicrosoftExcel2007Files => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52343), UiStrings.resourceCulture);

        /// <summary>
        /// The name and Lookup number here differ from the 2007 pair only in the format part, so
        /// check the number before copying this line.
        /// </summary>
        internal static string MicrosoftExcel97_2003FileExtension => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52390), UiStrings.resourceCulture);

        internal static string MicrosoftExcel972003Files => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52459), UiStrings.resourceCulture);

        /// <summary>
        /// The device-management group uses the same six-part command layout as the groups above.
        /// </summary>
        internal static string MobileDeviceManagementCommandDescription => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52510), UiStrings.resourceCulture);

        internal static string MobileDeviceManagementCommandGestures => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52591), UiStrings.resourceCulture);

        internal static string MobileDeviceManagementCommandGesturesDisplayText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52666), UiStrings.resourceCulture);

        internal static string MobileDeviceManagementCommandName => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52763), UiStrings.resourceCulture);

        internal static string MobileDeviceManagementCommandText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52830), UiStrings.resourceCulture);

        internal static string MobileDeviceManagementCommandTooltip => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52897), UiStrings.resourceCulture);

        /// <summary>
        /// The move-to-bottom portfolio group follows the six-part layout. Its gesture text comes
        /// from the resources, so changing a shortcut in one culture does not change it in the
        /// others.
        /// </summary>
        internal static string MovePortfolioItemToBottomCommandDescription => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(52970), UiStrings.resourceCulture);

        internal static string MovePortfolioItemToBottomCommandGestures => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(53057), UiStrings.resourceCulture);

        internal static string MovePortfolioItemToBottomCommandGesturesDisplayText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(53138), UiStrings.resourceCulture);

        internal static string MovePortfolioItemToBottomCommandName => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(53241), UiStrings.resourceCulture);

        internal static string MovePortfolioItemToBottomCommandText => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(53314), UiStrings.resourceCulture);

        internal static string MovePortfolioItemToBottomCommandTooltip => SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(53387), UiStrings.resourceCulture);
    }
}
