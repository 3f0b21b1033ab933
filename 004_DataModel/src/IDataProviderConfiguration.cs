namespace DataModel
{
    /// <summary>
    /// Represents the configuration data for a market data provider.
    /// </summary>
    public interface IDataProviderConfiguration
    {
        string Name { get; }

        string UserName { get; }

        string Password { get; }

        /// <summary>
        /// Tests this provider configuration against another and
        /// returns true if they are the same.
        /// </summary>
        bool IsSame(IDataProviderConfiguration provider);

        bool IsIntraDay { get; }
    }
}
