using Infragistics.Windows.Controls;
namespace MarketView{
internal sealed class ParsedIntFilterEvaluator:IFilterEvaluator{
public bool?Evaluate(ComparisonOperator comparisonOperator,ref object lhs,ref object rhs,ConditionEvaluationContext context){
int? left=ConfidenceTextFormatter.c039074ff54fe73a8233131b99bbc3438(lhs!=null?(BuilderTextExtractor.cf74c20d2d15aa6583d86c62ec355a958(lhs)):null);
// Returns false rather than null so an unparsable cell is filtered out instead of left undecided.
if(!SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref left))
return false;
int? right=ConfidenceTextFormatter.c039074ff54fe73a8233131b99bbc3438(rhs!=null?(BuilderTextExtractor.cf74c20d2d15aa6583d86c62ec355a958(rhs)):null);
if(!SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref right))
return false;
// Each comparison holds only when both sides yield a number, so a cell whose text is not a whole
// number never matches any operator.
int? first,second;switch(comparisonOperator){case ComparisonOperator.Equals:
first=left;
second=right;
return SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref first)==SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref second)&&SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref first)==
SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref second);case ComparisonOperator.NotEquals:
second=left;
first=right;
return !(SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref second)==SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref first)&&SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref second)==SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref first));case ComparisonOperator.GreaterThan:
first=left;
second=right;
return SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref first)>SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref second)&&(SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref first)&SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref second));
case ComparisonOperator.GreaterThanOrEqualTo:
second=left;
first=right;
return SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref second)>=SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref first)&&(SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref second)&SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref first));
case ComparisonOperator.LessThan:
first=left;
second=right;
return SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref first)<SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref second)&&(SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref first)&SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref second));
case ComparisonOperator.LessThanOrEqualTo:
second=left;
first=right;
return SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref second)<=SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref first)&&(SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref second)&SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref first));
// Operators outside the six numeric ones, such as Contains or StartsWith, never match here.
default:return false;}}}
}
