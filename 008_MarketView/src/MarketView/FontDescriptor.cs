namespace MarketView
{
    /// <summary>
    /// A grid's font as stored in its view: family, size, weight, style and colour, separated by
    /// commas; a missing part is empty.
    /// </summary>
    internal sealed class FontDescriptor
    {
        public string Family { get; private set; } = "";

        public string Size { get; private set; } = "";

        public string Weight { get; private set; } = "";

        public string Style { get; private set; } = "";

        public string Color { get; private set; } = "";

        public static string ConcatParts(string family, string size, string weight, string style, string color) =>
            string.Join(",", family ?? "", size ?? "", weight ?? "", style ?? "", color ?? "");

        /// <summary>
        /// Reads a descriptor; in a report the colour is left out, so the report's own colour
        /// applies.
        /// </summary>
        public static FontDescriptor Parse(string descriptor, bool inReport)
        {
            var parts = (descriptor ?? "").Split(',');
            string Part(int index) => index < parts.Length ? parts[index].Trim() : "";
            return new FontDescriptor
            {
                Family = Part(0),
                Size = Part(1),
                Weight = Part(2),
                Style = Part(3),
                Color = inReport ? "" : Part(4)
            };
        }
    }
}
