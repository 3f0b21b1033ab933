/*
 * Declares a view over a date span: data begin and end, custom from and to dates with a to-now
 * option, and a bar range.
 */
using System;

namespace DataModel
{
    public interface ITimeSeriesView : IView
    {
        DateTime DataBegin { get; set; }

        DateTime DataEnd { get; set; }

        DateTime CustomDateFrom { get; set; }

        DateTime CustomDateTo { get; set; }

        bool IsCustomDateToNow { get; set; }

        Shared.BarRange Range { get; set; }
    }
}
