/*
 * Shows a button that opens a floating window listing option strike prices, and hides it until
 * SetData supplies the data. Clicking the button toggles the window. BringPopOutWindowUp builds
 * the window from the stored data and places it either at bounds saved by CaptureWindowBounds or
 * centered on the enclosing ChartPanel once it has loaded. While myInfoWindow is set, the window
 * counts as shown; CaptureWindowBounds clears that reference.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using Utility.Wpf.Helpers;
using Utility;
using DataModel;
using Shared;
using ModelView.Models;
using MarketView;

namespace ModelView;

/// <summary>
/// Interaction logic for StrikePriceInfoControl.xaml
/// </summary>
public partial class StrikePriceInfoControl
{
    /// <summary>
    /// Last bounds of a closed window, used to reopen it in the same place and size; null until
    /// CaptureWindowBounds first runs.
    /// </summary>
    private Rect? myWindowRect;
    private Canvas? myCanvas;

    /// <summary>
    /// Data passed to the window each time it is built; the window code dereferences these with
    /// `!`, so SetData must run before the first click.
    /// </summary>
    private OptionStrikePrices? myInfo;
    private float myTotalDaysAfter;
    private DisplayFactor? myDaysAfterFactor;
    private DisplayFactor? myInstrumentPriceFactor;
    private DisplayFactor? myStrikePriceFactor;
    private StrikePricesInfoWindow? myInfoWindow;

    public StrikePriceInfoControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Toggles the window: closes it if one is tracked, otherwise builds a new one.
    /// </summary>
    private void HandleTheInvokerClick(object sender, RoutedEventArgs e)
    {
        if (IsWindowShown)
        {
            myInfoWindow?.CloseWindow();
            return;
        }
        BringPopOutWindowUp();
    }

    /// <summary>
    /// Rebuilds an open window so it reflects the current data; does nothing when no window is
    /// tracked.
    /// </summary>
    public void RecreateWindow()
    {
        if (IsWindowShown)
        {
            myInfoWindow?.CloseWindow();
            BringPopOutWindowUp();
        }
    }

    /// <summary>
    /// Only stores the values and reveals the invoker button; an already open window keeps its old
    /// content until RecreateWindow runs.
    /// </summary>
    internal void SetData(OptionStrikePrices info
                                        , float totalDaysAfter
                                        , DisplayFactor instrumentPriceFactor
                                        , DisplayFactor strikePriceFactor
                                        , DisplayFactor daysAfterFactor)
    {
        invokerButton.Visibility = Visibility.Visible;
        messageText.Visibility = Visibility.Collapsed;
        myInfo = info;
        myTotalDaysAfter = totalDaysAfter;
        myInstrumentPriceFactor = instrumentPriceFactor;
        myStrikePriceFactor = strikePriceFactor;  
        myDaysAfterFactor = daysAfterFactor;
    }

    /// <summary>
    /// Expects a tracked window. It saves that window's bounds and drops the reference, so
    /// IsWindowShown turns false and the next open restores these bounds.
    /// </summary>
    internal void CaptureWindowBounds()
    {
        myWindowRect = new Rect(myInfoWindow!.Left, myInfoWindow.Top, myInfoWindow.ActualWidth, myInfoWindow.ActualHeight);
        myInfoWindow = null;
    }

    internal bool IsWindowShown => myInfoWindow != null;

    /// <summary>
    /// Closes any tracked window and does nothing if none exists.
    /// </summary>
    public void Reset()
    {
        var window = myInfoWindow;
        if (window == null)
        {
            return;
        }
        window?.Close();
    }

    private void BringPopOutWindowUp()
    {
        var graphic = DataContext as ChartViewModel2;
        ViewSymbol? symbol = null;
        if (graphic != null)
        {
            symbol = graphic.Symbol;
        }
        // Without a ChartViewModel2 context or a symbol, the symbol part of the title stays empty.
        var title = "";
        if (symbol != null)
        {
            title = string.Concat(symbol.MarketName, " ", symbol.Name);
        }

        var strikePriceInfoWindow = new StrikePricesInfoWindow();
        // The owner is the WPF Window containing this control; HandleLoaded centers the window
        // only when it has an owner.
        strikePriceInfoWindow.Owner = DependencyObjectHelper.FindParent<Window>(this);
        strikePriceInfoWindow.ShowInTaskbar = false;
        strikePriceInfoWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
        strikePriceInfoWindow.InfoControl = this;
        strikePriceInfoWindow.Title = string.Concat("Option contracts of ", title, $"{System.Globalization.CultureInfo.GetCultureInfo("en-US")}");
        ThreeControlsScrollViewer.SetMouseWheelValueChangeSupported(strikePriceInfoWindow, false);
        myInfoWindow = strikePriceInfoWindow;
        var windowButtonStyle = strikePriceInfoWindow.RemoveButtons(WindowSystemButtonsConfiguration.NoMinimizeButton);
        // The content is built before positioning, so SizeToContent can size the window from it.
        myInfoWindow.CreateStrikePriceInfo(myInfo!, myTotalDaysAfter, myInstrumentPriceFactor!, myStrikePriceFactor!, myDaysAfterFactor!);
        AdjustWindowPosition();
        myInfoWindow.Show();
    }

    /// <summary>
    /// Caches the first Canvas ancestor so later calls skip the visual tree search.
    /// </summary>
    private bool TryLocateCanvas()
    {
        if (myCanvas == null)
        {
            myCanvas = DependencyObjectHelper.FindParent<Canvas>(this);
        }
        return myCanvas != null;
    }

    /// <summary>
    /// When no Canvas ancestor exists, nothing is set and the window opens at its default position.
    /// </summary>
    private void AdjustWindowPosition()
    {
        if (!TryLocateCanvas())
        {
            return;
        }
        if (myInfoWindow != null)
        {
            if (myWindowRect.HasValue)
            {
                //// If there is a previous location of the window, it is restored.
                myInfoWindow.SizeToContent = SizeToContent.Manual;
                myInfoWindow.Left = myWindowRect!.Value.Left;
                myInfoWindow.Top = myWindowRect.Value.Top;
                myInfoWindow.Width = myWindowRect.Value.Width;
                myInfoWindow.Height = myWindowRect.Value.Height;
                return;
            }
        }
        // With no saved bounds, the window sizes to its content, and centering waits for Loaded,
        // when ActualWidth and ActualHeight are known.
        myInfoWindow!.SizeToContent = SizeToContent.WidthAndHeight;
        //// If there is no previous location, 
        //// the position will be automatically calculated in the Loaded event handler.
        myInfoWindow.Loaded += HandleLoaded;
    }

    private void HandleLoaded(object sender, RoutedEventArgs e)
    {
        // Unsubscribes first, so centering happens only on the first load.
        myInfoWindow!.Loaded -= HandleLoaded;
        var owner = myInfoWindow.Owner;
        if (owner != null)
        {
            var chartPanel = DependencyObjectHelper.FindParent<ChartPanel>(this);
            if (chartPanel != null)
            {
                CenterOnScreen(chartPanel, owner);
            }
        }
    }

    /// <summary>
    /// Example: owner at (100,50), panel center at (400,300) within the owner, window 200x100 gives
    /// Left = 100+400-100 = 400 and Top = 50+300-50 = 300.
    /// </summary>
    private void CenterOnScreen(ChartPanel chartPanel, Window owner)
    {
        Point ownerTopLeft = new(owner.Left, owner.Top);

        // A maximized window's Left and Top are unreliable, so the corner is taken from
        // PointToScreen. PointToScreen returns pixels; they are scaled back to device-independent
        // units. At 150% scaling, 100 units span 150 pixels, so the factor is 1.5 and a 300-pixel
        // X becomes 200.
        if (owner.WindowState == WindowState.Maximized)
        {
            var topLeft = owner.PointToScreen(new Point(0, 0));
            var bottomRight = owner.PointToScreen(new Point(100, 100));
            Point factor = new((bottomRight.X - topLeft.X) / 100
                , (bottomRight.Y - topLeft.Y) / 100);

            ownerTopLeft = new Point(topLeft.X / factor.X, topLeft.Y / factor.Y);
        }

        // Both panel corners are translated into owner coordinates, so the size reflects any
        // transforms between them.
        var topLeftInCanvas = chartPanel.TranslatePoint(new Point(0, 0), owner);
        var bottomRightInCanvas = chartPanel.TranslatePoint(new Point(chartPanel.ActualWidth, chartPanel.ActualHeight), owner);
        Size size = new Size(bottomRightInCanvas.X - topLeftInCanvas.X, bottomRightInCanvas.Y - topLeftInCanvas.Y);

        //// This is the center of the chart panel within the owner.
        Point center = new(topLeftInCanvas.X + size.Width / 2
                            , topLeftInCanvas.Y + size.Height / 2);

        //// We'll center the window horizontally on the chart panel.
        myInfoWindow!.Left = ownerTopLeft.X + center.X - myInfoWindow.ActualWidth / 2;
        //// We'll center the window vertically on the chart panel.
        myInfoWindow.Top = ownerTopLeft.Y + center.Y - myInfoWindow.ActualHeight / 2;
    }

    /// <summary>
    /// In options view this control collapses and a tracked window is shown; otherwise the control
    /// is visible and the window is hidden but still tracked.
    /// </summary>
    internal void SetActive(bool nowIsOptionsView)
    {
        Visibility = nowIsOptionsView ? Visibility.Collapsed : Visibility.Visible;
        if(myInfoWindow != null)
        {
            if(nowIsOptionsView)
            {
                myInfoWindow.Show();
                return;
            }
            myInfoWindow.Hide();
        }
    }
}
