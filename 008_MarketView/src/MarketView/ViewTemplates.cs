using BusinessServer;

namespace MarketView
{
    /// <summary>
    /// The templates a view's state is saved into.
    /// </summary>
    internal static class ViewTemplates
    {
        /// <summary>
        /// The user's default template (the standard template when none is chosen or it is gone).
        /// </summary>
        internal static DataModel.Template Selected => TemplateManager.Instance.GetTemplate(UserSettingsManager.Instance.DefaultTemplate);
    }
}
