namespace MarketView {
    // The entries that callers read but no other piece of UiStrings declares; each reads the resource
    // by its own name, as UiStrings.Designer.cs does.
    internal sealed partial class UiStrings {
        internal static string AddToIntelliScanDirectCommandText {
            get {
                return ResourceManager.GetString("AddToIntelliScanDirectCommandText", resourceCulture);
            }
        }
        
        internal static string CancelDialogBoxPromptHeader {
            get {
                return ResourceManager.GetString("CancelDialogBoxPromptHeader", resourceCulture);
            }
        }
        
        internal static string CancelProviderSelectionDialogBoxPrompt {
            get {
                return ResourceManager.GetString("CancelProviderSelectionDialogBoxPrompt", resourceCulture);
            }
        }
        
        internal static string CheckCommandConnectionsCommandText {
            get {
                return ResourceManager.GetString("CheckCommandConnectionsCommandText", resourceCulture);
            }
        }
        
        internal static string IgnoreLoadDataErrorCommand {
            get {
                return ResourceManager.GetString("IgnoreLoadDataErrorCommand", resourceCulture);
            }
        }
        
        internal static string KeepWaitingCommandText {
            get {
                return ResourceManager.GetString("KeepWaitingCommandText", resourceCulture);
            }
        }
        
        internal static string LicenseInfoCommand {
            get {
                return ResourceManager.GetString("LicenseInfoCommand", resourceCulture);
            }
        }
        
        internal static string MainPrint {
            get {
                return ResourceManager.GetString("MainPrint", resourceCulture);
            }
        }
        
        internal static string NowOnlineAndRetryLoadTooltip {
            get {
                return ResourceManager.GetString("NowOnlineAndRetryLoadTooltip", resourceCulture);
            }
        }
        
        internal static string OpenSectorFlowCommand {
            get {
                return ResourceManager.GetString("OpenSectorFlowCommand", resourceCulture);
            }
        }
        
        internal static string RequestForAddSymbolCommand {
            get {
                return ResourceManager.GetString("RequestForAddSymbolCommand", resourceCulture);
            }
        }
        
        internal static string RestoreFactoryTemplateWarningMsg {
            get {
                return ResourceManager.GetString("RestoreFactoryTemplateWarningMsg", resourceCulture);
            }
        }
        
        internal static string RetryLoadDataCommand {
            get {
                return ResourceManager.GetString("RetryLoadDataCommand", resourceCulture);
            }
        }
        
        internal static string RolloverIntelliscanMarketCommand {
            get {
                return ResourceManager.GetString("RolloverIntelliscanMarketCommand", resourceCulture);
            }
        }
        
        internal static string StopWaitingCommandText {
            get {
                return ResourceManager.GetString("StopWaitingCommandText", resourceCulture);
            }
        }
        
        internal static string ViewCommandsInitializeStartMsg {
            get {
                return ResourceManager.GetString("ViewCommandsInitializeStartMsg", resourceCulture);
            }
        }
        
        internal static string ZoomInCommand {
            get {
                return ResourceManager.GetString("ZoomInCommand", resourceCulture);
            }
        }
        
        internal static string ZoomOutCommand {
            get {
                return ResourceManager.GetString("ZoomOutCommand", resourceCulture);
            }
        }
        
        internal static string CategoryRoot {
            get {
                return ResourceManager.GetString("CategoryRoot", resourceCulture);
            }
        }
        
        internal static string MarketTypeRoot {
            get {
                return ResourceManager.GetString("MarketTypeRoot", resourceCulture);
            }
        }
        
        internal static string DuplicateViewName {
            get {
                return ResourceManager.GetString("DuplicateViewName", resourceCulture);
            }
        }
        
        internal static string UPDATE_BUTTON_TEXT {
            get {
                return ResourceManager.GetString("UPDATE_BUTTON_TEXT", resourceCulture);
            }
        }
        
        internal static string EXCEPTION_LINE_DISPLAY {
            get {
                return ResourceManager.GetString("EXCEPTION_LINE_DISPLAY", resourceCulture);
            }
        }
        
        internal static string EXCEPTION_RESTORE_DEFAULT_ACTION {
            get {
                return ResourceManager.GetString("EXCEPTION_RESTORE_DEFAULT_ACTION", resourceCulture);
            }
        }
        
        internal static string GridIcon {
            get {
                return ResourceManager.GetString("GridIcon", resourceCulture);
            }
        }
        
        internal static string IndIcon {
            get {
                return ResourceManager.GetString("IndIcon", resourceCulture);
            }
        }
        
        internal static string IntelliScanIcon {
            get {
                return ResourceManager.GetString("IntelliScanIcon", resourceCulture);
            }
        }
        
        internal static string OverwrittenMessage {
            get {
                return ResourceManager.GetString("OverwrittenMessage", resourceCulture);
            }
        }
        
        internal static string SaveDefaultSettings {
            get {
                return ResourceManager.GetString("SaveDefaultSettings", resourceCulture);
            }
        }
        
        internal static string TreeViewIcon {
            get {
                return ResourceManager.GetString("TreeViewIcon", resourceCulture);
            }
        }
        
        internal static string TreeView_IndicatorTree_IndicatorTree {
            get {
                return ResourceManager.GetString("TreeView_IndicatorTree_IndicatorTree", resourceCulture);
            }
        }
        
        internal static string TreeView_Indicator_Indicator {
            get {
                return ResourceManager.GetString("TreeView_Indicator_Indicator", resourceCulture);
            }
        }
        
        internal static string TreeView_Indicator_IntelliScan {
            get {
                return ResourceManager.GetString("TreeView_Indicator_IntelliScan", resourceCulture);
            }
        }
        
        internal static string SearchBoxTooManyResults {
            get {
                return ResourceManager.GetString("SearchBoxTooManyResults", resourceCulture);
            }
        }
        
        internal static string CORE_UKNOWN_FORMULA_EXCEPTION {
            get {
                return ResourceManager.GetString("CORE_UKNOWN_FORMULA_EXCEPTION", resourceCulture);
            }
        }
        
        internal static string CORE_UPDATE_VIEW_EXCEPTION {
            get {
                return ResourceManager.GetString("CORE_UPDATE_VIEW_EXCEPTION", resourceCulture);
            }
        }
        
        internal static string LONG_VIEW_NAME {
            get {
                return ResourceManager.GetString("LONG_VIEW_NAME", resourceCulture);
            }
        }
    }
}
