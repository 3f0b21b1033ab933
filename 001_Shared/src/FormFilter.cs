/*
 * Models a market screen: lists of conditions grouped under one CombineGroupOperator, plus result
 * ordering and a row limit, with a round trip through XML. Serialize writes every part, always
 * including Groups and Orders elements, and Deserialize reads them back by element name, returning
 * null after logging if any part fails to parse. The Remove methods prune conditions and orders by
 * indicator item abbreviation, leaving emptied groups in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Utility.Helpers;
using Utility.Logging;

namespace Shared {
  public class ResultOrder {
    public string IndicatorItemAbbreviation { get; set; }
    public bool IsDescending { get; set; }
  }

  public class FormFilterItem {
    public string IndicatorItemAbbreviation { get; set; }
    public FormFilterOperator Operator { get; set; }
    public FormFilterValueType ValueType { get; set; }
    public string Value { get; set; }

    /// <summary>
    /// Only for the NeuralX.NeuralX item, rewrites the lower-case words case-sensitively in every
    /// occurrence, e.g. "up,n/a" becomes "Up,N/A"; any other item's Value passes through unchanged.
    /// </summary>
    public string ServerValue {
      get {
        if (IndicatorItemAbbreviation == "NeuralX.NeuralX") {
          return Value.Replace("up", "Up").Replace("down", "Down").Replace("n/a", "N/A");
        }
        return Value;
      }
    }
  }

  public class FormFilterItemGroup : List<FormFilterItem> {
    public FormFilterItemGroup(IEnumerable<FormFilterItem> initial) : base(initial) {
    }

    public FormFilterItemGroup() {
    }
  }

  public class FormFilter {
    public List<FormFilterItemGroup> FilterGroups { get; set; } = new List<FormFilterItemGroup>();
    public CombineGroupOperator CombineGroupOperator { get; set; } = CombineGroupOperator.GroupsByOrConditionsByAnd;
    public List<ResultOrder> OrderResults { get; set; } = new List<ResultOrder>();
    public ResultLimitation LimitResults { get; set; }
    /// <summary>
    /// Serialized even when LimitResults is None, so a round trip keeps it.
    /// </summary>
    public int LimitResultValue { get; set; } = 10;

    /// <summary>
    /// LimitResultValue plays no part, so a filter differing from the defaults only in that number
    /// still counts as empty.
    /// </summary>
    public bool IsEmpty {
      get {
        return IsFilterEmpty && OrderResults.IsNone() && LimitResults == ResultLimitation.None;
      }
    }

    /// <summary>
    /// Groups that exist but hold no conditions don't make the filter non-empty.
    /// </summary>
    public bool IsFilterEmpty {
      get {
        return FilterGroups.IsNone(group => group.IsAny());
      }
    }

    /// <summary>
    /// Enums are written by member name, which Deserialize's Enum.Parse reads back; inDataRequest
    /// only changes how condition values are written.
    /// </summary>
    public static string Serialize(FormFilter formFilter, bool inDataRequest = false) {
      var document = new XDocument();
      var root = new XElement("FormFilter");
      root.Add(new XElement("CombineGroupOperator", formFilter.CombineGroupOperator.ToString()));
      root.Add(new XElement("ResultLimitation", formFilter.LimitResults.ToString()));
      root.Add(new XElement("LimitResultValue", formFilter.LimitResultValue));

      var groups = new XElement("Groups");
      foreach (FormFilterItemGroup group in formFilter.FilterGroups) {
        var groupElement = new XElement("Group");
        foreach (FormFilterItem item in group) {
          var condition = new XElement("Condition");
          condition.Add(new XElement("IndicatorItem", item.IndicatorItemAbbreviation));
          condition.Add(new XElement("Operator", item.Operator.ToString()));
          condition.Add(new XElement("ValueType", item.ValueType.ToString()));
          // With inDataRequest the NeuralX.NeuralX value goes out capitalized; otherwise Value is
          // written as is, so Deserialize restores it exactly.
          condition.Add(new XElement("Value", inDataRequest ? item.ServerValue : item.Value));
          groupElement.Add(condition);
        }
        groups.Add(groupElement);
      }
      root.Add(groups);

      var orders = new XElement("Orders");
      foreach (ResultOrder order in formFilter.OrderResults) {
        var orderElement = new XElement("Order");
        orderElement.Add(new XElement("IndicatorItem", order.IndicatorItemAbbreviation));
        orderElement.Add(new XElement("IsDescending", order.IsDescending));
        orders.Add(orderElement);
      }
      root.Add(orders);

      document.Add(root);
      return document.ToString();
    }

    /// <summary>
    /// Children are matched by local name and unknown names are skipped, so a missing element
    /// leaves its default, e.g. LimitResultValue stays 10 and CombineGroupOperator stays
    /// GroupsByOrConditionsByAnd.
    /// </summary>
    public static FormFilter Deserialize(string filterExpression) {
      var filter = new FormFilter();
      filter.FilterGroups = new List<FormFilterItemGroup>();
      filter.OrderResults = new List<ResultOrder>();
      // An expression that IsEmpty reports as empty gives the default filter without parsing;
      // CreateEmpty relies on this.
      if (filterExpression.IsEmpty()) {
        return filter;
      }

      try {
        foreach (XElement element in XDocument.Parse(filterExpression).Root.Elements()) {
          switch (element.Name.LocalName) {
            case "CombineGroupOperator":
              // Enum.Parse matches member names case-sensitively and also accepts numbers; an
              // unknown name throws into the catch below.
              filter.CombineGroupOperator = (CombineGroupOperator)Enum.Parse(typeof(CombineGroupOperator), element.Value);
              break;
            case "ResultLimitation":
              filter.LimitResults = (ResultLimitation)Enum.Parse(typeof(ResultLimitation), element.Value);
              break;
            case "LimitResultValue":
              filter.LimitResultValue = int.Parse(element.Value);
              break;
            case "Groups":
              // Element names below Groups aren't checked: every child is taken as a group and
              // every grandchild as a condition.
              foreach (XElement groupElement in element.Elements()) {
                var group = new FormFilterItemGroup();
                foreach (XElement condition in groupElement.Elements()) {
                  var item = new FormFilterItem();
                  // Fields may come in any order; a missing field keeps its default, so a
                  // condition without a Value element has a null Value.
                  foreach (XElement field in condition.Elements()) {
                    switch (field.Name.LocalName) {
                      case "IndicatorItem":
                        item.IndicatorItemAbbreviation = field.Value;
                        break;
                      case "Operator":
                        item.Operator = (FormFilterOperator)Enum.Parse(typeof(FormFilterOperator), field.Value);
                        break;
                      case "ValueType":
                        item.ValueType = (FormFilterValueType)Enum.Parse(typeof(FormFilterValueType), field.Value);
                        break;
                      case "Value":
                        item.Value = field.Value;
                        break;
                    }
                  }
                  group.Add(item);
                }
                filter.FilterGroups.Add(group);
              }
              break;
            case "Orders":
              foreach (XElement orderElement in element.Elements()) {
                var order = new ResultOrder();
                foreach (XElement field in orderElement.Elements()) {
                  switch (field.Name.LocalName) {
                    case "IndicatorItem":
                      order.IndicatorItemAbbreviation = field.Value;
                      break;
                    case "IsDescending":
                      order.IsDescending = bool.Parse(field.Value);
                      break;
                  }
                }
                filter.OrderResults.Add(order);
              }
              break;
          }
        }
        return filter;
      } catch (Exception ex) {
        Log.Error(ex, "Cannot parse expression '" + filterExpression + "'");
        return null;
      }
    }

    /// <summary>
    /// Emptied groups stay in FilterGroups, so removing every condition makes IsFilterEmpty true
    /// without clearing the list.
    /// </summary>
    public void RemoveIndicatorItems(IEnumerable<string> itemAbbreviations) {
      foreach (string abbreviation in itemAbbreviations) {
        RemoveIndicatorItem(abbreviation);
      }
    }

    /// <summary>
    /// Keeps only conditions and orders whose abbreviation is in available, compared by default
    /// string equality; available is searched once per item, so pass a materialized collection.
    /// </summary>
    public void RemoveAbsentIndicatorItems(IEnumerable<string> available) {
      foreach (FormFilterItemGroup group in FilterGroups) {
        group.RemoveAll(item => !available.Contains(item.IndicatorItemAbbreviation));
      }
      OrderResults.RemoveAll(order => !available.Contains(order.IndicatorItemAbbreviation));
    }

    /// <summary>
    /// == compares strings ordinally, so a difference in letter case is not a match.
    /// </summary>
    private void RemoveIndicatorItem(string abbr) {
      foreach (FormFilterItemGroup group in FilterGroups) {
        group.RemoveAll(item => item.IndicatorItemAbbreviation == abbr);
      }
      OrderResults.RemoveAll(order => order.IndicatorItemAbbreviation == abbr);
    }

    /// <summary>
    /// Same result as Deserialize of an empty expression: default settings and new empty lists.
    /// </summary>
    public static FormFilter CreateEmpty() {
      return Deserialize("");
    }
  }
}
