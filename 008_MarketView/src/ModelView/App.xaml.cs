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
  }
}
