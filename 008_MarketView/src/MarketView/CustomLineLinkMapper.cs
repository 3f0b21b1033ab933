/*
 * Maps between custom line link types and link groups: each group owns a bar field and a set of
 * link types, and a link type code packs a from-field in its upper 16 bits and a to-field in its
 * lower 16 bits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ModelView.Models;
using Shared;

namespace MarketView { internal static class CustomLineLinkMapper { private static System.Collections.Generic.Dictionary<ModelView.Models.CustomLineLinkGroup, Shared.BarField> groupBarFields; private static Shared.CustomLineLinkType[] linkTypeSet1; private static Shared.CustomLineLinkType[] linkTypeSet2; private static Shared.CustomLineLinkType[] linkTypeSet3; private static Shared.CustomLineLinkType[] linkTypeSet4; private static Shared.CustomLineLinkType[] linkTypeSet5; private static Shared.CustomLineLinkType[] linkTypeSet6; private static Shared.CustomLineLinkType[] linkTypeSet7; private static Shared.CustomLineLinkType[] linkTypeSet8; private static System.Collections.Generic.Dictionary<ModelView.Models.CustomLineLinkGroup, Shared.CustomLineLinkType[]> groupLinkTypes; private static Shared.CustomLineLinkType[][] allLinkTypeSets;
	/// <summary>
	/// Throws KeyNotFoundException when the group has no entry in groupLinkTypes.
	/// </summary>
	internal static bool IsLinkTypeInGroup(ModelView.Models.CustomLineLinkGroup group, Shared.CustomLineLinkType linkType){return System.Linq.Enumerable.Contains<Shared.CustomLineLinkType>(groupLinkTypes[group], linkType);}
	internal static ModelView.Models.CustomLineLinkGroup GetGroupForLinkType(Shared.CustomLineLinkType linkType) {
// SingleOrDefault throws if the type sits in more than one set; the group is then found by
// reference equality with the matched array, and default is returned when nothing matches.
var
matchedLinkTypes = allLinkTypeSets.Where(linkTypes => linkTypes.Contains(linkType)).SingleOrDefault(); 
return groupLinkTypes.Keys.SingleOrDefault(group => groupLinkTypes[group] == matchedLinkTypes); }
	internal static ModelView.Models.CustomLineLinkGroup GetGroupForLinkTypeCode(Shared.CustomLineLinkType linkType) {
// Swaps the two 16-bit halves before the lookup: for code 0x00010002, highField is 1 and the low
// half 2 moves up, giving 0x00020001.
var
highField = (Shared.BarField)((int)linkType >> 16); 
return GetGroupForLinkType((Shared.CustomLineLinkType)((int)linkType << 16 >> 16 << 16 | (int)highField)); }
	/// <summary>
	/// Packs fromGroup's field above toGroup's field, so fields 3 and 5 give 0x00030005; both
	/// groups must have an entry in groupBarFields.
	/// </summary>
	internal static Shared.CustomLineLinkType EncodeLinkType(ModelView.Models.CustomLineLinkGroup fromGroup, ModelView.Models.CustomLineLinkGroup toGroup) {
var
fromField = groupBarFields[fromGroup];
var
toField = groupBarFields[toGroup]; 
return (Shared.CustomLineLinkType)((int)fromField << 16 | (int)toField); 
} } }
