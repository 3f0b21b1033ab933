using DataModel;
using Shared;
using System;
using System.Linq;

namespace BusinessServer
{
    /// <summary>
    /// Singleton file manager for portfolio documents. Reads and writes them as XML and, by
    /// default, keeps them in the portfolios home directory.
    /// </summary>
    public sealed class PortfolioManager : FileManager<PortfolioManager, Portfolio>
    {
        #region Constructors ////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Construct (hide this construct so that it's only accessed from the threadsafe singleton class)
        /// </summary>
        private PortfolioManager()
        {
            // setup the serializer
            serializationStrategy = new XmlSerializationStrategy<Portfolio>();
            // set up serialization strategy...
            serializationStrategy.FileExtension = PathManager.Instance.PortfolioExtension;
            // The alternate portfolio extension is registered with the serializer alongside the
            // main one.
            serializationStrategy.AltFileExtension = PathManager.Instance.AltPortfolioExtension;
            // set the base directory
            baseDirectory = PathManager.Instance.AppCommonDocumentsDirectory;
            // set the extension
            extension = PathManager.Instance.PortfolioExtension;
            // get a reference to the default home directory path for this file type
            homeDirectory = PathManager.Instance.PortfoliosDefaultDirectory;
            // set the default data directory to the home directory
            directory = homeDirectory;
        }

        #endregion

        #region Public Properites

        /// <summary>
        /// Get the number of charts in the current portfolio
        /// </summary>
        public int ChartCount
        {
            get
            {
                lock (syncRoot)
                {
                    // Each count returns zero when no portfolio is open.
                    if (current == null)
                        return 0;

                    return current.ChartCount;
                }
            }
        }

        /// <summary>
        /// Get the number of historygrids in the current portfolio
        /// </summary>
        public int HistoryGridCount
        {
            get
            {
                lock (syncRoot)
                {
                    if (current == null)
                        return 0;

                    return current.HistoryGridCount;
                }
            }
        }

        /// <summary>
        /// Get the number of symbols in the current portfolio
        /// </summary>
        public int SymbolCount
        {
            get
            {
                lock (syncRoot)
                {
                    if (current == null)
                        return 0;

                    return current.SymbolCount;
                }
            }
        }

        /// <summary>
        /// Gets and sets the current portfolio workspace layout (saved for session restoration purposes).
        /// </summary>
        public String WorkspaceLayout
        {
            get
            {
                lock (syncRoot)
                {
                    // With no portfolio open, an empty layout is returned instead of null.
                    if (current == null)
                        return String.Empty;

                    return current.WorkspaceLayout;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    // A layout set while no portfolio is open is dropped.
                    if (current != null)
                        current.WorkspaceLayout = value;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Add a chart of a symbol on the workspace
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public Chart AddChart(Symbol symbol, Template template)
        {
            lock (syncRoot)
            {
                // With no portfolio open, nothing is created and null is returned.
                if (current == null)
                    return null;

                // use a standard chart template if one wasn't found for some reason...
                Chart chart = template.NewChart() ?? DataMgr.StandardTemplate.NewChart();

                // The symbol is assigned before the chart joins the portfolio, so it is never
                // added without one.
                chart.Symbol = symbol;

                DoAddChart(chart); // this adds the chart to the portfolio...

                return chart;
            }
        }

        /// <summary>
        /// Add an historygrid of a symbol to the portfolio
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public HistoryGrid AddHistoryGrid(Symbol symbol, Template template)
        {
            lock (syncRoot)
            {
                if (current == null)
                    return null;

                // Falls back to the standard template when the given template yields no grid.
                HistoryGrid grid = template.NewHistoryGrid() ?? DataMgr.StandardTemplate.NewHistoryGrid();

                grid.Symbol = symbol;

                DoAddGrid(grid);

                return grid;
            }
        }

        /// <summary>
        /// Add a symbol to the portfolio
        /// </summary>
        /// <param name="symbol"></param>
        public bool AddSymbol(Symbol symbol)
        {
            lock (syncRoot)
            {
                // false tells the caller that no portfolio was open to receive the symbol.
                if (current == null)
                    return false;

                current.AddSymbol(symbol);

                return true;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Add a chart to the current portfolio
        /// </summary>
        /// <param name="chart"></param>
        private void DoAddChart(Chart chart)
        {
            // Caller must hold syncRoot and have checked current for null.
            current.AddChart(chart);
        }

        /// <summary>
        /// Add a history grid to the current portfolio
        /// </summary>
        /// <param name="grid"></param>
        private void DoAddGrid(HistoryGrid grid)
        {
            current.AddHistoryGrid(grid);
        }

        #endregion

    }
}
