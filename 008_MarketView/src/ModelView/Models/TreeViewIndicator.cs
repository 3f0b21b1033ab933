/*
 * A leaf node for an indicator tree: it wraps a ViewIndicator and keeps its own maps of Line and
 * Column objects keyed by id. It reports itself as registered and childless, with no tree button
 * or badge. Its chart, IntelliScan and history-grid flags are true when any indicator item has
 * that flag. The public Copy override clears the items' view-model links, and then deep-copies
 * lines, columns and parent only when the source is itself a TreeViewIndicator.
 */
using DataModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Utility.Helpers;

namespace ModelView.Models
{
    internal sealed class TreeViewIndicator : ViewIndicator, ITreeNode, INotifyPropertyChanged
    {
        /// <summary>
        /// Keyed by column id; SetColumn overwrites an existing key, and FindColumn returns null
        /// for a missing one.
        /// </summary>
        private readonly Dictionary<long, Column> _columns = new Dictionary<long, Column>();

        private readonly Dictionary<long, Line> _lines = new Dictionary<long, Line>();

        private TreeViewIndicatorGroup _parent;

        /// <summary>
        /// Lines and columns start empty here; only the parent is taken from the caller.
        /// </summary>
        internal TreeViewIndicator(ViewIndicator source, TreeViewIndicatorGroup parent)
            : base(source)
        {
            _parent = parent;
        }

        internal TreeViewIndicator(TreeViewIndicator source)
            : base(source)
        {
            // Overload resolution picks the private Copy(TreeViewIndicator), so unlike the public
            // override this does not null the items' ViewModelObject links.
            Copy(source);
        }

        public bool IsChart => IndicatorItems.Any(_ => _.IsChart);

        public bool IsIntelliScan => IndicatorItems.Any(_ => _.IsIntelliscan);

        public bool IsHistoryGrid => IndicatorItems.Any(_ => _.IsHistoryGrid);

        public bool IsRegistered => true;

        public bool IsRegisteredByItself => true;

        public bool? HasChildren => false;

        public TreeButtonKind TreeButtonMode => TreeButtonKind.None;

        public BadgeKind Badge => BadgeKind.None;

        public IEnumerable<ITreeNode> GetChildren()
        {
            // Returns null rather than an empty sequence, matching HasChildren being false.
            return null;
        }

        public ITreeNode Parent => _parent;

        public void ClearCollections()
        {
            _lines.Clear();
            _columns.Clear();
        }

        public void ClearColumns()
        {
            _columns.Clear();
        }

        public Line FindLine(long? lineId)
        {
            return _lines.ItemWithKeyOrDefault(lineId);
        }

        public Column FindColumn(long columnId)
        {
            Column column;
            return _columns.TryGetValue(columnId, out column) ? column : null;
        }

        public void SetLine(long lineId, Line line)
        {
            if (_lines.ContainsKey(lineId))
            {
                _lines[lineId] = line;
            }
            else
            {
                _lines.Add(lineId, line);
            }
        }

        public void SetColumn(long columnId, Column column)
        {
            if (_columns.ContainsKey(columnId))
            {
                _columns[columnId] = column;
            }
            else
            {
                _columns.Add(columnId, column);
            }
        }

        /// <summary>
        /// Hands out the live dictionary, so calling SetLine or ClearCollections while enumerating
        /// makes the enumeration throw.
        /// </summary>
        public IEnumerable<KeyValuePair<long, Line>> EnumerateLines()
        {
            return _lines;
        }

        public IEnumerable<KeyValuePair<long, Column>> EnumerateColumns()
        {
            return _columns;
        }

        /// <summary>
        /// Unlike ClearColumns, this keeps every entry but detaches it, with an empty indicator
        /// code and view id -1.
        /// </summary>
        public void ResetColumns()
        {
            foreach (var view in _columns.Values)
            {
                view.IndicatorCode = "";
                view.ViewId = -1;
            }
        }

        public override bool IsChanged
        {
            // The base flag is checked first, so lines and columns are scanned only when it is
            // false; the setter writes only the base flag, so setting false still reads true while
            // any line or column is changed.
            get => base.IsChanged || _lines.Values.Any(_ => _.IsChanged) || _columns.Values.Any(_ => _.IsChanged);
            set => base.IsChanged = value;
        }

        public bool? ShowChildren => HasChildren;

        public bool AlignToParent => false;

        public override void Copy(ViewIndicator viewIndicator)
        {
            base.Copy(viewIndicator);
            foreach (var indicatorItem in IndicatorItems)
            {
                indicatorItem.ViewModelObject = null;
            }
            // Runs after the item loop, so this node's items are already cleared of
            // view-model links; a plain ViewIndicator source stops there and keeps the current
            // lines, columns and parent.
            Copy(viewIndicator as TreeViewIndicator);
        }

        private void Copy(TreeViewIndicator viewIndicator)
        {

            if (viewIndicator == null)
            {
                return;
            }

            // The parent reference is shared with the source, not copied.
            _parent = viewIndicator._parent;
            _lines.Clear();
            foreach (var key in viewIndicator._lines)
            {
                // Each entry is rebuilt as a new object between BeginConstructing and
                // EndConstructing, so later edits to the copy do not touch the source's lines;
                // keys carry over unchanged.
                var line = new Line();
                line.BeginConstructing();
                line.Copy(key.Value);
                line.EndConstructing();
                _lines.Add(key.Key, line);
            }

            _columns.Clear();
            foreach (var key in viewIndicator._columns)
            {
                var line = new Column();
                line.BeginConstructing();
                line.Copy(key.Value);
                line.EndConstructing();
                _columns.Add(key.Key, line);
            }
        }

        internal void NotifyItemsChanged()
        {
            // Raises a change for Name so bindings on the displayed name refresh when the items
            // change.
            this.NotifyPropertyChanged("Name");
        }
    }
}
