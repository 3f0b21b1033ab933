/*
 * Bundles grid column filters, each a field name, operator and operand fixed at construction, with
 * a form filter and a flag choosing whether that form filter applies.
 */
namespace DataModel
{
    using Shared;
    using System.Collections.Generic;

    public class GridFilterItem
    {
        public string FieldName { get; private set; }
        public GridFilterOperator Operator { get; private set; }
        public object Operand { get; private set; }

        public GridFilterItem(string fieldName, GridFilterOperator @operator, object operand)
        {
            FieldName = fieldName;
            Operator = @operator;
            Operand = operand;
        }
    }

    public class GridFilterData
    {
        public List<GridFilterItem> GridFilters { get; private set; }
        public FormFilter FormFilter { get; private set; }
        public bool UseFormFilter { get; private set; }

        public GridFilterData()
        {
            GridFilters = new List<GridFilterItem>();
            FormFilter = new FormFilter();
        }

        /// <summary>
        /// Appends to the existing filter list rather than replacing it, so calling twice keeps
        /// both sets, while the form filter and the flag are overwritten each time.
        /// </summary>
        public static void SetupFilter(
            GridFilterData filter,
            IEnumerable<GridFilterItem> filters,
            FormFilter formFilter,
            bool useFormFilter)
        {
            filter.GridFilters.AddRange(filters);
            filter.FormFilter = formFilter;
            filter.UseFormFilter = useFormFilter;
        }
    }
}
