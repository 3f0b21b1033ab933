using DataModel;
using System;

namespace Shared
{
    /// <summary>
    /// Free is the first member and so the default value when no kind is set.
    /// </summary>
    public enum CustomLineKind
    {
        /// <summary>
        /// Completely free floating custom line
        /// </summary>
        Free,

        /// <summary>
        /// Has a defined vertical. If you drag the line it keeps the same position in the
        /// x axis, on the time position, but it moves through the y axis to change the price level.
        /// </summary>
        Vertical,

        /// <summary>
        /// Has a defined horizonal. If you drag the line it keeps the same position in the
        /// y axis, on the price level, but it moves through the x axis to change the time position.
        /// </summary>
        Horizontal
    }

    /// <summary>
    /// Settings stored for a user-drawn chart line and its profit calculator.
    /// </summary>
    public interface ICustomLine
    {
        /// <summary>
        /// Read-only here; a line's identity cannot be changed through this interface.
        /// </summary>
        long Id { get; }

        String Name { get; set; }
        DateTime DataPointX1 { get; set; }
        /// <summary>
        /// Each X point holds a date plus a distance, so a position can fall between bars.
        /// </summary>
        double DataPointDistanceX1 { get; set; }

        DateTime DataPointX2 { get; set; }
        double DataPointDistanceX2 { get; set; }

        double Y1 { get; set; }
        double Y2 { get; set; }

        /// <summary>
        /// Read-only, unlike the rest of the line settings.
        /// </summary>
        BarDuration Duration { get; }

        CustomLineLinkType LinkType { get; set; }

        bool IsSelected { get; set; }
        bool ShowTargetShooter { get; set; }

        bool UseDefaultColor { get; set; }
        bool UseDefaultThickness { get; set; }

        double ProfitCalcLeft { get; set; }
        double ProfitCalcTop { get; set; }
        bool ShowProfitCalc { get; set; }

        /// <summary>
        /// Nullable, so no value means no unit count has been entered.
        /// </summary>
        Decimal? ProfitCalcUnits { get; set; }
        String ProfitCalcUnitsSelection { get; set; }
        /// <summary>
        /// Records whether units were the last profit calculator field edited.
        /// </summary>
        bool IsProfitCalcUnitsLastEdit { get; set; }

        int Region { get; set; }

        /// <summary>
        /// Kind sets which axis stays fixed when the line is dragged.
        /// </summary>
        CustomLineKind Kind { get; set; }
        double InitialAngle { get; set; }

        /// <summary>
        /// Holds the start date and X offset alongside the current points.
        /// </summary>
        DateTime OriginalStartDate { get; set; }
        double OriginalStartXDelta { get; set; }
    }
}
