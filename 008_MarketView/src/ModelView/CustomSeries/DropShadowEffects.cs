using System.Windows.Media.Effects;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// Shared effects for pattern drawings: FADE marks forecast (not yet completed) patterns.
    /// </summary>
    internal static class DropShadowEffects
    {
        public static readonly Effect FADE = CreateFade();

        private static Effect CreateFade()
        {
            var effect = new DropShadowEffect { ShadowDepth = 0, BlurRadius = 6, Opacity = 0.3 };
            effect.Freeze();
            return effect;
        }
    }
}
