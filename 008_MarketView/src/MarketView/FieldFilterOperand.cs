/*
 * A filter operand that compares the filter value with the value of another field in the same
 * record. The constructor builds two names, each wrapped in the builder's prefix and suffix
 * markers. The shown name uses the field's qualified name with its whitespace collapsed, while the
 * serialization name uses the raw field name. IsMatch locates the other field's cell through the
 * cell being filtered, compares the values with CompareValues, and maps the signed result to the
 * requested operator. Any exception during this is logged and the row is treated as not matching.
 */
using System;
using System.Linq;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
namespace MarketView{
internal sealed class FieldFilterOperand:SpecialFilterOperandBase{
/// <summary>
/// StartsWith is accepted here but is evaluated exactly like Equals in IsMatch.
/// </summary>
private static readonly ComparisonOperator[]supportedOperators={ComparisonOperator.Equals,ComparisonOperator.NotEquals,ComparisonOperator.LessThan,ComparisonOperator.LessThanOrEqualTo,ComparisonOperator.GreaterThan,ComparisonOperator.GreaterThanOrEqualTo,ComparisonOperator.StartsWith};
private readonly string displayName;
private Field boundField;
private readonly object serializationName;
public FieldFilterOperand(Field field){
Field=field;
var qualifiedName=ViewFieldBuilder.GetQualifiedFieldName(field);
displayName=string.Concat(ViewFieldBuilder.PrefixMarker,ViewFieldBuilder.CollapseWhitespace(qualifiedName),ViewFieldBuilder.SuffixMarker);
serializationName=string.Concat(ViewFieldBuilder.PrefixMarker,Field.Name,ViewFieldBuilder.SuffixMarker);}
public override object Description=>this.displayName;
public override object DisplayContent=>this.displayName;
public override string Name=>this.displayName;
public override bool UsesAllValues=>false;
public Field Field{get=>this.boundField;private set=>this.boundField=value;}
public object SerializationName=>this.serializationName;
public override bool IsMatch(ComparisonOperator comparisonOperator,object value,ConditionEvaluationContext context){
try{
if(!(context.CurrentValue.Context is Cell cell))
return false;
// The field is looked up by name in the filtered cell's own layout, so a field missing from that
// layout gives -1 and no match.
var fieldIndex=cell.Field.Owner.Fields.IndexOf(Field.Name);
if(fieldIndex==-1)
return false;
// This takes the cell by position, which relies on the record's cells being in the same order as
// the layout's Fields.
var cellValue=cell.Record.Cells.ElementAt(fieldIndex).Value;
var result=CompareValues(value,cellValue,context);
// The result is value compared with cellValue, so the filter value is the left operand. For
// example, filter value 3 and cell value 5 give a negative result, so LessThan is true. When no
// result is available the switch is skipped and every operator, NotEquals included, returns false.
if(result.HasValue)
switch(comparisonOperator){
case ComparisonOperator.LessThan:
return result.GetValueOrDefault()<0&&result.HasValue;
case ComparisonOperator.LessThanOrEqualTo:
return result.GetValueOrDefault()<=0&&result.HasValue;
case ComparisonOperator.GreaterThan:
return result.GetValueOrDefault()>0&&result.HasValue;
case ComparisonOperator.GreaterThanOrEqualTo:
return result.GetValueOrDefault()>=0&&result.HasValue;
case ComparisonOperator.NotEquals:
return!(result.GetValueOrDefault()==0&&result.HasValue);
case ComparisonOperator.Equals:
case ComparisonOperator.StartsWith:
return result.GetValueOrDefault()==0&&result.HasValue;}
}catch(Exception ex){
ErrorLogger.LogError(ex,string.Format(ResourceStrings.Lookup(195711),value,comparisonOperator,Field.Name));}
return false;}
/// <summary>
/// The type is accepted only if it implements the interface whose name comes from the resource
/// lookup.
/// </summary>
public override bool SupportsDataType(Type type)=>type.GetInterface(ResourceStrings.Lookup(195750))!=null;
public override bool SupportsOperator(ComparisonOperator comparisonOperator)=>Utility.Helpers.ValueHelper.In(comparisonOperator,supportedOperators);
/// <summary>
/// The order of checks matters. A comparer supplied by the context wins, two nulls count as equal,
/// and a single null gives no result. Otherwise the cell value is converted to the filter value's
/// runtime type before comparing. Only InvalidCastException is handled here. Other conversion
/// failures, such as a FormatException for text that is not a number, reach the catch in IsMatch
/// and are logged there.
/// </summary>
private int?CompareValues(object value,object cellValue,ConditionEvaluationContext context){
if(context.Comparer!=null)
return new int?(context.Comparer.Compare(value,cellValue));
if(value==null&&cellValue==null)
return new int?(0);
if(cellValue!=null&&value!=null)
try{
var convertToCompare=Convert.ChangeType(cellValue,value.GetType());
if(value is IComparable comparable)
return new int?(comparable.CompareTo(convertToCompare));}catch(InvalidCastException){}
return null;}}}
