using Jalvavel.Agent.Configuration;

namespace Jalvavel.Agent
{
    internal static class SpAgentZalvefen_10Extensions
    {
        /// <summary>
        /// Name and version are fixed, so this always gives the ZalveFen version 10 context.
        /// </summary>
        public static IProductContext CreateZalvefen_10ProductContext(this IAgentContext that)
        {
            return that.ProductContextFor("ZalveFen", "10");
        }
    }
}
