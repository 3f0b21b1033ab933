namespace MarketView {
    
    internal sealed partial class UiStrings {
        
        internal static string RemoveIndicatorCommandGestures {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(63269), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorCommandGesturesDisplayText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(63330), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorCommandName {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(63413), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorCommandText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(63466), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorCommandTooltip {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(63519), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorFromFavoritesCommandText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(63578), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorsCommandDescription {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(63657), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorsCommandGestures {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(63726), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorsCommandGesturesDisplayText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(63789), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorsCommandName {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(63874), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorsCommandText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(63929), resourceCulture);
            }
        }
        
        internal static string RemoveIndicatorsCommandTooltip {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(63984), resourceCulture);
            }
        }
        
        internal static string RenameIntelliScanCommandDescription {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64045), resourceCulture);
            }
        }
        
        internal static string RenameIntelliScanCommandGestures {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64116), resourceCulture);
            }
        }
        
        internal static string RenameIntelliScanCommandGesturesDisplayText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64181), resourceCulture);
            }
        }
        
        internal static string RenameIntelliScanCommandName {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64268), resourceCulture);
            }
        }
        
        internal static string RenameIntelliScanCommandText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64325), resourceCulture);
            }
        }
        
        internal static string RenameIntelliScanCommandTooltip {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64382), resourceCulture);
            }
        }
        
        internal static string RenewCommandDescription {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64445), resourceCulture);
            }
        }
        
        internal static string RenewCommandName {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64492), resourceCulture);
            }
        }
        
        internal static string RenewCommandText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64525), resourceCulture);
            }
        }
        
        internal static string RenewCommandTooltip {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64558), resourceCulture);
            }
        }
        
        internal static string ReopenIntelliScanPrompt {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64597), resourceCulture);
            }
        }
        
        internal static string ReopenPortfolioPrompt {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64644), resourceCulture);
            }
        }
        
        internal static string ReplaceTemplateSettings {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64687), resourceCulture);
            }
        }
        
        internal static string ReportHeaderFormatString {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64734), resourceCulture);
            }
        }
        
        internal static string ResetFactoryTemplateStatusBarLabel {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64783), resourceCulture);
            }
        }
        
        internal static string ResetMarketTreeCommandDescription {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64852), resourceCulture);
            }
        }
        
        internal static string ResetMarketTreeCommandGestures {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64919), resourceCulture);
            }
        }
        
        internal static string ResetMarketTreeCommandGesturesDisplayText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(64980), resourceCulture);
            }
        }
        
        internal static string ResetMarketTreeCommandName {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65063), resourceCulture);
            }
        }
        
        internal static string ResetMarketTreeCommandText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65116), resourceCulture);
            }
        }
        
        internal static string ResetMarketTreeCommandTooltip {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65169), resourceCulture);
            }
        }
        
        internal static string RestoreToParentWindowTooltip {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65228), resourceCulture);
            }
        }
        
        internal static string ResumeCommandDescription {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65285), resourceCulture);
            }
        }
        
        internal static string ResumeCommandGestures {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65334), resourceCulture);
            }
        }
        
        internal static string ResumeCommandGesturesDisplayText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65377), resourceCulture);
            }
        }
        
        internal static string ResumeCommandName {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65442), resourceCulture);
            }
        }
        
        internal static string ResumeCommandText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65477), resourceCulture);
            }
        }
        
        internal static string ResumeCommandTooltip {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65512), resourceCulture);
            }
        }
        
        internal static string SaveAsIntelliScanCommandDescription {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65553), resourceCulture);
            }
        }
        
        internal static string SaveAsIntelliScanCommandGestures {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65624), resourceCulture);
            }
        }
        
        internal static string SaveAsIntelliScanCommandGesturesDisplayText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65689), resourceCulture);
            }
        }
        
        internal static string SaveAsIntelliScanCommandName {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65776), resourceCulture);
            }
        }
        
        internal static string SaveAsIntelliScanCommandText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65833), resourceCulture);
            }
        }
        
        internal static string SaveAsIntelliScanCommandTooltip {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65890), resourceCulture);
            }
        }
        
        internal static string SaveAsTemplateCommandDescription {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(65953), resourceCulture);
            }
        }
        
        internal static string SaveAsTemplateCommandGestures {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66018), resourceCulture);
            }
        }
        
        internal static string SaveAsTemplateCommandGesturesDisplayText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66077), resourceCulture);
            }
        }
        
        internal static string SaveAsTemplateCommandName {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66158), resourceCulture);
            }
        }
        
        internal static string SaveAsTemplateCommandText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66209), resourceCulture);
            }
        }
        
        internal static string SaveAsTemplateCommandTooltip {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66260), resourceCulture);
            }
        }
        
        internal static string SaveIntelliScanCommandDescription {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66317), resourceCulture);
            }
        }
        
        internal static string SaveIntelliScanCommandGestures {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66384), resourceCulture);
            }
        }
        
        internal static string SaveIntelliScanCommandGesturesDisplayText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66445), resourceCulture);
            }
        }
        
        internal static string SaveIntelliScanCommandName {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66528), resourceCulture);
            }
        }
        
        internal static string SaveIntelliScanCommandText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66581), resourceCulture);
            }
        }
        
        internal static string SaveIntelliScanCommandTooltip {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66634), resourceCulture);
            }
        }
        
        internal static string SaveIntelliScanPrompt {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66693), resourceCulture);
            }
        }
        
        internal static string SavePortfolioPrompt {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66736), resourceCulture);
            }
        }
        
        internal static string SaveTemplateCommandDescription {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66775), resourceCulture);
            }
        }
        
        internal static string SaveTemplateCommandGestures {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66836), resourceCulture);
            }
        }
        
        internal static string SaveTemplateCommandGesturesDisplayText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66891), resourceCulture);
            }
        }
        
        internal static string SaveTemplateCommandName {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(66968), resourceCulture);
            }
        }
        
        internal static string SaveTemplateCommandText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67015), resourceCulture);
            }
        }
        
        internal static string SaveTemplateCommandTooltip {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67062), resourceCulture);
            }
        }
        
        internal static string SaveWhileClosingPrompt {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67115), resourceCulture);
            }
        }
        
        internal static string SearchTextNotFound {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67160), resourceCulture);
            }
        }
        
        internal static string SectorLookupFormat {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67197), resourceCulture);
            }
        }
        
        internal static string SectorPath {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67234), resourceCulture);
            }
        }
        
        internal static string ShowCrosshairCommandDescription {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67255), resourceCulture);
            }
        }
        
        internal static string ShowCrosshairCommandGestures {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67318), resourceCulture);
            }
        }
        
        internal static string ShowCrosshairCommandGesturesDisplayText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67375), resourceCulture);
            }
        }
        
        internal static string ShowCrosshairCommandName {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67454), resourceCulture);
            }
        }
        
        internal static string ShowCrosshairCommandText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67503), resourceCulture);
            }
        }
        
        internal static string ShowCrosshairCommandTooltip {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67552), resourceCulture);
            }
        }
        
        internal static string ShowExchangeScheduleCommandDescription {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67607), resourceCulture);
            }
        }
        
        internal static string ShowExchangeScheduleCommandGestures {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67684), resourceCulture);
            }
        }
        
        internal static string ShowExchangeScheduleCommandGesturesDisplayText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67755), resourceCulture);
            }
        }
        
        internal static string ShowExchangeScheduleCommandName {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67848), resourceCulture);
            }
        }
        
        internal static string ShowExchangeScheduleCommandText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67911), resourceCulture);
            }
        }
        
        internal static string ShowExchangeScheduleCommandTooltip {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(67974), resourceCulture);
            }
        }
        
        internal static string ShowFiltersCommandDescription {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(68043), resourceCulture);
            }
        }
        
        internal static string ShowFiltersCommandGestures {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(68102), resourceCulture);
            }
        }
        
        internal static string ShowFiltersCommandGesturesDisplayText {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(68155), resourceCulture);
            }
        }
        
        internal static string ShowFiltersCommandName {
            get {
                return SingletonHolder0810.GetString(ResourceManager, ResourceStrings.Lookup(68230), resourceCulture);
            }
        }
    }
}
