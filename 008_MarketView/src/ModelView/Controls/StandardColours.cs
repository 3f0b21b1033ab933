using System.Windows;

namespace ModelView.Controls
{
    /// <summary>
    /// System colours in the text form the chart's colour settings use.
    /// </summary>
    internal static class StandardColours
    {
        public static string Window => SystemColors.WindowColor.ToString();
    }
}
