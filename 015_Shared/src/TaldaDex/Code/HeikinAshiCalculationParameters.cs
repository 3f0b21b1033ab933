/*
 * Chooses which line pair CalculateMovingAverages uses; Defaults turns on the neural index.
 */
namespace TaldaDex.Code
{
	public class HeikinAshiCalculationParameters
	{
        public bool UseShortPMA { get; set; }

        public bool UseNeuralIndex { get; set; }

        public static HeikinAshiCalculationParameters Defaults { get; } = new HeikinAshiCalculationParameters() { UseNeuralIndex = true };
	}
}
