/*
 * Presents one indicator column in a property grid by pairing a view-model indicator item with its
 * data-model column. The visibility and heading setters write to both objects, flag the host as
 * changed and raise a property-changed notification, while the other properties read straight from
 * the column or item. FilterProperty and IsPropertyReadOnly use the indicator's parent to decide
 * which properties are shown, under which category, and whether the heading can be edited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using DataModelColumn = DataModel.Column;

namespace MarketView
{
    internal sealed class ViewIndicatorColumn : IndicatorViewModelBase
    {
        private ModelView.Models.ViewIndicatorItem _viewIndicator;
        /// <summary>
        /// ColumnIsVisible checks this for null and then reports false or ignores the assignment;
        /// the other column accessors read it directly.
        /// </summary>
        private DataModelColumn _column;

        public ViewIndicatorColumn(ModelView.Models.ViewIndicator parentViewIndicator, ModelView.Models.ViewIndicatorItem viewIndicator, DataModelColumn column)
             : base(parentViewIndicator)
        {
            _viewIndicator = viewIndicator;
            _column = column;
        }

        #region Properties

        [Category("Column")]
        [ReadOnly(true)]
        [DisplayName("Name")]
        public string Name
        {
            get
            {
                return _viewIndicator.Name;
            }
        }

        [Category("Column")]
        [DisplayName("Visible")]
        public bool ColumnIsVisible
        {
            get
            {
                if (_column == null) return false;

                return _column.IsVisible;
            }
            set
            {
                if (_column != null)
                {
                    _column.IsVisible = value;
                    // Visibility is mirrored onto the item's IsActive so both models agree, and
                    // Host.IsChanged records that there are edits to keep.
                    _viewIndicator.IsActive = value;
                    Host.IsChanged = true;

                    OnPropertyChanged(nameof(ColumnIsVisible));
                }
            }
        }

        [Category("Column")]
        [DisplayName("Heading")]
        public string ColumnHeading
        {
            get
            {
                // The heading is tab-separated and its first part is the label. A user-set label
                // carries the Cumulative prefix; the getter strips it, and an unprefixed label
                // returns empty. For example, a first part of prefix + "Net" gives "Net".
                string heading = _viewIndicator.Heading.Split('\t')[0];
                if (!heading.StartsWith(XpsScope.Cumulative))
                {
                    return string.Empty;
                }

                // Substring(1) removes exactly one character, so the prefix is treated as a single
                // character.
                return heading.Substring(1);
            }
            set
            {
                string[] headingParts = _viewIndicator.Heading.Split('\t');
                string periodLabel = headingParts[0];
                if (periodLabel.StartsWith(XpsScope.Cumulative))
                {
                    periodLabel = periodLabel.Substring(1);
                }

                // An empty value or the default heading counts as a reset, and both objects then
                // go back to the default heading with no prefix.
                bool isReset = value == _viewIndicator.GetDefaultHeading() || string.IsNullOrEmpty(value);

                // Assigning the current label does nothing, so there is no change flag and no
                // notification.
                if (periodLabel != value)
                {
                    string displayValue = value;
                    if (headingParts.Length > 1)
                    {
                        // The tab-separated parts after the label are kept after it. For example,
                        // "A\tB\tC" set to "X" gives "X\tB\tC".
                        displayValue = $"{value}\t{string.Join("\t", headingParts.Skip(1))}";
                    }

                    // The item keeps the prefixed form and the column gets the plain display text;
                    // the prefix is how the getter tells a user heading from the default.
                    _viewIndicator.Heading = isReset ? _viewIndicator.GetDefaultHeading() : XpsScope.Cumulative + displayValue;

                    _column.Heading = isReset ? _viewIndicator.GetDefaultHeading() : displayValue;
                    Host.IsChanged = true;

                    OnPropertyChanged(nameof(ColumnHeading));
                }

            }
        }

        [Category("Column")]
        [DisplayName("Order")]
        [ReadOnly(true)]
        [Browsable(false)]
        public int ColumnOrdinal
        {
            get
            {
                return _column.Ordinal;
            }
        }

        [Category("Column")]
        [DisplayName("Filter")]
        [ReadOnly(true)]
        [Browsable(false)]
        public string ColumnFilter
        {
            get
            {
                return _column.Filter;
            }
        }

        [Category("Column")]
        [DisplayName("SortOrder")]
        [ReadOnly(true)]
        [Browsable(false)]
        public int ColumnSortOrder
        {
            get
            {
                return _column.SortOrder;
            }
        }

        [Category("Column")]
        [DisplayName("Pinned")]
        [ReadOnly(true)]
        [Browsable(false)]
        public bool ColumnIsPinned
        {
            get
            {
                return _column.IsPinned;
            }
        }


        [Category("Column")]
        [DisplayName("Descending")]
        [ReadOnly(true)]
        [Browsable(false)]
        public bool ColumnIsDescending
        {
            get
            {
                return _column.IsDescending;
            }
        }

        [Category("Column")]
        [ReadOnly(true)]
        [Browsable(false)]
        [DisplayName("Applies To")]
        public string AppliesTo
        {
            get
            {
                // Reports are joined with "/", so one flag gives one name, both flags give both
                // names, and neither gives an empty string.
                List<string> reports = new List<string>();
                if (_viewIndicator.IsHistoryGrid)
                {
                    reports.Add(XpsScope.HistoryReport);
                }
                if (_viewIndicator.IsIntelliscan)
                    reports.Add(XpsScope.DataCheckSummaryReport);
                return string.Join("/", reports);

            }
        }

        #endregion


        #region Protected Methods

        protected override PropertyDescriptor FilterProperty(PropertyDescriptor pd)
        {
            string subGroupName = string.Empty;
            // Indicators under Composition or Growth show no properties at all.
            if (_viewIndicator.Parent.Name == XpsViewObject.Composition ||
                _viewIndicator.Parent.Name == XpsViewObject.Growth)
            {
                return null;
            }

            else if (_viewIndicator.Parent is ModelView.Models.TreeViewIndicator)
            {
                // Under a tree parent every property is shown, grouped as
                // "ModelNavigator/<indicator name>".
                subGroupName = XpsScope.ModelNavigator;
            }
            else if (pd.Name == nameof(ColumnHeading) || pd.Name == nameof(ColumnIsVisible))
                return null;

            // Any other parent hides the heading and visibility. Its remaining properties are
            // grouped as "/<indicator name>" because the subgroup stays empty.
            PropertyDescriptor decoratedPd = TypeDescriptor.CreateProperty(GetType(), pd, new Attribute[] {
                new CategoryAttribute(string.Format("{0}/{1}",subGroupName,_viewIndicator.Name))});

            return base.FilterProperty(decoratedPd);
        }

        public override bool? IsPropertyReadOnly(PropertyDescriptor pd)
        {
            if (pd.Name == nameof(ColumnHeading))
            {
                // The heading is locked for quick-view categories; every other case defers to the
                // base class.
                if (XpsViewObject.IsQuickViewCategory(_viewIndicator.Parent.BaseAbbreviation))
                {
                    return true;

                }
            }

            return base.IsPropertyReadOnly(pd);
        }

        #endregion
    }
}
