using System.Linq;
using BusinessServer;

namespace MarketView
{
    /// <summary>
    /// Names for new charts: the chart's own name, else the default one, with a counter when a
    /// template already has that name.
    /// </summary>
    internal static class NameDescator
    {
        internal static string GetUniqueTemplateName(string name, string defaultName)
        {
            var baseName = string.IsNullOrEmpty(name) ? defaultName : name;
            var taken = TemplateManager.Instance.Templates.Select(template => template.Name).ToList();
            var candidate = baseName;
            // The counter's format is the one ViewManager names new custom views with.
            for (var counter = 1; taken.Contains(candidate); counter++)
            {
                candidate = string.Format(ResourceStrings.Lookup(106579), baseName, counter);
            }

            return candidate;
        }
    }
}
