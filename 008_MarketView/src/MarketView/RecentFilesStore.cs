/*
 * Reads and writes the user's recent-file lists for IntelliScan and Portfolio documents, kept as
 * string collections in the application settings. Reads and writes both drop duplicate paths
 * case-insensitively under the current culture. Saving replaces the stored collection for the
 * given type and then persists all settings through SaveWithRetry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BusinessServer;

namespace MarketView
{
	static class RecentFilesStore
	{
		internal static IEnumerable<String> GetRecentFiles(DocumentFileType fileType)
		{
			IEnumerable<string> mruList = null;

			// Any other file type, or a null collection, leaves mruList null, so the caller gets
			// null rather than an empty sequence.
			if (DocumentFileType.IntelliScan == fileType &&
			    ModelView.Properties.Settings.Default.RecentIntelliScanFiles != null)
			{
				mruList = ModelView.Properties.Settings.Default.RecentIntelliScanFiles.OfType<string>();
			}
			else if (DocumentFileType.Portfolio == fileType &&
			    ModelView.Properties.Settings.Default.RecentPortfolioFiles != null)
			{
				mruList = ModelView.Properties.Settings.Default.RecentPortfolioFiles.OfType<string>();
			}

			if (mruList == null)
			{
				return null;
			}

			var sc = StringComparer.Create(CultureInfo.CurrentCulture, true);
			// The query is deferred and runs when enumerated; for example "A.isc" then "a.isc"
			// yields only "A.isc", since the first occurrence is kept in its original order.
			mruList = mruList.OfType<String>().Distinct(sc);
			return mruList;
		}
	    	    
	    internal static void SaveRecentFiles(DocumentFileType fileType, IEnumerable<string> mruList)
		{
			var sc = StringComparer.Create(CultureInfo.CurrentCulture, true);
			// Deduplicates before storing, so the saved list holds one entry per path regardless
			// of case.
			mruList = mruList.OfType<String>().Distinct(sc);

			if (DocumentFileType.IntelliScan == fileType)
			{
				SaveToRecentIntelliScanFiles(mruList);
			}
			else if (DocumentFileType.Portfolio == fileType)
			{
				SaveToRecentPortfolioFiles(mruList);
			}

			// Settings are saved even when fileType matched neither branch and nothing was
			// changed.
			SettingsExtensions.SaveWithRetry(ModelView.Properties.Settings.Default);
		}

	    private static void SaveToRecentIntelliScanFiles(IEnumerable<string> mruList)
	    {
	        if (ModelView.Properties.Settings.Default.RecentIntelliScanFiles == null)
	        {
	            // A null collection is replaced by a new one; an existing one is cleared, so the
	            // stored list is replaced rather than appended to.
	            ModelView.Properties.Settings.Default.RecentIntelliScanFiles = new System.Collections.Specialized.StringCollection();
	        }
	        else
	        {
	            ModelView.Properties.Settings.Default.RecentIntelliScanFiles.Clear();
            }
	        
            // AddRange takes an array, so the deduplicated sequence is materialized here.
            ModelView.Properties.Settings.Default.RecentIntelliScanFiles.AddRange(mruList.ToArray());
        }

        private static void SaveToRecentPortfolioFiles(IEnumerable<string> mruList)
	    {
	        if (ModelView.Properties.Settings.Default.RecentPortfolioFiles == null)
	        {
	            ModelView.Properties.Settings.Default.RecentPortfolioFiles = new System.Collections.Specialized.StringCollection(); 
	        }
	        else
	        {
	            ModelView.Properties.Settings.Default.RecentPortfolioFiles.Clear();
	        }
	        
            ModelView.Properties.Settings.Default.RecentPortfolioFiles.AddRange(mruList.ToArray());
	    }
    }
}
