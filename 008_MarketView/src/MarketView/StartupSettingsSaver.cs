/*
 * Copies the current startup choices, toolbar, main-window and panel layout from the shared
 * application context into the user settings, then stores them.
 */
using BusinessServer;
using ModelView.Models;

namespace MarketView
{
  internal sealed class StartupSettingsSaver
  {
    internal static void SaveSettings()
    {
      ModelView.Properties.Settings settings = ModelView.Properties.Settings.Default;
      ApplicationContext context = ApplicationContext.Instance;
      // Each startup flag is true only when that document type is among the context's startup
      // items.
      settings.StartupIntelliScan = context.StartupItems.Contains(DocumentFileType.IntelliScan);
      settings.StartupPortfolio = context.StartupItems.Contains(DocumentFileType.Portfolio);
      settings.QuickAccessToolbarLocation = context.QuickAccessToolbarLocation;
      settings.QuickAccessToolbarTools = context.QuickAccessToolbarTools;
      settings.MainWindowState = context.MainWindowState;
      settings.MainWindowLocation = context.MainWindowLocation;
      settings.MainWindowSize = context.MainWindowSize;
      settings.MarketPanelIsPinned = context.MarketPanelIsPinned;
      // Panel visibilities are stored as their string form.
      settings.MarketPanelVisibility = context.MarketPanelVisibility.ToString();
      settings.IndicatorsPanelIsPinned = context.IndicatorsPanelIsPinned;
      settings.IndicatorsPanelVisibility = context.IndicatorsPanelVisibility.ToString();
      // Saving comes last, after every value is copied.
      SettingsExtensions.SaveWithRetry(settings);
    }
  }
}
