/*
 * Declares an internal contract exposing a RegionPaletteMap root and a
 * ViewIndicator-to-RegionAxisManager lookup.
 */
namespace MarketView {

    internal interface IViewSource {
        RegionPaletteMap Root {
            get;
        }

        RegionAxisManager ResolveView(ModelView.Models.ViewIndicator indicator);
    }

}
