/*
 * A value holding a short-position flag with a numerator and denominator pair. It is set once in
 * the constructor and read-only to other classes.
 */
namespace ModelView.Controls
{
    public class RiskManagementDefaults
    {
        public RiskManagementDefaults(bool isShortPosition, int numerator, int denominator)
        {
            this.IsShortPosition = isShortPosition;
            this.Numerator = numerator;
            this.Denominator = denominator;
        }

        public bool IsShortPosition { get; private set; }

        public int Numerator { get; private set; }

        public int Denominator { get; private set; }
    }
}
