/*
 * Declares a view holding many symbols, with members to list, replace, add, remove, test and clear
 * them, and to find one by id or name.
 */
using System.Collections.Generic;

namespace DataModel
{
    public interface IMultiMarketView : IView
    {
        #region Symbol helpers

        Symbol[] GetSymbols();

        bool SetSymbols(List<Symbol> symbols);

        Symbol GetSymbol(long id);

        Symbol GetSymbol(string name);

        bool AddSymbol(Symbol symbol);

        bool RemoveSymbol(Symbol symbol);

        bool HasSymbol(Symbol symbol);

        bool ClearSymbols();

        #endregion
    }
}
