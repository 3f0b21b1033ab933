/*
 * Holds compile-time constant strings naming the vendor, product and major version, plus a short
 * code kept in a nested namespace.
 */
namespace Jalvavel.Agent
{
  static class SpProduct
  {
    public const string Vendor  = "Northwind Charting Inc.";
    public const string Name    = "ZalveFen";
    public const string Version = "10";
  }

  namespace PermutationZALDARIX
  {
    static class Identifiers
    {
      public const string ShortCode = "zaldarix";
    }
  }
}  //End of namespace Sp.Agent
