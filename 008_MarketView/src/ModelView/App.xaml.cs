using System.Windows;

namespace ModelView
{
  public partial class App : Application
  {
    /// <summary>
    /// Creates the desktop application that hosts the windows.
    /// </summary>
    public App()
    {
    }

    /// <summary>
    /// The client's account with the data service: the user name of the global settings.
    /// </summary>
    internal static string ClientID => BusinessServer.DataMgr.GlobalSettings.UserName;

    /// <summary>
    /// A debug build of the program, which marks its dialogs' titles.
    /// </summary>
#if DEBUG
    internal static bool IsDEVELOPER_VERSION => true;
#else
    internal static bool IsDEVELOPER_VERSION => false;
#endif

    /// <summary>
    /// A dictionary loads its Source once, when its initialisation ends: the theme sets the
    /// Source between these two calls.
    /// </summary>
    internal static void EnableFrameworkSource(ResourceDictionary dictionary) => dictionary.BeginInit();

    internal static void DisableFrameworkSource(ResourceDictionary dictionary) => dictionary.EndInit();

    /// <summary>
    /// True once the registration period has ended more than the given number of days ago (none
    /// given counts as no days).
    /// </summary>
    internal static bool IsPostRegistrationPeriod(string reminderDays)
    {
      int.TryParse(reminderDays, out var days);
      return System.DateTime.Today > Slps.LicenseOperations.RegistrationPeriodExpirationDate.Date.AddDays(days);
    }

    /// <summary>
    /// The day the views show, DayOffset days before today; null shows the latest data.
    /// </summary>
    internal static System.DateTime? SelectedDate { get; private set; }

    internal static int DayOffset { get; private set; }

    /// <summary>
    /// Selects the day the given number of days before today.
    /// </summary>
    internal static int SelectedDayOffset
    {
      get => DayOffset;
      set
      {
        DayOffset = value;
        SelectedDate = System.DateTime.Today.AddDays(-value);
      }
    }
  }
}
