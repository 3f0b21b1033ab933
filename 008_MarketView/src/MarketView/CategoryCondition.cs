/*
 * Tests a text value against one category name. The value is split on commas, and the condition
 * matches when any piece exactly equals the stored name, with no trimming and case counted. For
 * example, "Bonds,Equity" matches "Equity" but "Bonds, Equity" does not.
 */
using System;
using Infragistics.Windows.Controls;
using Utility.Helpers;
namespace MarketView{
internal sealed class CategoryCondition:ICondition,ICloneable{
private readonly string categoryName;
/// <summary>
/// The argument is cast with as, so a non-string category name is stored as null.
/// </summary>
public CategoryCondition(object categoryName)=>this.categoryName=categoryName as string;
public string CategoryName=>this.categoryName;
public object Clone()=>new CategoryCondition(CategoryName);
public bool IsMatch(object value,ConditionEvaluationContext context){
var text=value as string;
// A non-string value gives a null parts array, which is handed to IsAny as is.
string[]parts;if(!(value is string)){
parts=null;
}else parts=text.Split(new char[]{','});
return parts.IsAny(MatchesCategory);}
internal static CategoryCondition Create(object categoryName){
return new CategoryCondition(categoryName);}
public override string ToString()=>CategoryName;
private bool MatchesCategory(string part)=>part==CategoryName;
}}
