namespace MarketView {
    internal sealed partial class UiStrings {
        
        internal static string ShowFiltersCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68275), resourceCulture);
            }
        }
        
        internal static string ShowFiltersCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68320), resourceCulture);
            }
        }
        
        internal static string ShowGridlinesCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68371), resourceCulture);
            }
        }
        
        internal static string ShowGridlinesCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68434), resourceCulture);
            }
        }
        
        internal static string ShowGridlinesCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68491), resourceCulture);
            }
        }
        
        internal static string ShowGridlinesCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68570), resourceCulture);
            }
        }
        
        internal static string ShowGridlinesCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68619), resourceCulture);
            }
        }
        
        internal static string ShowGridlinesCommandToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68668), resourceCulture);
            }
        }
        
        internal static string ShowHorizontalCrossHairCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68723), resourceCulture);
            }
        }
        
        internal static string ShowHorizontalCrossHairCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68806), resourceCulture);
            }
        }
        
        internal static string ShowHorizontalCrossHairCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68883), resourceCulture);
            }
        }
        
        internal static string ShowHorizontalCrossHairCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68982), resourceCulture);
            }
        }
        
        internal static string ShowHorizontalCrossHairCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(69051), resourceCulture);
            }
        }
        
        internal static string ShowHorizontalCrossHairCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(69120), resourceCulture);
            }
        }
        
        internal static string ShowProfitCalcCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(69195), resourceCulture);
            }
        }
        
        internal static string ShowProfitCalcCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(69260), resourceCulture);
            }
        }
        
        internal static string ShowProfitCalcCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(69319), resourceCulture);
            }
        }
        
        internal static string ShowProfitCalcCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(69400), resourceCulture);
            }
        }
        
        internal static string ShowProfitCalcCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(69451), resourceCulture);
            }
        }
        
        internal static string ShowProfitCalcCommandToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(69502), resourceCulture);
            }
        }
        
        internal static string ShowTargetShooterCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(69559), resourceCulture);
            }
        }
        
        internal static string ShowTargetShooterCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(69630), resourceCulture);
            }
        }
        
        internal static string ShowTargetShooterCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(69695), resourceCulture);
            }
        }
        
        internal static string ShowTargetShooterCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(69782), resourceCulture);
            }
        }
        
        internal static string ShowTargetShooterCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(69839), resourceCulture);
            }
        }
        
        internal static string ShowTargetShooterCommandToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(69896), resourceCulture);
            }
        }
        
        internal static string ShowVerticalCrossHairCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(69959), resourceCulture);
            }
        }
        
        internal static string ShowVerticalCrossHairCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70038), resourceCulture);
            }
        }
        
        internal static string ShowVerticalCrossHairCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70111), resourceCulture);
            }
        }
        
        internal static string ShowVerticalCrossHairCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70206), resourceCulture);
            }
        }
        
        internal static string ShowVerticalCrossHairCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70271), resourceCulture);
            }
        }
        
        internal static string ShowVerticalCrossHairCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70336), resourceCulture);
            }
        }
        
        internal static string StartPageAction1 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70407), resourceCulture);
            }
        }
        
        internal static string StartPageAction2 {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70440), resourceCulture);
            }
        }
        
        internal static string StartPageElementName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70473), resourceCulture);
            }
        }
        
        internal static string StartPageHelpLinks {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70514), resourceCulture);
            }
        }
        
        internal static string StartPageNews {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70551), resourceCulture);
            }
        }
        
        internal static string StartPageTabHeader {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70578), resourceCulture);
            }
        }
        
        internal static string StartPageTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70615), resourceCulture);
            }
        }
        
        internal static string StartPageTutorialLinks {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70648), resourceCulture);
            }
        }
        
        internal static string StartupSettingsSectionName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70693), resourceCulture);
            }
        }
        
        internal static string StatusActivationExpires {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70746), resourceCulture);
            }
        }
        
        internal static string StatusActivationExpiresNow {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70793), resourceCulture);
            }
        }
        
        internal static string StatusLicenseActivated {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70846), resourceCulture);
            }
        }
        
        internal static string StatusLicenseExpired {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70891), resourceCulture);
            }
        }
        
        internal static string StatusNoLicense {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70932), resourceCulture);
            }
        }
        
        internal static string StatusRegistrationExpired {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(70963), resourceCulture);
            }
        }
        
        internal static string StatusRegistrationExpires {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71014), resourceCulture);
            }
        }
        
        internal static string StatusRegistrationExpiresNow {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71065), resourceCulture);
            }
        }
        
        internal static string SymbolInUseOrEmpty {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71122), resourceCulture);
            }
        }
        
        internal static string SymbolIsEmpty {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71159), resourceCulture);
            }
        }
        
        internal static string SymbolIsInUse {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71186), resourceCulture);
            }
        }
        
        internal static string SymbolIsInvalid {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71213), resourceCulture);
            }
        }
        
        internal static string SymbolIsOK {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71244), resourceCulture);
            }
        }
        
        internal static string SymbolNameChoices {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71265), resourceCulture);
            }
        }
        
        internal static string TemplateManagementCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71300), resourceCulture);
            }
        }
        
        internal static string TemplateManagementCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71373), resourceCulture);
            }
        }
        
        internal static string TemplateManagementCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71440), resourceCulture);
            }
        }
        
        internal static string TemplateManagementCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71529), resourceCulture);
            }
        }
        
        internal static string TemplateManagementCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71588), resourceCulture);
            }
        }
        
        internal static string TemplateManagementCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71647), resourceCulture);
            }
        }
        
        internal static string ToggleDrawingCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71712), resourceCulture);
            }
        }
        
        internal static string ToggleDrawingCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71775), resourceCulture);
            }
        }
        
        internal static string ToggleDrawingCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71832), resourceCulture);
            }
        }
        
        internal static string ToggleDrawingCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71911), resourceCulture);
            }
        }
        
        internal static string ToggleDrawingCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(71960), resourceCulture);
            }
        }
        
        internal static string ToggleDrawingCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72009), resourceCulture);
            }
        }
        
        internal static string UnableToOpenFileWhenDialogIsOpen {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72064), resourceCulture);
            }
        }
        
        internal static string UnableToOpenIntelliscanFile {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72129), resourceCulture);
            }
        }
        
        internal static string UnableToOpenPortfolioFile {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72184), resourceCulture);
            }
        }
        
        internal static string UnLinkCustomLineCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72235), resourceCulture);
            }
        }
        
        internal static string UnLinkCustomLineCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72304), resourceCulture);
            }
        }
        
        internal static string UnLinkCustomLineCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72367), resourceCulture);
            }
        }
        
        internal static string UnLinkCustomLineCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72452), resourceCulture);
            }
        }
        
        internal static string UnLinkCustomLineCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72507), resourceCulture);
            }
        }
        
        internal static string UnLinkCustomLineCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72562), resourceCulture);
            }
        }
        
        internal static string WindowTitleFormat {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72623), resourceCulture);
            }
        }
        
        internal static string WindowTitleReactivationRequired {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72658), resourceCulture);
            }
        }
        
        internal static string WindowTitleRegistrationPeriodEnd {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72721), resourceCulture);
            }
        }
        
        internal static string WindowTitleRegistrationPeriodEnded {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72786), resourceCulture);
            }
        }
        
        internal static string WindowTitleRegistrationPeriodEnds {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72855), resourceCulture);
            }
        }
        
        internal static string XMLFiles {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72922), resourceCulture);
            }
        }
        
        internal static string XMLFilesExtension {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(72939), resourceCulture);
            }
        }
    }
}
