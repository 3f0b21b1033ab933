/*
 * Holds the filter-form state for an IntelliScan search: which indicator items can be picked, the
 * filters and sort orders chosen from them, the And/Or condition and the top-N limit. The
 * constructor builds the pickable items first, then either loads a stored Shared.FormFilter or
 * starts with empty lists. AddFilters, RemoveFilter, AddOrders and RemoveOrder each swap in a new
 * list and raise change notifications for the bound view. ToFormFilter and cFormFilter convert
 * between this state and the stored form filter, with every filter kept in one group.
 */
using ModelView;
using ModelView.Models;
using ModelView.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Utility;
using Utility.Helpers;

#nullable disable
namespace MarketView;

internal sealed partial class IntelliScanFilterModel : ObservableViewModel
{
  private readonly List<ViewIndicatorItem> coDisplayIndicators;
  /// <summary>
  /// True means results are limited to TopValue: TopOnlyResults returns this field and AllResults
  /// returns its negation, so the two always disagree.
  /// </summary>
  private bool coDefineAllResults;
  private List<IndicatorSelector> coFilters;
  private List<ActiveOrder> coTableOrders;
  private int ciTopValue;
  /// <summary>
  /// Exactly two captions; index 0 maps to GroupsByAndConditionsByOr and index 1 to
  /// GroupsByOrConditionsByAnd in ToFormFilter and cFormFilter.
  /// </summary>
  private string[] csConditions;
  private string csCondition = Captions.csConditions[0];
  private string coSearchText = string.Empty;

  public IntelliScanFilterModel(IntelliScanViewModel model)
  {
    // Flattens every indicator's items and keeps only IntelliScan items whose abbreviation is
    // neither DER nor RET, ordered by Ordinal; filters, orders and stored filters can only refer
    // to items in this list.
    this.coDisplayIndicators = model.Indicators.SelectMany<ViewIndicator, ViewIndicatorItem>((Func<ViewIndicator, IEnumerable<ViewIndicatorItem>>) (r => r.IndicatorItems)).Where<ViewIndicatorItem>((Func<ViewIndicatorItem, bool>) (r => r.IsIntelliscan)).Where<ViewIndicatorItem>((Func<ViewIndicatorItem, bool>) (r => r.Abbreviation != "DER" && r.Abbreviation != "RET")).OrderBy<ViewIndicatorItem, long>((Func<ViewIndicatorItem, long>) (r => r.Ordinal)).ToList<ViewIndicatorItem>();
    this.csConditions = new string[2]
    {
      Captions.csConditions[0],
      Captions.csConditions[1]
    };
    this.csCondition = this.csConditions[0];
    this.ciTopValue = 10;
    this.coDefineAllResults = true;
    // cFormFilter resolves stored abbreviations against coDisplayIndicators and reads
    // csConditions, so both must be built before this call.
    if (model.UseFormFilter)
    {
      this.cFormFilter(model.FormFilter);
    }
    else
    {
      this.Filters = new List<IndicatorSelector>();
      this.Orders = new List<ActiveOrder>();
    }
  }

  public void Reset()
  {
    this.Filters = new List<IndicatorSelector>();
    this.Orders = new List<ActiveOrder>();
    this.csCondition = this.csConditions[0];
    this.ciTopValue = 10;
    // Unlike the constructor, which defaults to top-only, Reset leaves AllResults selected.
    this.coDefineAllResults = false;
    this.OnPropertyChangedEx("HasTables", "HasFields", "Fields", "Filters", "HasTableOrders", "NoTableOrders", "TableOrders", "TopOnlyResults", "AllResults", "Condition", "TopValue", "Orders", "HasOrderItems", "NoOrderItems");
  }

  public IEnumerable<IndicatorItemView> DisplayIndicators
  {
    get
    {
      // Rebuilt on every read, keeping items whose Heading matches coSearchText and sorting by
      // Name; the SearchText setter raises DisplayIndicators so the view reads it again.
      return this.coDisplayIndicators.Where<ViewIndicatorItem>((Func<ViewIndicatorItem, bool>) (r => StringHelper.Has(r.Heading, this.coSearchText))).Select<ViewIndicatorItem, IndicatorItemView>((Func<ViewIndicatorItem, IndicatorItemView>) (r => new IndicatorItemView(r))).OrderBy<IndicatorItemView, string>((Func<IndicatorItemView, string>) (r => r.Name));
    }
  }

  public List<IndicatorSelector> Filters
  {
    get => this.coFilters;
    private set => this.coFilters = value;
  }

  public bool HasItems => this.Filters.Count<IndicatorSelector>() > 0;

  public bool NoItems => this.Filters.Count<IndicatorSelector>() == 0;

  public List<ActiveOrder> Orders
  {
    get => this.coTableOrders;
    private set => this.coTableOrders = value;
  }

  public bool HasOrderItems => this.Orders.Count<ActiveOrder>() > 0;

  public bool NoOrderItems => this.Orders.Count<ActiveOrder>() == 0;

  public bool TopOnlyResults
  {
    get => this.coDefineAllResults;
    set
    {
      this.SetPropertyWithDependents<bool>(ref this.coDefineAllResults, value, new string[] { "TopOnlyResults", "AllResults" });
    }
  }

  public bool AllResults
  {
    get => !this.coDefineAllResults;
    set
    {
      this.SetPropertyWithDependents<bool>(ref this.coDefineAllResults, !value, new string[] { "TopOnlyResults", "AllResults" });
    }
  }

  public int TopValue
  {
    get => this.ciTopValue;
    // TopValue and Condition set their fields without raising a change notification.
    set => this.ciTopValue = value;
  }

  public string[] Conditions
  {
    get => this.csConditions;
    private set => this.csConditions = value;
  }

  public string Condition
  {
    get => this.csCondition;
    set => this.csCondition = value;
  }

  public string SearchText
  {
    get => this.coSearchText;
    set
    {
      this.SetPropertyWithDependents<string>(ref this.coSearchText, value, new string[] { "DisplayIndicators", "SearchText" });
    }
  }

  public bool HasErrors => this.Errors != null;

  public bool NoErrors => this.Errors == null;

  public string Errors
  {
    // A single filter in error is enough to return the message; with no filters, or none in error,
    // Errors is null, which HasErrors and NoErrors test.
    get => !this.Filters.IsAny<IndicatorSelector>(new Func<IndicatorSelector, bool>(this.coFilters_IsError)) ? (string) null : "Missing field or value";
  }

  private bool coFilters_IsError(IndicatorSelector r)
  {
    // A list value is judged by the FilterError or RawFilterError it wraps; otherwise the test
    // falls through to the ErrorState check on the selector's own value.
    if (r.Value is ItemListValue valueItem)
    {
      if (valueItem.Value is FilterError parameter)
        return parameter.IsError;
      if (valueItem.Value is RawFilterError singleValue)
        return singleValue.IsError;
    }
    // Any value that is not an ErrorState counts as an error.
    return r.Value is ErrorState compareValue ? compareValue.IsError : true;
  }

  internal IndicatorSelector AddFilters(IEnumerable<IndicatorItemView> aoFields)
  {
    // Union drops entries that are equal under IndicatorSelector's equality, and the result is
    // copied into a new list so bindings see a new reference.
    IEnumerable<IndicatorSelector> items = this.Filters.Union<IndicatorSelector>(aoFields.Select<IndicatorItemView, IndicatorSelector>((Func<IndicatorItemView, IndicatorSelector>) (r => new IndicatorSelector(this, r, this.coDisplayIndicators))));
    this.Filters = items.ToList();
    this.OnPropertyChangedEx("HasTables", "HasFields", "Fields", "Filters");
    this.NotifyResultsChanged();
    // Returns the last filter, which is the last one added when something was added; null only
    // when the list is empty.
    return this.Filters.LastOrDefault<IndicatorSelector>();
  }

  internal IndicatorSelector RemoveFilter(IndicatorSelector aoTable)
  {
    // The index is taken before removal so the selection can move to the filter that follows;
    // aoTable is expected to be in the list.
    int index = this.Filters.IndexOf(aoTable);
    this.Filters.Remove(aoTable);
    this.Filters = this.Filters.ToList();
    this.OnPropertyChangedEx("HasTables", "HasFields", "Fields", "Filters");
    this.NotifyResultsChanged();
    int count = this.Filters.Count<IndicatorSelector>();
    if (count == 0)
      return (IndicatorSelector) null;
    // For [A, B, C], removing B (index 1) leaves count 2 and returns C; removing C (index 2) fails
    // 2 < 2 and returns B, the new last item.
    return index < count ? this.Filters.ElementAt<IndicatorSelector>(index) : this.Filters.ElementAt<IndicatorSelector>(count - 1);
  }

  internal ActiveOrder AddOrders(IEnumerable<IndicatorItemView> aoFields)
  {
    IEnumerable<ActiveOrder> items = this.Orders.Union<ActiveOrder>(aoFields.Select<IndicatorItemView, ActiveOrder>((Func<IndicatorItemView, ActiveOrder>) (r => new ActiveOrder(r))));
    this.Orders = items.ToList();
    this.OnPropertyChangedEx("HasTableOrders", "NoTableOrders", "TableOrders");
    this.NotifyResultsChanged();
    return this.Orders.LastOrDefault<ActiveOrder>();
  }

  internal ActiveOrder RemoveOrder(ActiveOrder aoOrder)
  {
    int index = this.Orders.IndexOf(aoOrder);
    this.Orders.Remove(aoOrder);
    this.Orders = this.Orders.ToList();
    this.OnPropertyChangedEx("HasTableOrders", "NoTableOrders", "TableOrders");
    this.NotifyResultsChanged();
    int count = this.Orders.Count<ActiveOrder>();
    if (count == 0)
      return (ActiveOrder) null;
    // Same rule as RemoveFilter: the next order at the old index, else the last one, else null.
    return index < count ? this.Orders.ElementAt<ActiveOrder>(index) : this.Orders.ElementAt<ActiveOrder>(count - 1);
  }

  public Shared.FormFilter ToFormFilter()
  {
    Shared.FormFilter define = new Shared.FormFilter();
    // The chosen caption is compared with Conditions[0] to choose between the two combine
    // operators.
    define.CombineGroupOperator = this.Condition == this.Conditions[0] ? Shared.CombineGroupOperator.GroupsByAndConditionsByOr : Shared.CombineGroupOperator.GroupsByOrConditionsByAnd;
    // coDefineAllResults true maps to Top, so LimitResultValue takes effect only in that case.
    define.LimitResults = this.coDefineAllResults ? Shared.ResultLimitation.Top : Shared.ResultLimitation.All;
    define.LimitResultValue = this.TopValue;
    define.OrderResults = this.Orders.Select<ActiveOrder, Shared.ResultOrder>((Func<ActiveOrder, Shared.ResultOrder>) (r => new Shared.ResultOrder()
    {
      IndicatorItemAbbreviation = r.Item.FullAbbreviation,
      IsDescending = r.Direction == r.Directions[1]
    })).ToList<Shared.ResultOrder>();
    define.FilterGroups = new();
    IEnumerable<Shared.FormFilterItem> filters = this.Filters.Select<IndicatorSelector, Shared.FormFilterItem>(new Func<IndicatorSelector, Shared.FormFilterItem>(this.ToFormFilterItem));
    // All filters are saved as a single group in FilterGroups[0]. Loading reads only that first
    // group.
    define.FilterGroups.Add(new Shared.FormFilterItemGroup(filters));
    return define;
  }

  private void cFormFilter(Shared.FormFilter model)
  {
    // Any operator other than GroupsByAndConditionsByOr selects the second caption.
    this.csCondition = model.CombineGroupOperator != Shared.CombineGroupOperator.GroupsByAndConditionsByOr ? this.csConditions[1] : this.csConditions[0];
    this.coDefineAllResults = model.LimitResults == Shared.ResultLimitation.Top;
    // Fields are set directly here without notifications, since cFormFilter is called only from
    // the constructor.
    this.ciTopValue = model.LimitResultValue;
    // A stored order whose abbreviation matches no display indicator comes back null from
    // coFilterOrder_Order before WhereAssigned is applied.
    this.Orders = model.OrderResults.Select<Shared.ResultOrder, ActiveOrder>(new Func<Shared.ResultOrder, ActiveOrder>(this.coFilterOrder_Order)).WhereAssigned<ActiveOrder>().ToList<ActiveOrder>();
    // An empty group list gives no filters; otherwise only the first group is read, matching
    // ToFormFilter, which writes a single group.
    if (model.FilterGroups.Count <= 0)
    {
      this.Filters = new List<IndicatorSelector>();
    }
    else
    {
      this.Filters = model.FilterGroups[0].Select<Shared.FormFilterItem, IndicatorSelector>(new Func<Shared.FormFilterItem, IndicatorSelector>(this.cFormFilter_Filter)).WhereAssigned<IndicatorSelector>().ToList<IndicatorSelector>();
    }
  }

  private ActiveOrder coFilterOrder_Order(Shared.ResultOrder r)
  {
    ViewIndicatorItem viewIndicatorItem = this.coDisplayIndicators.FirstOrDefault<ViewIndicatorItem>((Func<ViewIndicatorItem, bool>) (s => s.GetFullAbbreviation() == r.IndicatorItemAbbreviation));
    if (viewIndicatorItem == null)
      return (ActiveOrder) null;
    ActiveOrder order = new ActiveOrder(new IndicatorItemView(viewIndicatorItem));
    // Index 1 of Directions is descending, mirroring the IsDescending test in ToFormFilter.
    order.Direction = r.IsDescending ? order.Directions[1] : order.Directions[0];
    return order;
  }

  public void NotifyResultsChanged()
  {
    this.OnPropertyChangedEx("Orders", "HasOrderItems", "NoOrderItems");
  }

  /// <summary>
  /// A filter as the form filter stores it: a choice list gives its selected values, a numeric
  /// condition its operator and either its typed value or the item it compares with.
  /// </summary>
  private Shared.FormFilterItem ToFormFilterItem(IndicatorSelector selector)
  {
    Shared.FormFilterItem item = new Shared.FormFilterItem() { IndicatorItemAbbreviation = selector.Item.FullAbbreviation };
    // A list value is unwrapped so the switch sees the FilterError or RawFilterError inside it.
    object value = selector.Value is ItemListValue list ? list.Value : selector.Value;
    switch (value)
    {
      case RawFilterError raw:
        item.Operator = raw.Operator;
        // A range (two numbers) is read by the result filter from a string list only.
        item.ValueType = raw.Operator == Shared.FormFilterOperator.SingleValueInRange || raw.Operator == Shared.FormFilterOperator.NumberIsNotInRange
          ? Shared.FormFilterValueType.StringList : Shared.FormFilterValueType.NumberList;
        item.Value = raw.Text;
        break;
      case FilterError compare:
        item.Operator = compare.Operator;
        item.ValueType = Shared.FormFilterValueType.DoubleStrings;
        // Null when no target item is chosen.
        item.Value = compare.Target?.FullAbbreviation;
        break;
      default:
        item.Operator = Shared.FormFilterOperator.StringInListIsEqual;
        item.ValueType = Shared.FormFilterValueType.StringList;
        // A choice list saves its selected values with the equality operator.
        item.Value = selector.GetSelectedValueText();
        break;
    }
    return item;
  }

  /// <summary>
  /// The filter for a stored form filter item; null when its indicator item is not displayed.
  /// </summary>
  private IndicatorSelector cFormFilter_Filter(Shared.FormFilterItem item)
  {
    ViewIndicatorItem viewIndicatorItem = this.coDisplayIndicators.FirstOrDefault<ViewIndicatorItem>((Func<ViewIndicatorItem, bool>) (s => s.GetFullAbbreviation() == item.IndicatorItemAbbreviation));
    if (viewIndicatorItem == null)
      return (IndicatorSelector) null;
    IndicatorSelector selector = new IndicatorSelector(this, new IndicatorItemView(viewIndicatorItem), this.coDisplayIndicators);
    switch (item.ValueType)
    {
      // StringList is shared by range values and choice lists; which one is rebuilt depends on
      // whether the new selector's value is an ItemListValue, not on ValueType alone.
      case Shared.FormFilterValueType.NumberList or Shared.FormFilterValueType.StringList when selector.Value is ItemListValue list:
        list.Value = new RawFilterError() { Operator = item.Operator, Text = item.Value };
        break;
      case Shared.FormFilterValueType.DoubleStrings when selector.Value is ItemListValue list:
        // The target is looked up among the list's items by FullAbbreviation and is null when none
        // matches.
        list.Value = new FilterError() { Operator = item.Operator, Target = list.Items.FirstOrDefault<IndicatorItemView>(i => i.FullAbbreviation == item.Value) };
        break;
      default:
        if (selector.Value is ErrorState choice)
        {
          // A null Value is treated as empty text; matching is exact, so "A,B" selects options
          // named A and B, but "A, B" would not match B because of the space.
          string[] selected = (item.Value ?? string.Empty).Split(',');
          foreach (var option in choice.Options)
            option.IsSelected = selected.Contains(option.Name);
        }
        break;
    }
    return selector;
  }
}
