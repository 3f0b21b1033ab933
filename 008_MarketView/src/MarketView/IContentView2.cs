namespace MarketView
{
    /// <summary>
    /// A content view that can remove its content and report its view name.
    /// </summary>
    internal interface IContentView2
    {
        /// <summary>
        /// Removes the content of the view.
        /// </summary>
        /// <returns>bool</returns>
        bool DeleteContent();

        /// <summary>
        /// Gets the name of the view.
        /// </summary>
        /// <returns>string</returns>
        string GetViewName();
    }
}
