/*
 * Exposes localized interface text as static read-only properties of the partial UiStrings class,
 * one property per resource entry. Each getter passes a fixed integer to ResourceStrings.Lookup to
 * get a resource name, then asks ResourceManager for that name in the culture held by the shared
 * UiStrings.resourceCulture field. Nothing is cached in these getters, so every read repeats both
 * calls and reflects whatever resourceCulture holds at that moment. Most entries come in sets of
 * six per command: description, gestures, gesture display text, name, text and tooltip.
 */
namespace MarketView
{
    internal sealed partial class UiStrings
    {
        /// <summary>
        /// The integer is the only thing besides the property name that sets one getter apart from
        /// another. A property copied to add a new string needs its own number, or it passes the
        /// same argument to Lookup as the property it was copied from. The numbers rise from each
        /// property to the next through this file, so a new key placed out of that order stands
        /// out.
        /// </summary>
        internal static string KeyboardChangeToMonths_8CommandText => ResourceManager.GetString(ResourceStrings.Lookup(47160), UiStrings.resourceCulture);

        internal static string KeyboardChangeToMonths_8CommandTooltip => ResourceManager.GetString(ResourceStrings.Lookup(47231), UiStrings.resourceCulture);

        internal static string KeyboardChangeToMonths_9CommandDescription => ResourceManager.GetString(ResourceStrings.Lookup(47308), UiStrings.resourceCulture);

        /// <summary>
        /// Gestures and GesturesDisplayText are fetched by two separate lookups, so nothing in this
        /// class keeps them in agreement. Changing the resource behind one leaves the text returned
        /// by the other untouched.
        /// </summary>
        internal static string KeyboardChangeToMonths_9CommandGestures => ResourceManager.GetString(ResourceStrings.Lookup(47393), UiStrings.resourceCulture);

        /// <summary>
        /// The display text is returned exactly as the resource holds it; no formatting is derived
        /// here from the Gestures string.
        /// </summary>
        internal static string KeyboardChangeToMonths_9CommandGesturesDisplayText => ResourceManager.GetString(ResourceStrings.Lookup(47472), UiStrings.resourceCulture);

        internal static string KeyboardChangeToMonths_9CommandName => ResourceManager.GetString(ResourceStrings.Lookup(47573), UiStrings.resourceCulture);

        internal static string KeyboardChangeToMonths_9CommandText => ResourceManager.GetString(ResourceStrings.Lookup(47644), UiStrings.resourceCulture);

        internal static string KeyboardChangeToMonths_9CommandTooltip => ResourceManager.GetString(ResourceStrings.Lookup(47715), UiStrings.resourceCulture);

        internal static string KeyboardChangeToWeeklyBarsCommandDescription => ResourceManager.GetString(ResourceStrings.Lookup(47792), UiStrings.resourceCulture);

        /// <summary>
        /// The gestures string is neither parsed nor validated in this getter, so a malformed entry
        /// passes through unchanged to whatever reads it.
        /// </summary>
        internal static string KeyboardChangeToWeeklyBarsCommandGestures => ResourceManager.GetString(ResourceStrings.Lookup(47881), UiStrings.resourceCulture);

        internal static string KeyboardChangeToWeeklyBarsCommandGesturesDisplayText => ResourceManager.GetString(ResourceStrings.Lookup(47964), UiStrings.resourceCulture);

        internal static string KeyboardChangeToWeeklyBarsCommandName => ResourceManager.GetString(ResourceStrings.Lookup(48069), UiStrings.resourceCulture);

        /// <summary>
        /// Text and Tooltip are separate entries, so a longer tooltip does not affect the shorter
        /// label, and an empty tooltip entry still leaves Text as it is.
        /// </summary>
        internal static string KeyboardChangeToWeeklyBarsCommandText => ResourceManager.GetString(ResourceStrings.Lookup(48144), UiStrings.resourceCulture);

        internal static string KeyboardChangeToWeeklyBarsCommandTooltip => ResourceManager.GetString(ResourceStrings.Lookup(48219), UiStrings.resourceCulture);

        /// <summary>
        /// The five year-range command sets follow the same six-property layout, each with its own
        /// keys. Adding another set means adding all six getters with fresh, unused numbers so that
        /// no two properties share a Lookup argument.
        /// </summary>
        internal static string KeyboardChangeToYears_1CommandDescription => ResourceManager.GetString(ResourceStrings.Lookup(48300), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_1CommandGestures => ResourceManager.GetString(ResourceStrings.Lookup(48383), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_1CommandGesturesDisplayText => ResourceManager.GetString(ResourceStrings.Lookup(48460), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_1CommandName => ResourceManager.GetString(ResourceStrings.Lookup(48559), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_1CommandText => ResourceManager.GetString(ResourceStrings.Lookup(48628), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_1CommandTooltip => ResourceManager.GetString(ResourceStrings.Lookup(48697), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_2CommandDescription => ResourceManager.GetString(ResourceStrings.Lookup(48772), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_2CommandGestures => ResourceManager.GetString(ResourceStrings.Lookup(48855), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_2CommandGesturesDisplayText => ResourceManager.GetString(ResourceStrings.Lookup(48932), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_2CommandName => ResourceManager.GetString(ResourceStrings.Lookup(49031), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_2CommandText => ResourceManager.GetString(ResourceStrings.Lookup(49100), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_2CommandTooltip => ResourceManager.GetString(ResourceStrings.Lookup(49169), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_3CommandDescription => ResourceManager.GetString(ResourceStrings.Lookup(49244), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_3CommandGestures => ResourceManager.GetString(ResourceStrings.Lookup(49327), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_3CommandGesturesDisplayText => ResourceManager.GetString(ResourceStrings.Lookup(49404), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_3CommandName => ResourceManager.GetString(ResourceStrings.Lookup(49503), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_3CommandText => ResourceManager.GetString(ResourceStrings.Lookup(49572), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_3CommandTooltip => ResourceManager.GetString(ResourceStrings.Lookup(49641), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_4CommandDescription => ResourceManager.GetString(ResourceStrings.Lookup(49716), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_4CommandGestures => ResourceManager.GetString(ResourceStrings.Lookup(49799), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_4CommandGesturesDisplayText => ResourceManager.GetString(ResourceStrings.Lookup(49876), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_4CommandName => ResourceManager.GetString(ResourceStrings.Lookup(49975), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_4CommandText => ResourceManager.GetString(ResourceStrings.Lookup(50044), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_4CommandTooltip => ResourceManager.GetString(ResourceStrings.Lookup(50113), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_5CommandDescription => ResourceManager.GetString(ResourceStrings.Lookup(50188), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_5CommandGestures => ResourceManager.GetString(ResourceStrings.Lookup(50271), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_5CommandGesturesDisplayText => ResourceManager.GetString(ResourceStrings.Lookup(50348), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_5CommandName => ResourceManager.GetString(ResourceStrings.Lookup(50447), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_5CommandText => ResourceManager.GetString(ResourceStrings.Lookup(50516), UiStrings.resourceCulture);

        internal static string KeyboardChangeToYears_5CommandTooltip => ResourceManager.GetString(ResourceStrings.Lookup(50585), UiStrings.resourceCulture);

        /// <summary>
        /// Every property in this set reads resourceCulture at call time, so a culture change
        /// affects the next read of any property here without any other step.
        /// </summary>
        internal static string LinkCustomLineCommandDescription => ResourceManager.GetString(ResourceStrings.Lookup(50660), UiStrings.resourceCulture);

        internal static string LinkCustomLineCommandGestures => ResourceManager.GetString(ResourceStrings.Lookup(50725), UiStrings.resourceCulture);

        internal static string LinkCustomLineCommandGesturesDisplayText => ResourceManager.GetString(ResourceStrings.Lookup(50784), UiStrings.resourceCulture);

        internal static string LinkCustomLineCommandName => ResourceManager.GetString(ResourceStrings.Lookup(50865), UiStrings.resourceCulture);

        internal static string LinkCustomLineCommandText => ResourceManager.GetString(ResourceStrings.Lookup(50916), UiStrings.resourceCulture);

        internal static string LinkCustomLineCommandTooltip => ResourceManager.GetString(ResourceStrings.Lookup(50967), UiStrings.resourceCulture);

        /// <summary>
        /// Only the stored text is returned; no path is built, resolved or checked for existence
        /// here, so a caller that opens it gets whatever value the resource holds.
        /// </summary>
        internal static string MainHelpFile => ResourceManager.GetString(ResourceStrings.Lookup(51024), UiStrings.resourceCulture);

        /// <summary>
        /// The horizontal and vertical tab-group commands each have their own complete set of six
        /// lookups; they share no keys, so editing one set's resources cannot change the other's
        /// text.
        /// </summary>
        internal static string MainViewNewHorizontalTabGroupCommandDescription => ResourceManager.GetString(ResourceStrings.Lookup(51049), UiStrings.resourceCulture);

        internal static string MainViewNewHorizontalTabGroupCommandGestures => ResourceManager.GetString(ResourceStrings.Lookup(51144), UiStrings.resourceCulture);

        internal static string MainViewNewHorizontalTabGroupCommandGesturesDisplayText => ResourceManager.GetString(ResourceStrings.Lookup(51233), UiStrings.resourceCulture);

        internal static string MainViewNewHorizontalTabGroupCommandName => ResourceManager.GetString(ResourceStrings.Lookup(51344), UiStrings.resourceCulture);

        internal static string MainViewNewHorizontalTabGroupCommandText => ResourceManager.GetString(ResourceStrings.Lookup(51425), UiStrings.resourceCulture);

        internal static string MainViewNewHorizontalTabGroupCommandTooltip => ResourceManager.GetString(ResourceStrings.Lookup(51506), UiStrings.resourceCulture);

        internal static string MainViewNewVerticalGroupCommandDescription => ResourceManager.GetString(ResourceStrings.Lookup(51593), UiStrings.resourceCulture);

        internal static string MainViewNewVerticalGroupCommandGestures => ResourceManager.GetString(ResourceStrings.Lookup(51678), UiStrings.resourceCulture);

        internal static string MainViewNewVerticalGroupCommandGesturesDisplayText => ResourceManager.GetString(ResourceStrings.Lookup(51757), UiStrings.resourceCulture);

        internal static string MainViewNewVerticalGroupCommandName => ResourceManager.GetString(ResourceStrings.Lookup(51858), UiStrings.resourceCulture);

        internal static string MainViewNewVerticalGroupCommandText => ResourceManager.GetString(ResourceStrings.Lookup(51929), UiStrings.resourceCulture);

        internal static string MainViewNewVerticalGroupCommandTooltip => ResourceManager.GetString(ResourceStrings.Lookup(52000), UiStrings.resourceCulture);

        /// <summary>
        /// Nothing here fills in or checks placeholders. The format text is returned exactly as the
        /// lookup gives it, so a mismatch between placeholders and arguments can only show up where
        /// the string is used.
        /// </summary>
        internal static string MarketLookupFormat => ResourceManager.GetString(ResourceStrings.Lookup(52077), UiStrings.resourceCulture);

        /// <summary>
        /// The value comes back as a single string; any splitting into separate choices does not
        /// happen in this getter.
        /// </summary>
        internal static string MarketNameChoices => ResourceManager.GetString(ResourceStrings.Lookup(52114), UiStrings.resourceCulture);

        /// <summary>
        /// Like MainHelpFile, this value is plain resource text, and no path handling or checking
        /// is done on it here.
        /// </summary>
        internal static string MarketPath => ResourceManager.GetString(ResourceStrings.Lookup(52149), UiStrings.resourceCulture);

        internal static string MarketPropertiesCommandName => ResourceManager.GetString(ResourceStrings.Lookup(52170), UiStrings.resourceCulture);

        internal static string MarketPropertiesCommandText => ResourceManager.GetString(ResourceStrings.Lookup(52225), UiStrings.resourceCulture);

        /// <summary>
        /// Each spreadsheet file type has two independent entries, an extension and a descriptive
        /// label. They are looked up separately, so a changed extension resource leaves the label
        /// as it was, and the reverse.
        /// </summary>
        internal static string MicrosoftExcel2007FileExtension => ResourceManager.GetString(ResourceStrings.Lookup(52280), UiStrings.resourceCulture);

        internal static string MicrosoftExcel2007Files => ResourceManager.GetString(ResourceStrings.Lookup(52343), UiStrings.resourceCulture);

        internal static string MicrosoftExcel97_2003FileExtension => ResourceManager.GetString(ResourceStrings.Lookup(52390), UiStrings.resourceCulture);

        internal static string MicrosoftExcel972003Files => ResourceManager.GetString(ResourceStrings.Lookup(52459), UiStrings.resourceCulture);

        /// <summary>
        /// Description, Name and Text in this set are separate lookups, so a culture missing one of
        /// them affects only that property.
        /// </summary>
        internal static string MobileDeviceManagementCommandDescription => ResourceManager.GetString(ResourceStrings.Lookup(52510), UiStrings.resourceCulture);

        internal static string MobileDeviceManagementCommandGestures => ResourceManager.GetString(ResourceStrings.Lookup(52591), UiStrings.resourceCulture);

        internal static string MobileDeviceManagementCommandGesturesDisplayText => ResourceManager.GetString(ResourceStrings.Lookup(52666), UiStrings.resourceCulture);

        internal static string MobileDeviceManagementCommandName => ResourceManager.GetString(ResourceStrings.Lookup(52763), UiStrings.resourceCulture);

        internal static string MobileDeviceManagementCommandText => ResourceManager.GetString(ResourceStrings.Lookup(52830), UiStrings.resourceCulture);

        internal static string MobileDeviceManagementCommandTooltip => ResourceManager.GetString(ResourceStrings.Lookup(52897), UiStrings.resourceCulture);

        /// <summary>
        /// Name and Text are separate lookups, so changing the visible label does not change the
        /// string returned for Name.
        /// </summary>
        internal static string MovePortfolioItemToBottomCommandDescription => ResourceManager.GetString(ResourceStrings.Lookup(52970), UiStrings.resourceCulture);

        internal static string MovePortfolioItemToBottomCommandGestures => ResourceManager.GetString(ResourceStrings.Lookup(53057), UiStrings.resourceCulture);

        internal static string MovePortfolioItemToBottomCommandGesturesDisplayText => ResourceManager.GetString(ResourceStrings.Lookup(53138), UiStrings.resourceCulture);

        internal static string MovePortfolioItemToBottomCommandName => ResourceManager.GetString(ResourceStrings.Lookup(53241), UiStrings.resourceCulture);

        internal static string MovePortfolioItemToBottomCommandText => ResourceManager.GetString(ResourceStrings.Lookup(53314), UiStrings.resourceCulture);

        /// <summary>
        /// A null result from GetString is passed straight through. These getters neither
        /// substitute a default nor throw on their own when an entry is missing, so any handling of
        /// that case falls to the code that reads the property.
        /// </summary>
        internal static string MovePortfolioItemToBottomCommandTooltip => ResourceManager.GetString(ResourceStrings.Lookup(53387), UiStrings.resourceCulture);
    }
}
