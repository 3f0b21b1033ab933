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
    }
}
