/// <summary>
/// Exposes the current version as a compile-time string constant.
/// </summary>
internal static class VersionInfo
{
    public const string Current = "4.1.2070.7";
}
