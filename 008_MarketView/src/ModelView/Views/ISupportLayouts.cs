/*
 * Error report kinds, layout scopes, and a contract for getting a layout string for a given kind
 * and applying a layout string.
 */
namespace ModelView.Views
{
    public enum ErrorReportType
    {
        CriticalError,
        NonCriticalError,
        Fatal,
        AppHang
    }

    public enum ViewLayoutKind
    {
        Application,
        Documents
    }

    public interface ISupportLayouts
    {
        string GetLayout(ViewLayoutKind layoutKind);

        void ApplyLayout(string layout);
    }
}
