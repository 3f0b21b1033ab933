namespace MarketView
{
	using System.Collections.Generic;
	using System.Linq;

	using DataModel;

	using ModelView.Models;
	using ModelView.ViewModels;

	class GridViewModel2 : BaseModel, IColumnLocator
	{
		private string _selected;
		private string _expander;

		public GridViewModel2(IGridView view, ViewKind vwkind) : base(view, vwkind)
		{
			InitIndicatorItems(view);
		}

		public GridViewModel2(IGridView view) : base(view, ViewKind.Grid)
		{
			InitIndicatorItems(view);
		}

        public Column FindColumn(long hash)
        {
            return GetIndicatorItemViewModelObjectByHash<Column>(hash);
        }

        public override void UpdateView()
		{
			var view = (IGridView)_view;
			bool isTableView = IsTableView(view);
			foreach (var ii in IndicatorItems)
			{
                // Items without a column are skipped, so pseudo-node items get no width or callout
                // settings.
                if (ii.ViewModelObject is Column col)
				{
					SetDefaultColumnWidthAtTableView(col, ii.Parent.Indicator.FullAbbreviation(ii.IndicatorItem));
					// callout
				    SetColumnCalloutProperties(view, col);
				}
			}
			// Column defaults are applied before the base refresh runs.
			base.UpdateView();
		}

		private void InitIndicatorItems(IGridView view)
		{
            // Indicators that are not relevant are filtered out here, and unlicensed ones are
            // skipped in the loop below.
            var indicators = view.GetIndicators().Where(ViewIndicator.IsIndicatorRelevant);
            // Columns are read once into an array so each item's lookup scans the same set.
            var columns = view.GetColumns().ToArray();
            _selected = view.SelectedIndicatorItem;
            if (view is View v) _expander = v.ExpandedIndicatorItem;
            foreach (var indicator in indicators)
			{
				if (ViewIndicator.IsIndicatorLicensed(indicator))
				{
					var viewIndicator = new ViewIndicator(indicator);
					var viewIndicatorItems = new List<ViewIndicatorItem>();
					foreach (var item in indicator.GetIndicatorItems()) // клоны IndicatorItem
					{
                        // сопоставить клону колонку и модель (с клонами колонок)
						var code = indicator.FullAbbreviation(item);
						// Only the first column whose Name equals the item's code is used; later
						// columns with the same name are never matched.
						var viewColumn = columns.FirstOrDefault(col => col.ItemKey == code); // обертка поля индикатора в колонку
                        if (viewColumn != null)
						{
							var viewIndicatorItem = new ViewIndicatorItem(item, viewColumn, viewIndicator);
							viewIndicatorItems.Add(viewIndicatorItem);
							AddOrUpdateIndicatorItem(viewIndicatorItem);
						}
						else
						{
							// An item with no matching column is kept only for a pseudo-node, and
							// then without a column; for other indicators it is dropped.
							if (indicator.IsPseudoNode())
							{
								// вне зависимости от того, где он размещен на схеме, на доске бал он в одной колонке
								var viewIndicatorItem = new ViewIndicatorItem(item, viewIndicator);
								viewIndicatorItems.Add(viewIndicatorItem);
								AddOrUpdateIndicatorItem(viewIndicatorItem);
							}
						}
					}
					// The indicator gets only the matched items, and an empty list when none
					// matched; it is still added.
					viewIndicator.SetItems(viewIndicatorItems); // установить соотвествие между свойством индикатора и колонкой
					AddIndicator(viewIndicator);
				}
			}
		}

		/// <summary>
		/// A table view is a grid of many markets (IntelliScan); a history grid is a time series.
		/// </summary>
		private static bool IsTableView(IGridView view) => view is TimePointGridView;

		/// <summary>
		/// A column without a width gets the auto width (-1) that the grid builder keeps.
		/// </summary>
		private static void SetDefaultColumnWidthAtTableView(Column column, string itemKey)
		{
			if (column.Width == 0 && column.ItemKey == itemKey)
				column.Width = -1;
		}

		/// <summary>
		/// The grid's columns keep no callout settings of their own (only chart lines carry
		/// callouts); true when the column is shown, so its value can be called out.
		/// </summary>
		private static bool SetColumnCalloutProperties(IGridView view, Column column) => column.IsVisible;
	}
}
