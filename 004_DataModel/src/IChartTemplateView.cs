/*
 * Declares a chart template view that combines serialization, a time-series range and indicators
 * with two line collections. Line entries are found by item key and CustomLine entries by numeric
 * id. Both collections have members to get, set, add, test and clear, but only Line has a remove
 * member.
 */
using System.Collections.Generic;
using Shared;

namespace DataModel
{
    public interface IChartTemplateView : ISerializableView, ITimeSeriesView, IPredictiveView
    {
        string UISettings { get; set; }

        #region LineType helpers

        Line[] GetLines();

        bool SetLines(List<Line> lines);

        Line GetLine(string itemKey);

        bool AddLine(Line line);

        bool RemoveLine(Line line);

        bool HasLine(Line line);

        bool ClearLines();

        #endregion

        #region CustomLine helpers

        CustomLine[] GetCustomLines();

        bool SetCustomLines(List<CustomLine> lines);
        
        CustomLine GetCustomLine(long id);
        
        bool AddCustomLine(CustomLine line);

        bool HasCustomLine(CustomLine line);

        bool ClearCustomLines();

        #endregion

        int TitleFlags { get; set; }
    }
}
