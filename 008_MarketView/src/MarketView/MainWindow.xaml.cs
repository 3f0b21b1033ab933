/*
 * Defines a view bound to a chart tab, exposing its template, indicators and dirty flag.
 */
namespace MarketView
{
	internal interface ITemplateView
	{
        bool IsDirty { get; set; }
		void Bind(IChartTab what);
		DataModel.Template Template { get; } 
		void Refresh();
        IndicatorCollection Indicators { get; }
	}
}
