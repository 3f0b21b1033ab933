#pragma warning disable 1591

namespace MarketView {
    
    
    internal sealed partial class UiStrings {
        
        /// <summary>
        /// The key "MovePortfolioItemToTopCommand.Description" maps to this property by dropping
        /// the dot. Keys are plain string literals, so the compiler cannot check that they match
        /// the resource file; a misspelled key shows up only when the property is read.
        /// </summary>
        internal static string MovePortfolioItemToTopCommandDescription {
            get {
                // The culture is read from resourceCulture on each call rather than captured once.
                // Two reads taken before and after that field changes can therefore return text
                // for different cultures.
                return ResourceManager.GetString("MovePortfolioItemToTopCommand.Description", resourceCulture);
            }
        }
        
        /// <summary>
        /// Gestures and GesturesDisplayText are separate keys, so the text a user sees for a
        /// shortcut is stored apart from the Gestures value. Editing one resource leaves the other
        /// unchanged.
        /// </summary>
        internal static string MovePortfolioItemToTopCommandGestures {
            get {
                return ResourceManager.GetString("MovePortfolioItemToTopCommand.Gestures", resourceCulture);
            }
        }
        
        /// <summary>
        /// Key "MovePortfolioItemToTopCommand.GesturesDisplayText" becomes
        /// MovePortfolioItemToTopCommandGesturesDisplayText. The suffix stays whole after the dot
        /// is removed, so it still sorts directly after the Gestures property.
        /// </summary>
        internal static string MovePortfolioItemToTopCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("MovePortfolioItemToTopCommand.GesturesDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Name part gets a key of its own, separate from Text and Description, so each of the
        /// three can be changed in the resources without affecting the others.
        /// </summary>
        internal static string MovePortfolioItemToTopCommandName {
            get {
                return ResourceManager.GetString("MovePortfolioItemToTopCommand.Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text and Tooltip for the same command are fetched independently. A culture that lacks
        /// one of them does not change what the other property returns.
        /// </summary>
        internal static string MovePortfolioItemToTopCommandText {
            get {
                return ResourceManager.GetString("MovePortfolioItemToTopCommand.Text", resourceCulture);
            }
        }
        
        /// <summary>
        /// Tooltip is the last of the six command parts. Within a set the parts follow ordinal
        /// order: Description, Gestures, GesturesDisplayText, Name, Text, Tooltip.
        /// </summary>
        internal static string MovePortfolioItemToTopCommandTooltip {
            get {
                return ResourceManager.GetString("MovePortfolioItemToTopCommand.Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        /// The "Msg." entries are not part of any command set: each is a single string with no
        /// Gestures, Name or Tooltip companions. Key "Msg.LicenseExpired" becomes
        /// MsgLicenseExpired.
        /// </summary>
        internal static string MsgLicenseExpired {
            get {
                return ResourceManager.GetString("Msg.LicenseExpired", resourceCulture);
            }
        }
        
        /// <summary>
        /// A new property for this group must keep the "Msg" prefix plus the remainder of the key,
        /// so "Msg.NoValidLicense" yields MsgNoValidLicense and stays sorted among the other Msg
        /// members.
        /// </summary>
        internal static string MsgNoValidLicense {
            get {
                return ResourceManager.GetString("Msg.NoValidLicense", resourceCulture);
            }
        }
        
        /// <summary>
        /// Two messages share the stem "PleaseContact". Ordinal order puts CustomerSupport before
        /// SupportToRegister because 'C' sorts before 'S'.
        /// </summary>
        internal static string MsgPleaseContactCustomerSupport {
            get {
                return ResourceManager.GetString("Msg.PleaseContactCustomerSupport", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is "Msg.PleaseContactSupportToRegister". Only the dot is removed to form the
        /// property name; the casing and the rest of the key carry over unchanged.
        /// </summary>
        internal static string MsgPleaseContactSupportToRegister {
            get {
                return ResourceManager.GetString("Msg.PleaseContactSupportToRegister", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the last Msg entry in the ordering, since "RegistrationWillSoonExpire" sorts
        /// after the "Please" keys.
        /// </summary>
        internal static string MsgRegistrationWillSoonExpire {
            get {
                return ResourceManager.GetString("Msg.RegistrationWillSoonExpire", resourceCulture);
            }
        }
        
        /// <summary>
        /// The three NeuralIndex strings (Down, NoCall, Up) form a small group. Code that picks one
        /// of them uses these properties rather than the raw keys.
        /// </summary>
        internal static string NeuralIndexDown {
            get {
                return ResourceManager.GetString("NeuralIndex.Down", resourceCulture);
            }
        }
        
        /// <summary>
        /// Key "NeuralIndex.NoCall" gives NeuralIndexNoCall. Among the three NeuralIndex entries it
        /// sits between Down and Up in ordinal order.
        /// </summary>
        internal static string NeuralIndexNoCall {
            get {
                return ResourceManager.GetString("NeuralIndex.NoCall", resourceCulture);
            }
        }
        
        /// <summary>
        /// Up comes last in the NeuralIndex group. Any new NeuralIndex key should be placed by the
        /// same ordinal rule so the group stays sorted.
        /// </summary>
        internal static string NeuralIndexUp {
            get {
                return ResourceManager.GetString("NeuralIndex.Up", resourceCulture);
            }
        }
        
        /// <summary>
        /// NewIntelliScanCommand begins a run of complete six-part command sets, and every getter
        /// in the run has the same shape. Only the key literal differs between members.
        /// </summary>
        internal static string NewIntelliScanCommandDescription {
            get {
                return ResourceManager.GetString("NewIntelliScanCommand.Description", resourceCulture);
            }
        }
        
        /// <summary>
        /// Key "NewIntelliScanCommand.Gestures" becomes NewIntelliScanCommandGestures, following
        /// the same dot-removal rule as the other command sets.
        /// </summary>
        internal static string NewIntelliScanCommandGestures {
            get {
                return ResourceManager.GetString("NewIntelliScanCommand.Gestures", resourceCulture);
            }
        }
        
        internal static string NewIntelliScanCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("NewIntelliScanCommand.GesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string NewIntelliScanCommandName {
            get {
                return ResourceManager.GetString("NewIntelliScanCommand.Name", resourceCulture);
            }
        }
        
        internal static string NewIntelliScanCommandText {
            get {
                return ResourceManager.GetString("NewIntelliScanCommand.Text", resourceCulture);
            }
        }
        
        internal static string NewIntelliScanCommandTooltip {
            get {
                return ResourceManager.GetString("NewIntelliScanCommand.Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        /// The NextTabCommand set sorts after NewIntelliScanCommand because, after the shared "Ne",
        /// 'x' sorts after 'w'.
        /// </summary>
        internal static string NextTabCommandDescription {
            get {
                return ResourceManager.GetString("NextTabCommand.Description", resourceCulture);
            }
        }
        
        /// <summary>
        /// Renaming the NextTabCommand group means changing all six key literals and all six
        /// property names together. Otherwise the parts of one command split across two different
        /// keys.
        /// </summary>
        internal static string NextTabCommandGestures {
            get {
                return ResourceManager.GetString("NextTabCommand.Gestures", resourceCulture);
            }
        }
        
        internal static string NextTabCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("NextTabCommand.GesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string NextTabCommandName {
            get {
                return ResourceManager.GetString("NextTabCommand.Name", resourceCulture);
            }
        }
        
        internal static string NextTabCommandText {
            get {
                return ResourceManager.GetString("NextTabCommand.Text", resourceCulture);
            }
        }
        
        internal static string NextTabCommandTooltip {
            get {
                return ResourceManager.GetString("NextTabCommand.Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        /// OfflineOptionsCommand sorts before the "Open" groups because 'f' sorts before 'p' in the
        /// second character.
        /// </summary>
        internal static string OfflineOptionsCommandDescription {
            get {
                return ResourceManager.GetString("OfflineOptionsCommand.Description", resourceCulture);
            }
        }
        
        internal static string OfflineOptionsCommandGestures {
            get {
                return ResourceManager.GetString("OfflineOptionsCommand.Gestures", resourceCulture);
            }
        }
        
        internal static string OfflineOptionsCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("OfflineOptionsCommand.GesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string OfflineOptionsCommandName {
            get {
                return ResourceManager.GetString("OfflineOptionsCommand.Name", resourceCulture);
            }
        }
        
        internal static string OfflineOptionsCommandText {
            get {
                return ResourceManager.GetString("OfflineOptionsCommand.Text", resourceCulture);
            }
        }
        
        internal static string OfflineOptionsCommandTooltip {
            get {
                return ResourceManager.GetString("OfflineOptionsCommand.Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        /// "OpenAllChartsCommand" comes before "OpenAllCommand": after "OpenAllC", 'h' sorts before
        /// 'o'. That is why the Charts set appears first.
        /// </summary>
        internal static string OpenAllChartsCommandDescription {
            get {
                return ResourceManager.GetString("OpenAllChartsCommand.Description", resourceCulture);
            }
        }
        
        internal static string OpenAllChartsCommandGestures {
            get {
                return ResourceManager.GetString("OpenAllChartsCommand.Gestures", resourceCulture);
            }
        }
        
        internal static string OpenAllChartsCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("OpenAllChartsCommand.GesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string OpenAllChartsCommandName {
            get {
                return ResourceManager.GetString("OpenAllChartsCommand.Name", resourceCulture);
            }
        }
        
        internal static string OpenAllChartsCommandText {
            get {
                return ResourceManager.GetString("OpenAllChartsCommand.Text", resourceCulture);
            }
        }
        
        internal static string OpenAllChartsCommandTooltip {
            get {
                return ResourceManager.GetString("OpenAllChartsCommand.Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        /// OpenAllCommand sits between OpenAllChartsCommand and OpenAllGridsCommand. Its keys share
        /// the prefix "OpenAll" with both, so the full literal must be checked when editing any of
        /// them.
        /// </summary>
        internal static string OpenAllCommandDescription {
            get {
                return ResourceManager.GetString("OpenAllCommand.Description", resourceCulture);
            }
        }
        
        internal static string OpenAllCommandGestures {
            get {
                return ResourceManager.GetString("OpenAllCommand.Gestures", resourceCulture);
            }
        }
        
        internal static string OpenAllCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("OpenAllCommand.GesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string OpenAllCommandName {
            get {
                return ResourceManager.GetString("OpenAllCommand.Name", resourceCulture);
            }
        }
        
        internal static string OpenAllCommandText {
            get {
                return ResourceManager.GetString("OpenAllCommand.Text", resourceCulture);
            }
        }
        
        internal static string OpenAllCommandTooltip {
            get {
                return ResourceManager.GetString("OpenAllCommand.Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        /// The OpenAllGridsCommand keys differ from OpenAllChartsCommand only in the word after
        /// "OpenAll". A copy-and-paste edit that leaves "Charts" in a literal would read the wrong
        /// command's text without any compile error.
        /// </summary>
        internal static string OpenAllGridsCommandDescription {
            get {
                return ResourceManager.GetString("OpenAllGridsCommand.Description", resourceCulture);
            }
        }
        
        internal static string OpenAllGridsCommandGestures {
            get {
                return ResourceManager.GetString("OpenAllGridsCommand.Gestures", resourceCulture);
            }
        }
        
        internal static string OpenAllGridsCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("OpenAllGridsCommand.GesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string OpenAllGridsCommandName {
            get {
                return ResourceManager.GetString("OpenAllGridsCommand.Name", resourceCulture);
            }
        }
        
        internal static string OpenAllGridsCommandText {
            get {
                return ResourceManager.GetString("OpenAllGridsCommand.Text", resourceCulture);
            }
        }
        
        internal static string OpenAllGridsCommandTooltip {
            get {
                return ResourceManager.GetString("OpenAllGridsCommand.Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        /// OpenAsChartCommand parallels OpenAsGridCommand, which follows it. The two sets differ
        /// only in "Chart" versus "Grid", in both the keys and the property names.
        /// </summary>
        internal static string OpenAsChartCommandDescription {
            get {
                return ResourceManager.GetString("OpenAsChartCommand.Description", resourceCulture);
            }
        }
        
        internal static string OpenAsChartCommandGestures {
            get {
                return ResourceManager.GetString("OpenAsChartCommand.Gestures", resourceCulture);
            }
        }
        
        internal static string OpenAsChartCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("OpenAsChartCommand.GesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string OpenAsChartCommandName {
            get {
                return ResourceManager.GetString("OpenAsChartCommand.Name", resourceCulture);
            }
        }
        
        internal static string OpenAsChartCommandText {
            get {
                return ResourceManager.GetString("OpenAsChartCommand.Text", resourceCulture);
            }
        }
        
        internal static string OpenAsChartCommandTooltip {
            get {
                return ResourceManager.GetString("OpenAsChartCommand.Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Key "OpenAsGridCommand.Tooltip" becomes OpenAsGridCommandTooltip. The rule is the same
        /// across all groups, so any property name can be turned back into its key by reinserting
        /// the dot before the final part.
        /// </summary>
        internal static string OpenAsGridCommandDescription {
            get {
                return ResourceManager.GetString("OpenAsGridCommand.Description", resourceCulture);
            }
        }
        
        internal static string OpenAsGridCommandGestures {
            get {
                return ResourceManager.GetString("OpenAsGridCommand.Gestures", resourceCulture);
            }
        }
        
        internal static string OpenAsGridCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("OpenAsGridCommand.GesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string OpenAsGridCommandName {
            get {
                return ResourceManager.GetString("OpenAsGridCommand.Name", resourceCulture);
            }
        }
        
        internal static string OpenAsGridCommandText {
            get {
                return ResourceManager.GetString("OpenAsGridCommand.Text", resourceCulture);
            }
        }
        
        internal static string OpenAsGridCommandTooltip {
            get {
                return ResourceManager.GetString("OpenAsGridCommand.Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        /// OpenAtStartupCommand follows OpenAsGridCommand because 't' sorts after 's' in the third
        /// character after "Open".
        /// </summary>
        internal static string OpenAtStartupCommandDescription {
            get {
                return ResourceManager.GetString("OpenAtStartupCommand.Description", resourceCulture);
            }
        }
        
        internal static string OpenAtStartupCommandGestures {
            get {
                return ResourceManager.GetString("OpenAtStartupCommand.Gestures", resourceCulture);
            }
        }
        
        internal static string OpenAtStartupCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("OpenAtStartupCommand.GesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string OpenAtStartupCommandName {
            get {
                return ResourceManager.GetString("OpenAtStartupCommand.Name", resourceCulture);
            }
        }
        
        internal static string OpenAtStartupCommandText {
            get {
                return ResourceManager.GetString("OpenAtStartupCommand.Text", resourceCulture);
            }
        }
        
        internal static string OpenAtStartupCommandTooltip {
            get {
                return ResourceManager.GetString("OpenAtStartupCommand.Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        /// OpenChartCommand and OpenAsChartCommand are separate key groups. Reading one never
        /// returns text stored under the other.
        /// </summary>
        internal static string OpenChartCommandDescription {
            get {
                return ResourceManager.GetString("OpenChartCommand.Description", resourceCulture);
            }
        }
        
        internal static string OpenChartCommandGestures {
            get {
                return ResourceManager.GetString("OpenChartCommand.Gestures", resourceCulture);
            }
        }
        
        internal static string OpenChartCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("OpenChartCommand.GesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string OpenChartCommandName {
            get {
                return ResourceManager.GetString("OpenChartCommand.Name", resourceCulture);
            }
        }
        
        internal static string OpenChartCommandText {
            get {
                return ResourceManager.GetString("OpenChartCommand.Text", resourceCulture);
            }
        }
        
        internal static string OpenChartCommandTooltip {
            get {
                return ResourceManager.GetString("OpenChartCommand.Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        /// OpenDefaultViewCommand follows the same six-part layout. Each part is fetched on demand
        /// with its own separate GetString call.
        /// </summary>
        internal static string OpenDefaultViewCommandDescription {
            get {
                return ResourceManager.GetString("OpenDefaultViewCommand.Description", resourceCulture);
            }
        }
        
        internal static string OpenDefaultViewCommandGestures {
            get {
                return ResourceManager.GetString("OpenDefaultViewCommand.Gestures", resourceCulture);
            }
        }
        
        internal static string OpenDefaultViewCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("OpenDefaultViewCommand.GesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string OpenDefaultViewCommandName {
            get {
                return ResourceManager.GetString("OpenDefaultViewCommand.Name", resourceCulture);
            }
        }
        
        internal static string OpenDefaultViewCommandText {
            get {
                return ResourceManager.GetString("OpenDefaultViewCommand.Text", resourceCulture);
            }
        }
        
        internal static string OpenDefaultViewCommandTooltip {
            get {
                return ResourceManager.GetString("OpenDefaultViewCommand.Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        /// OpenGridCommand is the plain counterpart of OpenAsGridCommand and OpenAllGridsCommand.
        /// Its keys start with "OpenGridCommand." and nothing else, so they do not overlap with
        /// those groups.
        /// </summary>
        internal static string OpenGridCommandDescription {
            get {
                return ResourceManager.GetString("OpenGridCommand.Description", resourceCulture);
            }
        }
        
        internal static string OpenGridCommandGestures {
            get {
                return ResourceManager.GetString("OpenGridCommand.Gestures", resourceCulture);
            }
        }
        
        internal static string OpenGridCommandGesturesDisplayText {
            get {
                return ResourceManager.GetString("OpenGridCommand.GesturesDisplayText", resourceCulture);
            }
        }
        
        internal static string OpenGridCommandName {
            get {
                return ResourceManager.GetString("OpenGridCommand.Name", resourceCulture);
            }
        }
        
        internal static string OpenGridCommandText {
            get {
                return ResourceManager.GetString("OpenGridCommand.Text", resourceCulture);
            }
        }
        
        internal static string OpenGridCommandTooltip {
            get {
                return ResourceManager.GetString("OpenGridCommand.Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        /// OpenIntelliScanCommand sorts last here, after OpenGridCommand, because 'I' sorts after
        /// 'G'.
        /// </summary>
        internal static string OpenIntelliScanCommandDescription {
            get {
                // Key "OpenIntelliScanCommand.Description" is read with the current
                // resourceCulture, just like every other getter in the class.
                return ResourceManager.GetString("OpenIntelliScanCommand.Description", resourceCulture);
            }
        }
    }
}
