namespace BusinessServer
{
	/// <summary>
	/// Unknown is 0, so an unset field of this type defaults to it.
	/// </summary>
	public enum PredictedTrueRangeResultType
	{
		Unknown = 0,
		Bullish,
		Bearish
	}

    public enum DocumentFileType {
        /// <summary>
        /// Invalid is -1, which leaves Portfolio at 0 and IntelliScan at 1.
        /// </summary>
        Invalid = -1,
        Portfolio,
        IntelliScan
    }
}
