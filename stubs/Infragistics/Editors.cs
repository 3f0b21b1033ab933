// Stand-in (compile only) for the editor controls (color picker, combo, date, numeric) of the third-party
// WPF control library used by 008_MarketView. Plain WPF controls that hold values and raise the events the
// project subscribes to.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Infragistics.Controls.Editors
{
    public class ColorPalette { public ObservableCollection<Color> Colors { get; } = new ObservableCollection<Color>(); }

    public class SelectedColorChangedEventArgs : EventArgs
    {
        public Color? NewColor { get; set; }
        public Color? NewValue => NewColor;
    }

    public class XamColorPicker : Control
    {
        private Color? selectedColor;
        public ObservableCollection<ColorPalette> ColorPalettes { get; } = new ObservableCollection<ColorPalette> { new ColorPalette() };
        public ColorPalette CurrentPalette { get; set; }
        public int DerivedPalettesCount { get; set; }
        public bool ShowDerivedColorPalettes { get; set; }
        public Color? SelectedColor
        {
            get => selectedColor;
            set { var old = selectedColor; selectedColor = value; if (old != value) SelectedColorChanged?.Invoke(this, new SelectedColorChangedEventArgs { NewColor = value }); }
        }
        public event EventHandler<SelectedColorChangedEventArgs> SelectedColorChanged;
        public event EventHandler<CancelEventArgs> DropDownOpening;
    }

    public class XamComboEditor : Selector
    {
        public string SelectedItemsDelimiter { get; set; }
        public bool IsEditable { get; set; }
        public bool IsDropDownResizable { get; set; }
    }
}

namespace Infragistics.Windows.Editors
{
    public class ValueEditor : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(ValueEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ValueEditor)d).ValueChanged?.Invoke(d, new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue))));
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public Type ValueType { get; set; }
        public event RoutedPropertyChangedEventHandler<object> ValueChanged;
    }

    public class TextEditorBase : ValueEditor { }
    public class XamDateTimeEditor : TextEditorBase { }
    public class XamNumericEditor : TextEditorBase { }

    public class XamComboEditor : TextEditorBase
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(XamComboEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(XamComboEditor));
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get; set; } = -1;
    }
}
