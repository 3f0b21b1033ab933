// Call proxy of the chart model: a one-line forwarder its call sites imply.
namespace MarketView
{
    // Whether a licence feature is valid (the licensing code decides).
    internal static class PrefixHelper { internal static bool Invoke(string feature) => Slps.License.IsFeatureValid(feature); }
}
