using System;
using System.Collections.Generic;
using System.Text;

namespace Utility.Helpers
{
    public static class Functions
    {
        /// <summary>
        /// The UTF-16 bytes of the text, two per character.
        /// </summary>
        public static byte[] GetBytes(string text) => Encoding.Unicode.GetBytes(text);

        /// <summary>
        /// Whether values of the type are enum members (stored as their bit pattern).
        /// </summary>
        public static bool IsBitFlag(Type type) => type.IsEnum;

        /// <summary>
        /// The members of an enum as value to name.
        /// </summary>
        public static Dictionary<long, string> GetEnumAsDictionary<T>() where T : struct => GetEnumAsDictionary(typeof(T), true);

        /// <summary>
        /// The members of an enum type as value to name. With distinctValues, a value that several
        /// names share is listed once, under its first name; otherwise such a value throws.
        /// </summary>
        public static Dictionary<long, string> GetEnumAsDictionary(Type enumType, bool distinctValues)
        {
            var result = new Dictionary<long, string>();
            foreach (var name in Enum.GetNames(enumType))
            {
                var value = Convert.ToInt64(Enum.Parse(enumType, name));
                if (distinctValues && result.ContainsKey(value))
                    continue;
                result.Add(value, name);
            }
            return result;
        }

        /// <summary>
        /// The type itself, or for a nullable type the type it wraps.
        /// </summary>
        public static Type GetTypeWithoutChildName(Type type) => Nullable.GetUnderlyingType(type) ?? type;

        /// <summary>
        /// The member of TEnum whose Description is the text; false, with the default value, when
        /// none is.
        /// </summary>
        public static bool TryGetEnumFromDescription<TEnum>(string description, out TEnum value) where TEnum : struct
        {
            foreach (Enum item in Enum.GetValues(typeof(TEnum)))
            {
                if (item.Description() == description)
                {
                    value = (TEnum)(object)item;
                    return true;
                }
            }
            value = default(TEnum);
            return false;
        }
    }
}
