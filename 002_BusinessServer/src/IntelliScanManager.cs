using DataModel;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BusinessServer
{
    /// <summary>
    /// Singleton file manager for IntelliScan workspace documents. Reads and writes them as XML
    /// and, by default, keeps them in the IntelliScan home directory.
    /// </summary>
    public sealed class IntelliScanManager : FileManager<IntelliScanManager, IntelliScan>
    {
        #region Constructors ////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Construct (hide this construct so that it's only accessed from the threadsafe singleton class)
        /// </summary>
        private IntelliScanManager()
        {
            // setup the serializer
            serializationStrategy = new XmlSerializationStrategy<IntelliScan>();
            // set up serialization strategy...
            serializationStrategy.FileExtension = PathManager.Instance.IntelliScanExtension;
            // Besides the main extension, the alternate extension is also registered with the
            // serializer.
            serializationStrategy.AltFileExtension = PathManager.Instance.AltIntelliScanExtension;
            // set the base directory
            baseDirectory = PathManager.Instance.AppCommonDocumentsDirectory;
            // set the extension
            extension = PathManager.Instance.IntelliScanExtension;
            // get a reference to the default home directory path for this file type
            homeDirectory = PathManager.Instance.IntelliscansDefaultDirectory;
            // set the default data directory to the home directory
            directory = homeDirectory;
        }

        #endregion

        #region Public Properites

        /// <summary>
        /// Get the number of scans in the current itelliscan grid
        /// </summary>
        public int ScanCount
        {
            get
            {
                lock (syncRoot)
                {
                    // With no document open the count is zero rather than an exception.
                    if (current == null)
                        return 0;

                    return current.ScanCount;
                }
            }
        }

        /// <summary>
        /// Gets and sets the current IntelliScan workspace layout (saved for session restoration purposes).
        /// </summary>
        public String WorkspaceLayout
        {
            get
            {
                lock (syncRoot)
                {
                    // With no document open, an empty layout is returned instead of null.
                    if (current == null)
                        return String.Empty;

                    return current.WorkspaceLayout;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    // A layout set while no document is open is silently dropped.
                    if (current != null) current.WorkspaceLayout = value;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Add a scan of an IntelliScan document, returning the newly added scan
        /// </summary>
        /// <param name="symbols"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public IntelliScanGrid AddScan(List<Symbol> symbols, Template template)
        {
            lock (syncRoot)
            {
                if (current == null)
                    return null;

                // If the template yields no grid, the standard template supplies one, so a scan is
                // always produced while a document is open.
                IntelliScanGrid scan = template.NewIntelliScanGrid() ?? DataMgr.StandardTemplate.NewIntelliScanGrid();
                scan.SetSymbols(symbols);

                // The caller's lock on syncRoot is still held here, and DoAddScan relies on
                // current being non-null.
                DoAddScan(scan);

                return scan;
            }
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Add an scan to the current document
        /// </summary>
        /// <param name="scan"></param>
        private void DoAddScan(IntelliScanGrid scan)
        {
            // Caller must hold syncRoot and have checked current for null.
            current.AddScan(scan);
        }


        #endregion


    }
}
