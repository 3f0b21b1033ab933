/*
 * Associates a market id with a theme id as an Entity.
 */
namespace DataModel
{
    public class MarketTheme : Entity
    {
        public long MarketId { get; set; }
        public short ThemeId { get; set; }
    }
}
