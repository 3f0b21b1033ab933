// Stand-in (compile only) for the drag and drop framework and the dialog window of the third-party WPF
// control library used by 008_MarketView. They hold values and raise the events the project subscribes to;
// nothing is dragged.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.DragDrop
{
    public class DragDropEventArgs : EventArgs
    {
        public object Data { get; set; }
        public UIElement DropTarget { get; set; }
        public Point GetPosition(UIElement relativeTo) => default(Point);
    }

    public class DragDropCancelEventArgs : DragDropEventArgs { public bool Cancel { get; set; } }
    public class DragDropStartEventArgs : DragDropCancelEventArgs { }
    public class DragDropMoveEventArgs : DragDropEventArgs { }
    public class DropEventArgs : DragDropEventArgs { }

    public class DragSource : FrameworkElement
    {
        public bool IsDraggable { get; set; }
        public DataTemplate DragTemplate { get; set; }
        public object DataObject { get; set; }
        public ObservableCollection<string> DragChannels { get; set; } = new ObservableCollection<string>();
        public event EventHandler<DragDropStartEventArgs> DragStart;
        public event EventHandler<DragDropMoveEventArgs> DragOver;
        public event EventHandler<DragDropEventArgs> DragLeave;
        public event EventHandler<DropEventArgs> Drop;
        public event EventHandler<DragDropEventArgs> DragEnd;
        public event EventHandler<DragDropCancelEventArgs> DragCancel;
    }

    public class DropTarget : FrameworkElement
    {
        public bool IsDropTarget { get; set; }
        public ObservableCollection<string> DropChannels { get; set; } = new ObservableCollection<string>();
    }

    public static class DragDropManager
    {
        public static readonly DependencyProperty DragSourceProperty = DependencyProperty.RegisterAttached("DragSource", typeof(DragSource), typeof(DragDropManager));
        public static readonly DependencyProperty DropTargetProperty = DependencyProperty.RegisterAttached("DropTarget", typeof(DropTarget), typeof(DragDropManager));
        public static DragSource GetDragSource(DependencyObject element) => (DragSource)element.GetValue(DragSourceProperty);
        public static void SetDragSource(DependencyObject element, DragSource value) => element.SetValue(DragSourceProperty, value);
        public static DropTarget GetDropTarget(DependencyObject element) => (DropTarget)element.GetValue(DropTargetProperty);
        public static void SetDropTarget(DependencyObject element, DropTarget value) => element.SetValue(DropTargetProperty, value);
        public static bool IsDragging { get; set; }
    }
}

namespace Infragistics.Controls.Interactions
{
    public enum WindowState { Normal, Hidden }

    public class WindowStateChangingEventArgs : CancelEventArgs
    {
        public WindowState NewWindowState { get; set; }
    }

    public class XamDialogWindow : ContentControl
    {
        public WindowState WindowState { get; set; }
        public event EventHandler<WindowStateChangingEventArgs> WindowStateChanging;
    }
}
