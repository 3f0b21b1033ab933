using System;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Collections.Generic;

namespace Utility.Helpers
{
    /// <summary>
    /// This class associates a Value with a Description
    /// </summary>
    public class ValueDescription
    {
        public object Value { get; set; }
        public object Description { get; set; }
    }

    [Obfuscation(Exclude = true)]
    public static class EnumUtils
    {
        /// <summary>
        /// Provides an IEnumerable list of the Values that the Enum specifies
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static IEnumerable<T> GetValues<T>()
        {
           return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Tries to parse string into enum of type TEnum.  If exact match fails a second attempt will be made
        /// ignoring case.
        /// </summary>
        /// <typeparam name="TEnum">Enum type.</typeparam>
        /// <param name="enumValue">The value.</param>
        /// <returns></returns>
        public static TEnum ParseEnum<TEnum>(this string enumValue)
           where TEnum : struct
        {
            return enumValue.ParseEnum(default(TEnum));
        }

        /// <summary>
        /// Tries to parse string into enum of type TEnum.  If exact match fails a second attempt will be made
        /// ignoring case.
        /// </summary>
        /// <typeparam name="TEnum">Enum type.</typeparam>
        /// <param name="enumValue">The value.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        public static TEnum ParseEnum<TEnum>(this string enumValue, TEnum defaultValue)
            where TEnum : struct
        {
            TEnum result;
            // Enum.TryParse also accepts numeric text, including values that are not defined
            // members, so "99" succeeds; null or unmatched text gives the default.
            if (Enum.TryParse(enumValue, out result))
                return result;
            else
                if (Enum.TryParse(enumValue, true, out result))
                    return result;

            return defaultValue;
        }

        /// <summary>
        /// Tries to parse string into enum of type TEnum.
        /// </summary>
        /// <typeparam name="TEnum">Enum type.</typeparam>
        /// <param name="enumValue">The value.</param>
        /// <returns></returns>
        public static TEnum? TryParseEnum<TEnum>(this string enumValue)
            where TEnum : struct
        {
            return enumValue.TryParseEnum<TEnum>(null);
        }

        /// <summary>
        /// Tries to parse string into enum of type TEnum.
        /// </summary>
        /// <typeparam name="TEnum">Enum type.</typeparam>
        /// <param name="enumValue">The value.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        public static TEnum? TryParseEnum<TEnum>(this string enumValue, TEnum? defaultValue)
            where TEnum : struct
        {
            TEnum result;
            // Case-sensitive only, unlike ParseEnum.
            if (Enum.TryParse(enumValue, out result))
                return result;

            return defaultValue;
        }

        /// <summary>
        /// Looks for a custom DescriptionAttribute and if found use it; otherwise returns the Enum value
        /// If a custom description is required decorate like:
        /// [Description("My Custom Description")]
        /// PropertyName
        /// </summary>
        /// <param name="eValue"></param>
        /// <returns></returns>
        public static string Description(this System.Enum eValue)
        {
            // A combined flags value or an undefined value has no matching field, so GetField
            // returns null and the next call throws.
            string description = eValue.ToString();

            //Get the MemberInfo of the given Enum's property
            var customDescriptionAttributes = (DescriptionAttribute[])eValue.GetType().GetField(description).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (customDescriptionAttributes.Any())
            {
                description = customDescriptionAttributes.First().Description;
            }

            return description;
        }

        /// <summary>
        /// The value of TEnum whose Description is the given text; default(TEnum) when none is.
        /// </summary>
        public static TEnum GetEnumFromDescription<TEnum>(this string description) where TEnum : struct
        {
            return Enum.GetValues(typeof(TEnum)).Cast<System.Enum>().Where(e => e.Description() == description).Cast<TEnum>().FirstOrDefault();
        }

        /// <summary>
        /// Builds a list of value / description pairs from enumeration TEnum
        /// </summary>
        /// <typeparam name="TEnum"></typeparam>
        /// <returns></returns>
        public static IEnumerable<ValueDescription> GetAllValuesAndDescriptions<TEnum>()
           where TEnum : struct, IConvertible, IComparable, IFormattable
        {
            // The generic constraints cannot express "is an enum", so this is checked at run time.
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException("TEnum must be an Enumeration type");
            }

            // Deferred query: values and descriptions are computed again on each enumeration.
            // Value holds the boxed enum, not its underlying number.
            return from System.Enum e in Enum.GetValues(typeof(TEnum))
                   select new ValueDescription { Value = e, Description = e.Description() };
        }
    }
}
