/*
 * Parses a XAML string into its root object through an XmlReader and XamlReader.Load. On a blank
 * string, or if parsing throws, it logs and returns null. It also builds a FontFamily from a font
 * source string.
 */
using System;
using System.IO;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using Utility.Logging;

namespace Utility.Wpf.Helpers
{
    public static class XamlHelper
    {
        public static object ContentFromXaml(this string xamlString)
        {
            if (string.IsNullOrWhiteSpace(xamlString))
            {
                Log.Diagnostics($"argument xamlString is blank");
                return null;
	        }
	        try
	        {
                // Both readers are disposed after Load returns the object tree.
                using (var stringReader = new StringReader(xamlString))
                using (var xmlReader = XmlReader.Create(stringReader))
                    return XamlReader.Load(xmlReader);
            }
	        catch (Exception e)
	        {
                Log.Error(e, $"Error pasring string {xamlString}");
                return null;
	        }

        }

        /// <summary>
        /// The font family at a font URI such as "pack://application:,,,/fonts/#Name".
        /// </summary>
        public static FontFamily CreateFontFamily(string source) => new FontFamily(source);


    }
}
