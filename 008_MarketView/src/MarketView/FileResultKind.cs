namespace MarketView
{
	/// <summary>
	/// Outcome of one file variant in ResourceFileUpdater: Primary when written, Secondary when it
	/// has no output path, Tertiary when it failed.
	/// </summary>
	internal enum FileResultKind
	{
		Primary,
		Secondary,
		Tertiary,
	}
}
