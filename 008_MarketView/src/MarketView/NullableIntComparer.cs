/*
 * Orders two objects by the integers parsed from their text, so "12" against "5" gives 7. If
 * either one fails to parse, both count as equal.
 */
using System.Collections;
namespace MarketView{
internal sealed class NullableIntComparer:IComparer{
public int Compare(object x,object y){
int? first=int.TryParse(x!=null?(x.ToString()):null,out int firstValue)?firstValue:(int?)null;
int? second=int.TryParse(y!=null?(y.ToString()):null,out int secondValue)?secondValue:(int?)null;
return first.HasValue&&second.HasValue?first.GetValueOrDefault()-second.GetValueOrDefault():0;
}}}
