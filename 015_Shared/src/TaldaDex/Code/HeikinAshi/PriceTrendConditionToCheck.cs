namespace TaldaDex.Code.HeikinAshi
{
	public enum PriceTrendConditionToCheck
	{
		Up,

		Down
	}
}
