/// <summary>
/// Holds the feature name used by a parameterless FeatureAttribute.
/// </summary>
internal static class FeatureDefaults
{
    public const string DefaultFeatureName = "Execute";
}
