using System.Text;

namespace Utility.Helpers
{
    public static class Functions
    {
        /// <summary>
        /// The UTF-16 bytes of the text, two per character.
        /// </summary>
        public static byte[] GetBytes(string text) => Encoding.Unicode.GetBytes(text);
    }
}
