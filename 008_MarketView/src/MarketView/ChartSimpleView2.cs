/*
 * Saves and restores a chart's panel layout as XML in the chart's Layout string. The class wraps a
 * Grid and finds named controls in it: the items controls that hold the price and volume chart
 * panels, their resizable SubChartRegionsPanel hosts, a content control sized for the volume area,
 * and a DashboardView. SaveChartState writes each region's collapsed flag, the price and volume
 * height ratios and the dashboard settings. LoadChartState reads those same elements back and
 * applies them to the panels and the dashboard. Both methods first repeat the control lookup and
 * return early unless the price controls and the dashboard view were found.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using ModelView.Features.ChartSimple;
using System.Windows;
using DataModel;
using Utility.Helpers;
using System.Xml.Linq;
using Utility.Wpf.Helpers;

namespace MarketView
{
    internal sealed class ChartSimpleView2
    {
        #region Instance fields.

        /// <summary>
        /// Root grid. Controls are looked up by name in its scope, and its Height is the base for
        /// the price height ratio, so saving is skipped while Height is unset (NaN).
        /// </summary>
        private readonly Grid _canvas;

        private ItemsControl? _priceRegionsPanel;
        private SubChartRegionsPanel? _priceRegionsResizablePanel;
        private ItemsControl? _volumeRegionsPanel;
        private SubChartRegionsPanel? _volumeRegionsResizablePanel;
        /// <summary>
        /// Dashboard whose collapsed state, height and FollowCrosshair flag are persisted under
        /// DashboardHandlebarGrab.
        /// </summary>
        private DashboardView? _userSettingsService;
        /// <summary>
        /// Receives the restored volume height on load; it is optional, and the height is set only
        /// when it was found.
        /// </summary>
        private ContentControl? _grabDashboardResizerHandlebar;


        /// <summary>
        /// The lookup result is discarded here. Save and Load call FindKeyControls again, and each
        /// field is only filled while still null, so controls that are created later are picked up
        /// on those calls.
        /// </summary>
        public ChartSimpleView2(Grid canvas)
        {
            _canvas = canvas ?? throw new ArgumentNullException(nameof(canvas));
            _ = FindKeyControls();
        }

        #endregion
        #region Methods & Events: persisting chart settings

        /// <summary>
        /// Used when no layout has been saved and when a saved DashboardHeight is missing or
        /// unparseable.
        /// </summary>
        public static readonly double DefaultDashboardHeight = 100;
        /// <summary>
        /// Each ??= retries only the lookups that are still null, so repeated calls are cheap once
        /// everything is found. The resizable panels are searched inside their items controls, so
        /// they can only be found after those controls exist.
        /// </summary>
        private bool FindKeyControls()
        {
            _priceRegionsPanel ??= _canvas.FindName("DashboardItems") as ItemsControl;
            _priceRegionsResizablePanel ??= _priceRegionsPanel?.FindFirstChild<SubChartRegionsPanel>();

            _grabDashboardResizerHandlebar ??= _canvas.FindName("DashboardContent") as ContentControl;

            _volumeRegionsPanel ??= _canvas.FindName("seriesItems") as ItemsControl;
            _volumeRegionsResizablePanel ??= _volumeRegionsPanel?.FindFirstChild<SubChartRegionsPanel>();

            _userSettingsService ??= _canvas.FindName("BusyScope") as DashboardView;

            // The volume controls and the handlebar are optional. Success needs only the price
            // panel, its resizable host and the dashboard view, which are the ones used without
            // null checks later.
            return _priceRegionsPanel != null
                && _priceRegionsResizablePanel != null
                && _userSettingsService != null;
        }

        internal void SaveChartState(DataModel.Chart chart, bool overwrite)
        {
            // FindKeyControls runs first so the fields are current before any of them is used.
            if (!FindKeyControls() || double.IsNaN(_canvas.Height) || chart == null)
                return;

            // First, let's get the regions that we'll be saving.
            var priceRegions = GetRegionPanels(_priceRegionsPanel).Where(p => p.ChartRegion != Shared.Region.ChartPriceVolume).ToList();

            // Unlike the price list, no region is excluded from the volume list.
            var volumeRegions = GetRegionPanels(_volumeRegionsPanel).ToList();

            // Next, see if we have anything to do.
            if (priceRegions.IsNone() && volumeRegions.IsNone())
                return;

            // Second, let's establish our starting document.

            XDocument defaultXDocument = XDocument.Parse("<UserConfiguration />");
            // The parsed old layout is only read for existing PriceChart and VolumeChart
            // attributes. Output is built on defaultXDocument, so the new Layout holds only
            // PriceChart, VolumeChart and DashboardHandlebarGrab, and any other old content is
            // dropped.
            XDocument doc = chart.Layout.HasValue() ? XDocument.Parse(chart.Layout) : defaultXDocument;

           // Third, let's process the PRICE regions, but only if we really have any to save.
            if (priceRegions.IsAny())
            {
                // Reusing the stored element keeps its PriceHeightPercent attribute, which
                // WritePriceHeight keeps when overwrite is false.
                XElement region = doc.Root.Element("PriceChart");
                if (region == null)
                {
                    region = new XElement("PriceChart");
                }

                // RemoveNodes clears the old regions from the reused element but keeps its
                // attributes, so WritePriceHeight and WriteVolumeHeight can find a stored ratio
                // and fall back to the default only when none exists.
                region.RemoveNodes();
                WritePriceHeight(region, priceRegions, overwrite);
                DumpRegions(region, priceRegions);
                // The element may still belong to doc. LINQ to XML copies a parented element when
                // it is added elsewhere, so doc itself is left unchanged.
                defaultXDocument.Root.Add(region);
            }

            // Fourth, typically there are no volume regions, but if there are then let's save them also.
            if (volumeRegions.IsAny())
            {
                XElement region = doc.Root.Element("VolumeChart");
                if (region == null)
                {
                    region = new XElement("VolumeChart");
                }

                region.RemoveNodes();
                WriteVolumeHeight(region, volumeRegions, overwrite);
                DumpRegions(region, volumeRegions);
                defaultXDocument.Root.Add(region);
            }

            // Values are written with XElement's default conversion, which produces the
            // "true"/"false" and invariant-number text that LoadChartState parses.
            XElement dashboard = new XElement("DashboardHandlebarGrab");
            dashboard.Add(new XElement("IsCollapsed", _userSettingsService.DashboardCollapsed));
            dashboard.Add(new XElement(nameof(DashboardView.DashboardHeight), _userSettingsService.DashboardHeight));
            dashboard.Add(new XElement(nameof(DashboardView.FollowCrosshair), _userSettingsService.FollowCrosshair));
            defaultXDocument.Root.Add(dashboard);

            // The chart's layout is replaced only when at least one price or volume region exists,
            // because the method returns earlier otherwise.
            chart.Layout = defaultXDocument.ToString();
        }

        /// <summary>
        /// Keeps an existing VolumeHeightPercent, or starts from "0.5". The value is recomputed
        /// only when overwrite is true.
        /// </summary>
        private void WriteVolumeHeight(XElement element, List<ChartPanel> regions, bool overwrite)
        {
            XAttribute attribute = element.Attribute("VolumeHeightPercent");
            if (attribute == null)
            {
                attribute = new XAttribute("VolumeHeightPercent", "0.5");
            }

            if (overwrite)
            {
                // Uses actual rendered heights. For example, 420 / 800 = 0.525, which rounds to
                // 0.53 and is stored as "0.53".
                double percent = Math.Round(_volumeRegionsPanel.ActualHeight / _canvas.ActualHeight, 2);
                // After rounding to two places, only 0.50 falls strictly inside this band, so a
                // centred split is stored as "0.5", the same text as the default, instead of
                // "0.50".
                if (0.49 < percent && percent < 0.51)
                {
                    attribute.Value = "0.5";
                }
                else
                {
                    attribute.Value = percent.ToString("0.00", CultureInfo.InvariantCulture);
                }
            }

            element.SetAttributeValue(attribute.Name, attribute.Value);
        }

        /// <summary>
        /// Same pattern as WriteVolumeHeight: keep the stored PriceHeightPercent or default to
        /// "0.33", and recompute only when overwrite is true.
        /// </summary>
        private void WritePriceHeight(XElement element, List<ChartPanel> regions, bool overwrite)
        {
            XAttribute attribute = element.Attribute("PriceHeightPercent");
            if (attribute == null)
            {
                attribute = new XAttribute("PriceHeightPercent", "0.33");
            }

            if (overwrite)
            {
                // The ratio is taken against the canvas's set Height, not ActualHeight. For
                // example, 300 / 900 = 0.333 rounds to 0.33, the only value inside the band below,
                // giving "0.33".
                double percent = Math.Round(_priceRegionsResizablePanel.ComputedResizableContainerHeight / _canvas.Height, 2);
                if (0.32 < percent && percent < 0.34)
                {
                    attribute.Value = "0.33";
                }
                else
                {
                    attribute.Value = percent.ToString("0.00", CultureInfo.InvariantCulture);
                }
            }

            element.SetAttributeValue(attribute.Name, attribute.Value);
        }

        /// <summary>
        /// Writes one Region element per panel in list order, with the enum name and the collapsed
        /// flag. SetDataContexts reads this exact shape.
        /// </summary>
        private static void DumpRegions(XElement node, List<ChartPanel> regions)
        {
            foreach (var region in regions)
            {
                XElement element = new XElement("Region");
                element.Add(new XElement("ChartRegion", region.ChartRegion));
                element.Add(new XElement("IsCollapsed", region.IsCollapsed));
                node.Add(element);
            }
        }

        /// <summary>
        /// Any exception during restore is logged rather than thrown, so a malformed layout leaves
        /// the panels in whatever state they had reached.
        /// </summary>
        internal void LoadChartState(DataModel.Chart chart)
        {
            try
            {
                if (!FindKeyControls() || chart == null || _canvas == null) return;

                // Default price height when nothing usable is stored: one third of the canvas. For
                // example, Height 900 gives about 300.
                var height = _canvas.Height * 0.333333;

                if (chart.Layout.HasValue())
                {
                    var doc = XDocument.Parse(chart.Layout);
                    XElement priceChartResizablePanelNode = doc?.Descendants("PriceChart")?.FirstOrDefault();
                    if (priceChartResizablePanelNode != null)
                    {
                        // A missing attribute becomes "0.33". For example, "0.40" on a 900 canvas
                        // gives a price height of 360.
                        string ratioText = priceChartResizablePanelNode?.Attribute("PriceHeightPercent")?.Value ?? "0.33";
                        double percent;
                        if (double.TryParse(ratioText, NumberStyles.Number, CultureInfo.InvariantCulture, out percent))
                        {
                            height = _canvas.Height * percent;
                        }
                        else
                        {
                            // When the ratio text does not parse, an absolute Height attribute is
                            // used instead. When that is also absent or invalid, the one-third
                            // default stays.
                            string heightAttribute =
                                priceChartResizablePanelNode?.Attribute("Height")?.Value ?? "";
                            if (double.TryParse(heightAttribute, NumberStyles.Number,
                                CultureInfo.InvariantCulture, out double absoluteHeight))
                            {
                                height = absoluteHeight;
                            }
                        }

                        // Collapsed flags are applied even when both height values fail to parse.
                        SetDataContexts(priceChartResizablePanelNode, _priceRegionsPanel);
                    }

                    XElement volumeChartResizablePanelNode = doc?.Descendants("VolumeChart")?.FirstOrDefault();
                    if (volumeChartResizablePanelNode != null)
                    {
                        // The volume ratio applies to ActualHeight, not Height. For example, 800 *
                        // 0.5 gives 400; unparseable text keeps that half-height default.
                        double volumeHeight = _canvas.ActualHeight * 0.5;
                        string volumePercentText = volumeChartResizablePanelNode?.Attribute("VolumeHeightPercent")?.Value ?? "0.5";
                        if (double.TryParse(volumePercentText, NumberStyles.Number,
                            CultureInfo.InvariantCulture, out double volumePercent))
                        {
                            volumeHeight = _canvas.ActualHeight * volumePercent;
                        }

                        SetDataContexts(volumeChartResizablePanelNode, _volumeRegionsPanel);
                        // The computed volume height goes only to the handlebar content control.
                        // No height is set on the volume panel itself.
                        if (_grabDashboardResizerHandlebar != null)
                            _grabDashboardResizerHandlebar.Height = volumeHeight;
                    }

                    var element = doc?.Descendants("DashboardHandlebarGrab")?.FirstOrDefault();
                    if (element != null)
                    {
                        string dashboardIsCollapsedText = element.Element("IsCollapsed")?.Value ?? "";
                        // Missing or invalid text means the dashboard is shown (not collapsed).
                        if (!Boolean.TryParse(dashboardIsCollapsedText, out bool dashboardIsCollapsed))
                        {
                            dashboardIsCollapsed = false;
                        }

                        string dashboardHeightNodeText = element.Element(nameof(DashboardView.DashboardHeight))?.Value ?? "";
                        if (!Double.TryParse(dashboardHeightNodeText, NumberStyles.Number,
                            CultureInfo.InvariantCulture, out var dashboardHeight))
                        {
                            dashboardHeight = DefaultDashboardHeight;
                        }
                        // The collapsed flag and height are applied together in one call, after
                        // both have fallen back to defaults if needed.
                        _userSettingsService.SetDashboardLayout(dashboardIsCollapsed, dashboardHeight);

                        string followCrosshairText = element.Element(nameof(DashboardView.FollowCrosshair))?.Value ?? "";
                        if (!Boolean.TryParse(followCrosshairText, out var dashboardFollowCrosshair))
                        {
                            dashboardFollowCrosshair = false;
                        }
                        _userSettingsService.FollowCrosshair = dashboardFollowCrosshair;
                    }
                }
                else
                {
                    // Since no settings have been saved we want to show all of the regions.
                    foreach (var priceRegion in GetRegionPanels(_priceRegionsPanel).Where(p => p.ChartRegion != Shared.Region.ChartPriceVolume))
                    {
                        // The ChartPriceVolume region is excluded here as well, matching what
                        // SaveChartState persists.
                        priceRegion.IsCollapsed = false;
                    }

                    foreach (var volumeRegion in GetRegionPanels(_volumeRegionsPanel))
                    {
                        volumeRegion.IsCollapsed = false;
                    }

                    // and show the dashboard
                    _userSettingsService.SetDashboardLayout(false, DefaultDashboardHeight);
                }

                // Establish our final heights.
                _priceRegionsResizablePanel.SetHeight(height);

                // Forces a layout pass so the new height and collapsed states take effect
                // immediately. The volume host is optional, hence the null-conditional call.
                _priceRegionsResizablePanel.UpdateLayout();
                _volumeRegionsResizablePanel?.UpdateLayout();
            }
            catch (Exception exception)
            {
                // The exception's full text is logged, including its stack trace.
                Logger.Exception("" + exception);
            }

        }

        /// <summary>
        /// Matches each saved Region to the first panel with the same ChartRegion. Nodes whose
        /// region name or IsCollapsed text fails to parse are skipped, and so are regions with no
        /// matching panel; panels not named in the XML keep their current state.
        /// </summary>
        private void SetDataContexts(XElement element, ItemsControl control)
        {
            var regionsNodes = element.Elements(XName.Get("Region"));
            foreach (var regionNode in regionsNodes)
            {
                if (Enum.TryParse<Shared.Region>(regionNode.Element("ChartRegion").Value, out Shared.Region value) &&
                    Boolean.TryParse(regionNode.Element("IsCollapsed")?.Value ?? "", out bool collapsed))
                {
                    // GetRegionPanels runs again for every node, so each lookup sees the control's
                    // current items.
                    var specificRegion = GetRegionPanels(control).FirstOrDefault(e => e.ChartRegion == value);
                    if (specificRegion != null)
                        specificRegion.IsCollapsed = collapsed;
                }
            }
        }

        /// <summary>
        /// A null control yields an empty list, which lets callers enumerate without checks. The
        /// result is a materialized snapshot of the items.
        /// </summary>
        private IEnumerable<ChartPanel> GetRegionPanels(ItemsControl control)
        {
            if (control == null)
                return new List<ChartPanel>();
            // Each item is expected to be a DockPanel whose first child is the ChartPanel. Items
            // that are not DockPanels, or whose first child is not a ChartPanel, are skipped.
            return control.Items.OfType<DockPanel>().Select(p => p.Children[0]).OfType<ChartPanel>().ToList();
        }

        #endregion

    }
}
