// Stand-in (compile only) for the general controls and the filter conditions of the third-party WPF
// control library used by 008_MarketView. Plain WPF types that hold values; nothing is evaluated.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.Controls
{
    public class XamTabControl : TabControl { }
    public class TabItemEx : TabItem { }
    public enum SortStatus { NotSorted, Ascending, Descending }
    public class SortIndicator : Control { public SortStatus SortStatus { get; set; } }

    public enum ComparisonOperator { Equals, NotEquals, LessThan, LessThanOrEqualTo, GreaterThan, GreaterThanOrEqualTo, Contains, StartsWith, EndsWith, Top, Bottom, TopPercentile, BottomPercentile }

    [Flags]
    public enum ComparisonOperatorFlags { Equals = 1, NotEquals = 2, LessThan = 4, LessThanOrEqualsTo = 8, GreaterThan = 16, GreaterThanOrEqualsTo = 32, Contains = 64, StartsWith = 128, In = 512, Top = 1024, Bottom = 2048, TopPercentile = 4096, BottomPercentile = 8192 }

    public enum LogicalOperator { And, Or }

    public class ConditionEvaluationContext { public ValueEntry CurrentValue { get; set; } public System.Collections.IComparer Comparer { get; set; } }

    public class ValueEntry { public object Context { get; set; } }

    public interface ICondition { bool IsMatch(object value, ConditionEvaluationContext context); }

    public interface IFilterEvaluator { bool? Evaluate(ComparisonOperator comparisonOperator, ref object lhs, ref object rhs, ConditionEvaluationContext context); }

    public class ConditionGroup : ObservableCollection<ICondition>, ICondition
    {
        public LogicalOperator LogicalOperator { get; set; }
        public bool IsMatch(object value, ConditionEvaluationContext context) => false;
    }

    public class ComparisonCondition : ICondition
    {
        public ComparisonCondition() { }
        public ComparisonCondition(ComparisonOperator comparisonOperator, object value) { Operator = comparisonOperator; Value = value; }
        public ComparisonOperator Operator { get; set; }
        public ComparisonOperator ComparisonOperator => Operator;
        public object Value { get; set; }
        public bool IsMatch(object value, ConditionEvaluationContext context) => false;
        public static ComparisonCondition Create(ComparisonOperator comparisonOperator, object value, bool throwOnError, out Exception error)
        {
            error = null;
            return new ComparisonCondition(comparisonOperator, value);
        }
    }

    public abstract class SpecialFilterOperandBase
    {
        public abstract string Name { get; }
        public abstract object DisplayContent { get; }
        public abstract object Description { get; }
        public abstract bool UsesAllValues { get; }
        public abstract bool IsMatch(ComparisonOperator comparisonOperator, object value, ConditionEvaluationContext context);
        public abstract bool SupportsDataType(Type type);
        public abstract bool SupportsOperator(ComparisonOperator comparisonOperator);
    }

    public static class SpecialFilterOperands
    {
        public static SpecialFilterOperandBase GetRegisteredOperand(string name) => null;
    }
}
