// Stand-in (compile only) for the docking controls of the third-party WPF control library used by
// 008_MarketView. Plain WPF types that hold panes and raise the events the project subscribes to;
// nothing is docked, dragged or laid out.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Infragistics.Windows.DockManager.Dragging;
using Infragistics.Windows.DockManager.Events;

namespace Infragistics.Windows.DockManager
{
    public enum PaneNavigationOrder { ActivationOrder, VisibleOrder }
    public enum PaneLocation { Floating, FloatingOnly }
    public enum PaneCloseAction { RemovePane }

    public static class ContentPaneCommands
    {
        public static readonly RoutedCommand Close = new RoutedCommand();
        public static readonly RoutedCommand ChangeToDockable = new RoutedCommand();
        public static readonly RoutedCommand ChangeToDocument = new RoutedCommand();
        public static readonly RoutedCommand MoveToNextGroup = new RoutedCommand();
        public static readonly RoutedCommand MoveToPreviousGroup = new RoutedCommand();
        public static readonly RoutedCommand MoveToNewHorizontalGroup = new RoutedCommand();
        public static readonly RoutedCommand MoveToNewVerticalGroup = new RoutedCommand();
    }

    public class ContentPane : HeaderedContentControl
    {
        public static readonly DependencyProperty AllowDockingProperty = DependencyProperty.Register("AllowDocking", typeof(bool), typeof(ContentPane), new PropertyMetadata(true));
        public static readonly DependencyProperty AllowFloatingOnlyProperty = DependencyProperty.Register("AllowFloatingOnly", typeof(bool), typeof(ContentPane), new PropertyMetadata(true));
        public static readonly DependencyProperty WindowPositionMenuVisibilityProperty = DependencyProperty.Register("WindowPositionMenuVisibility", typeof(Visibility), typeof(ContentPane));
        public bool AllowClose { get; set; } = true;
        public bool AllowPinning { get; set; } = true;
        public bool IsPinned { get; set; } = true;
        public bool IsActivePane { get; set; }
        public bool SaveInLayout { get; set; } = true;
        public bool AllowInDocumentHost { get; set; } = true;
        public PaneCloseAction CloseAction { get; set; }
        public object Image { get; set; }
        public object TabHeader { get; set; }
        public string SerializationId { get; set; }
        public PaneLocation PaneLocation { get; set; }
        public event EventHandler<PaneOptionsMenuOpeningEventArgs> OptionsMenuOpening;
        public event EventHandler<PaneClosingEventArgs> Closing;
        public event EventHandler<PaneClosedEventArgs> Closed;
        public event EventHandler<PaneClosedEventArgs> PaneClosed;
        public bool Activate() => Focus();
        public bool ExecuteCommand(RoutedCommand command) { if (!command.CanExecute(null, this)) return false; command.Execute(null, this); return true; }
    }

    [ContentProperty("Panes")]
    public class SplitPane : FrameworkElement { public ObservableCollection<FrameworkElement> Panes { get; } = new ObservableCollection<FrameworkElement>(); }

    public class TabGroupPane : TabControl
    {
        public static readonly RoutedEvent FilesMenuOpeningEvent = EventManager.RegisterRoutedEvent("FilesMenuOpening", RoutingStrategy.Bubble, typeof(EventHandler<FilesMenuOpeningEventArgs>), typeof(TabGroupPane));
        public event EventHandler<FilesMenuOpeningEventArgs> FilesMenuOpening { add => AddHandler(FilesMenuOpeningEvent, value); remove => RemoveHandler(FilesMenuOpeningEvent, value); }
    }

    [ContentProperty("Panes")]
    public class DocumentContentHost : FrameworkElement
    {
        public ObservableCollection<FrameworkElement> Panes { get; } = new ObservableCollection<FrameworkElement>();
        public ContentPane ActiveDocument { get; set; }
        public event RoutedPropertyChangedEventHandler<ContentPane> ActiveDocumentChanged;
    }

    public class PaneHeaderPresenter : ContentControl { }
    public class PaneTabItem : TabItem { }

    public class PaneToolWindow : ContentControl
    {
        public bool FloatingShowInTaskbar { get; set; }
        public bool CanConvertToTabbedGroup { get; set; }
        public bool AllowMinimize { get; set; }
        public bool AllowMaximize { get; set; }
    }

    public class XamDockManager : ContentControl
    {
        private readonly List<ContentPane> panes = new List<ContentPane>();
        public ContentPane ActivePane { get; set; }
        public ObservableCollection<SplitPane> Panes { get; } = new ObservableCollection<SplitPane>();
        public IEnumerable<ContentPane> GetPanes(PaneNavigationOrder order) => panes.ToList();
        public ContentPane AddDocument(object header, object content) { var pane = new ContentPane { Header = header, Content = content }; panes.Add(pane); return pane; }
        public string SaveLayout() => string.Empty;
        public void LoadLayout(string layout) { }
        public event EventHandler<PaneDragStartingEventArgs> PaneDragStarting;
        public event EventHandler<PaneDragOverEventArgs> PaneDragOver;
        public event EventHandler<PaneDragEndedEventArgs> PaneDragEnded;
        public event EventHandler<PaneToolWindowEventArgs> ToolWindowLoaded;
        public event RoutedPropertyChangedEventHandler<ContentPane> ActivePaneChanged;
    }
}

namespace Infragistics.Windows.DockManager.Dragging
{
    public abstract class PaneDragAction { }
    public class NewTabGroupAction : PaneDragAction { }
    public class FloatPaneAction : PaneDragAction { }
    public class NewRootPaneAction : PaneDragAction { }
    public class MoveWindowAction : PaneDragAction { }
    public class AddToGroupAction : PaneDragAction { public FrameworkElement Group { get; set; } }
    public class NewSplitPaneAction : PaneDragAction { public FrameworkElement Pane { get; set; } }
}

namespace Infragistics.Windows.DockManager.Events
{
    public class PaneOptionsMenuOpeningEventArgs : RoutedEventArgs { public ItemCollection Items { get; set; } }
    public class FilesMenuOpeningEventArgs : RoutedEventArgs { public ObservableCollection<object> MenuItems { get; } = new ObservableCollection<object>(); }
    public class PaneClosedEventArgs : RoutedEventArgs { }
    public class PaneClosingEventArgs : RoutedEventArgs { public bool Cancel { get; set; } }
    public class PaneToolWindowEventArgs : RoutedEventArgs { public PaneToolWindow Window { get; set; } public PaneToolWindow ToolWindow => Window; }
    public class PaneDragStartingEventArgs : RoutedEventArgs { public bool Cancel { get; set; } public FrameworkElement DragSource { get; set; } }
    public class PaneDragEndedEventArgs : RoutedEventArgs { public IList<ContentPane> Panes { get; } = new List<ContentPane>(); }

    public class PaneDragOverEventArgs : RoutedEventArgs
    {
        public PaneDragAction DragAction { get; set; }
        public IList<ContentPane> Panes { get; } = new List<ContentPane>();
        public bool IsValidDragAction { get; set; } = true;
        public Cursor InvalidDragActionCursor { get; set; }
    }
}
