/*
 * Tells right-hand chart regions: values 16 to 25 inclusive, such as S2.
 */
namespace Shared {
  public static class RegionExtension {
    public static bool IsRightRegion(this Region region) {
      return (int)region >= 16 && (int)region <= 25;
    }
  }
}
