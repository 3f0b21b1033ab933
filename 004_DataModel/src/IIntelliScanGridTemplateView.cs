using System.Collections.Generic;

namespace DataModel
{
    /// <summary>
    /// An IntelliScan grid as it is kept in a template, with the markets and symbols found
    /// unusable when it was loaded.
    /// </summary>
    public interface IIntelliScanGridTemplateView : ISerializableView
    {
        List<ComplexMarket> UnlicensedMarkets { get; set; }

        List<Symbol> InvalidSymbols { get; set; }
    }
}
