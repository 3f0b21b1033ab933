using System;

namespace ModelView.ViewModels
{
    /// <summary>
    /// Announces a change of the portfolio list shown: to a named portfolio, or back to the default
    /// (user-defined) list. PortfolioViewModel.ActivePortfolio raises these before it changes.
    /// </summary>
    internal sealed class Portfolios
    {
        public static Portfolios Instance { get; } = new Portfolios();

        public event EventHandler BeginNamedPortfolioChange;

        public event EventHandler BeginDefaultPortfolioChange;

        internal void RaiseBeginChange(bool toDefault) =>
            (toDefault ? BeginDefaultPortfolioChange : BeginNamedPortfolioChange)?.Invoke(this, EventArgs.Empty);
    }
}
