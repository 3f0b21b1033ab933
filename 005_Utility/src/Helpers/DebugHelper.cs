using System;
using System.Diagnostics;
using System.Reflection;

namespace Utility.Helpers
{
    public static class DebugHelper
    {
        /// <summary>
        /// True in builds with DEBUG defined.
        /// </summary>
        public static bool IsDebug =>
#if DEBUG
            true;
#else
            false;
#endif

        #region VerifyPropertyExists

        /// <summary>
        /// The calls, including their arguments, are removed from builds without DEBUG, so release
        /// builds do no checking.
        /// </summary>
        [Conditional("DEBUG")]
        public static void VerifyPropertyExists(object source, string propertyName)
        {
            // Null or empty names are accepted without any check.
            if (propertyName.IsEmpty()) return;
            Type type = source.GetType();
            
            // Non-public properties count as present too; a null source throws
            // NullReferenceException.
            if (type.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null)
            {
                throw new Exception("{0} is not a property of {1}".FormatWith(propertyName, type.FullName));
            }
        }

        #endregion
    }
}
