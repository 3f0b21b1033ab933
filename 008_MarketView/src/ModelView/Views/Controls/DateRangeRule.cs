/*
 * A binding validation rule that rejects null input, text that does not parse as a date, and dates
 * outside Min..Max, with both bounds inclusive.
 */
using System;
using System.Windows.Controls;

namespace ModelView.Views.Controls
{
	public class DateRangeRule : ValidationRule
	{
		private DateTime max = DateTime.MaxValue;

		public DateRangeRule()
		{
		}

		public DateTime Min { get; set; }

		public DateTime Max {
			// DateTime.MaxValue means Max was never set; in that case Max is one year from now,
			// recomputed on every read.
			get => max == DateTime.MaxValue ? DateTime.Now.AddYears(1) : max;
			set => max = value;
		}

		public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
		{
			var dateTime = default(DateTime);
			if (value == null)
			{
				return new ValidationResult(false, "Date cannot be empty");
			}
			// The overload without a provider parses value.ToString() using the current culture.
			if (!DateTime.TryParse(value.ToString(), out dateTime))
			{
				return new ValidationResult(false, "Date field must be formatted xx/xx/xxxx");
			}
			// Min defaults to DateTime.MinValue, so when it is unset only the upper bound applies.
			if (dateTime < Min || dateTime > Max)
			{
				return new ValidationResult(false, $"Date field must be between {Min} and {Max}");
			}
			return new ValidationResult(true, null);
		}
	}
}
