/*
 * Extension helpers for strings, StringBuilder and loosely typed objects: case-insensitive ordinal
 * comparisons that treat null as empty, null/blank coalescing, truncation, joining fragments with
 * spaces or periods, and lenient conversion of text into typed values. Most comparers pass both
 * sides through EmptyIfNull, and the trimmed, Has and prefix/postfix variants also trim both sides
 * first. Parsing goes through TypeDescriptor converters. To<T> sends bool targets through
 * ToBoolean, which accepts "true"/"false" or numeric text. The StringBuilder helpers return the
 * same builder, so calls can be chained.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using Utility.Logging;

namespace Utility.Helpers
{
   public static class StringHelper
   {
      [DebuggerStepThrough]
      public static bool IsSame(this string strA, string strB)
      {
         // Null and empty both become "", so IsSame(null, "") is true, and "ABC" matches "abc".
         return String.Compare(strA.EmptyIfNull(), strB.EmptyIfNull(), StringComparison.OrdinalIgnoreCase) == 0;
      }

      [DebuggerStepThrough]
      public static bool IsSame(this string strA, params string[] args)
      {
         // Each argument is checked with the single-string overload, so a null argument matches a
         // null or empty strA.
         return args.IsAny(arg => strA.IsSame(arg));
      }

      public static bool IsSameTrimmed(this string strA, string strB)
      {
         // Trimming first makes " a " equal "A", and makes whitespace-only text equal null.
         return strA.EmptyIfNull().Trim().IsSame(strB.EmptyIfNull().Trim());
      }

      public static bool IsSameTrimmed(this string strA, params string[] strsB)
      {
         return strsB.IsAny(x => strA.IsSameTrimmed(x));
      }

      public static bool IsSameTruncated(this string strA, string strB, int maxLength)
      {
         // Both sides are cut to maxLength before comparing. With maxLength 3, "abcdef" and
         // "ABCxyz" are the same.
         return strA.Truncate(maxLength).IsSame(strB.Truncate(maxLength));
      }

      public static bool IsSamePath(this string strA, string strB)
      {
         // Path.GetFullPath rejects empty input, so empty or null paths are compared as plain
         // strings here. Both empty gives true; only one empty gives false.
         if (strA.IsEmpty() || strB.IsEmpty())
         {
            return strA.IsSame(strB);
         }
         // Trim any trailing back slashes off the end of the path.
         string pathA = Path.GetFullPath(strA.EmptyIfNull()).TrimEnd('\\');
         // Relative paths resolve against the current directory. Only trailing backslashes are
         // removed, so "C:\\dir\\" matches "c:\\DIR".
         string pathB = Path.GetFullPath(strB.EmptyIfNull()).TrimEnd('\\');
         return pathA.IsSame(pathB);
      }

      public static bool IsUncPath(this string path)
      {
         // Only text that parses as an absolute URI can qualify, for example a "\\\\server\\share"
         // path.
         return Uri.TryCreate(path, UriKind.Absolute, out var uri) && uri.IsUnc;
      }

      [DebuggerStepThrough]
      public static bool IsEmpty(this string str)
      {
         return String.IsNullOrEmpty(str);
      }

      [DebuggerStepThrough]
      public static bool IsBlank(this string str)
      {
         return String.IsNullOrWhiteSpace(str);
      }

      public static bool IsDefined(this string str) => !str.IsEmpty();

      public static string EmptyIfNull(this string str)
      {
         return str == null ? String.Empty : str;
      }

      public static string NullIfEmpty(this string str)
      {
         return str.IsEmpty() ? null : str;
      }

      public static string NullIfBlank(this string str)
      {
         return str.IsBlank() ? null : str;
      }

      public static string IfNull(this string str, string defaultValue)
      {
         return str == null ? defaultValue : str;
      }

      [DebuggerStepThrough]
      public static string FormatWith(this string str, params object[] args)
      {
         // Null arguments are rendered as "?" rather than as empty text.
         args = args.Select(arg => arg ?? "?").ToArray();
         return String.Format(str, args);
      }

      public static string IfBlank(this string str, string ifBlankValue)
      {
         return str.IsBlank() ? ifBlankValue : str;
      }

      public static string TruncateWithTrace(this string str, int maxLength)
      {
         // For a null str the null-conditional comparison is false, so null is returned without
         // logging.
         if (str?.Length > maxLength)
         {
            // Logged before the assignment below, so the trace shows the full original text.
            Log.Trace("Truncated long string '{0}' to {1} characters", str, maxLength);
            str = str.Substring(0, maxLength);
         }
         return str;
      }

      public static string Truncate(this string str, int maxLength)
      {
         if (str == null)
         {
            return str;
         }

         if (str.Length > maxLength)
         {
            return str.Substring(0, maxLength);
         }
         return str;
      }


      #region SentenceBreak

      public static string WordBreak(this string str)
      {
         // Blank input gives "" so no stray trailing space is added.
         if (str.IsBlank())
         {
            return string.Empty;
         }
         return str + " ";
      }
      /// <summary>
      /// Joins with a single space and drops a blank side. ("a", null) gives "a" and (" ", "b")
      /// gives "b".
      /// </summary>
      public static string WordBreak(this string str1, string str2)
      {
         if (str1.IsBlank())
         {
            return str2.EmptyIfNull();
         }
         if (str2.IsBlank())
         {
            return str1;
         }
         return str1 + " " + str2;
      }

      public static string WordBreak(this ITuple tuple)
      {
         // Elements whose text is null or blank are skipped, so ("a", null, "b") gives "a b".
         return Enumerable.Range(0, tuple.Length).Select(i => tuple[i]).Where(s => s?.ToString().HasValue() == true).Join(" ");
      }

      public static string BreakWords(this FormattableString str)
      {
         if (str == null) { return string.Empty; }

         // Each non-blank argument gets a trailing space and blank ones become "". With x = "x"
         // and y = null, $"{x}{y}" gives "x ".
         var args = str.GetArguments().Select(a => !a?.ToString().IsBlank() == true ? a + " " : string.Empty).ToArray();
         return String.Format(str.Format, args);
      }

      public static string SentenceBreak(this string str)
      {
         if (str.IsBlank())
         {
            return string.Empty;
         }
         // Appends a period and a space so the next sentence can follow directly.
         return str + ". ";
      }

      #endregion

      #region ParseAs

      [DebuggerStepThrough]
      public static bool HasValue(this string str)
      {
         return !str.IsBlank();
      }

      public static T ParseAs<T>(this string str, T defaultValue = default, CultureInfo culture = null)
      {
         // Only null short-circuits; "" still goes to the converter.
         if (str == null) { return defaultValue; }

         var converter = TypeDescriptor.GetConverter(typeof(T));
         // Any conversion failure, including text the converter cannot handle, is caught and
         // yields defaultValue.
         try
         {
            return culture == null
               ? (T)converter.ConvertFromString(str)
               : (T)converter.ConvertFromString(null, culture, str);
         }
         catch { return defaultValue; }
      }

      public static T ParseAs<T>(this object obj, T defaultValue = default, CultureInfo culture = null)
      {
         // DBNull is handled like null, so database values can be passed straight in.
         if (obj == DBNull.Value || obj == null) { return defaultValue; }

         return ParseAs(obj.ToString(), defaultValue, culture);
      }

      public static bool ToBoolean(this string val, bool defaultValue = false)
      {
         // "True"/"False" are matched case-insensitively before any numeric parsing.
         if (val.IsSame(bool.TrueString)) { return true; }
         if (val.IsSame(bool.FalseString)) { return false; }

         if (val.IsBlank()) { return defaultValue; }

         // Other text is parsed as an int, with 1 or 0 standing in for the default. "0" gives
         // false, "5" gives true, and "abc" falls back to defaultValue.
         return Convert.ToBoolean(val.ParseAs(defaultValue ? 1 : 0));
      }

      public static int ToInt(this string val, int defaultValue = 0, NumberStyles style = NumberStyles.Integer)
      {
         if (val == null) { return defaultValue; }

         // The null format provider means the current culture. NumberStyles.Integer allows
         // surrounding whitespace and a leading sign.
         if (int.TryParse(val, style, null, out var parsedInt)) { return parsedInt; }

         return defaultValue;
      }

      public static DateTime? ToDateTime(this string val)
      {
         // Convert.ToDateTime throws on text it cannot parse; only null input yields null.
         if (val != null) { return Convert.ToDateTime(val); }

         // Nullable Date
         return null;
      }

      public static byte ToByte(this string val, byte defaultValue = 0)
      {
         if (val == null) { return defaultValue; }

         if (byte.TryParse(val, out var parsedByte)) { return parsedByte; }

         return defaultValue;
      }

      public static Version ToVersion(this string val)
      {
         // Returns null for null or unparseable text instead of throwing.
         return Version.TryParse(val, out var version) ? version : null;
      }

      public static StringBuilder AppendFormatIf(this StringBuilder builder, bool condition, string text, params object[] parameters)
      {
         if (condition)
         {
            builder.AppendFormat(text, parameters);
         }
         return builder;
      }
      /// <summary>
      /// Lower-case hex of the MD5 hash of the text's UTF-8 bytes.
      /// </summary>
      public static string Md5Hash(this string text)
      {
         using (var md5 = System.Security.Cryptography.MD5.Create())
            return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")).Select(b => b.ToString("x2")));
      }
      /// <summary>
      /// The text with its "##" macro replaced by the number.
      /// </summary>
      public static string ReplaceMacros(this string text, int number) => text.Replace("##", number.ToString(CultureInfo.InvariantCulture));
      /// <summary>
      /// The text qualified with a parameter, as "text:parameter".
      /// </summary>
      public static string AddParameter(this string text, string parameter) => string.Concat(text, ":", parameter);
      public static string Prepend(this string text, string prefix)
      {
         // The prefix is added only to non-blank text; blank or null text comes back unchanged.
         return text.HasValue() ? prefix + text : text;
      }
      public static StringBuilder AddLine(this StringBuilder builder)
      {
         builder.AppendLine();
         return builder;
      }


      public static StringBuilder AddLineIf(this StringBuilder builder, bool condition)
      {
         if (condition)
         {
            builder.AppendLine();
         }
         return builder;
      }

      public static StringBuilder AppendDiffText<T>(this StringBuilder builder, string name, T val1, T val2)
         where T : IEquatable<T>
      {
         // When both values are null, nothing is appended.
         if (val1 == null && val2 == null) { return builder; }

         // A null val1 paired with a non-null val2 counts as a change. ("Count", 1, 2) appends
         // "Count:1 -> 2".
         if (val1 == null || !val1.Equals(val2))
         {
            builder.AppendLine($"{name}:{val1} -> {val2}");
         }

         return builder;
      }

      public static StringBuilder AddLine(this StringBuilder builder, string msg, params object[] args)
      {
         // Formatting goes through FormatWith, so null arguments print as "?".
         builder.AppendLine(msg.FormatWith(args));
         return builder;
      }

      // Called by T To<T>() function
      public static object ToType(this object obj, Type type)
      {
         //Return value, if type is object type.
         if (type == typeof(object)) return obj;

         // Get default conversion mechanism of given type.
         var tc = TypeDescriptor.GetConverter(type);

         // Convert obj into given type.
         return tc.ConvertFrom(obj.ToString());
      }

      public static T To<T>(this object objValue, T defaultValue = default)
      {
         //Resolve null values
         if (objValue == null || objValue == DBNull.Value) return defaultValue;

         //For StrToBool.
         if (typeof(T) == typeof(bool))
         {
            if (objValue is bool)
            {
               return (T)objValue;
            }

            // Non-bool values are parsed as text using the caller's default. The result re-enters
            // To<T> as a bool and is returned by the cast above.
            bool boolVal = ToBoolean(objValue.ToString(), (bool)(object)defaultValue);
            return To<T>(boolVal);
         }

         // No exception handling here, so converter failures propagate to the caller, unlike
         // ParseAs.
         return (T)ToType(objValue, typeof(T));
      }

      #endregion

      public static bool Has(this string text, string substring)
      {
         // Both sides are trimmed, so a blank or null substring matches any text because "" is
         // found at index 0.
         return text.EmptyIfNull().Trim().IndexOf(substring.EmptyIfNull().Trim(), StringComparison.OrdinalIgnoreCase) > -1;
      }

      public static bool HasPrefix(this string text, string prefix)
      {
         return text.EmptyIfNull().Trim().StartsWith(prefix.EmptyIfNull().Trim(), StringComparison.OrdinalIgnoreCase);
      }

      public static bool HasPostfix(this string text, string postfix)
      {
         return text.EmptyIfNull().Trim().EndsWith(postfix.EmptyIfNull().Trim(), StringComparison.OrdinalIgnoreCase);
      }

      public static IDictionary<string, string> ToDictionary(this string str, char valueDelim = '=', char pairDelim = ';')
      {
         // Empty pairs are dropped, so "a=1;;b=2" yields two pairs.
         var pairs = str.Split(pairDelim.AsArray(), StringSplitOptions.RemoveEmptyEntries);
         // Each pair is split only at its first delimiter, so "a=b=c" gives key "a" and value
         // "b=c". Empty pieces are removed, so "a" and "a=" both give a null value.
         var keyVals = pairs.Select(item => item.Split(valueDelim.AsArray(), 2, StringSplitOptions.RemoveEmptyEntries));
         // A repeated key makes Enumerable.ToDictionary throw ArgumentException.
         return keyVals.ToDictionary(e => e[0], e => e.Skip(1).FirstOrDefault());
      }
   }
}
