using DataModel;

namespace ModelView.Models
{
    /// <summary>
    /// The symbol a chart or grid is opened on; the views swap the symbol to show another contract.
    /// </summary>
    internal sealed class ViewContract
    {
        public ViewContract(ViewSymbol symbol)
        {
            Symbol = symbol;
        }

        public ViewSymbol Symbol { get; set; }

        public ComplexMarket Market => Symbol?.Market;
    }
}
