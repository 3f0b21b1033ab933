using DataModel;

namespace MarketView
{
    /// <summary>
    /// Sent when a template (a view template or a tiled template) was changed, applied or saved.
    /// </summary>
    internal sealed class TemplateChangedMessage : Utility.Messaging.MessageBase
    {
        public TemplateChangedMessage(TemplateBase template)
        {
            TemplateBase = template;
        }

        public TemplateBase TemplateBase { get; }
    }
}
