// Call proxies with plain or hashed class names: each method forwards to the framework or project member
// that its call sites imply. Some more are in Plain.*.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using BusinessServer;
using DataModel;
using Infragistics.Controls.Charts;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Shared;
using Utility.Helpers;
using Utility.Logging;
using Charts = Infragistics.Controls.Charts;
using Line = DataModel.Line;

namespace MarketView
{
    // Lists, dictionaries, nullables and strings

    internal static class ListCounter { internal static int Call<T>(List<T> list) => list.Count; }

    internal static class ListItemAccessor { internal static T Call<T>(List<T> list, int index) => list[index]; }

    internal static class ListItemRemover { internal static void Call<T>(List<T> list, int index) => list.RemoveAt(index); }

    internal static class EmptyListFactory { internal static List<WeakReference> Invoke() => new List<WeakReference>(); }

    internal static class EmptyMarketListFactory { internal static List<ComplexMarket> Create() => new List<ComplexMarket>(); }

    internal static class NumberFormat { internal static T Invoke<T>(ref List<T>.Enumerator enumerator) => enumerator.Current; }

    internal static class ResultAdder { internal static void Invoke<T>(List<T> list, T item) => list.Add(item); }

    internal static class JitterBuffer { internal static void Invoke<T>(List<T> list, IEnumerable<T> items) => list.AddRange(items); }

    internal static class ListToArray { internal static T[] Invoke<T>(List<T> list) => list.ToArray(); }

    internal static class GridLayouts { internal static void Invoke<T>(ICollection<T> items, T item) => items.Add(item); }

    internal static class CustomLineRemover { internal static bool Invoke<T>(ICollection<T> items, T item) => items.Remove(item); }

    internal static class ValueOffsetHelper { internal static int Invoke<T>(IList<T> items, T item) => items.IndexOf(item); }

    internal static class UniqueSetRemover { internal static bool Invoke<T>(HashSet<T> set, T item) => set.Add(item); }

    internal static class MarketCacheLookup { internal static bool Invoke<K, V>(Dictionary<K, V> d, K key) => d.ContainsKey(key); }

    internal static class PrinterSpooler { internal static Dictionary<K, V>.KeyCollection Invoke<K, V>(Dictionary<K, V> d) => d.Keys; }

    internal static class StyleCatalog { internal static Dictionary<K, V>.KeyCollection Invoke<K, V>(Dictionary<K, V> d) => d.Keys; }

    internal static class LinkTypeTableLookup { internal static V Invoke<K, V>(Dictionary<K, V> d, K key) => d[key]; }

    internal static class BarFieldTableLookup { internal static V Invoke<K, V>(Dictionary<K, V> d, K key) => d[key]; }

    internal static class CountByAbbreviationHelper { internal static V Get<K, V>(Dictionary<K, V> d, K key) => d[key]; }

    internal static class c3e761d3e148e15527068272970d91989 { internal static V cf74c20d2d15aa6583d86c62ec355a958<K, V>(Dictionary<K, V> d, K key) => d[key]; }

    internal static class ProgressBar2 { internal static bool cf74c20d2d15aa6583d86c62ec355a958<T>(Func<T, bool> filter, T item) => filter(item); }

    internal static class NullableIntHasValueHelper { internal static bool Invoke<T>(ref T? value) where T : struct => value.HasValue; }

    internal static class NullableHelper { internal static bool Invoke<T>(ref T? value) where T : struct => value.HasValue; }

    internal static class NullableIntValueHelper { internal static T Invoke<T>(ref T? value) where T : struct => value.Value; }

    internal static class NullableTupleHelper { internal static T Invoke<T>(ref T? value) where T : struct => value.Value; }

    internal static class NullableBoolHelper { internal static T Invoke<T>(ref T? value) where T : struct => value.GetValueOrDefault(); }

    internal static class NullableBoolConverter
    {
        internal static T Invoke<T>(ref T? value) where T : struct => value.GetValueOrDefault();
        internal static T Call<T>(ref T? value) where T : struct => value.GetValueOrDefault();
    }

    internal static class InputTokens { internal static T Call<T>(ref T? value) where T : struct => value.GetValueOrDefault(); }

    internal static class SlotBravoGate
    {
        internal static T Invoke<T>(ref T? value) where T : struct => value.GetValueOrDefault();
        internal static T c70d591113923c0909dd60fc40278639d<T>(ref T? value) where T : struct => value.GetValueOrDefault();
    }

    internal static class StringEquality { internal static bool Invoke(string a, string b) => a == b; }

    internal static class BaseAbbreviationHelper { internal static bool Invoke(string a, string b) => a == b; }

    internal static class NameHelper { internal static bool Get(string a, string b) => a == b; }

    internal static class AbbreviationHelper { internal static bool Get(string a, string b) => a == b; }

    internal static class IncludedItemHelper { internal static bool Get(string s, string prefix) => s.StartsWith(prefix); }

    internal static class TripleCrossHelper { internal static bool Invoke(string s, string part) => s.Contains(part); }

    internal static class Davit
    {
        internal static bool Invoke(string a, string b) => a == b;
        internal static bool Call(string a, string b) => a == b;
        internal static bool Execute(string a, string b) => a == b;
    }

    internal static class StringCheck
    {
        internal static bool Invoke(string a, string b) => a == b;
        internal static bool Call(string a, string b) => a == b;
        internal static bool c70d591113923c0909dd60fc40278639d(string a, string b) => a == b;
    }

    internal static class NameComparer
    {
        internal static bool Invoke(string a, string b) => a != b;
        internal static bool Call(string a, string b) => a != b;
    }

    internal static class EmptyStringHelper { internal static bool Invoke(string s) => string.IsNullOrEmpty(s); }

    internal static class EmptyStringChecker { internal static bool Call(string s) => string.IsNullOrEmpty(s); }

    internal static class SingletonMarker028 { internal static bool Invoke(string s) => string.IsNullOrEmpty(s); }

    internal static class LineEntityHelper { internal static bool Invoke(string s) => string.IsNullOrEmpty(s); }

    internal static class SingletonMarker007
    {
        internal static bool Invoke(string s) => s.HasValue();
        internal static bool Call(string s) => s.HasValue();
        internal static bool Resolve(string s) => s.HasValue();
    }

    internal static class Usher { internal static bool Invoke(string s, string[] values) => ValueHelper.In(s, values); }

    internal static class SeparatorHelper { internal static bool Invoke(char c) => char.IsSeparator(c); }

    internal static class MessageFormatter2
    {
        internal static string Invoke(string a, string b) => string.Concat(a, b);
        internal static string Call(string a, string b) => string.Concat(a, b);
        internal static string Concat(string a, string b) => string.Concat(a, b);
    }

    internal static class TextFormatter
    {
        internal static string Invoke(string format, object arg) => string.Format(format, arg);
        internal static string Call(string format, object arg) => string.Format(format, arg);
        internal static string Format(string format, object arg) => string.Format(format, arg);
    }

    internal static class MessageFormatter { internal static string Invoke(string format, object arg0, object arg1) => string.Format(format, arg0, arg1); }

    internal static class SingletonMarker032 { internal static string Invoke(string s, int index, string value) => s.Insert(index, value); }

    internal static class EmojiPalette { internal static string[] c70d591113923c0909dd60fc40278639d(string s, char[] separators) => s.Split(separators); }

    /// <summary>
    /// Object.ToString, the text of a value or builder.
    /// </summary>
    internal static partial class BuilderTextExtractor
    {
        internal static string Invoke(object value) => value.ToString();
        internal static string Apply(object value) => value.ToString();
        internal static string Get(object value) => value.ToString();
        internal static string cf74c20d2d15aa6583d86c62ec355a958(object value) => value.ToString();
    }

    internal static class ConfidenceTextFormatter
    {
        /// <summary>
        /// The whole number the text holds; null when it holds none.
        /// </summary>
        internal static int? c039074ff54fe73a8233131b99bbc3438(string text) => int.TryParse(text, out int value) ? value : (int?)null;

        internal static ModelView.Models.ConfidenceLevel? ParseConfidenceLevel(string text) => text.TryParseEnum<ModelView.Models.ConfidenceLevel>();
    }

    // Numbers, dates and exceptions

    internal static class SlotBravoDock { internal static long ToLong(string s) => Convert.ToInt64(s); }

    internal static class HealthMonitor { internal static DateTime Invoke(ref DateTime d) => d.Date; }

    internal static class Gorse { internal static DateTime Invoke(ref DateTime d, TimeSpan span) => d.Add(span); }

    internal static class TaskDelayer { internal static Task Invoke(int milliseconds) => Task.Delay(milliseconds); }

    internal static class SingletonMarker034 { internal static Exception Create() => new NotSupportedException(); }

    internal static class PowerSaver { internal static bool Call(Exception e) => e.IsDataSubscriptionException(); }

    internal static class ExceptionMessageExtractor { internal static Exception Invoke(Exception e) => e.GetBaseException(); }

    internal static class ExceptionMessageGetter
    {
        internal static string Invoke(Exception e) => e.Message;
        internal static string Get(Exception e) => e.Message;
    }

    internal static class DragSourceGetter { internal static Type cf74c20d2d15aa6583d86c62ec355a958(object value) => value.GetType(); }

    internal static class cf46c6e7f43525fe76697ff404f36cf82 { internal static object c70d591113923c0909dd60fc40278639d(object value, Type type) => Convert.ChangeType(value, type); }

    internal static class cec0a37f4e39bf27deb0e257914259cf8 { internal static Type cf74c20d2d15aa6583d86c62ec355a958(Type type, string name) => type.GetInterface(name); }

    // Logging

    internal static class AppLogger
    {
        internal static void Invoke(Log.Level level, string message)
        {
            switch (level)
            {
                case Log.Level.Trace: Log.Trace(message); break;
                case Log.Level.Debug: Log.Diagnostics(message); break;
                case Log.Level.Info: Log.Info(message); break;
                case Log.Level.Warning: Log.Warning(message); break;
                default: Log.Error(message); break;
            }
        }
    }

    internal static class DiagnosticLog
    {
        internal static void Invoke(string message) => Log.Write(message);
        internal static void Write(string message) => Log.Write(message);
    }

    internal static class ViewLogger
    {
        internal static void Invoke() => Log.Flush();
        internal static void Write() => Log.Flush();
        internal static void PersistUsage() => Log.Flush();
    }

    internal static class Trap { internal static void trap(string message) => Log.Trace(message); }

    // Events, dispatcher, input

    internal static class StatusNotifier { internal static WeakReference Invoke(EventHandler handler) => new WeakReference(handler); }

    internal static class DelegateMatcher { internal static bool Invoke(EventHandler first, EventHandler second) => first == second; }

    internal static class EventRaiser { internal static void Call(EventHandler handler, object sender, EventArgs e) => handler(sender, e); }

    internal static class ExportFormat2 { internal static void Invoke(EventHandler handler) => CommandManager.RequerySuggested += handler; }

    internal static class HandlerRelay { internal static void Invoke(EventHandler handler) => CommandManager.RequerySuggested -= handler; }

    internal static class KeyboardInput { internal static bool IsKeyDown(Key key) => Keyboard.IsKeyDown(key); }

    internal static class DispatcherInvoker { internal static DispatcherOperation Invoke(Dispatcher d, Action action, DispatcherPriority priority) => d.BeginInvoke(action, priority); }

    internal static class RouteTable { internal static Dispatcher Invoke(DispatcherObject o) => o.Dispatcher; }

    // Elements, windows, bindings and styles

    internal static class Tether
    {
        internal static void Attach(FrameworkElement e, object dataContext) => e.DataContext = dataContext;
        internal static void Apply(FrameworkElement e, object dataContext) => e.DataContext = dataContext;
        internal static void Invoke(FrameworkElement e, object dataContext) => e.DataContext = dataContext;
    }

    internal static class ContentBinder
    {
        internal static void Apply(object e, object dataContext) => ((FrameworkElement)e).DataContext = dataContext;
        internal static void Invoke(object e, object dataContext) => ((FrameworkElement)e).DataContext = dataContext;
    }

    internal static class ControlDataContextHelper { internal static object Invoke(FrameworkElement e) => e.DataContext; }

    /// <summary>
    /// The element an object-typed value stands for.
    /// </summary>
    internal static class SeriesIndicatorGetter
    {
        internal static FrameworkElement Apply(object e) => (FrameworkElement)e;
        internal static FrameworkElement Invoke(object e) => (FrameworkElement)e;
        internal static FrameworkElement cf74c20d2d15aa6583d86c62ec355a958(object e) => (FrameworkElement)e;
    }

    internal static class SingletonMarker036 { internal static void Apply(object e, string name) => ((FrameworkElement)e).Name = name; }

    internal static class SeriesTextSetter { internal static void Invoke(FrameworkElement e, string name) => e.Name = name; }

    internal static class SeriesTagSetter
    {
        internal static void Apply(object e, object tag) => ((FrameworkElement)e).Tag = tag;
        internal static void Invoke(object e, object tag) => ((FrameworkElement)e).Tag = tag;
    }

    internal static class VisibilitySetter
    {
        internal static void Apply(object e, Visibility v) => ((UIElement)e).Visibility = v;
        internal static void Invoke(object e, Visibility v) => ((UIElement)e).Visibility = v;
    }

    internal static class VisibilityProvider { internal static Cursor Invoke() => Cursors.Hand; }

    internal static class PaneVisibilityChecker { internal static bool Invoke(UIElement e) => e.IsVisible; }

    internal static class ActiveWindowChecker { internal static bool Invoke(DependencyObject e) => Window.GetWindow(e)?.Activate() ?? false; }

    internal static class CheckStateGetter { internal static bool? Invoke(ToggleButton b) => b.IsChecked; }

    internal static class SingletonMarker109 { internal static object Invoke(Selector s) => s.SelectedItem; }

    internal static class CoreModes { internal static void Invoke(DependencyObject d, DependencyProperty p) => d.ClearValue(p); }

    internal static class PaneHeaderBinder { internal static void Invoke(DependencyObject d, DependencyProperty p) => BindingOperations.ClearBinding(d, p); }

    internal static class EdgeModeSetter { internal static void Call(DependencyObject d, EdgeMode mode) => RenderOptions.SetEdgeMode(d, mode); }

    internal static class ContextMenuAttacher { internal static void Invoke(FrameworkElement e, ContextMenuEventHandler handler) => e.ContextMenuOpening += handler; }

    internal static class BindingFactory
    {
        internal static Binding Call(string path) => new Binding(path);
        internal static Binding Invoke(string path) => new Binding(path);
    }

    internal static class BindingFactory2 { internal static Binding Invoke() => new Binding(); }

    internal static class BindingModeSetter { internal static void Apply(Binding b, BindingMode mode) => b.Mode = mode; }

    internal static class BindingSourceSetter
    {
        internal static void Apply(Binding b, object source) => b.Source = source;
        internal static void Invoke(Binding b, object source) => b.Source = source;
    }

    internal static class FormKeys { internal static void Apply(BindingBase b, object value) => b.FallbackValue = value; }

    internal static class ConverterProvider { internal static IValueConverter Invoke() => new BooleanToVisibilityConverter(); }

    internal static class BindingExpressionFactory
    {
        internal static BindingExpressionBase Apply(object e, DependencyProperty p, BindingBase b) => ((FrameworkElement)e).SetBinding(p, b);
        internal static BindingExpressionBase Invoke(object e, DependencyProperty p, BindingBase b) => ((FrameworkElement)e).SetBinding(p, b);
    }

    internal static class ViseHolder
    {
        internal static BindingExpression Apply(FrameworkElement e, DependencyProperty p, string path) => e.SetBinding(p, path);
        internal static BindingExpression Invoke(FrameworkElement e, DependencyProperty p, string path) => e.SetBinding(p, path);
    }

    internal static class KilnHolder { internal static void Invoke(Style style, Style basedOn) => style.BasedOn = basedOn; }

    internal static class StyleFactory
    {
        internal static Style Call(Type targetType) => new Style(targetType);
        internal static Style Call(Type targetType, Style basedOn) => new Style(targetType, basedOn);
    }

    internal static class SetterFactory { internal static Setter Call(DependencyProperty p, object value) => new Setter(p, value); }

    internal static class ChartStyles { internal static void Invoke(Setter s, object value) => s.Value = value; }

    internal static class GridFields { internal static Style Invoke(FrameworkElement e) => e.Style; }

    internal static class LineStatusHelper { internal static bool HasStyleKeyPrefix(string text) => StyleExtensions.HasStyleKeyPrefix(text); }

    internal static class TasselHolder { internal static ImageSource Invoke(Window w) => w.Icon; }

    internal static class WindowPropertySetter { internal static void Invoke(Window w, ImageSource icon) => w.Icon = icon; }

    internal static class WindowFlagSetter { internal static void Invoke(Window w, bool value) => w.ShowActivated = value; }

    internal static class WindowResizableSetter { internal static void Invoke(Window w, bool value) => w.ShowInTaskbar = value; }

    internal static class ActualSizeReader { internal static double Invoke(FrameworkElement e) => e.ActualWidth; }

    internal static class LayoutGrid { internal static void Invoke(FrameworkElement e, double height) => e.Height = height; }

    internal static class Easel { internal static void Invoke(FrameworkElement e, double width) => e.MinWidth = width; }

    internal static class PageSetupOptionSetter { internal static void Invoke(System.Windows.Forms.PageSetupDialog d, bool value) => d.EnableMetric = value; }

    // Colours and brushes (standard colours, in palette order)

    internal static class PositiveBrushSource
    {
        internal static Color Invoke() => Colors.Green;
        internal static Color Get() => Colors.Green;
    }

    internal static class DefaultPositiveLightColor { internal static Color Invoke() => Colors.LightGreen; }

    internal static class DefaultNegativeLightColor { internal static Color Invoke() => Colors.LightPink; }

    internal static class PaletteColor5 { internal static Color Get() => Colors.Yellow; }

    internal static class PaletteColor7 { internal static Color Get() => Colors.Blue; }

    internal static class PaletteColor8 { internal static Color Get() => Colors.Purple; }

    internal static class PaletteColor9 { internal static Color Get() => Colors.Gray; }

    internal static class PaletteColor10 { internal static Color Get() => Colors.Brown; }

    internal static class SlotCedarEcho { internal static SolidColorBrush GetDefaultBrush() => Brushes.Gray; }

    internal static class DownBrushSource { internal static SolidColorBrush GetDefaultBrush() => Brushes.Red; }

    internal static class BorderStyle { internal static Brush c70d591113923c0909dd60fc40278639d(Brush brush, double opacity) => ModelView.CustomSeries.SeriesExtensions.WithOpacity(brush, opacity); }

    internal static class SolidBrushFactory
    {
        internal static SolidColorBrush Invoke(Color c) => new SolidColorBrush(c);
        internal static SolidColorBrush Call(Color c) => new SolidColorBrush(c);
    }

    internal static class ColorEquality { internal static bool Call(Color a, Color b) => a != b; }

    internal static class ColorPickerOptionSetter { internal static void Set(Infragistics.Controls.Editors.XamColorPicker picker, bool value) => picker.ShowDerivedColorPalettes = value; }

    // Shapes and geometry

    internal static class cc17a06cea7d59fca3ace1ce546384f4b { internal static Polyline c70d591113923c0909dd60fc40278639d() => new Polyline(); }

    internal static class c4111df98946e9142ec5dfc93df0d16f9 { internal static void cf74c20d2d15aa6583d86c62ec355a958(PointCollection points, Point p) => points.Add(p); }

    internal static class c2fd826a2eb12e8579a98b6c377abcc80 { internal static void cf74c20d2d15aa6583d86c62ec355a958(Polyline line, PointCollection points) => line.Points = points; }

    internal static class FormulaBar { internal static void cf74c20d2d15aa6583d86c62ec355a958(Shape shape, Brush brush) => shape.Stroke = brush; }

    internal static class FernHolder { internal static double c70d591113923c0909dd60fc40278639d(ref Point p) => p.X; }

    internal static class cf75d6e19278c7f0e7f196ff577a9ffe6 { internal static double c70d591113923c0909dd60fc40278639d(ref Rect r) => r.Y; }

    internal static class SingletonMarker060 { internal static double c70d591113923c0909dd60fc40278639d(ref Rect r) => r.Height; }

    internal static class SlotCedarOrbit { internal static double c70d591113923c0909dd60fc40278639d(ref Rect r) => r.Width; }

    internal static class CanvasTopSetter { internal static void c70d591113923c0909dd60fc40278639d(UIElement e, double x) => Canvas.SetLeft(e, x); }

    internal static class CanvasLeftSetter { internal static void c70d591113923c0909dd60fc40278639d(UIElement e, double y) => Canvas.SetTop(e, y); }

    // Chart series (Infragistics stand-in)

    internal static class Gimbal
    {
        internal static Charts.SeriesCollection Apply(Infragistics.Controls.SeriesViewer chart) => chart.Series;
        internal static Charts.SeriesCollection Invoke(Infragistics.Controls.SeriesViewer chart) => chart.Series;
    }

    internal static class SeriesAdder
    {
        internal static void Apply(Charts.SeriesCollection items, Series series) => items.Add(series);
        internal static void Invoke(Charts.SeriesCollection items, Series series) => items.Add(series);
    }

    internal static class GridColors
    {
        internal static ContentControl Apply(object series) => ((Series)series).LegendItem;
        internal static ContentControl Invoke(object series) => ((Series)series).LegendItem;
    }

    internal static class SeriesKeySetter { internal static void Apply(object series, string title) => ((Series)series).Title = title; }

    internal static class BatteryMonitor
    {
        internal static void Apply(object series, bool value) => ((Series)series).IsHighlightingEnabled = value;
        internal static void Invoke(object series, bool value) => ((Series)series).IsHighlightingEnabled = value;
    }

    internal static class BoolFlagSetter { internal static void Apply(object series, bool value) => ((Series)series).IsTransitionInEnabled = value; }

    internal static class SeriesOptionSetter { internal static void Invoke(Series series, bool value) => series.IsTransitionInEnabled = value; }

    internal static class DoubleValueSetter { internal static void Apply(object series, double value) => ((Series)series).Thickness = value; }

    internal static class SingletonMarker103 { internal static void Apply(Series series, bool value) => series.IsCustomCategoryStyleAllowed = value; }

    internal static class SeriesTemplateSetter { internal static void Invoke(Series series, DataTemplate template) => series.LegendItemBadgeTemplate = template; }

    internal static class ShadingSeriesSetter { internal static void Invoke(Series series, DataTemplate template) => series.LegendItemBadgeTemplate = template; }

    internal static class MarkerTypeSetter
    {
        internal static void Apply(MarkerSeries series, MarkerType type) => series.MarkerType = type;
        internal static void Invoke(MarkerSeries series, MarkerType type) => series.MarkerType = type;
    }

    internal static class Outrigger
    {
        internal static void Apply(CategorySeries series, NumericYAxis axis) => series.YAxis = axis;
        internal static void Invoke(CategorySeries series, NumericYAxis axis) => series.YAxis = axis;
    }

    internal static class YAxisSetter { internal static void Invoke(CategorySeries series, NumericYAxis axis) => series.YAxis = axis; }

    internal static class SlotEmberHollow { internal static void Invoke(FinancialPriceSeries series, string path) => series.OpenMemberPath = path; }

    internal static class FragmentSeriesFactory { internal static StackedFragmentSeries Invoke() => new StackedFragmentSeries(); }

    internal static class FragmentBrushSetter { internal static void Apply(StackedFragmentSeries fragment, Brush brush) => fragment.Brush = brush; }

    internal static class FragmentOpacitySetter { internal static void Apply(StackedFragmentSeries fragment, double opacity) => fragment.Opacity = opacity; }

    internal static class SeriesCollectionGetter { internal static ICollection<StackedFragmentSeries> Apply(StackedColumnSeries series) => series.Series; }

    internal static class SeriesBoundsProvider { internal static Rect c70d591113923c0909dd60fc40278639d(Series series) => series.ViewportRect; }

    internal static class ValueMapper { internal static double cf74c20d2d15aa6583d86c62ec355a958(Axis axis, double value, ScalerParams p) => axis.GetScaledValue(value, p); }

    // Data presenter and filters (Infragistics stand-in)

    internal static class ActiveItemGetter { internal static object Invoke(XamDataPresenter presenter) => presenter.ActiveDataItem; }

    internal static class cb4445a032fef2dcdebb1b6f5709370ff { internal static ValueEntry cf74c20d2d15aa6583d86c62ec355a958(ConditionEvaluationContext context) => context.CurrentValue; }

    internal static class c35a6f6d760fb980aef327eb899bf9a96 { internal static object cf74c20d2d15aa6583d86c62ec355a958(ValueEntry entry) => entry.Context; }

    internal static class SlotIndigoMantle { internal static IComparer cf74c20d2d15aa6583d86c62ec355a958(ConditionEvaluationContext context) => context.Comparer; }

    internal static class c587b4491f8f8f96593da20c204469b53 { internal static Field cf74c20d2d15aa6583d86c62ec355a958(Cell cell) => cell.Field; }

    internal static class c3162ff4e58c85d5ffc079955146b95d8 { internal static DataRecord cf74c20d2d15aa6583d86c62ec355a958(Cell cell) => cell.Record; }

    internal static class SlotAlphaOrbit { internal static IEnumerable<Cell> cf74c20d2d15aa6583d86c62ec355a958(DataRecord record) => record.Cells; }

    internal static class c95bd53402d3cd4e34492996c5207c3c1 { internal static object cf74c20d2d15aa6583d86c62ec355a958(Cell cell) => cell.Value; }

    internal static class SingletonMarker050 { internal static int cf74c20d2d15aa6583d86c62ec355a958(FieldCollection fields, string name) => fields.IndexOf(name); }

    internal static class c7bd4cf403b9d4ab504ccf8bf42f85612 { internal static string cf74c20d2d15aa6583d86c62ec355a958(Field field) => field.Name; }

    // XML and files

    internal static class AccountSession { internal static XElement Invoke(XDocument document) => document.Root; }

    internal static class InfoTip { internal static XElement Invoke(XContainer container, XName name) => container.Element(name); }

    internal static class ChildElementsProvider { internal static IEnumerable<XElement> Invoke(XContainer container) => container.Elements(); }

    internal static class AttributeReader { internal static XName Invoke(XElement element) => element.Name; }

    internal static class StringEqualityChecker { internal static bool Call(XName a, XName b) => a == b; }

    internal static class NameCreator { internal static XElement Call(XName name, string value) => new XElement(name, value); }

    internal static class ElementValueSetter { internal static void Invoke(XElement element, string value) => element.Value = value; }

    internal static class BackupTask { internal static XDeclaration Call(string version, string encoding, string standalone) => new XDeclaration(version, encoding, standalone); }

    internal static class WriterSettingsFactory { internal static XmlWriterSettings Call() => new XmlWriterSettings(); }

    internal static class VergeHolder { internal static void Invoke(XmlWriterSettings settings, Encoding encoding) => settings.Encoding = encoding; }

    internal static class DataKeys { internal static void Invoke(XmlWriterSettings settings, bool indent) => settings.Indent = indent; }

    internal static class XmlWriterFactory { internal static XmlWriter Call(string path, XmlWriterSettings settings) => XmlWriter.Create(path, settings); }

    internal static class DirectoryFileLister { internal static string[] Call(string directory, string pattern) => Directory.GetFiles(directory, pattern); }

    internal static class FileReader { internal static string Call(string path) => System.IO.Path.GetFileNameWithoutExtension(path); }

    internal static class ExtensionChanger { internal static string Call(string directory, string name) => System.IO.Path.Combine(directory, name); }

    internal static class SingletonMarker077 { internal static string[] Call(string path) => File.ReadAllLines(path); }

    internal static class LineWriter { internal static void Call(string path, string[] lines) => File.WriteAllLines(path, lines); }

    internal static class SourcePathResolver { internal static string Invoke(PathManager paths) => paths.PublicTemplatesDirectory; }

    internal static class PathLeafExtractor { internal static string Invoke(PathManager paths) => paths.TemplateExtension; }

    internal static class LayerCompositor { internal static string Invoke(PathManager paths) => paths.TemplateExtension; }

    // Data model: charts, lines, views and templates

    internal static class ChartCustomLineReset { internal static bool Invoke(Chart chart) => chart.ClearCustomLines(); }

    internal static class ChartCustomLineAdder { internal static bool Invoke(Chart chart, CustomLine line) => chart.AddCustomLine(line); }

    internal static class ChartCustomLineReader { internal static CustomLine[] Invoke(Chart chart) => chart.GetCustomLines(); }

    internal static class ChartStateProbe { internal static bool Invoke(Chart chart) => chart.ClearLines(); }

    internal static class EddyHolder { internal static bool Invoke(Chart chart, Line line) => chart.AddLine(line); }

    internal static class RiskManagementReader { internal static RiskManagement[] Invoke(Chart chart) => chart.GetRiskManagementTools(); }

    internal static class SlotKeplerGate { internal static bool Invoke(TimeSeriesView view) => view.ClearIndicators(); }

    internal static class FathomHolder { internal static void Invoke(SingleMarketView view, Symbol symbol) => view.Symbol = symbol; }

    internal static class LineFactory { internal static Line Execute() => new Line(); }

    internal static class LineNameSetter { internal static void Invoke(Line line, string name) => line.ItemKey = name; }

    internal static class LineNameReader { internal static string Invoke(Line line) => line.ItemKey; }

    internal static class LineVisibilitySetter { internal static void Invoke(Line line, int flags) => line.Flags = flags; }

    internal static class LineStyleStore { internal static void Invoke(Line line, string style) => line.Style = style; }

    internal static class LineHelper { internal static string Get(Line line) => line.Style; }

    internal static class LineItemHelper { internal static string Get(Line line) => line.ItemKey; }

    internal static class IndicatorItemNameBuilder
    {
        internal static string Execute(Indicator indicator, IndicatorItem item) => indicator.FullAbbreviation(item);
    }

    internal static class IndicatorCopier
    {
        internal static string Apply(Indicator indicator) => indicator.CopyId;
        internal static string Invoke(Indicator indicator) => indicator.CopyId;
        internal static string Get(Indicator indicator) => indicator.CopyId;
    }

    internal static class IndicatorItemHelper
    {
        internal static bool Get(IndicatorItem item) => item.IsChart;
        internal static bool Invoke(IndicatorItem item) => item.IsChart;
    }

    internal static class ColumnNameReader
    {
        internal static string Get(Column column) => column.ItemKey;
        internal static string cf74c20d2d15aa6583d86c62ec355a958(Column column) => column.ItemKey;
    }

    internal static class IndicatorNameReader { internal static string Invoke(Indicator indicator) => indicator.Abbreviation; }

    internal static class IndicatorNameGetter { internal static string Apply(Indicator indicator) => indicator.Name; }

    internal static class ChartModelIdConverter { internal static int? Invoke(TimeSeriesView view) => view.LookForwardPeriods; }

    internal static class PrismHolder { internal static DateTime Invoke(TimeSeriesView view) => view.DataBegin; }

    internal static class TemplateChecker { internal static bool Invoke(View view) => view.IsNoneTemplate; }

    internal static class ChartRegistrar { internal static void Invoke(Template template, View view) => template.ApplyTemplateToView(view); }

    internal static class ViewCreator { internal static ISerializableView Invoke(Template template, ViewType? viewType) => template.GetTemplateViewFor(viewType); }

    internal static class SingletonMarker048
    {
        internal static TemplateManager Instance => TemplateManager.Instance;
        internal static TemplateManager Get() => TemplateManager.Instance;
        internal static TemplateManager Invoke() => TemplateManager.Instance;
    }

    internal static class TemplateApplier { internal static void Invoke(TemplateManager manager, Template template) => manager.SaveTemplate(template); }

    internal static class TilesLayouts
    {
        internal static TilesLayout Get(TiledTemplate template) => template.Layout;
        internal static TilesLayout Get(int count) => TilesLayoutUtils.FromCount(count);
    }

    internal static class GridColumnSource { internal static IEnumerable<Column> Invoke(IntelliScanGrid grid) => grid.GetColumns(); }

    internal static class GridFilterSource { internal static string Invoke(IntelliScanGrid grid) => grid.FormFilter; }

    internal static class GridFilterBuilder { internal static void Invoke(GridFilterData data, IEnumerable<GridFilterItem> items, FormFilter formFilter, bool useFormFilter) => GridFilterData.SetupFilter(data, items, formFilter, useFormFilter); }

    internal static class FormFilterParser { internal static FormFilter Invoke(string text) => FormFilter.Deserialize(text); }

    internal static class FormFilterFormatter { internal static string Invoke(FormFilter filter, bool inDataRequest) => FormFilter.Serialize(filter, inDataRequest); }

    internal static class cb62ba8cc8ef887e34e8a7665a6aef2d3 { internal static string c70d591113923c0909dd60fc40278639d(FormFilter filter, bool inDataRequest) => FormFilter.Serialize(filter, inDataRequest); }

    internal static class c98c699265866b7d9c6150f2070c8a0c5 { internal static void cf74c20d2d15aa6583d86c62ec355a958(FormFilter filter, IEnumerable<string> available) => filter.RemoveAbsentIndicatorItems(available); }

    internal static class FormSettings { internal static int Get(Annotation annotation) => annotation.Region; }

    internal static class RestoreTask { internal static DateTime Get(RiskManagement tool) => tool.Date; }

    internal static class SlotIndigoOrbit { internal static int Get(RiskManagement tool) => tool.Days; }

    internal static class TarnHolder { internal static float Get(RiskManagement tool) => tool.BaseValue; }

    // Data model: markets, symbols, groups, indicators

    internal static class SymbolHelper { internal static ContractType Get(Symbol symbol) => symbol.ContractType; }

    internal static class ContractTypeHelper { internal static ContractType Invoke(Symbol symbol) => symbol.ContractType; }

    internal static class SymbolNameFormatter
    {
        internal static string Invoke(Symbol symbol) => symbol.Name;
    }

    internal static class SymbolMarketConverter { internal static long Convert(Symbol symbol) => symbol.MarketId; }

    internal static class ViewRules
    {
        internal static string Invoke(ComplexMarket market) => market.GroupName;
    }

    internal static class ManorHolder { internal static string cf74c20d2d15aa6583d86c62ec355a958(ComplexMarket market) => market.MarketName; }

    internal static class GroupTypeAccessor { internal static GroupType Invoke(ComplexMarket market) => market.GroupType; }

    internal static class SageHolder
    {
        internal static string Invoke(ComplexMarket market) => market.LicenseCode;
        internal static string cf74c20d2d15aa6583d86c62ec355a958(ComplexMarket market) => market.LicenseCode;
    }

    internal static class SingletonMarker126
    {
        internal static long Invoke(ComplexMarket market) => market.GroupId;
        internal static long c70d591113923c0909dd60fc40278639d(ComplexMarket market) => market.MarketId;
    }

    internal static class DataModes { internal static long Invoke(Market market) => market.ExchangeId; }

    internal static class ZoomController { internal static string Invoke(ref IdName idName) => idName.Name; }

    internal static class GroupFactory { internal static Group Create() => new Group(); }

    internal static class GroupTypeSetter { internal static void Invoke(Group group, GroupType type) => group.GroupType = type; }

    internal static class CategoryFallbackNameProvider { internal static string Invoke(Category category) => category.Name; }

    internal static class ComplexMarketQuery { internal static List<ComplexMarket> Invoke(INonVolatileSchemaManager data, long categoryId) => data.LoadComplexMarketsByCategoryId(categoryId); }

    internal static class MarketProvider { internal static List<ComplexMarket> cf74c20d2d15aa6583d86c62ec355a958(INonVolatileSchemaManager data) => data.LoadComplexMarkets(); }

    internal static class ThemeListBuilder { internal static List<Theme> Invoke(DataMgr data) => data.NonVolatileData.GetAllThemes(); }

    internal static class MarketCacheBuilder { internal static Dictionary<short, List<ComplexMarket>> Invoke(DataMgr data) => data.NonVolatileData.GetAllMarketsByTheme(); }

    internal static class Oakum { internal static DataMgr GetSymbols() => DataMgr.Instance; }

    internal static class Jackstay { internal static List<Symbol> Filter(DataMgr data, List<long> symbolIds) => data.GetSymbols(symbolIds); }

    internal static class ExchangeResolver { internal static Exchange Invoke(DataMgr data, long exchangeId) => data.Exchange(exchangeId); }

    internal static class InputSettings { internal static IEnumerable<DateTime> Invoke(IExchange exchange) => exchange.Holidays; }

    internal static class RangeCalculator { internal static DateTime Invoke(BarDuration duration, BarRange range, DateTime? startTime, DateTime? endTime) => BarHelper.GetRangeStartTime(duration, range, startTime, endTime); }

    internal static class BarsDataHelper { internal static List<IBar> Invoke(BarsData data) => data.Bars; }

    internal static class BarTimeReader { internal static BarsData Get(BarsResult result) => result.Data; }

    internal static class BarsLoader { internal static BarsResult Get(BusinessMgr manager, BarsRequest request, DateTime start, DateTime end) => manager.GetBarsForDates(request.Symbol, request.Duration, start, end); }

    internal static class BarValueConverter { internal static List<IBar> Get(BarsData data) => data.Bars; }

    internal static class BarTimeHelper { internal static DateTime Get(IBar bar) => bar.StartTime; }

    internal static class EnumNameHelper { internal static string Invoke(BarRange range) => range.ToString(); }

    internal static class RegionHelper { internal static bool Invoke(Region region) => region.IsRightRegion(); }

    internal static class ParameterHelper { internal static string Get(IndicatorParameter parameter) => parameter.Name; }

    internal static class StrikePriceHelper { internal static float Get(OptionStrikePrice strikePrice) => strikePrice.Price; }

    internal static class StrategyStepLookup { internal static float Get(StrategyStep step) => step.StopLoss; }

    internal static class StrategyStepHelper { internal static bool Invoke(float value) => value.IsNumber(); }

    // Predicted true range levels

    internal static class c5a2ee0d6389a75221a6bdc83dcdadc87 { internal static float cf74c20d2d15aa6583d86c62ec355a958(PredictedTrueRangeResult r) => r.AverageHigh; }

    internal static class cf1ef4d5484a4d04d4cd4c2f20a11d444 { internal static float cf74c20d2d15aa6583d86c62ec355a958(PredictedTrueRangeResult r) => r.AverageHighValue; }

    internal static class c35f2f8790d9596ca58d3d5e81b204d65 { internal static float cf74c20d2d15aa6583d86c62ec355a958(PredictedTrueRangeResult r) => r.AverageLow; }

    internal static class c96356852f1ef07fcfbb78c74fdbbd279 { internal static float cf74c20d2d15aa6583d86c62ec355a958(PredictedTrueRangeResult r) => r.AverageLowValue; }

    internal static class ChartFormats { internal static float cf74c20d2d15aa6583d86c62ec355a958(PredictedTrueRangeResult r) => r.MiddleHigh; }

    internal static class c3ba671f1aaaf1c30056218bbf7b07f3d { internal static float cf74c20d2d15aa6583d86c62ec355a958(PredictedTrueRangeResult r) => r.MiddleHighValue; }

    internal static class ce9fddc6eb3a34ef8687c7911bb2ca757 { internal static float cf74c20d2d15aa6583d86c62ec355a958(PredictedTrueRangeResult r) => r.MaximumHigh; }

    internal static class c9b0e5b0eb480f0900bb2b2f0746390c1 { internal static float cf74c20d2d15aa6583d86c62ec355a958(PredictedTrueRangeResult r) => r.MaximumHighValue; }

    internal static class c876445431ae328b1af771ee58e334ac2 { internal static float cf74c20d2d15aa6583d86c62ec355a958(PredictedTrueRangeResult r) => r.MiddleLow; }

    // Settings and licence credentials

    internal static class SingletonMarker112 { internal static GlobalSettingsManager Invoke() => GlobalSettingsManager.Instance; }

    internal static class BarDurationWrapper { internal static bool Invoke(GlobalSettingsManager settings) => settings.IsIntraDay; }

    internal static class UserNameWriter { internal static void Execute(GlobalSettingsManager settings, string userName) => settings.UserName = userName; }

    internal static class Sheave { internal static bool Invoke() => Slps.License.IsEvaluation; }

    internal static class ValeHolder
    {
        internal static bool Invoke(string feature) => Slps.License.IsFeatureLicensed(feature);
        internal static bool IsEnabled(string feature) => Slps.License.IsFeatureLicensed(feature);
    }

    internal static class CredentialVerifier { internal static bool Invoke(string userName, string password) => DownloadTODS.IsValid(userName, password); }

    internal static class ViewFlagGetter { internal static bool Invoke(View view) => view.CompositeRowsFirst; }
}
