using BusinessServer;

namespace MarketView
{
    /// <summary>
    /// Builds the templates that views reset to.
    /// </summary>
    internal static class Builders
    {
        /// <summary>
        /// The user's default template (the standard template when none is chosen or it is gone).
        /// </summary>
        internal static DataModel.Template DefaultHistoryViewTemplate() =>
            TemplateManager.Instance.GetTemplate(UserSettingsManager.Instance.DefaultTemplate);
    }
}
