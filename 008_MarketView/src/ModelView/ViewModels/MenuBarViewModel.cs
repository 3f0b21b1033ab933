/*
 * Enumerations for text part styling, template view availability, view kinds and market collection
 * views; several of them can be combined as bit flags.
 */
using System;

namespace ModelView.ViewModels
{
    [Flags]
    public enum PartStyle
    {
        Normal = 0,
        Link = 1,
        Bold = 2,
        Italic = 4,
        Underline = 8
    }

    [Flags]
    public enum TemplateViewFlags
    {
        /// <summary>
        /// This enum has no zero member, so an empty combination has no named value.
        /// </summary>
        HasChartView = 1,
        HasGridView = 2,
        HasIntelliscanView = 4
    }

    [Flags]
    public enum ViewKind
    {
        Unknown = 0,
        Chart = 1,
        Grid = 2,
        IntelliScan = 4
    }

    public enum MarketCollectionViewKind
    {
        Default = 0,
        Markets = 1,
        Symbols = 2
    }
}
