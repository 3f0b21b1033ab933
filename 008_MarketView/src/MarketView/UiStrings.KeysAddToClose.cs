/*
 * Exposes user-interface text as static read-only properties: each getter turns a fixed integer
 * into a resource name through ResourceStrings.Lookup, then asks the class's ResourceManager for
 * that name in resourceCulture. Nothing is cached in this file, so every read repeats both the
 * lookup and the fetch. A change to resourceCulture between two reads therefore shows up on the
 * next read. The properties share no state of their own and need no call order; they only rely on
 * ResourceManager and resourceCulture being usable at the moment of the read.
 */
namespace MarketView {
    internal sealed partial class UiStrings {
        
        /// <summary>
        /// The integer passed to ResourceStrings.Lookup is the only thing that picks the text.
        /// Changing 26507 would point this property at a different resource while its name stays
        /// the same, so callers would silently get other text.
        /// </summary>
        internal static string AddToPortfolioCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(26507), resourceCulture);
            }
        }
        
        /// <summary>
        /// Read under its own integer rather than derived from AddToPortfolioCommandText, so the
        /// label and the tooltip are separate resources and can be edited independently.
        /// </summary>
        internal static string AddToPortfolioCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(26558), resourceCulture);
            }
        }
        
        /// <summary>
        /// Unlike the command properties around it, this one stands alone and has no Text, Tooltip
        /// or Gestures siblings; it is still a plain resource fetch with no processing of the
        /// returned text.
        /// </summary>
        internal static string AllFiles {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(26615), resourceCulture);
            }
        }
        
        /// <summary>
        /// Opens the AllowChartInteractions group of six properties: Description, Gestures,
        /// GesturesDisplayText, Name, Text and Tooltip. Each uses its own integer, from 26632 up to
        /// 27019, so the six pieces of command text live as six separate resources.
        /// </summary>
        internal static string AllowChartInteractionsCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(26632), resourceCulture);
            }
        }
        
        /// <summary>
        /// Gestures and GesturesDisplayText are fetched under different integers (26713 and 26788).
        /// The getter returns the stored text unchanged, so nothing here keeps the two consistent
        /// or interprets the gesture text; any use of it happens in the code that reads it.
        /// </summary>
        internal static string AllowChartInteractionsCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(26713), resourceCulture);
            }
        }
        
        internal static string AllowChartInteractionsCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(26788), resourceCulture);
            }
        }
        
        /// <summary>
        /// Name is fetched from resources like the user-facing strings, so whatever code relies on
        /// it sees the text for the current resourceCulture, not a fixed constant.
        /// </summary>
        internal static string AllowChartInteractionsCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(26885), resourceCulture);
            }
        }
        
        internal static string AllowChartInteractionsCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(26952), resourceCulture);
            }
        }
        
        internal static string AllowChartInteractionsCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27019), resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter returns the raw resource text and applies no formatting. Any placeholders it
        /// contains are filled, if at all, by whoever reads it, and that caller must supply
        /// matching arguments.
        /// </summary>
        internal static string AnimationLoadErrorFormat {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27092), resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns resource text for the current culture on each read; since nothing is stored, a
        /// status bar that reads it once keeps the old text after a culture change until it reads
        /// it again.
        /// </summary>
        internal static string ApplicationSettingsStatusBarLabel {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27141), resourceCulture);
            }
        }
        
        /// <summary>
        /// The group name and the section name just below use separate integers (27208 and 27279),
        /// so they are separate resources even though both describe startup settings.
        /// </summary>
        internal static string ApplicationStartupSettingsGroupName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27208), resourceCulture);
            }
        }
        
        internal static string ApplicationStartupSettingsSectionName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27279), resourceCulture);
            }
        }
        
        /// <summary>
        /// The ApplyDurationRange group repeats the six-suffix layout of AllowChartInteractions,
        /// with integers 27354 through 27701 rising in file order.
        /// </summary>
        internal static string ApplyDurationRangeCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27354), resourceCulture);
            }
        }
        
        internal static string ApplyDurationRangeCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27427), resourceCulture);
            }
        }
        
        internal static string ApplyDurationRangeCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27494), resourceCulture);
            }
        }
        
        internal static string ApplyDurationRangeCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27583), resourceCulture);
            }
        }
        
        internal static string ApplyDurationRangeCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27642), resourceCulture);
            }
        }
        
        internal static string ApplyDurationRangeCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27701), resourceCulture);
            }
        }
        
        /// <summary>
        /// Each BarDuration_ property fetches exactly one resource. Nothing here maps a duration
        /// value to a property, so any mapping from a value to one of these strings is done by the
        /// code that reads them.
        /// </summary>
        internal static string BarDuration_Day {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27766), resourceCulture);
            }
        }
        
        internal static string BarDuration_Hour {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27797), resourceCulture);
            }
        }
        
        internal static string BarDuration_Hour4 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27830), resourceCulture);
            }
        }
        
        internal static string BarDuration_Minute {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27865), resourceCulture);
            }
        }
        
        /// <summary>
        /// The integers follow the order of the properties in the file, not the number in the name.
        /// Minute15 gets 27902, Minute30 gets 27943 and Minute5 comes after them with 27984.
        /// </summary>
        internal static string BarDuration_Minute15 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27902), resourceCulture);
            }
        }
        
        internal static string BarDuration_Minute30 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27943), resourceCulture);
            }
        }
        
        internal static string BarDuration_Minute5 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(27984), resourceCulture);
            }
        }
        
        internal static string BarDuration_Month {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28023), resourceCulture);
            }
        }
        
        /// <summary>
        /// None is read like every other entry. The getter has no special case and returns whatever
        /// text the resource holds for it.
        /// </summary>
        internal static string BarDuration_None {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28058), resourceCulture);
            }
        }
        
        internal static string BarDuration_Week {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28091), resourceCulture);
            }
        }
        
        /// <summary>
        /// Starts the BarRange_ properties, which run from 28124 to 28739 in file order. Custom is
        /// fetched like the fixed ranges, with no special handling here.
        /// </summary>
        internal static string BarRange_Custom {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28124), resourceCulture);
            }
        }
        
        internal static string BarRange_Day1 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28155), resourceCulture);
            }
        }
        
        internal static string BarRange_Day2 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28182), resourceCulture);
            }
        }
        
        internal static string BarRange_Day3 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28209), resourceCulture);
            }
        }
        
        /// <summary>
        /// The Hour1, Hour4 and Hour8 range texts are three independent resources (28236, 28265 and
        /// 28294). Adding another range means adding another property with its own Lookup argument;
        /// none is generated from the number in the name.
        /// </summary>
        internal static string BarRange_Hour1 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28236), resourceCulture);
            }
        }
        
        internal static string BarRange_Hour4 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28265), resourceCulture);
            }
        }
        
        internal static string BarRange_Hour8 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28294), resourceCulture);
            }
        }
        
        internal static string BarRange_Month1 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28323), resourceCulture);
            }
        }
        
        internal static string BarRange_Month2 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28354), resourceCulture);
            }
        }
        
        internal static string BarRange_Month3 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28385), resourceCulture);
            }
        }
        
        internal static string BarRange_Month6 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28416), resourceCulture);
            }
        }
        
        internal static string BarRange_Month9 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28447), resourceCulture);
            }
        }
        
        /// <summary>
        /// None has its own resource like every other range, so an empty-range label shows whatever
        /// text that resource holds rather than being left blank by this getter.
        /// </summary>
        internal static string BarRange_None {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28478), resourceCulture);
            }
        }
        
        internal static string BarRange_Week1 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28505), resourceCulture);
            }
        }
        
        internal static string BarRange_Week2 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28534), resourceCulture);
            }
        }
        
        internal static string BarRange_Week3 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28563), resourceCulture);
            }
        }
        
        internal static string BarRange_Year1 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28592), resourceCulture);
            }
        }
        
        /// <summary>
        /// Year10 sits between Year1 and Year2 in the file, and its integer 28621 lies between
        /// their 28592 and 28652, matching its position rather than the size of the range.
        /// </summary>
        internal static string BarRange_Year10 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28621), resourceCulture);
            }
        }
        
        internal static string BarRange_Year2 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28652), resourceCulture);
            }
        }
        
        internal static string BarRange_Year3 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28681), resourceCulture);
            }
        }
        
        internal static string BarRange_Year4 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28710), resourceCulture);
            }
        }
        
        internal static string BarRange_Year5 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28739), resourceCulture);
            }
        }
        
        /// <summary>
        /// Four BindingExpressionCalculatedValue properties follow, fetched under 28768, 28845,
        /// 28912 and 28989. They return text only; nothing here evaluates or binds anything with
        /// it.
        /// </summary>
        internal static string BindingExpressionCalculatedValueMarket {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28768), resourceCulture);
            }
        }
        
        internal static string BindingExpressionCalculatedValues {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28845), resourceCulture);
            }
        }
        
        internal static string BindingExpressionCalculatedValueSymbol {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28912), resourceCulture);
            }
        }
        
        internal static string BindingExpressionCalculatedValueTimeStamp {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(28989), resourceCulture);
            }
        }
        
        /// <summary>
        /// The BringOpenViewToForeground group again has the six command suffixes, with integers
        /// 29072 to 29489. Its GesturesDisplayText (29240) and Gestures (29159) are separate
        /// resources, as in the other groups.
        /// </summary>
        internal static string BringOpenViewToForegroundCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(29072), resourceCulture);
            }
        }
        
        internal static string BringOpenViewToForegroundCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(29159), resourceCulture);
            }
        }
        
        internal static string BringOpenViewToForegroundCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(29240), resourceCulture);
            }
        }
        
        internal static string BringOpenViewToForegroundCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(29343), resourceCulture);
            }
        }
        
        internal static string BringOpenViewToForegroundCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(29416), resourceCulture);
            }
        }
        
        internal static string BringOpenViewToForegroundCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(29489), resourceCulture);
            }
        }
        
        /// <summary>
        /// The CancelProcess group has the same six-part command text, fetched under 29568 through
        /// 29865; nothing here runs or cancels anything.
        /// </summary>
        internal static string CancelProcessCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(29568), resourceCulture);
            }
        }
        
        internal static string CancelProcessCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(29631), resourceCulture);
            }
        }
        
        internal static string CancelProcessCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(29688), resourceCulture);
            }
        }
        
        internal static string CancelProcessCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(29767), resourceCulture);
            }
        }
        
        internal static string CancelProcessCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(29816), resourceCulture);
            }
        }
        
        internal static string CancelProcessCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(29865), resourceCulture);
            }
        }
        
        /// <summary>
        /// A standalone message string, fetched fresh on each read like the rest, so it follows the
        /// current resourceCulture when it is shown.
        /// </summary>
        internal static string CantApplySomeTemplateIndicators {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(29920), resourceCulture);
            }
        }
        
        internal static string CategoryLookupFormat {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(29983), resourceCulture);
            }
        }
        
        /// <summary>
        /// CategoryPath and CategoryLookupFormat use separate integers (30024 and 29983), so the
        /// path text and the lookup text can differ. The getter performs no path or format handling
        /// of its own.
        /// </summary>
        internal static string CategoryPath {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30024), resourceCulture);
            }
        }
        
        internal static string CategoryTypeLookupFormat {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30049), resourceCulture);
            }
        }
        
        /// <summary>
        /// The CategoryType pair mirrors the Category pair just above, with its own integers (30049
        /// and 30098), so the two pairs are independent resources.
        /// </summary>
        internal static string CategoryTypePath {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30098), resourceCulture);
            }
        }
        
        internal static string ChartXAxisLabelFormat {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30131), resourceCulture);
            }
        }
        
        /// <summary>
        /// The ClearCache group has the usual six command strings (30174 to 30441). The getters
        /// only fetch text and do not touch any cache themselves.
        /// </summary>
        internal static string ClearCacheCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30174), resourceCulture);
            }
        }
        
        internal static string ClearCacheCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30231), resourceCulture);
            }
        }
        
        internal static string ClearCacheCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30282), resourceCulture);
            }
        }
        
        internal static string ClearCacheCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30355), resourceCulture);
            }
        }
        
        internal static string ClearCacheCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30398), resourceCulture);
            }
        }
        
        internal static string ClearCacheCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30441), resourceCulture);
            }
        }
        
        /// <summary>
        /// ClearCacheComplete sits outside the six command suffixes but is fetched the same way,
        /// under 30490, right after the ClearCache tooltip.
        /// </summary>
        internal static string ClearCacheComplete {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30490), resourceCulture);
            }
        }
        
        /// <summary>
        /// The CloseAll group repeats the six-suffix layout with integers 30527 to 30774; the
        /// Gestures and GesturesDisplayText entries are again separate resources.
        /// </summary>
        internal static string CloseAllCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30527), resourceCulture);
            }
        }
        
        internal static string CloseAllCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30580), resourceCulture);
            }
        }
        
        internal static string CloseAllCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30627), resourceCulture);
            }
        }
        
        internal static string CloseAllCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30696), resourceCulture);
            }
        }
        
        internal static string CloseAllCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30735), resourceCulture);
            }
        }
        
        internal static string CloseAllCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30774), resourceCulture);
            }
        }
        
        /// <summary>
        /// The last property here continues the rising integer sequence with 30819 and, like the
        /// others, returns the resource text for the current resourceCulture on every read.
        /// </summary>
        internal static string CloseAllIntelliScanTabsCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(30819), resourceCulture);
            }
        }
    }
}
