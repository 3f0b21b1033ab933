namespace DataModel
{
    /// <summary>
    /// Represents a user's data.
    /// </summary>
    public enum UserDataType
    {
        Undefined = 0,
        Portfolio = 1,
        Intelliscan = 2,
        IntelliscanAlert = 3,
        IntelliscanAlertResult = 4,
        IntelliscanSubscription = 5,
        IntelliscanSubscriptionResult = 6,
        // the data service's kinds of uploaded documents (TODataService.UserDataTypes)
        PersonalIntelliScanFile = 7,
        FirmwideIntelliScanFile = 8,
        SubscriptionIntelliScanFile = 9,
        PersonalAnalysisFile = 10
    };

    /// <summary>
    /// Names give rows then columns, so TwoRowsThreeCols holds six tiles.
    /// </summary>
    public enum TilesLayout
    {
        None = 0,
        TwoRowsTwoCols = 1,
        ThreeRowsTwoCols = 2,
        TwoRowsThreeCols = 3,
        ThreeRowsThreeCols = 4
    };

    /// <summary>
    /// Zero is OneLine, so an unset value renders the summary on one line.
    /// </summary>
    public enum ProfitCalcSummaryFormatting
    {
        OneLine = 0,
        TwoLines = 1,
        TabHeader = 2 // one line per part, as a tab heading shows them
    };
}
