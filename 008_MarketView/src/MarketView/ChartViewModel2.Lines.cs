using Shared;

namespace MarketView
{
    // Custom lines: which kind of line the user is adding, and the service that attaches lines to
    // the chart and links their ends to bar fields.
    internal sealed partial class ChartViewModel2
    {
        /// <summary>
        /// Starts adding a line of the given kind, or stops when value is false and that kind is
        /// being added.
        /// </summary>
        private void SetAddingLineKind(CustomLineKind kind, bool value)
        {
            if (value)
                addingLineKind = kind;
            else if (addingLineKind == kind)
                addingLineKind = null;
            canResetAdding = addingLineKind.HasValue;
            RaiseAddingLineChanged();
        }

        /// <summary>
        /// Cancels the line being added.
        /// </summary>
        public void Reset_CancelDrawingNewTrend()
        {
            addingLineKind = null;
            canResetAdding = false;
            RaiseAddingLineChanged();
        }

        private void RaiseAddingLineChanged()
        {
            OnPropertyChangedEx(nameof(AddingCustomLine), nameof(AddingFreeCustomLine), nameof(AddingVerticalLine), nameof(AddingHorizontalLine), nameof(CanResetAddingCustomLine));
        }

        /// <summary>
        /// A keyboard modifier changed: holding the left Ctrl key counts as adding a line.
        /// </summary>
        private void OnChartMessage(ChartMessage message)
        {
            RaiseAddingLineChanged();
        }

        private sealed partial class CustomLineService2
        {
            private readonly ChartViewModel2 owner;

            public CustomLineService2(ChartViewModel2 owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Takes a line into the chart: its value and date texts follow the chart's market and
            /// bar duration.
            /// </summary>
            public void AttachLine(CustomLine2 line)
            {
                line.ConvertValueFunc = value => MarketFormatter.Invoke(owner.MarketFromSymbol(owner.Symbol), DisplayFactor.Effective, (float)value);
                line.ConvertDateTimeFunc = date => date.ToString(BarHelper.GetDateFormat(owner.Duration));
            }

            /// <summary>
            /// Links the line's ends to the bar fields of the link type (None unlinks it) and moves
            /// them onto those fields.
            /// </summary>
            public bool ApplyLineLink(CustomLine2 line, CustomLineLinkType linkType)
            {
                if (line == null)
                    return false;
                line.LinkType = linkType;
                return SetLineLink(line, linkType);
            }

            /// <summary>
            /// Moves each linked end onto its bar field at the end's date; false when the line is
            /// not linked or no bar value is found.
            /// </summary>
            public bool SetLineLink(CustomLine2 line, CustomLineLinkType linkType)
            {
                if (line == null || linkType == CustomLineLinkType.None)
                    return false;
                var (field1, field2) = SplitLinkFields(linkType);
                var y1 = GetFieldValue(FindBarsAround(line.DataPointX1, field1).Bar1, field1);
                var y2 = GetFieldValue(FindBarsAround(line.DataPointX2, field2).Bar1, field2);
                if (!double.IsNaN(y1))
                    line.Y1 = y1;
                if (!double.IsNaN(y2))
                    line.Y2 = y2;
                return !double.IsNaN(y1) || !double.IsNaN(y2);
            }

            public bool HasLineLink(CustomLine2 line) => line != null && line.LinkType != CustomLineLinkType.None;
        }
    }
}
