/*
 * Builds display content from plain text with inline markers. Each non-empty line becomes a
 * TextBlock, and the |b~…~b|, |i~…~i| and |t~…~t| markers become bold, italic and bold-italic
 * Runs. The lines are stacked in a StackPanel that XamlHelper.ContentFromXaml parses. Input that
 * is not a string gives null.
 */
using System;
using System.Linq;
using System.Windows.Data;
using Utility.Wpf.Helpers;
using System.Security;


namespace Utility.Wpf
{
	public class TextToContentConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			object result = null;
			var source = value as string;
			if (source != null)
			{
				var nspace = "xmlns =\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"";
				// Splitting on both \r and \n with empty entries removed drops blank lines.
				// Escaping runs before the markers are replaced, so quotes and angle brackets in
				// the text cannot end the Text attribute or open a tag, while the | and ~ marker
				// characters pass through unchanged. For example, a |b~x~b| becomes a followed by
				// a bold Run whose Text is x. Each opening marker needs its closing marker on the
				// same line for the string to be well-formed.
				var lines = source.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
					.Select(x => "<TextBlock " + nspace + ">" +
						(SecurityElement.Escape(x)
							.Replace("|b~", "<Run FontWeight=\"Bold\" Text=\"")
							.Replace("~b|", "\"/>")
							.Replace("|i~", "<Run FontStyle=\"Italic\"  Text=\"")
							.Replace("~i|", "\"/>")
							.Replace("|t~", "<Run FontWeight=\"Bold\" FontStyle=\"Italic\" Text=\"")
							.Replace("~t|", "\"/>"))
						+ "</TextBlock>");
				var join = string.Join("", lines);
				result = XamlHelper.ContentFromXaml("<StackPanel " + nspace + ">" + join + "</StackPanel>");
			}
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
    }
}
