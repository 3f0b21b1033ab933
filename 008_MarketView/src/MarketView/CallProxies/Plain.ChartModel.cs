// Call proxies of the chart model: one-line forwarders its call sites imply.
using BusinessServer;
using DataModel;
using Shared;

namespace MarketView
{
    // A name holding a path separator or a list separator names a settings file, not an indicator.
    internal static class ExcludedNameHelper
    {
        internal static bool Invoke(string name) => name != null && (name.Contains("\\") || name.Contains(";"));
        internal static bool IsMatch(string name) => Invoke(name);
    }

    // Whether a licence feature is valid (the licensing code decides).
    internal static class PrefixHelper { internal static bool Invoke(string feature) => Slps.License.IsFeatureValid(feature); }

    // Reloads a template's indicators from the indicator catalogue.
    internal static class TemplateViewLoader { internal static void Invoke(TemplateManager manager, Template template, ViewType[] viewTypes) => DataMgr.Instance.FixTemplateIndicators(template); }

    // The parts of a grid filter condition.
    internal static class c379d2cabd69c5011378eb46c2fa91800 { internal static string cf74c20d2d15aa6583d86c62ec355a958(GridFilterItem item) => item.FieldName; }
    internal static class ThistleHolder { internal static GridFilterOperator cf74c20d2d15aa6583d86c62ec355a958(GridFilterItem item) => item.Operator; }
    internal static class c34a5a659ca4b86177832f5e41a964134 { internal static object cf74c20d2d15aa6583d86c62ec355a958(GridFilterItem item) => item.Operand; }

    // An indicator catalogue item by its item key.
    internal static class IndicatorSourceHelper { internal static IndicatorManager Invoke() => IndicatorManager.Instance; }
    internal static class LookupHelper { internal static (Indicator, IndicatorItem)? Get(IndicatorManager manager, string itemKey) => manager.GetIndicatorByKey(itemKey); }
}
