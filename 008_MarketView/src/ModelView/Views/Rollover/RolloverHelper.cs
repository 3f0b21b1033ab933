using DataModel;

namespace ModelView.Views.Rollover
{
	/// <summary>
	/// The rollover rules of the market tree's nodes, kept by DataModel's RolloverSettings.
	/// </summary>
	internal static class RolloverHelper
	{
		public static RolloverSettings GetRollovers() => RolloverSettings.Read();

		public static IRolloverParam GetRolloverParam(RolloverSettings rollovers, byte nodeType, long id) => rollovers.Get(nodeType, id);

		/// <summary>
		/// A null rule removes the node's own rule, so it inherits its parent's.
		/// </summary>
		public static void Save(RolloverSettings rollovers, byte nodeType, long id, IRolloverParam rule) => rollovers.Set(nodeType, id, rule);

		public static void SaveRollovers(RolloverSettings rollovers) => RolloverSettings.Write(rollovers);
	}
}
