using System;
using DataModel;
using ModelView.ViewModels;
using Shared;

namespace ModelView.Models
{
    /// <summary>
    /// What a new chart, grid or IntelliScan view is opened with: its contract, kind, model,
    /// duration, range, dates and template.
    /// </summary>
    internal sealed class ViewContext
    {
        public ViewContext(ViewContract contract, ViewKind kind, BaseModel model, BarDuration duration, BarRange range,
            int? lookForwardPeriods, Template template)
            : this(contract, kind, model, duration, range, lookForwardPeriods, DateTime.MinValue, DateTime.MinValue,
                DateTime.MinValue, DateTime.MinValue, template)
        {
        }

        public ViewContext(ViewContract contract, ViewKind kind, BaseModel model, BarDuration duration, BarRange range,
            int? lookForwardPeriods, DateTime dateFrom, DateTime dateTo, DateTime customDateFrom, DateTime customDateTo,
            Template template)
        {
            Contract = contract;
            Kind = kind;
            Model = model;
            Duration = duration;
            Range = range;
            LookForwardPeriods = lookForwardPeriods;
            DateFrom = dateFrom;
            DateTo = dateTo;
            CustomDateFrom = customDateFrom;
            CustomDateTo = customDateTo;
            Template = template;
        }

        public ViewContract Contract { get; }

        public ViewKind Kind { get; }

        /// <summary>
        /// Null until the view factory creates the model for the view.
        /// </summary>
        public BaseModel Model { get; set; }

        public BarDuration Duration { get; }

        public BarRange Range { get; }

        /// <summary>
        /// Null keeps the view's own default.
        /// </summary>
        public int? LookForwardPeriods { get; }

        /// <summary>
        /// DateTime.MinValue where the context sets no date.
        /// </summary>
        public DateTime DateFrom { get; }

        public DateTime DateTo { get; }

        public DateTime CustomDateFrom { get; }

        public DateTime CustomDateTo { get; }

        public bool IsCustomDateToNow { get; set; }

        public Template Template { get; }

        public LookForwardSource Source { get; set; }
    }
}
