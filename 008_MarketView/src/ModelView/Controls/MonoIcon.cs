namespace ModelView.Controls
{
    /// <summary>
    /// Glyphs of the bundled solid icon font (FontAwesome code points), used as button content and
    /// as keys of icon resources.
    /// </summary>
    internal static class MonoIcon
    {
        public const string Remove = "\uf00d";
        public const string Options = "\uf013";
        public const string ArrowCircleUp = "\uf0aa";
        public const string ArrowCircleDown = "\uf0ab";
        public const string Apply = "\uf00c";
        public const string Cancel = "\uf05e";
    }
}
