/*
 * A WPF control showing a draggable popup for a chart line owned by a CustomLineControl parent; it
 * holds unit count, per-unit value, trend percentage and currency as dependency properties and
 * derives a total text and a two-entry units/currency choice from them. Property change callbacks
 * feed UpdateUnits and UpdateTotal, and user-driven changes to units or selection ask the parent
 * to RecalculateProfit, which SetUnitsAndInvestment suppresses with a flag. X and Y move a drag
 * thumb and a content grid together on a Canvas, and each move is written back to the parent's
 * model. Placement waits on CompositionTarget.Rendering until every needed size is nonzero.
 */
using global::System;
using global::System.CodeDom.Compiler;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System.Diagnostics.CodeAnalysis;
using global::System.IO;
using global::System.Reflection;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.Windows;
using global::System.Windows.Controls;
using global::System.Windows.Controls.Primitives;
using global::System.Windows.Data;
using global::System.Windows.Documents;
using global::System.Windows.Input;
using global::System.Windows.Interop;
using global::System.Windows.Media;
using global::System.Windows.Media.Animation;
using global::System.Windows.Media.Effects;
using global::System.Windows.Media.Imaging;
using global::System.Windows.Media.TextFormatting;
using global::System.Windows.Navigation;
using global::System.Windows.Shapes;
using global::System.Xaml;
using global::System.Xml;
namespace ModelView.Views
{
	public partial class LinePopupControl : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Set once in the constructor; receives mouse-down, profit and connector calls, and its
		/// Model stores the popup's position.
		/// </summary>
		private readonly CustomLineControl m_Parent;
		/// <summary>
		/// True only while SetUnitsAndInvestment runs, so its changes skip the parent's
		/// RecalculateProfit.
		/// </summary>
		private bool _mInternalUpdate;
		/// <summary>
		/// Becomes true once NumberOfUnits changes to a different value; until then, changes to
		/// SelectedInvestment are ignored.
		/// </summary>
		private bool _mIsInitialized;
		public static readonly System.Windows.DependencyProperty NumberOfUnitsProperty;
		public static readonly System.Windows.DependencyProperty PerUnitProperty;
		public static readonly System.Windows.DependencyProperty TotalTextProperty;
		public static readonly System.Windows.DependencyProperty UnitTextProperty;
		public static readonly System.Windows.DependencyProperty UnitsTextProperty;
		public static readonly System.Windows.DependencyProperty CurrencyProperty;
		public static readonly System.Windows.DependencyProperty InvestmentsSelectionProperty;
		public static readonly System.Windows.DependencyProperty SelectedInvestmentProperty;
		public static readonly System.Windows.DependencyProperty DetailsProperty;
		public static readonly System.Windows.DependencyProperty ShowTotalProfitProperty;
		public static readonly System.Windows.DependencyProperty MarketTrendProperty;
		public static readonly System.Windows.DependencyProperty TrendPercentProperty;
		public static readonly System.Windows.DependencyProperty MarketTrendTextProperty;
		public static readonly System.Windows.DependencyProperty NumberOfTradingPeriodsProperty;
		/// <summary>
		/// Hooks Rendering so the first frame with all sizes known positions the popup; mouse-downs
		/// anywhere on the popup are forwarded to the parent.
		/// </summary>
		public LinePopupControl(CustomLineControl parent)
		{
			this.m_Parent = parent;
			this.InitializeComponent();
			global::System.Windows
			.Media
			.CompositionTarget
			.Rendering += new System.EventHandler(this.CompositionTarget_Rendering);
			this.MouseDown += delegate(object s, System.Windows.Input.MouseButtonEventArgs e)
			{
				this.m_Parent
				.OnPopupMouseDown();
			};
		}
		/// <summary>
		/// Property names come from a resource lookup. A Currency change rebuilds units before the
		/// total, while MarketTrend and TrendPercent refresh only the total. ShowTotalProfit and
		/// MarketTrendText have no metadata, so they default to false and null.
		/// </summary>
		static LinePopupControl()
		{
			NumberOfUnitsProperty = DependencyProperty.Register(
				MarketView.ResourceStrings.Lookup(171396), typeof(decimal), typeof(LinePopupControl),
				new PropertyMetadata(decimal.Zero, (d, e) => ((LinePopupControl)d).OnNumberOfUnitsPropertyChanged(e)));
			PerUnitProperty = DependencyProperty.Register(
				MarketView.ResourceStrings.Lookup(171423), typeof(double), typeof(LinePopupControl),
				new PropertyMetadata(0d, (d, e) => ((LinePopupControl)d).OnPerUnitPropertyChanged(e)));
			TotalTextProperty = DependencyProperty.Register(
				MarketView.ResourceStrings.Lookup(171438), typeof(string), typeof(LinePopupControl),
				new PropertyMetadata(""));
			UnitTextProperty = DependencyProperty.Register(
				MarketView.ResourceStrings.Lookup(171457), typeof(string), typeof(LinePopupControl),
				new PropertyMetadata("", (d, e) => ((LinePopupControl)d).OnUnitTextPropertyChanged(e)));
			UnitsTextProperty = DependencyProperty.Register(
				MarketView.ResourceStrings.Lookup(171474), typeof(string), typeof(LinePopupControl),
				new PropertyMetadata(""));
			CurrencyProperty = DependencyProperty.Register(
				MarketView.ResourceStrings.Lookup(116742), typeof(Shared.Currency), typeof(LinePopupControl),
				new FrameworkPropertyMetadata(Shared.Currency.None, (d, e) => { ((LinePopupControl)d).UpdateUnits(); ((LinePopupControl)d).UpdateTotal(); }));
			InvestmentsSelectionProperty = DependencyProperty.Register(
				MarketView.ResourceStrings.Lookup(171493), typeof(string[]), typeof(LinePopupControl),
				new PropertyMetadata(new string[0]));
			SelectedInvestmentProperty = DependencyProperty.Register(
				MarketView.ResourceStrings.Lookup(171534), typeof(string), typeof(LinePopupControl),
				new FrameworkPropertyMetadata("", (d, e) => ((LinePopupControl)d).OnSelectedInvestmentChanged(e)));
			DetailsProperty = DependencyProperty.Register(
				MarketView.ResourceStrings.Lookup(10520), typeof(string), typeof(LinePopupControl),
				new PropertyMetadata(""));
			ShowTotalProfitProperty = DependencyProperty.Register(
				MarketView.ResourceStrings.Lookup(171571), typeof(bool), typeof(LinePopupControl));
			MarketTrendProperty = DependencyProperty.Register(
				MarketView.ResourceStrings.Lookup(171602), typeof(bool?), typeof(LinePopupControl),
				new PropertyMetadata(null, (d, e) => ((LinePopupControl)d).UpdateTotal()));
			TrendPercentProperty = DependencyProperty.Register(
				MarketView.ResourceStrings.Lookup(171625), typeof(double), typeof(LinePopupControl),
				new PropertyMetadata(0d, (d, e) => ((LinePopupControl)d).UpdateTotal()));
			MarketTrendTextProperty = DependencyProperty.Register(
				MarketView.ResourceStrings.Lookup(171650), typeof(string), typeof(LinePopupControl));
			NumberOfTradingPeriodsProperty = DependencyProperty.Register(
				MarketView.ResourceStrings.Lookup(171681), typeof(string), typeof(LinePopupControl),
				new PropertyMetadata(""));
		}
		public decimal NumberOfUnits
		{
			get
			{
				return (decimal)
				GetValue(NumberOfUnitsProperty)
				;
			}
			set
			{
				SetValue(NumberOfUnitsProperty, value)
				;
			}
		}
		/// <summary>
		/// Acts only when both values are decimals and differ. It marks the control initialized
		/// even during an internal update, so SetUnitsAndInvestment(5, ...) from 0 enables
		/// selection handling without calling RecalculateProfit.
		/// </summary>
		private void OnNumberOfUnitsPropertyChanged(System.Windows.DependencyPropertyChangedEventArgs a)
		{
			if (a.OldValue is decimal)
			{
				decimal oldValue = (decimal)a.OldValue;
				if (a.NewValue is decimal)
				{
					decimal newValue = (decimal)a.NewValue;
					if (oldValue != newValue)
					{
						UpdateTotal();
						UpdateUnits();
						if (!(this._mInternalUpdate))
						{
							this.m_Parent
							.RecalculateProfit();
						}
						this._mIsInitialized = true;
					}
				}
			}
		}
		public double PerUnit
		{
			get
			{
				return (double)
				GetValue(PerUnitProperty)
				;
			}
			set
			{
				SetValue(PerUnitProperty, value)
				;
			}
		}
		/// <summary>
		/// PerUnit feeds only the total, so only UpdateTotal is needed here.
		/// </summary>
		private void OnPerUnitPropertyChanged(System.Windows.DependencyPropertyChangedEventArgs a)
		{
			if (a.OldValue is double)
			{
				double oldValue = (double)a.OldValue;
				if (a.NewValue is double)
				{
					double newValue = (double)a.NewValue;
					if (oldValue != newValue)
					{
						UpdateTotal();
					}
				}
			}
		}
		public string TotalText
		{
			get
			{
				return (string)
				GetValue(TotalTextProperty)
				;
			}
			set
			{
				SetValue(TotalTextProperty, value)
				;
			}
		}
		public string UnitText
		{
			get
			{
				return (string)
				GetValue(UnitTextProperty)
				;
			}
			set
			{
				SetValue(UnitTextProperty, value)
				;
			}
		}
		/// <summary>
		/// Requires both old and new text to be non-null and different; UpdateUnits may then
		/// rewrite UnitsText, InvestmentsSelection and SelectedInvestment.
		/// </summary>
		private void OnUnitTextPropertyChanged(System.Windows.DependencyPropertyChangedEventArgs a)
		{
			string oldValue = a.OldValue as string;
			if (oldValue != null)
			{
				string newValue = a.NewValue as string;
				if (newValue != null)
				{
					if (oldValue != newValue)
					{
						UpdateUnits();
					}
				}
			}
		}
		public string UnitsText
		{
			get
			{
				return (string)
				GetValue(UnitsTextProperty)
				;
			}
			set
			{
				SetValue(UnitsTextProperty, value)
				;
			}
		}
		public Shared.Currency Currency
		{
			get
			{
				return (Shared.Currency)
				GetValue(CurrencyProperty)
				;
			}
			set
			{
				SetValue(CurrencyProperty, value)
				;
			}
		}
		public string[] InvestmentsSelection
		{
			get
			{
				return (string[])
				GetValue(InvestmentsSelectionProperty)
				;
			}
			set
			{
				SetValue(InvestmentsSelectionProperty, value)
				;
			}
		}
		public string SelectedInvestment
		{
			get
			{
				return (string)
				GetValue(SelectedInvestmentProperty)
				;
			}
			set
			{
				SetValue(SelectedInvestmentProperty, value)
				;
			}
		}
		/// <summary>
		/// UpdateUnits can assign SelectedInvestment itself, which re-enters this callback when the
		/// value actually changes.
		/// </summary>
		private void OnSelectedInvestmentChanged(System.Windows.DependencyPropertyChangedEventArgs a)
		{
			if (this._mIsInitialized)
			{
				UpdateUnits();
				UpdateTotal();
				if (!(this._mInternalUpdate))
				{
					this.m_Parent
					.RecalculateProfit();
				}
			}
		}
		public string Details
		{
			get
			{
				return (string)
				GetValue(DetailsProperty)
				;
			}
			set
			{
				SetValue(DetailsProperty, value)
				;
			}
		}
		public bool ShowTotalProfit
		{
			get
			{
				return (bool)
				GetValue(ShowTotalProfitProperty)
				;
			}
			set
			{
				SetValue(ShowTotalProfitProperty, value)
				;
			}
		}
		public bool? MarketTrend
		{
			get
			{
				return (bool?)
				GetValue(MarketTrendProperty)
				;
			}
			set
			{
				SetValue(MarketTrendProperty, value)
				;
			}
		}
		public double TrendPercent
		{
			get
			{
				return (double)
				GetValue(TrendPercentProperty)
				;
			}
			set
			{
				SetValue(TrendPercentProperty, value)
				;
			}
		}
		public string MarketTrendText
		{
			get
			{
				return (string)
				GetValue(MarketTrendTextProperty)
				;
			}
			set
			{
				SetValue(MarketTrendTextProperty, value)
				;
			}
		}
		public string NumberOfTradingPeriods
		{
			get
			{
				return (string)
				GetValue(NumberOfTradingPeriodsProperty)
				;
			}
			set
			{
				SetValue(NumberOfTradingPeriodsProperty, value)
				;
			}
		}
		/// <summary>
		/// followsUnits is captured before UnitsText is rewritten, so a selection that matched the
		/// old units label, or an empty one, moves to the new label instead of switching to the
		/// currency.
		/// </summary>
		private void UpdateUnits()
		{
			bool followsUnits = string.IsNullOrEmpty(SelectedInvestment) || (SelectedInvestment == UnitsText);
			string text = UnitText;
			// This branch is taken only when the count is not exactly one and UnitText contains at
			// least one letter; for example, 2 units with a lettered label, but not 1 unit or a
			// label made only of symbols.
			if (NumberOfUnits != decimal.One
				&& Utility.Helpers.LinqHelper.IsAny<char>(UnitText, char.IsLetter))
			{
				text = UnitText + "";
			}
			UnitsText = text;
			// The list always has two entries in this order: the units label, then the currency's
			// enum name, which UpdateTotal compares against.
			InvestmentsSelection = new[]
			{
				UnitsText,
				Currency.ToString()
			}
			;
			SelectedInvestment = followsUnits ? UnitsText : Currency.ToString();
		}
		/// <summary>
		/// When the currency entry is selected, the total is |units × TrendPercent rounded to 2
		/// places / 100|, so 10 units at 3.456 gives 10 × 3.46 / 100 = 0.346. Otherwise it is
		/// |units × PerUnit rounded|, so 10 at 1.234 gives 12.3. Abs keeps negative trends
		/// positive.
		/// </summary>
		private void UpdateTotal()
		{
			double total = (SelectedInvestment == Currency.ToString())
				? global::System.Math.Abs((double)NumberOfUnits * global::System.Math.Round(TrendPercent, 2) / 100d)
				: global::System.Math.Abs((double)NumberOfUnits * global::System.Math.Round(PerUnit, 2));
			// With no currency the total is formatted alone; otherwise the currency is passed as
			// the first format argument.
			if (Currency == Shared.Currency.None)
			{
				TotalText = string.Format("", total);
				return;
			}
			TotalText = string.Format(" ", Currency, total)
			;
		}
		/// <summary>
		/// The flag is reset in finally so an exception cannot leave it stuck on. Units are set
		/// before the selection so that a changed count marks the control initialized before the
		/// selection callback checks it.
		/// </summary>
		internal void SetUnitsAndInvestment(decimal numberOfUnits, string unitText)
		{
			this._mInternalUpdate = true;
			try
			{
				NumberOfUnits = numberOfUnits;
				SelectedInvestment = unitText;
			}
			finally
			{
				this._mInternalUpdate = false;
			}
		}
		/// <summary>
		/// Keeps the drag thumb the same size as the content, so both occupy the same area on the
		/// canvas.
		/// </summary>
		private void HandlePopupContentSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
		{
			this.DragThumb.Width = e.NewSize.Width;
			this.DragThumb.Height = e.NewSize.Height;
		}
		private void HandleThumbDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
		{
			OnPopupMovedOrResized();
		}
		/// <summary>
		/// The new position is the thumb's current position plus the drag change, floored at
		/// MARGIN, and the X and Y setters then clamp it to the control. The connector is synced
		/// before the position is stored in the model.
		/// </summary>
		private void HandleThumbDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
		{
			X = global::System.Math.Max(DataModel.CustomLine.MARGIN, Canvas.GetLeft(DragThumb) + e.HorizontalChange);
			Y = global::System.Math.Max(DataModel.CustomLine.MARGIN, Canvas.GetTop(DragThumb) + e.VerticalChange);
			this.m_Parent
			.SyncConnectorLine();
			OnPopupMovedOrResized();
		}
		public bool IsDragging
		{
			get
			{
				return DragThumb.IsDragging;
			}
		}
		/// <summary>
		/// Until both widths are known, the raw value is stored; after that it is clamped to [1,
		/// ActualWidth − thumb width], so 450 in a 500-wide control with a 120-wide thumb becomes
		/// 380. Thumb and grid always get the same left edge.
		/// </summary>
		public double X
		{
			get
			{
				return Canvas
					.GetLeft(DragThumb);
			}
			set
			{
				if (ActualWidth != 0d)
				{
					if (DragThumb.ActualWidth != 0d)
					{
						value = global::System.Math
							.Min(global::System.Math.Max(value, 1d), ActualWidth - DragThumb.ActualWidth);
					}
				}
				Canvas
					.SetLeft(DragThumb, value);
				Canvas
					.SetLeft(PopupContentGrid, value);
			}
		}
		/// <summary>
		/// Vertical counterpart of X, using heights and the top edge.
		/// </summary>
		public double Y
		{
			get
			{
				return Canvas
					.GetTop(DragThumb);
			}
			set
			{
				if (ActualHeight != 0d)
				{
					if (DragThumb.ActualHeight != 0d)
					{
						value = global::System.Math
							.Min(global::System.Math.Max(value, 1d), ActualHeight - DragThumb.ActualHeight);
					}
				}
				Canvas
					.SetTop(DragThumb, value);
				Canvas
					.SetTop(PopupContentGrid, value);
			}
		}
		/// <summary>
		/// If any size is still zero, it re-hooks Rendering and returns so it is retried on a later
		/// frame. A line the user just added places the popup with its right edge at the anchor and
		/// its bottom 10 above it; an existing line keeps its position, pulled back into bounds.
		/// </summary>
		public void SetPopupPosition()
		{
			if (DragThumb.ActualWidth == 0d || this.m_Parent.ActualWidth == 0d || ActualWidth == 0d || ActualHeight == 0d)
			{
				global::System
				.Windows
				.Media
				.CompositionTarget
				.Rendering += new System.EventHandler(this.CompositionTarget_Rendering);
				return;
			}
			if (this.m_Parent
				.IsReady())
			{
				if (this.m_Parent.Model.JustAddedByUser)
				{
					double anchorX = this.m_Parent.GetAnchorX();
					double anchorY = this.m_Parent.GetAnchorY();
					X = CoerceX(anchorX - DragThumb.ActualWidth);
					Y = CoerceY(anchorY - DragThumb.ActualHeight - 10d);
				}
				else
				{
					EnsureVisible();
				}
				this.m_Parent
				.SyncConnectorLine();
				this.OnPopupMovedOrResized();
			}
		}
		public void EnsureVisible()
		{
			X = CoerceX(X);
			Y = CoerceY(Y);
		}
		/// <summary>
		/// Checks all four sizes on every frame and unhooks itself before calling SetPopupPosition,
		/// which then finds the sizes nonzero and does not hook again.
		/// </summary>
		private void CompositionTarget_Rendering(object sender, EventArgs e)
		{
			if (DragThumb.ActualWidth != 0d)
			{
				if (this.m_Parent.ActualWidth != 0d)
				{
					if (ActualWidth != 0d)
					{
						if (ActualHeight != 0d)
						{
							global::System
							.Windows
							.Media
							.CompositionTarget
							.Rendering -= new System.EventHandler(this.CompositionTarget_Rendering);
							SetPopupPosition();
							this.OnPopupMovedOrResized();
						}
					}
				}
			}
		}
		/// <summary>
		/// Clamps to [MARGIN, ActualHeight]; if the thumb would still overflow the bottom, it is
		/// pulled up to leave 2×MARGIN below it. For example, a height of 400 with a thumb of 100
		/// and y = 350 gives 400 − 100 − 2×MARGIN. Before layout, the input is returned unchanged.
		/// </summary>
		private double CoerceY(double y)
		{
			if (this.ActualHeight > 0d)
			{
				double coerced = global::System.Math
					.Min(global::System.Math.Max(y, DataModel.CustomLine.MARGIN), this.ActualHeight);
				if (coerced + DragThumb.ActualHeight > this.ActualHeight)
				{
					coerced = this.ActualHeight - DragThumb.ActualHeight - DataModel.CustomLine.MARGIN * 2d;
				}
				return coerced;
			}
			return y;
		}
		/// <summary>
		/// Same rule as CoerceY, applied horizontally with widths.
		/// </summary>
		private double CoerceX(double x)
		{
			if (this.ActualWidth > 0d)
			{
				double coerced = global::System.Math
					.Min(global::System.Math.Max(x, DataModel.CustomLine.MARGIN), this.ActualWidth);
				if (coerced + DragThumb.ActualWidth > this.ActualWidth)
				{
					coerced = this.ActualWidth - DragThumb.ActualWidth - DataModel.CustomLine.MARGIN * 2d;
				}
				return coerced;
			}
			return x;
		}
		/// <summary>
		/// Returns early when there is no model, when the parent is printing, or when the stored
		/// position already equals X and Y, so an unmoved popup does not mark the portfolio dirty.
		/// The model writes are wrapped in BeginUpdateLocal and EndUpdateLocal, with EndUpdateLocal
		/// in finally.
		/// </summary>
		private void OnPopupMovedOrResized()
		{
			CustomLineControl parent = this.m_Parent;
			MarketView.CustomLine2 model = parent == null ? null : parent.Model;
			if (model == null || this.m_Parent.IsPrint || (model.ProfitCalcLeft == X && model.ProfitCalcTop == Y))
			{
				return;
			}
			model.BeginUpdateLocal();
			try
			{
				model.ProfitCalcLeft = X;
				model.ProfitCalcTop = Y;
				ViewModels.PortfolioViewModel
				.MarkAsDirty();
			}
			finally
			{
				model.EndUpdateLocal();
			}
		}
		/// <summary>
		/// Center of the thumb in canvas coordinates; for example, X 100 with a 120-wide thumb
		/// gives a center x of 160.
		/// </summary>
		internal Point GetCenterPoint()
		{
			return new Point(X + DragThumb.ActualWidth / 2d, Y + DragThumb.ActualHeight / 2d);
		}
	}
}
