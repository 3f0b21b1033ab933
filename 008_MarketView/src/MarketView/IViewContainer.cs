/*
 * Disposable container exposing its chart tabs and the currently selected tab.
 */
using System;
using System.Collections.Generic;

namespace MarketView
{
	internal interface IViewContainer : IBarPageSelection, IDisposable
	{
		IEnumerable<IChartTab> Views { get; }

		IChartTab SelectedView { get; }
	}
}
