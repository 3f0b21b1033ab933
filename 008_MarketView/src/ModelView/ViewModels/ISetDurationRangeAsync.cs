/*
 * Declares one asynchronous operation that applies a bar duration, range, custom date window and
 * look-forward settings.
 */
using Shared;

using System;
using System.Threading.Tasks;

namespace ModelView.ViewModels
{
    public interface ISetDurationRangeAsync
    {
        Task SetDurationRangeAsync(BarDuration duration, BarRange range, bool customDates, DateTime dateFrom, DateTime dateTo, int lookForward, int? viewLookForward);
    }
}
