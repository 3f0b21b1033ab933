namespace MarketView {
    
    internal sealed partial class UiStrings {
        
        internal static string RemoveIndicatorCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(63269), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(63330), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(63413), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(63466), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(63519), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorFromFavoritesCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(63578), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorsCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(63657), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorsCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(63726), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorsCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(63789), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorsCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(63874), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorsCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(63929), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorsCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(63984), resourceCulture);
            }
        }
        
        internal static string RenameIntelliScanCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64045), resourceCulture);
            }
        }
        
        internal static string RenameIntelliScanCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64116), resourceCulture);
            }
        }
        
        internal static string RenameIntelliScanCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64181), resourceCulture);
            }
        }
        
        internal static string RenameIntelliScanCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64268), resourceCulture);
            }
        }
        
        internal static string RenameIntelliScanCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64325), resourceCulture);
            }
        }
        
        internal static string RenameIntelliScanCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64382), resourceCulture);
            }
        }
        
        internal static string RenewCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64445), resourceCulture);
            }
        }
        
        internal static string RenewCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64492), resourceCulture);
            }
        }
        
        internal static string RenewCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64525), resourceCulture);
            }
        }
        
        internal static string RenewCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64558), resourceCulture);
            }
        }
        
        internal static string ReopenIntelliScanPrompt {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64597), resourceCulture);
            }
        }
        
        internal static string ReopenPortfolioPrompt {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64644), resourceCulture);
            }
        }
        
        internal static string ReplaceTemplateSettings {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64687), resourceCulture);
            }
        }
        
        internal static string ReportHeaderFormatString {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64734), resourceCulture);
            }
        }
        
        internal static string ResetFactoryTemplateStatusBarLabel {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64783), resourceCulture);
            }
        }
        
        internal static string ResetMarketTreeCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64852), resourceCulture);
            }
        }
        
        internal static string ResetMarketTreeCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64919), resourceCulture);
            }
        }
        
        internal static string ResetMarketTreeCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(64980), resourceCulture);
            }
        }
        
        internal static string ResetMarketTreeCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65063), resourceCulture);
            }
        }
        
        internal static string ResetMarketTreeCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65116), resourceCulture);
            }
        }
        
        internal static string ResetMarketTreeCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65169), resourceCulture);
            }
        }
        
        internal static string RestoreToParentWindowTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65228), resourceCulture);
            }
        }
        
        internal static string ResumeCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65285), resourceCulture);
            }
        }
        
        internal static string ResumeCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65334), resourceCulture);
            }
        }
        
        internal static string ResumeCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65377), resourceCulture);
            }
        }
        
        internal static string ResumeCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65442), resourceCulture);
            }
        }
        
        internal static string ResumeCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65477), resourceCulture);
            }
        }
        
        internal static string ResumeCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65512), resourceCulture);
            }
        }
        
        internal static string SaveAsIntelliScanCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65553), resourceCulture);
            }
        }
        
        internal static string SaveAsIntelliScanCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65624), resourceCulture);
            }
        }
        
        internal static string SaveAsIntelliScanCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65689), resourceCulture);
            }
        }
        
        internal static string SaveAsIntelliScanCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65776), resourceCulture);
            }
        }
        
        internal static string SaveAsIntelliScanCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65833), resourceCulture);
            }
        }
        
        internal static string SaveAsIntelliScanCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65890), resourceCulture);
            }
        }
        
        internal static string SaveAsTemplateCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(65953), resourceCulture);
            }
        }
        
        internal static string SaveAsTemplateCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66018), resourceCulture);
            }
        }
        
        internal static string SaveAsTemplateCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66077), resourceCulture);
            }
        }
        
        internal static string SaveAsTemplateCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66158), resourceCulture);
            }
        }
        
        internal static string SaveAsTemplateCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66209), resourceCulture);
            }
        }
        
        internal static string SaveAsTemplateCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66260), resourceCulture);
            }
        }
        
        internal static string SaveIntelliScanCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66317), resourceCulture);
            }
        }
        
        internal static string SaveIntelliScanCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66384), resourceCulture);
            }
        }
        
        internal static string SaveIntelliScanCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66445), resourceCulture);
            }
        }
        
        internal static string SaveIntelliScanCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66528), resourceCulture);
            }
        }
        
        internal static string SaveIntelliScanCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66581), resourceCulture);
            }
        }
        
        internal static string SaveIntelliScanCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66634), resourceCulture);
            }
        }
        
        internal static string SaveIntelliScanPrompt {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66693), resourceCulture);
            }
        }
        
        internal static string SavePortfolioPrompt {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66736), resourceCulture);
            }
        }
        
        internal static string SaveTemplateCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66775), resourceCulture);
            }
        }
        
        internal static string SaveTemplateCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66836), resourceCulture);
            }
        }
        
        internal static string SaveTemplateCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66891), resourceCulture);
            }
        }
        
        internal static string SaveTemplateCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(66968), resourceCulture);
            }
        }
        
        internal static string SaveTemplateCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67015), resourceCulture);
            }
        }
        
        internal static string SaveTemplateCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67062), resourceCulture);
            }
        }
        
        internal static string SaveWhileClosingPrompt {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67115), resourceCulture);
            }
        }
        
        internal static string SearchTextNotFound {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67160), resourceCulture);
            }
        }
        
        internal static string SectorLookupFormat {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67197), resourceCulture);
            }
        }
        
        internal static string SectorPath {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67234), resourceCulture);
            }
        }
        
        internal static string ShowCrosshairCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67255), resourceCulture);
            }
        }
        
        internal static string ShowCrosshairCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67318), resourceCulture);
            }
        }
        
        internal static string ShowCrosshairCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67375), resourceCulture);
            }
        }
        
        internal static string ShowCrosshairCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67454), resourceCulture);
            }
        }
        
        internal static string ShowCrosshairCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67503), resourceCulture);
            }
        }
        
        internal static string ShowCrosshairCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67552), resourceCulture);
            }
        }
        
        internal static string ShowExchangeScheduleCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67607), resourceCulture);
            }
        }
        
        internal static string ShowExchangeScheduleCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67684), resourceCulture);
            }
        }
        
        internal static string ShowExchangeScheduleCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67755), resourceCulture);
            }
        }
        
        internal static string ShowExchangeScheduleCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67848), resourceCulture);
            }
        }
        
        internal static string ShowExchangeScheduleCommandText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67911), resourceCulture);
            }
        }
        
        internal static string ShowExchangeScheduleCommandTooltip {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(67974), resourceCulture);
            }
        }
        
        internal static string ShowFiltersCommandDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68043), resourceCulture);
            }
        }
        
        internal static string ShowFiltersCommandGestures {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68102), resourceCulture);
            }
        }
        
        internal static string ShowFiltersCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68155), resourceCulture);
            }
        }
        
        internal static string ShowFiltersCommandName {
            get {
                return ResourceManager.GetString(ResourceStrings.Lookup(68230), resourceCulture);
            }
        }
    }
}
