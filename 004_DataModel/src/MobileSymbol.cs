/*
 * Plain fields describing one symbol as a mobile portfolio holds it.
 */
namespace DataModel
{
    public class MobileSymbol
    {
        public MobileContractTypes ContractType;
        public string Description;
        public int Id;
        public string MarketName;
        public string Name;
        public MobileDisplayFactor DisplayFactor;
    }
}
