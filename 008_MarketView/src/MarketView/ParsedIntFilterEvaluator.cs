/*
 * Evaluates a filter comparison by parsing the text of both operands as integers. A null or
 * unparsable operand makes the result false, never null.
 */
using Infragistics.Windows.Controls;
namespace MarketView{
internal sealed class ParsedIntFilterEvaluator:IFilterEvaluator{
public bool?Evaluate(ComparisonOperator comparisonOperator,ref object lhs,ref object rhs,ConditionEvaluationContext context){
int? left=int.TryParse(lhs!=null?(lhs.ToString()):null,out int leftValue)?leftValue:(int?)null;
if(!left.HasValue)
return false;
int? right=int.TryParse(rhs!=null?(rhs.ToString()):null,out int rightValue)?rightValue:(int?)null;
if(!right.HasValue)
return false;
// Both values are known to be present at this point, so each case is a plain integer comparison of
// left against right. The swapped first and second in some cases still keep that order. For
// example, lhs "7" and rhs "10" make LessThan true and GreaterThanOrEqualTo false.
int? first,second;switch(comparisonOperator){case ComparisonOperator.Equals:
first=left;
second=right;
return first.GetValueOrDefault()==second.GetValueOrDefault()&&first.HasValue==
second.HasValue;case ComparisonOperator.NotEquals:
second=left;
first=right;
return !(second.GetValueOrDefault()==first.GetValueOrDefault()&&second.HasValue==first.HasValue);case ComparisonOperator.GreaterThan:
first=left;
second=right;
return first.GetValueOrDefault()>second.GetValueOrDefault()&&(first.HasValue&second.HasValue);
case ComparisonOperator.GreaterThanOrEqualTo:
second=left;
first=right;
return second.GetValueOrDefault()>=first.GetValueOrDefault()&&(second.HasValue&first.HasValue);
case ComparisonOperator.LessThan:
first=left;
second=right;
return first.GetValueOrDefault()<second.GetValueOrDefault()&&(first.HasValue&second.HasValue);
case ComparisonOperator.LessThanOrEqualTo:
second=left;
first=right;
return second.GetValueOrDefault()<=first.GetValueOrDefault()&&(second.HasValue&first.HasValue);
// StartsWith and every other operator not listed here give false.
default:return false;}}}
}
