// Call proxy overload for ViewCategoryType: ViewCategoryType.ToString passes
// itself, so the forward is Object.ToString, not the override.
namespace MarketView
{
    internal static partial class BuilderTextExtractor
    {
        internal static string Invoke(ModelView.Models.ViewCategoryType value) => value.GetType().ToString();
    }
}
