// Stand-in (compile only) for the tree and menu controls of the third-party WPF control library used by
// 008_MarketView. Plain WPF types that hold nodes and raise the events the project subscribes to.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Infragistics.Controls.Menus.Primitives;

namespace Infragistics.Controls.Menus
{
    public class XamDataTreeNode
    {
        public object Data { get; set; }
        public object DataItem => Data;
        public bool IsActive { get; set; }
        public bool IsExpanded { get; set; }
        public bool IsSelected { get; set; }
        public XamDataTreeNodeControl Control { get; set; }
        public XamDataTreeNodesCollection Nodes { get; } = new XamDataTreeNodesCollection();
    }

    public class XamDataTreeNodesCollection : ObservableCollection<XamDataTreeNode> { }
    public class XamDataTreeNodeControl : ContentControl { public XamDataTreeNode Node { get; set; } }
    public class XamDataTreeNodeDataContext { public object Data { get; set; } }
    public class SelectedNodesCollection : ObservableCollection<XamDataTreeNode> { }
    public class TreeSelectionSettings { public SelectedNodesCollection SelectedNodes { get; } = new SelectedNodesCollection(); }

    public class NodeSelectionEventArgs : EventArgs
    {
        public ReadOnlyCollection<XamDataTreeNode> CurrentSelectedNodes { get; set; }
    }

    public class CancellableNodeExpansionChangedEventArgs : EventArgs
    {
        public XamDataTreeNode Node { get; set; }
        public bool NewValue { get; set; }
    }

    public class NodeLayout
    {
        public string Key { get; set; }
        public string TargetTypeName { get; set; }
        public string DisplayMemberPath { get; set; }
    }

    public class XamDataTree : Control
    {
        public XamDataTreeNodesCollection Nodes { get; } = new XamDataTreeNodesCollection();
        public ObservableCollection<NodeLayout> GlobalNodeLayouts { get; } = new ObservableCollection<NodeLayout>();
        public System.Collections.IEnumerable ItemsSource { get; set; }
        public XamDataTreeNode ActiveNode { get; set; }
        public TreeSelectionSettings SelectionSettings { get; } = new TreeSelectionSettings();
        protected ScrollBar VerticalScrollBar { get; set; }
        protected NodesPanel SelectedNodesPanel { get; set; }
        protected NodesPanel NodesPanel => SelectedNodesPanel;
        public event EventHandler<NodeSelectionEventArgs> SelectedNodesCollectionChanged;
        public event EventHandler<CancellableNodeExpansionChangedEventArgs> NodeExpansionChanging;
    }

    public class XamMenu : ItemsControl { }
    public class XamMenuItem : HeaderedItemsControl { public event EventHandler Click; }
}

namespace Infragistics.Controls.Menus.Primitives
{
    public class NodesPanel : Panel
    {
        public XamDataTree Owner { get; set; }
        public List<XamDataTreeNode> VisibleNodes { get; } = new List<XamDataTreeNode>();
        protected void RenderNode(XamDataTreeNode node, double availableWidth) { if (node.Control == null) node.Control = new XamDataTreeNodeControl { Content = node.Data }; }
    }

    public class ActiveNodeIndicator : Control { }
}

namespace Infragistics.Controls.Primitives
{
    public class ExpansionIndicator : ToggleButton { }
}
