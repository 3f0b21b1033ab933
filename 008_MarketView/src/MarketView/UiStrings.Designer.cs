namespace MarketView {
    internal sealed partial class UiStrings {
        
        internal static string CloseAllIntelliScanTabsCommandGestures {
            get {
                return ResourceManager.GetString("CloseAllIntelliScanTabsCommandGestures", resourceCulture);
            }
        }
        
        internal static string CloseAllIntelliScanTabsCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("CloseAllIntelliScanTabsCommandGesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string CloseAllIntelliScanTabsCommandName {
            get {
                return ResourceManager.GetString("CloseAllIntelliScanTabsCommandName", resourceCulture);
            }
        }
        
        internal static string CloseAllIntelliScanTabsCommandText {
            get {
                return ResourceManager.GetString("CloseAllIntelliScanTabsCommandText", resourceCulture);
            }
        }
        
        internal static string CloseAllIntelliScanTabsCommandTooltip {
            get {
                return ResourceManager.GetString("CloseAllIntelliScanTabsCommandTooltip", resourceCulture);
            }
        }
        
        internal static string CloseAllOpenViewsCommandDescription {
            get {
                return ResourceManager.GetString("CloseAllOpenViewsCommandDescription", resourceCulture);
            }
        }
        
        internal static string CloseAllOpenViewsCommandGestures {
            get {
                return ResourceManager.GetString("CloseAllOpenViewsCommandGestures", resourceCulture);
            }
        }
        
        internal static string CloseAllOpenViewsCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("CloseAllOpenViewsCommandGesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string CloseAllOpenViewsCommandName {
            get {
                return ResourceManager.GetString("CloseAllOpenViewsCommandName", resourceCulture);
            }
        }
        
        internal static string CloseAllOpenViewsCommandText {
            get {
                return ResourceManager.GetString("CloseAllOpenViewsCommandText", resourceCulture);
            }
        }
        
        internal static string CloseAllOpenViewsCommandTooltip {
            get {
                return ResourceManager.GetString("CloseAllOpenViewsCommandTooltip", resourceCulture);
            }
        }
        
        internal static string CloseAllRelatedCommandDescription {
            get {
                return ResourceManager.GetString("CloseAllRelatedCommandDescription", resourceCulture);
            }
        }
        
        internal static string CloseAllRelatedCommandGestures {
            get {
                return ResourceManager.GetString("CloseAllRelatedCommandGestures", resourceCulture);
            }
        }
        
        internal static string CloseAllRelatedCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("CloseAllRelatedCommandGesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string CloseAllRelatedCommandName {
            get {
                return ResourceManager.GetString("CloseAllRelatedCommandName", resourceCulture);
            }
        }
        
        internal static string CloseAllRelatedCommandText {
            get {
                return ResourceManager.GetString("CloseAllRelatedCommandText", resourceCulture);
            }
        }
        
        internal static string CloseAllRelatedCommandTooltip {
            get {
                return ResourceManager.GetString("CloseAllRelatedCommandTooltip", resourceCulture);
            }
        }
        
        internal static string CloseIntelliScanCommandDescription {
            get {
                return ResourceManager.GetString("CloseIntelliScanCommandDescription", resourceCulture);
            }
        }
        
        internal static string CloseIntelliScanCommandGestures {
            get {
                return ResourceManager.GetString("CloseIntelliScanCommandGestures", resourceCulture);
            }
        }
        
        internal static string CloseIntelliScanCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("CloseIntelliScanCommandGesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string CloseIntelliScanCommandName {
            get {
                return ResourceManager.GetString("CloseIntelliScanCommandName", resourceCulture);
            }
        }
        
        internal static string CloseIntelliScanCommandText {
            get {
                return ResourceManager.GetString("CloseIntelliScanCommandText", resourceCulture);
            }
        }
        
        internal static string CloseIntelliScanCommandTooltip {
            get {
                return ResourceManager.GetString("CloseIntelliScanCommandTooltip", resourceCulture);
            }
        }
        
        internal static string CloseOpenViewCommandDescription {
            get {
                return ResourceManager.GetString("CloseOpenViewCommandDescription", resourceCulture);
            }
        }
        
        internal static string CloseOpenViewCommandGestures {
            get {
                return ResourceManager.GetString("CloseOpenViewCommandGestures", resourceCulture);
            }
        }
        
        internal static string CloseOpenViewCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("CloseOpenViewCommandGesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string CloseOpenViewCommandName {
            get {
                return ResourceManager.GetString("CloseOpenViewCommandName", resourceCulture);
            }
        }
        
        internal static string CloseOpenViewCommandText {
            get {
                return ResourceManager.GetString("CloseOpenViewCommandText", resourceCulture);
            }
        }
        
        internal static string CloseOpenViewCommandTooltip {
            get {
                return ResourceManager.GetString("CloseOpenViewCommandTooltip", resourceCulture);
            }
        }
        
        internal static string CloseProviderSelectionDialogBoxPrompt {
            get {
                return ResourceManager.GetString("CloseProviderSelectionDialogBoxPrompt", resourceCulture);
            }
        }
        
        internal static string CloseRegionCommandDescription {
            get {
                return ResourceManager.GetString("CloseRegionCommandDescription", resourceCulture);
            }
        }
        
        internal static string CloseRegionCommandGestures {
            get {
                return ResourceManager.GetString("CloseRegionCommandGestures", resourceCulture);
            }
        }
        
        internal static string CloseRegionCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("CloseRegionCommandGesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string CloseRegionCommandName {
            get {
                return ResourceManager.GetString("CloseRegionCommandName", resourceCulture);
            }
        }
        
        internal static string CloseRegionCommandText {
            get {
                return ResourceManager.GetString("CloseRegionCommandText", resourceCulture);
            }
        }
        
        internal static string CloseRegionCommandTooltip {
            get {
                return ResourceManager.GetString("CloseRegionCommandTooltip", resourceCulture);
            }
        }
        
        internal static string ContractMonth_1 {
            get {
                return ResourceManager.GetString("ContractMonth_1", resourceCulture);
            }
        }
        
        internal static string ContractMonth_10 {
            get {
                return ResourceManager.GetString("ContractMonth_10", resourceCulture);
            }
        }
        
        internal static string ContractMonth_11 {
            get {
                return ResourceManager.GetString("ContractMonth_11", resourceCulture);
            }
        }
        
        internal static string ContractMonth_12 {
            get {
                return ResourceManager.GetString("ContractMonth_12", resourceCulture);
            }
        }
        
        internal static string ContractMonth_2 {
            get {
                return ResourceManager.GetString("ContractMonth_2", resourceCulture);
            }
        }
        
        internal static string ContractMonth_3 {
            get {
                return ResourceManager.GetString("ContractMonth_3", resourceCulture);
            }
        }
        
        internal static string ContractMonth_4 {
            get {
                return ResourceManager.GetString("ContractMonth_4", resourceCulture);
            }
        }
        
        internal static string ContractMonth_5 {
            get {
                return ResourceManager.GetString("ContractMonth_5", resourceCulture);
            }
        }
        
        internal static string ContractMonth_6 {
            get {
                return ResourceManager.GetString("ContractMonth_6", resourceCulture);
            }
        }
        
        internal static string ContractMonth_7 {
            get {
                return ResourceManager.GetString("ContractMonth_7", resourceCulture);
            }
        }
        
        internal static string ContractMonth_8 {
            get {
                return ResourceManager.GetString("ContractMonth_8", resourceCulture);
            }
        }
        
        internal static string ContractMonth_9 {
            get {
                return ResourceManager.GetString("ContractMonth_9", resourceCulture);
            }
        }
        
        internal static string CopyIndicatorCommandText {
            get {
                return ResourceManager.GetString("CopyIndicatorCommandText", resourceCulture);
            }
        }
        
        internal static string CredentialEmptyTargetError {
            get {
                return ResourceManager.GetString("CredentialEmptyTargetError", resourceCulture);
            }
        }
        
        internal static string CredentialEmptyTargetError1 {
            get {
                return ResourceManager.GetString("CredentialEmptyTargetError1", resourceCulture);
            }
        }
        
        internal static string CredentialError {
            get {
                return ResourceManager.GetString("CredentialError", resourceCulture);
            }
        }
        
        internal static string CredentialError1 {
            get {
                return ResourceManager.GetString("CredentialError1", resourceCulture);
            }
        }
        
        internal static string CredentialPromptNotCalled {
            get {
                return ResourceManager.GetString("CredentialPromptNotCalled", resourceCulture);
            }
        }
        
        internal static string CredentialPromptNotCalled1 {
            get {
                return ResourceManager.GetString("CredentialPromptNotCalled1", resourceCulture);
            }
        }
        
        internal static string CredentialsDialogContent {
            get {
                return ResourceManager.GetString("CredentialsDialogContent", resourceCulture);
            }
        }
        
        internal static string CredentialsDialogMainInstruction {
            get {
                return ResourceManager.GetString("CredentialsDialogMainInstruction", resourceCulture);
            }
        }
        
        internal static string CustomerSupport {
            get {
                return ResourceManager.GetString("CustomerSupport", resourceCulture);
            }
        }
        
        internal static string CustomLineNameErrorFormat {
            get {
                return ResourceManager.GetString("CustomLineNameErrorFormat", resourceCulture);
            }
        }
        
        internal static string DataRangeCustom {
            get {
                return ResourceManager.GetString("DataRangeCustom", resourceCulture);
            }
        }
        
        internal static string DataRangeDays {
            get {
                return ResourceManager.GetString("DataRangeDays", resourceCulture);
            }
        }
        
        internal static string DataRangeDays14 {
            get {
                return ResourceManager.GetString("DataRangeDays14", resourceCulture);
            }
        }
        
        internal static string DataRangeFiveYears {
            get {
                return ResourceManager.GetString("DataRangeFiveYears", resourceCulture);
            }
        }
        
        internal static string DataRangeFourYears {
            get {
                return ResourceManager.GetString("DataRangeFourYears", resourceCulture);
            }
        }
        
        internal static string DataRangeMonth1 {
            get {
                return ResourceManager.GetString("DataRangeMonth1", resourceCulture);
            }
        }
        
        internal static string DataRangeMonth2 {
            get {
                return ResourceManager.GetString("DataRangeMonth2", resourceCulture);
            }
        }
        
        internal static string DataRangeMonth3 {
            get {
                return ResourceManager.GetString("DataRangeMonth3", resourceCulture);
            }
        }
        
        internal static string DataRangeMonth6 {
            get {
                return ResourceManager.GetString("DataRangeMonth6", resourceCulture);
            }
        }
        
        internal static string DataRangeMonth9 {
            get {
                return ResourceManager.GetString("DataRangeMonth9", resourceCulture);
            }
        }
        
        internal static string DataRangeOneYear {
            get {
                return ResourceManager.GetString("DataRangeOneYear", resourceCulture);
            }
        }
        
        internal static string DataRangeThreeYears {
            get {
                return ResourceManager.GetString("DataRangeThreeYears", resourceCulture);
            }
        }
        
        internal static string DataRangeTwoYears {
            get {
                return ResourceManager.GetString("DataRangeTwoYears", resourceCulture);
            }
        }
        
        internal static string DefaultCustomLineNameFormat {
            get {
                return ResourceManager.GetString("DefaultCustomLineNameFormat", resourceCulture);
            }
        }
        
        internal static string DefaultErrorMessage {
            get {
                return ResourceManager.GetString("DefaultErrorMessage", resourceCulture);
            }
        }
        
        internal static string DefaultIntelliScanCollectionNameFormat {
            get {
                return ResourceManager.GetString("DefaultIntelliScanCollectionNameFormat", resourceCulture);
            }
        }
        
        internal static string DefaultIntelliScanCollectionTitle {
            get {
                return ResourceManager.GetString("DefaultIntelliScanCollectionTitle", resourceCulture);
            }
        }
        
        internal static string DefaultPortfolioNameFormat {
            get {
                return ResourceManager.GetString("DefaultPortfolioNameFormat", resourceCulture);
            }
        }
        
        internal static string DeleteCustomLinesCommandDescription {
            get {
                return ResourceManager.GetString("DeleteCustomLinesCommandDescription", resourceCulture);
            }
        }
        
        internal static string DeleteCustomLinesCommandGestures {
            get {
                return ResourceManager.GetString("DeleteCustomLinesCommandGestures", resourceCulture);
            }
        }
        
        internal static string DeleteCustomLinesCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("DeleteCustomLinesCommandGesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string DeleteCustomLinesCommandName {
            get {
                return ResourceManager.GetString("DeleteCustomLinesCommandName", resourceCulture);
            }
        }
        
        internal static string DeleteCustomLinesCommandText {
            get {
                return ResourceManager.GetString("DeleteCustomLinesCommandText", resourceCulture);
            }
        }
        
        internal static string DeleteCustomLinesCommandTooltip {
            get {
                return ResourceManager.GetString("DeleteCustomLinesCommandTooltip", resourceCulture);
            }
        }
        
        internal static string DirectionDown {
            get {
                return ResourceManager.GetString("DirectionDown", resourceCulture);
            }
        }
        
        internal static string DirectionDownNoChange {
            get {
                return ResourceManager.GetString("DirectionDownNoChange", resourceCulture);
            }
        }
        
        internal static string DirectionFlat {
            get {
                return ResourceManager.GetString("DirectionFlat", resourceCulture);
            }
        }
        
        internal static string DirectionNone {
            get {
                return ResourceManager.GetString("DirectionNone", resourceCulture);
            }
        }
    }
}
