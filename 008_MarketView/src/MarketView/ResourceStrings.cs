namespace MarketView
{
    /// <summary>
    /// The program's string table, read by id. The table itself is not part of the sources, so here it
    /// is absent: every lookup answers an empty string. No id is decoded and no text stands in for one.
    /// </summary>
    internal static class ResourceStrings
    {
        /// <summary>
        /// The string table; absent in this build.
        /// </summary>
        static readonly System.Collections.Generic.IReadOnlyDictionary<int, string> table = new System.Collections.Generic.Dictionary<int, string>();

        internal static string Lookup(int id)
        {
            string text;
            return table.TryGetValue(id, out text) ? text : string.Empty;
        }

        internal static string LookupText(int id)
        {
            return Lookup(id);
        }

        internal static string GetString(IDCode code)
        {
            return Lookup((int)code);
        }
    }

    /// <summary>
    /// The named ids of the string table that the code asks for by name.
    /// </summary>
    internal enum IDCode
    {
        IDC_MV_DisclaimerUrl = 1,
        IDC_MV_LicenseAgreement,
        IDC_MV_PrivacyPolicyUrl,
        IDC_MV_RegistrationPeriodMessageTitle,
    }
}
