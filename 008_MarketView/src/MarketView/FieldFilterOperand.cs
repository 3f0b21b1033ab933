using System;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
namespace MarketView{
/// <summary>
/// Filter operand that compares a cell with the value of another column in the same row, shown in
/// the filter drop-down under the bracketed column name.
/// </summary>
internal sealed class FieldFilterOperand:SpecialFilterOperandBase{
private static readonly ComparisonOperator[]supportedOperators={ComparisonOperator.Equals,ComparisonOperator.NotEquals,ComparisonOperator.LessThan,ComparisonOperator.LessThanOrEqualTo,ComparisonOperator.GreaterThan,ComparisonOperator.GreaterThanOrEqualTo,ComparisonOperator.StartsWith};
private readonly string displayName;
private Field boundField;
private readonly object serializationName;
public FieldFilterOperand(Field field){
Field=field;
var qualifiedName=ViewFieldBuilder.GetQualifiedFieldName(field);
// The display name uses the qualified name with whitespace collapsed, while the serialization name
// is built from the field itself, so saved filters keep working when the caption changes.
displayName=SingletonHolder1002.c70d591113923c0909dd60fc40278639d(ViewFieldBuilder.PrefixMarker,ViewFieldBuilder.CollapseWhitespace(qualifiedName),ViewFieldBuilder.SuffixMarker);
serializationName=SingletonHolder1002.c70d591113923c0909dd60fc40278639d(ViewFieldBuilder.PrefixMarker,Holder129.cf74c20d2d15aa6583d86c62ec355a958(Field),ViewFieldBuilder.SuffixMarker);}
public override object Description=>this.displayName;
public override object DisplayContent=>this.displayName;
public override string Name=>this.displayName;
public override bool UsesAllValues=>false;
public Field Field{get=>this.boundField;private set=>this.boundField=value;}
public object SerializationName=>this.serializationName;
public override bool IsMatch(ComparisonOperator comparisonOperator,object value,ConditionEvaluationContext context){
try{
if(!(c35a6f6d760fb980aef327eb899bf9a96.cf74c20d2d15aa6583d86c62ec355a958(cb4445a032fef2dcdebb1b6f5709370ff.cf74c20d2d15aa6583d86c62ec355a958(context)) is Cell cell))
return false;
var fieldIndex=SingletonMarker050.cf74c20d2d15aa6583d86c62ec355a958(Holder091.cf74c20d2d15aa6583d86c62ec355a958(InstanceHolder086.cf74c20d2d15aa6583d86c62ec355a958(c587b4491f8f8f96593da20c204469b53.cf74c20d2d15aa6583d86c62ec355a958(cell))),Holder129.cf74c20d2d15aa6583d86c62ec355a958(Field));
// The referenced column is not in this row's layout, so the row cannot be compared and is
// excluded.
if(fieldIndex==-1)
return false;
var cellValue=c95bd53402d3cd4e34492996c5207c3c1.cf74c20d2d15aa6583d86c62ec355a958(SingletonHolder1236.cf74c20d2d15aa6583d86c62ec355a958(SlotAlphaOrbit.cf74c20d2d15aa6583d86c62ec355a958(c3162ff4e58c85d5ffc079955146b95d8.cf74c20d2d15aa6583d86c62ec355a958(cell)),fieldIndex));
// The result is the filter value compared with the other column's value, so LessThan matches when
// the filter value is below that column's value.
var result=CompareValues(value,cellValue,context);
// A null result means the values could not be compared; it falls through and the row is excluded.
if(SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref result))
switch(comparisonOperator){
case ComparisonOperator.LessThan:
return SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref result)<0&&SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref result);
case ComparisonOperator.LessThanOrEqualTo:
return SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref result)<=0&&SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref result);
case ComparisonOperator.GreaterThan:
return SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref result)>0&&SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref result);
case ComparisonOperator.GreaterThanOrEqualTo:
return SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref result)>=0&&SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref result);
case ComparisonOperator.NotEquals:
return!(SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref result)==0&&SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref result));
// StartsWith is treated as plain equality against the other column.
case ComparisonOperator.Equals:
case ComparisonOperator.StartsWith:
return SingletonHolder096.c70d591113923c0909dd60fc40278639d(ref result)==0&&SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref result);}
}catch(Exception ex){
ErrorLogger.c70d591113923c0909dd60fc40278639d(ex,SharedHolder1102.c70d591113923c0909dd60fc40278639d(ResourceStrings.Lookup(195711),value,comparisonOperator,c7bd4cf403b9d4ab504ccf8bf42f85612.cf74c20d2d15aa6583d86c62ec355a958(Field)));}
return false;}
public override bool SupportsDataType(Type type)=>SelfInstanceHolder045.c70d591113923c0909dd60fc40278639d(cec0a37f4e39bf27deb0e257914259cf8.cf74c20d2d15aa6583d86c62ec355a958(type,ResourceStrings.Lookup(195750)),null);
public override bool SupportsOperator(ComparisonOperator comparisonOperator)=>Utility.Helpers.ValueHelper.In(comparisonOperator,supportedOperators);
private int?CompareValues(object value,object cellValue,ConditionEvaluationContext context){
// A comparer supplied by the context takes priority over the built-in conversion.
if(SlotIndigoMantle.cf74c20d2d15aa6583d86c62ec355a958(context)!=null)
return new int?(InstanceHolder25.cf74c20d2d15aa6583d86c62ec355a958(SlotIndigoMantle.cf74c20d2d15aa6583d86c62ec355a958(context),value,cellValue));
// Two missing values count as equal; one missing value gives null, so no operator matches.
if(value==null&&cellValue==null)
return new int?(0);
if(cellValue!=null&&value!=null)
try{
// The cell value is converted to the filter value's type before comparing; a failed cast yields
// null rather than an exception.
var convertToCompare=cf46c6e7f43525fe76697ff404f36cf82.c70d591113923c0909dd60fc40278639d(cellValue,DragSourceGetter.cf74c20d2d15aa6583d86c62ec355a958(value));
if(value is IComparable comparable)
return new int?(SharedHolder08.cf74c20d2d15aa6583d86c62ec355a958(comparable,convertToCompare));}catch(InvalidCastException){}
return null;}}}
