/*
 * Turns an integer bit mask into a string of contract-month labels joined by a looked-up
 * separator. Bit values 2, 4, 8 and so on up to 4096 map in order to UiStrings.ContractMonth_1
 * through ContractMonth_12. The value 1 and bits above 4096 are ignored. The converter is one-way
 * and is shared through the Default instance.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;
using MarketView;

namespace ModelView.Converters
{
	internal sealed class ContractMonthToStringConverter : IValueConverter
	{
		public ContractMonthToStringConverter()
		{
		}
		public static readonly ContractMonthToStringConverter Default = new ContractMonthToStringConverter();
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Null returns null. Any other value that is not a boxed int makes the cast below
			// throw InvalidCastException.
			if (value==null)
			{
				return null;
			}
			int monthMask = (int)value;
			// Example: a mask of 6 (2 plus 4) gives ContractMonth_1, then the separator, then
			// ContractMonth_2. A mask of 0 or 1 yields an empty string.
			if ((monthMask&2)!=0)
			{
				stringBuilder.Append(UiStrings.ContractMonth_1);
			}
			if ((monthMask&4)!=0)
			{
				// A separator is written only after more than one character has been built, so
				// none comes before the first label.
				if (stringBuilder.Length>1)
				{
					stringBuilder.Append(ResourceStrings.Lookup(94001));
				}
				stringBuilder.Append(UiStrings.ContractMonth_2);
			}
			if ((monthMask&8)!=0)
			{
				if (stringBuilder.Length>1)
				{
					stringBuilder.Append(ResourceStrings.Lookup(94001));
				}
				stringBuilder.Append(UiStrings.ContractMonth_3);
			}
			if ((monthMask&16)!=0)
			{
				if (stringBuilder.Length>1)
				{
					stringBuilder.Append(ResourceStrings.Lookup(94001));
				}
				stringBuilder.Append(UiStrings.ContractMonth_4);
			}
			if ((monthMask&32)!=0)
			{
				if (stringBuilder.Length>1)
				{
					stringBuilder.Append(ResourceStrings.Lookup(94001));
				}
				stringBuilder.Append(UiStrings.ContractMonth_5);
			}
			if ((monthMask&64)!=0)
			{
				if (stringBuilder.Length>1)
				{
					stringBuilder.Append(ResourceStrings.Lookup(94001));
				}
				stringBuilder.Append(UiStrings.ContractMonth_6);
			}
			if ((monthMask&128)!=0)
			{
				if (stringBuilder.Length>1)
				{
					// Both branches append the same separator, so the comma count tested here does
					// not change the output.
					if (stringBuilder.ToString().Split(new char[]
					{
						','
					}).Count<string>()==6)
					{
						stringBuilder.Append(ResourceStrings.Lookup(94001));
					}
					else
					{
						stringBuilder.Append(ResourceStrings.Lookup(94001));
					}
				}
				stringBuilder.Append(UiStrings.ContractMonth_7);
			}
			if ((monthMask&256)!=0)
			{
				if (stringBuilder.Length>1)
				{
					if (stringBuilder.ToString().Split(new char[]
					{
						','
					}).Count<string>()==6)
					{
						stringBuilder.Append(ResourceStrings.Lookup(94001));
					}
					else
					{
						stringBuilder.Append(ResourceStrings.Lookup(94001));
					}
				}
				stringBuilder.Append(UiStrings.ContractMonth_8);
			}
			if ((monthMask&512)!=0)
			{
				if (stringBuilder.Length>1)
				{
					if (stringBuilder.ToString().Split(new char[]
					{
						','
					}).Count<string>()==6)
					{
						stringBuilder.Append(ResourceStrings.Lookup(94001));
					}
					else
					{
						stringBuilder.Append(ResourceStrings.Lookup(94001));
					}
				}
				stringBuilder.Append(UiStrings.ContractMonth_9);
			}
			if ((monthMask&1024)!=0)
			{
				if (stringBuilder.Length>1)
				{
					if (stringBuilder.ToString().Split(new char[]
					{
						','
					}).Count<string>()==6)
					{
						stringBuilder.Append(ResourceStrings.Lookup(94001));
					}
					else
					{
						stringBuilder.Append(ResourceStrings.Lookup(94001));
					}
				}
				stringBuilder.Append(UiStrings.ContractMonth_10);
			}
			if ((monthMask&2048)!=0)
			{
				if (stringBuilder.Length>1)
				{
					if (stringBuilder.ToString().Split(new char[]
					{
						','
					}).Count<string>()==6)
					{
						stringBuilder.Append(ResourceStrings.Lookup(94001));
					}
					else
					{
						stringBuilder.Append(ResourceStrings.Lookup(94001));
					}
				}
				stringBuilder.Append(UiStrings.ContractMonth_11);
			}
			if ((monthMask&4096)!=0)
			{
				if (stringBuilder.Length>1)
				{
					if (stringBuilder.ToString().Split(new char[]
					{
						','
					}).Count<string>()==6)
					{
						stringBuilder.Append(ResourceStrings.Lookup(94001));
					}
					else
					{
						stringBuilder.Append(ResourceStrings.Lookup(94001));
					}
				}
				stringBuilder.Append(UiStrings.ContractMonth_12);
			}
			// When no bit from 2 to 4096 is set, this is an empty string, not null.
			return stringBuilder.ToString();
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
