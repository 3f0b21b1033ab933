namespace MarketView
{
    internal sealed partial class UiStrings
    {
        internal static string DirectionUp {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(35349), resourceCulture);
            }
        }

        internal static string DirectionUpNoChange {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(35372), resourceCulture);
            }
        }

        internal static string Disclaimer {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(35411), resourceCulture);
            }
        }

        internal static string DisplayDataServiceAccountCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(35432), resourceCulture);
            }
        }

        internal static string DisplayDataServiceAccountCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(35519), resourceCulture);
            }
        }

        internal static string DisplayDataServiceAccountCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(35600), resourceCulture);
            }
        }

        internal static string DisplayDataServiceAccountCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(35703), resourceCulture);
            }
        }

        internal static string DisplayDataServiceAccountCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(35776), resourceCulture);
            }
        }

        internal static string DisplayDataServiceAccountCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(35849), resourceCulture);
            }
        }

        internal static string DisplaySettingsSectionName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(35928), resourceCulture);
            }
        }

        internal static string DisplayStartPageCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(35981), resourceCulture);
            }
        }

        internal static string DisplayStartPageCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36050), resourceCulture);
            }
        }

        internal static string DisplayStartPageCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36113), resourceCulture);
            }
        }

        internal static string DisplayStartPageCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36198), resourceCulture);
            }
        }

        internal static string DisplayStartPageCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36253), resourceCulture);
            }
        }

        internal static string DisplayStartPageCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36308), resourceCulture);
            }
        }

        internal static string DuplicateButtonTypeError {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36369), resourceCulture);
            }
        }

        internal static string DuplicateItemIdError {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36418), resourceCulture);
            }
        }

        internal static string EnterProductKeyCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36459), resourceCulture);
            }
        }

        internal static string EnterProductKeyCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36526), resourceCulture);
            }
        }

        internal static string EnterProductKeyCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36579), resourceCulture);
            }
        }

        internal static string EnterProductKeyCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36632), resourceCulture);
            }
        }

        internal static string ErrorAddSymbolsToPortfolioException {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36691), resourceCulture);
            }
        }

        internal static string ErrorContent {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36762), resourceCulture);
            }
        }

        internal static string ErrorConvertingToDate {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36787), resourceCulture);
            }
        }

        internal static string ErrorMainInstruction {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36830), resourceCulture);
            }
        }

        internal static string ErrorNotAllSymbolsAreValid {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36871), resourceCulture);
            }
        }

        internal static string ErrorNoValidSymbolsToAddToPortfolio {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36924), resourceCulture);
            }
        }

        internal static string ErrorShortMessageNotAllSymbolsAreValid {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(36995), resourceCulture);
            }
        }

        internal static string ErrorShortMessageNoValidSymbolsToAddToPortfolio {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37072), resourceCulture);
            }
        }

        internal static string ErrorShortMessageSymbolsAlreadyAddedToPortfolio {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37167), resourceCulture);
            }
        }

        internal static string ErrorSymbolsAlreadyAddedToPortfolio {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37262), resourceCulture);
            }
        }

        internal static string ExportCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37333), resourceCulture);
            }
        }

        internal static string ExportCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37382), resourceCulture);
            }
        }

        internal static string ExportCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37425), resourceCulture);
            }
        }

        internal static string ExportCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37490), resourceCulture);
            }
        }

        internal static string ExportCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37525), resourceCulture);
            }
        }

        internal static string ExportCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37560), resourceCulture);
            }
        }

        internal static string FileDoesntExist {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37601), resourceCulture);
            }
        }

        internal static string FileNotFoundFormat {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37632), resourceCulture);
            }
        }

        internal static string FmtContactCustomerSupport {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37669), resourceCulture);
            }
        }

        internal static string FolderBrowserDialogNoRootFolder {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37720), resourceCulture);
            }
        }

        internal static string GlassNotSupportedError {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37783), resourceCulture);
            }
        }

        internal static string GroupLookupFormat {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37828), resourceCulture);
            }
        }

        internal static string GroupPath {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37863), resourceCulture);
            }
        }

        internal static string HeaderFormatString {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37882), resourceCulture);
            }
        }

        internal static string HelpAboutCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37919), resourceCulture);
            }
        }

        internal static string HelpAboutCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(37974), resourceCulture);
            }
        }

        internal static string HelpAboutCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38023), resourceCulture);
            }
        }

        internal static string HelpAboutCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38094), resourceCulture);
            }
        }

        internal static string HelpAboutCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38135), resourceCulture);
            }
        }

        internal static string HelpAboutCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38176), resourceCulture);
            }
        }

        internal static string HelpCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38223), resourceCulture);
            }
        }

        internal static string HelpCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38268), resourceCulture);
            }
        }

        internal static string HelpCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38307), resourceCulture);
            }
        }

        internal static string HelpCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38368), resourceCulture);
            }
        }

        internal static string HelpCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38399), resourceCulture);
            }
        }

        internal static string HelpCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38430), resourceCulture);
            }
        }

        internal static string HelpRemoteSupportCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38467), resourceCulture);
            }
        }

        internal static string HelpRemoteSupportCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38538), resourceCulture);
            }
        }

        internal static string HelpRemoteSupportCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38603), resourceCulture);
            }
        }

        internal static string HelpRemoteSupportCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38690), resourceCulture);
            }
        }

        internal static string HelpRemoteSupportCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38747), resourceCulture);
            }
        }

        internal static string HelpRemoteSupportCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38804), resourceCulture);
            }
        }

        internal static string HelpSupportConnectionAssistanceCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38867), resourceCulture);
            }
        }

        internal static string HelpSupportConnectionAssistanceCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(38966), resourceCulture);
            }
        }

        internal static string HelpSupportConnectionAssistanceCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39051), resourceCulture);
            }
        }

        internal static string HelpSupportConnectionAssistanceCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39136), resourceCulture);
            }
        }

        internal static string HideIndicatorCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39227), resourceCulture);
            }
        }

        internal static string HideIndicatorCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39290), resourceCulture);
            }
        }

        internal static string HideIndicatorCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39347), resourceCulture);
            }
        }

        internal static string HideIndicatorCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39426), resourceCulture);
            }
        }

        internal static string HideIndicatorCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39475), resourceCulture);
            }
        }

        internal static string HideIndicatorCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39524), resourceCulture);
            }
        }

        internal static string IndicatorPath {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39579), resourceCulture);
            }
        }

        internal static string IntelliScanCollectionTitleFormat {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39606), resourceCulture);
            }
        }

        internal static string IntelliScanFileExtension {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39671), resourceCulture);
            }
        }

        internal static string IntelliScanFiles {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39720), resourceCulture);
            }
        }

        internal static string IntelliScanFilesExtension {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39753), resourceCulture);
            }
        }

        internal static string IntelliScanIsAlreadyOpenPropmpt {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39804), resourceCulture);
            }
        }

        internal static string IntelliScanMoveToNextTabGroupCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39867), resourceCulture);
            }
        }

        internal static string IntelliScanMoveToNextTabGroupCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(39962), resourceCulture);
            }
        }

        internal static string IntelliScanMoveToNextTabGroupCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(40051), resourceCulture);
            }
        }

        internal static string IntelliScanMoveToNextTabGroupCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(40162), resourceCulture);
            }
        }

        internal static string IntelliScanMoveToNextTabGroupCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(40243), resourceCulture);
            }
        }

        internal static string IntelliScanMoveToNextTabGroupCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(40324), resourceCulture);
            }
        }
    }
}
