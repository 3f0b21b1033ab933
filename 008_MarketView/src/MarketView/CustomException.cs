using System;

namespace MarketView
{
    /// <summary>
    /// A user-facing error of an indicator property, with its message read from the string table.
    /// </summary>
    internal sealed class CustomException : Exception
    {
        public CustomException(string message)
            : base(message)
        {
        }

        public static string ErrorMessage(int id) => ResourceStrings.Lookup(id);

        /// <summary>
        /// The table's range message filled with the parameter name and its bounds.
        /// </summary>
        public static string RangeException(int id, string name, object min, object max) =>
            string.Format(ResourceStrings.Lookup(id), name, min, max);
    }
}
