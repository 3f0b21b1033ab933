using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using MarketView;
using Shared;

namespace ModelView.Models
{
    /// <summary>
    /// A group node of the indicator tree; it comes filled with the catalogue's indicators of its
    /// group type.
    /// </summary>
    internal sealed class TreeViewIndicatorGroup : ITreeNode
    {
        public TreeViewIndicatorGroup(IndicatorGroupType groupType)
        {
            GroupType = groupType;
            Indicators = new ObservableCollection<TreeViewIndicator>(IndicatorTreeBuilder.CreateGroupTreeItems(this));
            Indicators.CollectionChanged += (s, e) => OnPropertyChanged(nameof(HasChildren));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IndicatorGroupType GroupType { get; }

        public ObservableCollection<TreeViewIndicator> Indicators { get; }

        public long Id => (long)GroupType;

        public string Name => GroupType.ToString();

        public string NodeDescription => Name;

        public bool IsRegistered => true;

        public bool IsRegisteredByItself => true;

        public bool? HasChildren => Indicators.Count > 0;

        public bool? ShowChildren => HasChildren;

        public ITreeNode Parent => null;

        public IEnumerable<ITreeNode> GetChildren() => Indicators.Cast<ITreeNode>();

        public TreeButtonKind TreeButtonMode => TreeButtonKind.None;

        public BadgeKind Badge => BadgeKind.None;

        public bool AlignToParent => false;

        public override string ToString() => Name;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
