using System;

namespace DataModel
{
    // data gathered together for each continuous contract symbol
    public class ContinuousContractTransitionDateData
    {
        public int SymbolId { get; set; }
        public string SymbolName { get; set; }
        public DateTime Date { get; set; }
    }
}
