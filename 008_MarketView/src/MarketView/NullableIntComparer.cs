using System.Collections;
namespace MarketView{
/// <summary>
/// Orders cells by the whole number read from their text; a cell with no number on either side
/// compares as equal to anything.
/// </summary>
internal sealed class NullableIntComparer:IComparer{
public int Compare(object x,object y){
int? first=ConfidenceTextFormatter.c039074ff54fe73a8233131b99bbc3438(x!=null?(BuilderTextExtractor.cf74c20d2d15aa6583d86c62ec355a958(x)):null);
int? second=ConfidenceTextFormatter.c039074ff54fe73a8233131b99bbc3438(y!=null?(BuilderTextExtractor.cf74c20d2d15aa6583d86c62ec355a958(y)):null);
return SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref first)&&SingletonHolder252.c70d591113923c0909dd60fc40278639d(ref second)?SlotBravoGate.c70d591113923c0909dd60fc40278639d(ref first)-SlotBravoGate.c70d591113923c0909dd60fc40278639d(ref second):0;
}}}
