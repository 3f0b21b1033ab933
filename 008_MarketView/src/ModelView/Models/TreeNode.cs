/*
 * Button kinds and badge kinds that ITreeNode exposes, each with None at zero.
 */
using BusinessServer;

namespace ModelView.Models
{
    public enum TreeButtonKind
    {
        None,
        Intelliscan,
        OpenDefaultAnddetails
    }

    public enum BadgeKind
    {
        None,
        StockClub,
        NewStockClub
    }
}
