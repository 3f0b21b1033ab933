using System;

namespace Jalvavel.Agent
{
    /// <summary>
    /// The licensing agent of this product: one agent context and the product context it gives.
    /// </summary>
    static class SpAgent
    {
        static readonly Lazy<IProductContext> product = new Lazy<IProductContext>(() =>
            AgentContext.For(PermutationZALDARIX.Identifiers.ShortCode, typeof(SpAgent).Assembly).CreateZalvefen_10ProductContext());

        public static IProductContext Product => product.Value;
    }
}
