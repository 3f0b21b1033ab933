using System;
using ModelView.Models;
using Utility.Helpers;

namespace MarketView
{
    // Paging and look-forward: the page moves and range switches that the chart's commands and
    // scroll bar ask for.
    internal sealed partial class ChartViewModel2
    {
        /// <summary>
        /// Moves the page: January one page back, June one page on, February to the first page,
        /// July to the last.
        /// </summary>
        private void MovePage(ChartChangedArgs target)
        {
            bool unset = PageEnd.In(DateTime.MinValue, DateTime.MaxValue) || PageStart.In(DateTime.MinValue, DateTime.MaxValue);
            switch (target)
            {
                case ChartChangedArgs.January:
                    SetPageEnd(unset ? DateTime.MaxValue : PageStart);
                    break;
                case ChartChangedArgs.June:
                    SetPageEnd(unset || PageEnd >= LastPageEnd ? DateTime.MaxValue : PageEnd.AddDays(PageSize));
                    break;
                case ChartChangedArgs.February:
                    SetPageEnd(FirstPageEnd);
                    break;
                case ChartChangedArgs.July:
                    SetPageEnd(DateTime.MaxValue);
                    break;
            }
        }

        /// <summary>
        /// Applies a navigation command: page moves, and the look-forward extended (November) or
        /// contracted (December) by one bar.
        /// </summary>
        private void ApplyChartChange(ChartChangedArgs change)
        {
            switch (change)
            {
                case ChartChangedArgs.November:
                    LookForward = LookForward + 1;
                    ShiftPages(1);
                    SetPageEnd(PageEnd);
                    break;
                case ChartChangedArgs.December:
                    LookForward = Math.Max(1, LookForward - 1);
                    SetPageEnd(PageEnd);
                    break;
                default:
                    MovePage(change);
                    break;
            }
            ChartModelView.LookForwardPeriods = LookForward;
        }

        /// <summary>
        /// June opens the custom dates of the current page for editing; any other value goes back
        /// to the selected standard range.
        /// </summary>
        private void SwitchRange(ChartChangedArgs range)
        {
            if (range == ChartChangedArgs.June)
            {
                CustomDateFrom = PageStart;
                CustomDateTo = PageEnd;
                IsCustomDatesPopupOpen = true;
                return;
            }
            var standard = barRangeText.GetEnumFromDescription<Shared.BarRange>();
            if (standard != Shared.BarRange.Custom && standard != Range)
                ApplyRangeAndNotify(standard, Duration, DateTime.Now);
        }

        // What a page change recalculates and keeps: the indicators whose values depend on the
        // page, and the bars and values within the page.
        private bool FilterIndicator(ViewIndicator indicator) => indicator.IsRecalculate || ValueHelper.In(indicator.Abbreviation, chartTitles);

        private bool IsInPage(DateTime time) => time >= PageStart && time <= PageEnd;

        private bool FilterBar(Shared.IBar bar) => IsInPage(bar.StartTime);

        private bool FilterColumnValue(ModelView.Models.ComputedValueHolder holder) => IsInPage(holder.TimeStamp);

        private bool FilterItemValue(ModelView.Models.ComputedValueHolder holder) => IsInPage(holder.TimeStamp);

        private bool FilterPriceBar(PriceBar bar) => IsInPage(bar.TimeStamp);

        private void PerformExtendLookForward(object parameter) => HandleChartChanged(ChartChangedArgs.November);

        private bool CanExecuteExtendLookForward(object parameter) => CanNavigate(ChartChangedArgs.November);

        private void PerformTemplateChange(object parameter)
        {
            if (parameter is DataModel.Template template)
                _ = ApplyTemplateAsync2(template);
        }

        private bool CanExecuteChangeTemplate(object parameter) => parameter is DataModel.Template;
    }
}
