using System;

namespace DataModel
{
    /// <summary>
    /// Base contract for every view, adding template and layout state to a domain entity.
    /// </summary>
    public interface IView : IDomainEntity
    {
        Shared.BarDuration Duration { get; set; }

        Guid TemplateRefID { get; set; }

        DateTime TemplateUpdated { get; set; }

        int Periods { get; set; }

        string SerializationId { get; set; }

        string CompositeViewId { get; set; }

        bool CompositeRowsFirst { get; set; }

        int CompositeState { get; set; }

        int Flags { get; set; }

        bool IsNoneTemplate { get; }

        int Ordinal { get; set; }

        /// <summary>
        /// Marks unsaved changes so the view can be persisted.
        /// </summary>
        bool IsDirty { get; set; }

        string BackgroundColor { get; set; }

        /// <summary>
        /// The view's paging: the bars it shows (Periods) and, for a time series, the bars it
        /// looks forward. A template takes them from the view it is saved from.
        /// </summary>
        (int Periods, int? LookForwardPeriods) PagingOptions { get; set; }
    }
}
