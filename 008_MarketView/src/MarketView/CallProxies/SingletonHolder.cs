// Call proxies SingletonHolderNNNN: each method forwards to the framework or project member that its
// call sites imply. Some more are in SingletonHolder.*.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using BusinessServer;
using DataModel;
using Shared;
using Utility.Helpers;
using Utility.Logging;
using Charts = Infragistics.Controls.Charts;

namespace MarketView
{
    internal static class SingletonHolder0012
    {
        internal static string Clean(string s) => s.Trim();
        internal static string Normalize(string s) => s.Trim();
        internal static string Invoke(string s) => s.Trim();
    }

    internal static class SingletonHolder0013 { internal static int Abs(int value) => Math.Abs(value); }

    internal static class SingletonHolder0084 { internal static string Invoke(Symbol symbol) => symbol.Description; }

    internal static class SingletonHolder0172 { internal static long Invoke(ComplexMarket market) => market.CategoryId; }

    internal static class SingletonHolder0203 { internal static SetterBaseCollection Invoke(Style style) => style.Setters; }

    internal static class SingletonHolder0234 { internal static string Execute(GlobalSettingsManager settings) => settings.Password; }

    internal static class SingletonHolder024 { internal static int Invoke(int a, int b) => Math.Max(a, b); }

    internal static class SingletonHolder0264 { internal static DataTemplate Call() => ResourceLookup.GetEmptyTemplate(); }

    internal static class SingletonHolder0294 { internal static void Execute(GlobalSettingsManager settings, string password) => settings.Password = password; }

    internal static class SingletonHolder0310
    {
        internal static void Apply(Binding binding, IValueConverter converter) => binding.Converter = converter;
        internal static void Invoke(Binding binding, IValueConverter converter) => binding.Converter = converter;
    }

    internal static class SingletonHolder0311 { internal static void Invoke(UIElement element) => element.UpdateLayout(); }

    internal static class SingletonHolder0334 { internal static Line[] Invoke(Chart chart) => chart.GetLines(); }

    internal static class SingletonHolder0364 { internal static DisplayFactor Invoke(IndicatorItem item) => item.Format; }

    internal static class SingletonHolder050 { internal static void Invoke(Group group, string name) => group.Name = name; }

    internal static class SingletonHolder0503 { internal static string Get(Column column) => column.Heading; }

    internal static class SingletonHolder0510 { internal static string Invoke(PathManager paths) => paths.PublicTemplatesDirectory; }

    internal static class SingletonHolder0582 { internal static bool cf74c20d2d15aa6583d86c62ec355a958(GridFilterData data) => data.UseFormFilter; }

    internal static class SingletonHolder06 { internal static Charts.ScalerParams c70d591113923c0909dd60fc40278639d(Rect windowRect, Rect viewportRect, bool isInverted) => new Charts.ScalerParams(windowRect, viewportRect, isInverted); }

    internal static class SingletonHolder0622 { internal static void Apply(Charts.CategorySeries series, Charts.NumericYAxis axis) => series.YAxis = axis; }

    internal static class SingletonHolder0642 { internal static string Invoke(BarRange range) => range.ToString(); }

    internal static class SingletonHolder0662
    {
        internal static void Apply(Charts.CategorySeries series, Charts.CategoryAxisBase axis) => series.XAxis = axis;
        internal static void Invoke(Charts.CategorySeries series, Charts.CategoryAxisBase axis) => series.XAxis = axis;
    }

    internal static class SingletonHolder0723 { internal static bool Invoke(TimePointGridView view) => view.ShowFilter; }

    internal static class SingletonHolder0762 { internal static string Invoke(string s) => s.ToLowerInvariant(); }

    internal static class SingletonHolder077 { internal static List<IndicatorItem> Invoke(Indicator indicator) => indicator.GetIndicatorItems(); }

    internal static class SingletonHolder079 { internal static void Apply(Charts.CategorySeries series, Charts.CategoryAxisBase axis) => series.XAxis = axis; }

    internal static class SingletonHolder0794 { internal static string Invoke(Chart chart) => chart.Layout; }

    internal static class SingletonHolder080 { internal static string Invoke(ComplexMarket market) => market.MarketName; }

    internal static class SingletonHolder0810
    {
        internal static string GetString(ResourceManager manager, string name, CultureInfo culture) => manager.GetString(name, culture);
        internal static string cf74c20d2d15aa6583d86c62ec355a958(ResourceManager manager, string name, CultureInfo culture) => manager.GetString(name, culture);
    }

    internal static class SingletonHolder0832 { internal static void Invoke(Cursor cursor) => Mouse.OverrideCursor = cursor; }

    internal static class SingletonHolder0934 { internal static float cf74c20d2d15aa6583d86c62ec355a958(PredictedTrueRangeResult result) => result.MaximumLowValue; }

    internal static class SingletonHolder096
    {
        internal static int Invoke(ref int? value) => value.GetValueOrDefault();
        internal static int c70d591113923c0909dd60fc40278639d(ref int? value) => value.GetValueOrDefault();
    }

    internal static class SingletonHolder0994 { internal static void Invoke(XDocument document, XDeclaration declaration) => document.Declaration = declaration; }

    internal static class SingletonHolder10 { internal static bool Invoke(float value) => value.IsNumber(); }

    internal static class SingletonHolder1002
    {
        internal static string Call(string a, string b, string c) => string.Concat(a, b, c);
        internal static string Concat(string a, string b, string c) => string.Concat(a, b, c);
        internal static string Invoke(string a, string b, string c) => string.Concat(a, b, c);
        internal static string c70d591113923c0909dd60fc40278639d(string a, string b, string c) => string.Concat(a, b, c);
    }

    internal static class SingletonHolder1015 { internal static IndicatorGroupType cf74c20d2d15aa6583d86c62ec355a958(Indicator indicator) => indicator.GroupType; }

    internal static class SingletonHolder1023 { internal static DispatcherPriorityAwaitable Invoke() => Dispatcher.Yield(); }

    internal static class SingletonHolder1024 { internal static void Set(Infragistics.Controls.Editors.XamColorPicker picker, int count) => picker.DerivedPalettesCount = count; }

    internal static class SingletonHolder107 { internal static Color Get() => Colors.White; }

    internal static class SingletonHolder108 { internal static Indicator[] Invoke(MultiMarketView view) => view.GetIndicators(); }

    internal static class SingletonHolder1084
    {
        internal static void Invoke(DependencyObject element, Infragistics.DragDrop.DropTarget target) => Infragistics.DragDrop.DragDropManager.SetDropTarget(element, target);
        internal static void Apply(FrameworkElement element, System.Windows.Input.Cursor cursor) => element.Cursor = cursor;
    }

    internal static class SingletonHolder110 { internal static Type Invoke(Style style) => style.TargetType; }

    internal static class SingletonHolder1107 { internal static ArgumentException Call(string message) => new ArgumentException(message); }

    internal static class SingletonHolder1114 { internal static GlobalSettingsManager Invoke() => GlobalSettingsManager.Instance; }

    internal static class SingletonHolder1123 { internal static void Apply(object series, DataTemplate template) => ((Charts.Series)series).LegendItemBadgeTemplate = template; }

    internal static class SingletonHolder1125 { internal static void Invoke(Charts.FinancialPriceSeries series, string path) => series.HighMemberPath = path; }

    internal static class SingletonHolder1157 { internal static Charts.CategoryAxisBase Invoke(Charts.CategorySeries series) => series.XAxis; }

    internal static class SingletonHolder1182 { internal static Symbol Invoke(ISingleMarketView view) => view.Symbol; }

    internal static class SingletonHolder1207
    {
        internal static void Apply(Charts.HorizontalAnchoredCategorySeries series, string path) => series.ValueMemberPath = path;
        internal static void Invoke(Charts.HorizontalAnchoredCategorySeries series, string path) => series.ValueMemberPath = path;
    }

    internal static class SingletonHolder1224 { internal static bool Invoke(UIElement element) => element.IsVisible; }

    internal static class SingletonHolder1236 { internal static Infragistics.Windows.DataPresenter.Cell cf74c20d2d15aa6583d86c62ec355a958(IEnumerable<Infragistics.Windows.DataPresenter.Cell> cells, int index) => cells.ElementAt(index); }

    internal static class SingletonHolder1273 { internal static float Get(RiskManagement tool) => tool.LowValue; }

    internal static class SingletonHolder1303 { internal static DispatcherOperation Invoke(Dispatcher dispatcher, Action action) => dispatcher.BeginInvoke(action); }

    internal static class SingletonHolder1304 { internal static void Invoke(string format, object[] args) => Log.Trace(format, args); }

    internal static class SingletonHolder1323 { internal static TimeSpan Invoke(DateTime a, DateTime b) => a - b; }

    internal static class SingletonHolder1325 { internal static string Invoke(View view) => view.CompositeTemplateRefId; }

    internal static class SingletonHolder1332 { internal static BarDuration Invoke(View view) => view.Duration; }

    internal static class SingletonHolder1344 { internal static void Execute(GlobalSettingsManager settings) => settings.Save(); }

    internal static class SingletonHolder1346 { internal static Indicator[] Invoke(TimeSeriesView view) => view.GetIndicators(); }

    internal static class SingletonHolder1395 { internal static PointCollection c70d591113923c0909dd60fc40278639d() => new PointCollection(); }

    internal static class SingletonHolder141
    {
        internal static GridFilterItem Invoke(string fieldName, GridFilterOperator op, object operand) => new GridFilterItem(fieldName, op, operand);
        internal static GridFilterItem c70d591113923c0909dd60fc40278639d(string fieldName, GridFilterOperator op, object operand) => new GridFilterItem(fieldName, op, operand);
    }

    internal static class SingletonHolder1412 { internal static Rect cf74c20d2d15aa6583d86c62ec355a958(Infragistics.Controls.SeriesViewer viewer) => viewer.WindowRect; }

    internal static class SingletonHolder222 { internal static string Execute(GlobalSettingsManager settings) => settings.UserName; }

    internal static class SingletonHolder233 { internal static double c70d591113923c0909dd60fc40278639d(ref Rect rect) => rect.X; }

    internal static class SingletonHolder252
    {
        internal static bool Invoke(ref int? value) => value.HasValue;
        internal static bool c70d591113923c0909dd60fc40278639d(ref int? value) => value.HasValue;
    }

    internal static class SingletonHolder272 { internal static void Invoke(Selector selector, object item) => selector.SelectedItem = item; }

    internal static class SingletonHolder28 { internal static string Invoke(View view) => view.CompositeViewId; }

    internal static class SingletonHolder313 { internal static string Invoke(View view) => view.BackgroundColor; }

    internal static class SingletonHolder35 { internal static DateTime Invoke(TimeSeriesView view) => view.CustomDateFrom; }

    internal static class SingletonHolder432 { internal static bool Invoke(string s) => string.IsNullOrWhiteSpace(s); }

    internal static class SingletonHolder452 { internal static List<WeakReference> Invoke(int capacity) => new List<WeakReference>(capacity); }

    internal static class SingletonHolder47 { internal static float Get(RiskManagement tool) => tool.HighValue; }

    internal static class SingletonHolder493 { internal static double c70d591113923c0909dd60fc40278639d(ref Rect rect) => rect.Left; }

    internal static class SingletonHolder503
    {
        internal static Template Get() => DataMgr.StandardTemplate;
        internal static Template Invoke() => DataMgr.StandardTemplate;
    }

    internal static class SingletonHolder57 { internal static Guid Get(Template template) => template.RefID; }

    internal static class SingletonHolder63
    {
        internal static DataMgr Create() => DataMgr.Instance;
        internal static DataMgr Get() => DataMgr.Instance;
        internal static DataMgr Invoke() => DataMgr.Instance;
    }

    internal static class SingletonHolder673 { internal static void Invoke(ListBox list, object item) => list.ScrollIntoView(item); }

    internal static class SingletonHolder733
    {
        internal static Color Get() => Colors.Red;
        internal static Color Invoke() => Colors.Red;
    }

    internal static class SingletonHolder642
    {
        internal static void Invoke(Infragistics.Windows.Reporting.ReportSettings settings, bool fitToPage) =>
            settings.HorizontalPaginationMode = fitToPage ? Infragistics.Windows.Reporting.HorizontalPaginationMode.Scale : Infragistics.Windows.Reporting.HorizontalPaginationMode.Mosaic;
    }

    internal static class SingletonHolder773
    {
        internal static List<GridFilterItem> Invoke(GridFilterData data) => data.GridFilters;
        internal static List<GridFilterItem> cf74c20d2d15aa6583d86c62ec355a958(GridFilterData data) => data.GridFilters;
    }

    internal static class SingletonHolder78 { internal static void Invoke(Group group, long id) => group.Id = id; }

    internal static class SingletonHolder803 { internal static void Apply<T>(ICollection<T> items, T item) => items.Add(item); }

    internal static class SingletonHolder853 { internal static bool Invoke(string s) => string.IsNullOrEmpty(s); }

    internal static class SingletonHolder913 { internal static bool cf74c20d2d15aa6583d86c62ec355a958(Charts.Axis axis) => axis.IsInverted; }

    internal static class SingletonHolder92 { internal static void Set(View view, bool value) => view.IsDirty = value; }

    internal static class SingletonHolder93 { internal static string Call(string a, string b) => System.IO.Path.Combine(a, b); }

    internal static class SingletonHolder962 { internal static string Invoke(IGridView view) => view.FontDescriptor; }
}
