/*
 * Extension helpers that read typed values from LINQ to XML elements and attributes, move an
 * XmlReader to named elements, write typed values with XmlWriter and deserialize XML text with
 * XmlSerializer. Readers return the caller's default when the element or attribute is missing, and
 * most element readers also treat a self-closing element as missing, through NullIfEmpty.
 * Malformed text throws where an XElement or XAttribute cast converts it; elsewhere it is handled
 * by StringHelper or by TryParse. Writers format values with the invariant culture, so 1.5 is
 * written as "1.5" whatever the thread's culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Utility.Helpers
{
    #region Using

    #endregion

    public static class XmlHelper
    {
        public static string GetStringValue(this XElement element, string name)
        {
            // The explicit string conversion yields null when the child is missing, and the
            // element's full text when it is present.
            return (string)element.Element(name);
        }

        public static int GetIntValue(this XElement element, string name, int defaultValue = 0)
        {
            // A missing or self-closing child gives defaultValue. Other text is converted by the
            // XElement cast, which throws FormatException when the text is not an integer.
            return ((int?)element.Element(name).NullIfEmpty()).GetValueOrDefault(defaultValue);
        }

        public static XElement NullIfEmpty(this XElement element)
        {
            // IsEmpty is true only for an element that has no content, such as <a/>.
            return element == null || element.IsEmpty ? null : element;
        }

        public static void ForEachItem(this XElement element, string collectionName, string itemName, Action<XElement> loadAction)
        {
            element.Element(collectionName)
                .IfAssigned(collectionElement =>
                    {
                        // Items are visited in document order. Self-closing items are skipped, so
                        // <Item/> never reaches loadAction.
                        foreach (var xElement in collectionElement.Elements(itemName).Where(el=>!el.IsEmpty))
                        {
                            loadAction(xElement);
                        }
                    });
        }
       
        public static int? GetIntValue(this XElement element, string name, int? defaultValue)
        {
            // Unlike the overload above, null is a valid default here. Text that is present is
            // still converted by the cast and throws when it is not an integer.
            return (int?)element.Element(name).NullIfEmpty() ?? defaultValue;
        }

        public static int GetIntAttributeValue(this XElement element, string name, int defaultValue = 0)
        {
            if (element == null)
                return defaultValue;

            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
                return defaultValue;

            // Parsing of the text is left to StringHelper.ToInt, with the same default and the
            // integer number style.
            return StringHelper.ToInt(attribute.Value, defaultValue, NumberStyles.Integer);
        }

        public static string GetStringAttributeValue(this XElement element, string name)
        {
            if (element == null)
                return null;

            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
                return null;

            return attribute.Value;
        }

        public static int? GetIntAttributeValue(this XElement element, string name, int? defaultValue)
        {
            if (element == null)
                return defaultValue;

            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
                return defaultValue;

            // The XAttribute cast converts the text and throws FormatException on text that is not
            // an integer.
            int? value = (int?)attribute;
            if (!value.HasValue)
                return defaultValue;

            return value;
        }

        public static byte GetByteAttributeValue(this XElement element, string name, byte defaultValue = 0)
        {
            if (element == null)
                return defaultValue;

            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
                return defaultValue;

            return StringHelper.ToByte(attribute.Value, defaultValue);
        }

        public static byte? GetByteAttributeValue(this XElement element, string name, byte? defaultValue)
        {
            if (element == null)
                return defaultValue;

            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
                return defaultValue;

            // The text is read as an int and then narrowed to byte, so in an unchecked context an
            // attribute of 300 becomes 44.
            byte? value = (byte?)(int?)attribute;
            if (!value.HasValue)
                return defaultValue;

            return value;
        }

        public static DateTime? GetDateTimeAttributeValue(this XElement element, string name, DateTime? defaultValue = null)
        {
            if (element == null)
                return defaultValue;

            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
                return defaultValue;

            // Parsed by DateTime.Parse under the current culture; text it cannot read throws
            // FormatException rather than giving defaultValue.
            return DateTime.Parse(attribute.Value);
        }

        public static bool GetBoolAttributeValue(this XElement element, string name, bool defaultValue = false)
        {
            if (element == null)
                return defaultValue;

            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
                return defaultValue;

            return StringHelper.ToBoolean(attribute.Value, defaultValue);
        }

        public static long GetLongValue(this XElement element, string name, long defaultValue = 0)
        {
            // Same rules as GetIntValue, with the text converted to long.
            return ((long?)element.Element(name).NullIfEmpty()).GetValueOrDefault(defaultValue);
        }

        public static float GetFloatValue(this XElement element, string name, float defaultValue = 0)
        {
            // The float cast uses invariant rules, so "1.5" reads as 1.5 and "1,5" throws.
            return ((float?)element.Element(name).NullIfEmpty()).GetValueOrDefault(defaultValue);
        }

        public static double GetDoubleValue(this XElement element, string name, double defaultValue = 0)
        {
            return ((double?)element.Element(name).NullIfEmpty()).GetValueOrDefault(defaultValue);
        }

        public static double? GetDoubleValue(this XElement element, string name, double? defaultValue)
        {
            return (double?)element.Element(name).NullIfEmpty() ?? defaultValue;
        }

        public static decimal GetDecimalValue(this XElement element, string name, decimal defaultValue = 0)
        {
            var resultText = element.Element(name).NullIfEmpty()?.Value ?? "";
            decimal result;
            // A leading sign and a decimal point are accepted, but exponents and thousands
            // separators are rejected: "1,000" gives the default, while "-12.50" gives -12.50.
            if (decimal.TryParse(resultText, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out result))
                return result;

            return defaultValue;
        }

        public static decimal? GetDecimalValue(this XElement element, string name, decimal? defaultValue)
        {
            // Same parsing rules as the non-nullable overload. A missing, empty or unparseable
            // child gives defaultValue, which may be null.
            var resultText = element.Element(name).NullIfEmpty()?.Value ?? "";
            decimal result;
            if (decimal.TryParse(resultText, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out result))
                return result;

            return defaultValue;
        }

        public static bool GetBoolValue(this XElement element, string name, bool defaultValue = false)
        {
            // A missing child gives null text, which is passed to ToBoolean along with
            // defaultValue.
            return element.GetStringValue(name).ToBoolean(defaultValue);
        }

        public static T GetEnumValue<T>(this XElement element, string name) where T : struct
        {
            // ParseEnum tries an exact match, then a case-insensitive one, and otherwise falls
            // back to default(T). A missing child also gives default(T).
            return element.GetStringValue(name).ParseEnum<T>();
        }

        public static T GetEnumAttributeValue<T>(this XElement element, string name, T defaultValue) where T : struct
        {
            if (element == null)
                return defaultValue;

            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
                return defaultValue;

            // defaultValue applies only when the element or attribute is missing; text that
            // matches no member gives default(T) instead.
            return attribute.Value.ParseEnum<T>();
        }

        public static T GetValueAs<T>(this XElement element, string name)
        {
            var el = element.Element(name);
            if (el == null)
                return default(T);

            // Only a missing child gives default(T) here; converting text that is present,
            // including empty text, is left to To<T>.
            return el.Value.To<T>(default(T));
        }

        public static bool? GetValueAsNullableBool(this XElement element, string name)
        {
            var stringValue = XmlHelper.GetValueAs<string>(element, name);
            // Blank or missing text gives null, so callers can tell an absent value from false.
            // Other text goes to ToBoolean with false as its fallback.
            if (stringValue.IsBlank())
                return null;
            else
                return stringValue.ToBoolean(false);
        }

        #region Xml Reader Extensions

        public static void EnsureElementName(this XmlReader reader, string name)
        {
            // Throws when neither the current node nor any later sibling has this name.
            if ( ! reader.FindSiblingElement(name))
                throw new Exception("XML node {0} was not found.".FormatWith(name));
        }

        public static bool FindSiblingElement(this XmlReader reader, string name)
        {
            // IsStartElement first skips whitespace, comments and processing instructions, so the
            // reader may move even when this returns true.
            if (reader.IsStartElement(name))
                return true;

            // Skip to node that elementName describes
            return reader.ReadToNextSibling(name);
        }

        public static bool FindDescendantElement(this XmlReader reader, string name)
        {
            if (reader.IsStartElement(name))
                return true;

            // Skip to node that elementName describes
            return reader.ReadToDescendant(name) && !reader.IsEmptyElement;
        }

        #endregion

        #region Xml Writer Extensions

        public static void WriteCDataElement(this XmlWriter writer, string name, string text)
        {
            // Blank text writes nothing at all, not even an empty element.
            if (text.IsBlank())
                return;

            writer.WriteStartElement(name);
            writer.WriteCData(text);
            writer.WriteEndElement();
        }

        public static void WriteRawElement(this XmlWriter writer, string name, string data)
        {
            writer.WriteStartElement(name);
            // data is written without escaping, so it must already be well-formed XML text.
            writer.WriteRaw(data);
            writer.WriteEndElement();
        }

        public static void WriteElementDouble(this XmlWriter writer, string name, double data)
        {
            writer.WriteElementString(name, data.ToString(CultureInfo.InvariantCulture));
        }

        public static void WriteElementDouble(this XmlWriter writer, string name, double? data)
        {
            // A null value writes an empty element rather than leaving the element out.
            writer.WriteElementString(name, data == null ? null : data.Value.ToString(CultureInfo.InvariantCulture));
        }

        public static void WriteElementDecimal(this XmlWriter writer, string name, decimal data)
        {
            writer.WriteElementString(name, data.ToString(CultureInfo.InvariantCulture));
        }

        public static void WriteElementDecimal(this XmlWriter writer, string name, decimal? data)
        {
            writer.WriteElementString(name, data == null ? null : data.Value.ToString(CultureInfo.InvariantCulture));
        }

        public static void WriteElementFloat(this XmlWriter writer, string name, float data)
        {
            writer.WriteElementString(name, data.ToString(CultureInfo.InvariantCulture));
        }

        public static void WriteElementFloat(this XmlWriter writer, string name, float? data)
        {
            // The nullable overload widens the float to double before formatting it.
            writer.WriteElementString(name, data == null ? null : ((double)data.Value).ToString(CultureInfo.InvariantCulture));
        }

        public static void WriteElementLong(this XmlWriter writer, string name, long data)
        {
            writer.WriteElementString(name, data.ToString(CultureInfo.InvariantCulture));
        }

        public static void WriteElementInt(this XmlWriter writer, string name, int data)
        {
            writer.WriteElementString(name, data.ToString(CultureInfo.InvariantCulture));
        }

        public static void WriteElementBool(this XmlWriter writer, string name, bool data)
        {
            // Written as "True" or "False".
            writer.WriteElementString(name, data.ToString(CultureInfo.InvariantCulture));
        }

        public static void WriteElementGuid(this XmlWriter writer, string name, Guid data)
        {
            // A null format gives the default hyphenated form: 32 hex digits in groups of
            // 8-4-4-4-12.
            writer.WriteElementString(name, data.ToString(null, CultureInfo.InvariantCulture));
        }

        public static void WriteElementGuid(this XmlWriter writer, string name, Guid? data)
        {
            writer.WriteElementString(name, data == null ? null : data.Value.ToString(null, CultureInfo.InvariantCulture));
        }

        public static void WriteElementTimeSpan(this XmlWriter writer, string name, TimeSpan data)
        {
            // A null format gives the constant form; for example, one day and two hours is written
            // as "1.02:00:00".
            writer.WriteElementString(name, data.ToString(null, CultureInfo.InvariantCulture));
        }

        #endregion

        public static T Deserialize<T>(this string s) where T : class
        {
            // Text containing a DOCTYPE throws instead of being processed, and with no resolver
            // set no external resources are fetched. A root element that does not match T makes
            // XmlSerializer throw InvalidOperationException.
            using (var reader = new StringReader(s))
            using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                return new XmlSerializer(typeof(T)).Deserialize(xmlReader) as T;
        }

    }
}
