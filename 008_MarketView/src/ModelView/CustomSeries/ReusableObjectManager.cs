namespace ModelView.CustomSeries
{
    /// <summary>
    /// Hands out the shapes a series draws. Nothing hands a shape back, so each lease is a new
    /// object, which the caller sizes itself.
    /// </summary>
    internal static class ReusableObjectManager
    {
        public static T LeaseObject<T>() where T : new() => new T();
    }
}
