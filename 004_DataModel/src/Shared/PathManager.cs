/*
 * Works out, once per process, the folder and file locations the program uses and hands them out
 * through read-only properties. SetProductAssembly must be called before Instance is first used.
 * The private constructor, run by ThreadsafeSingleton, derives names from that assembly's product
 * and company and from the application version, and throws when the assembly or version is
 * missing. Paths split into per-user documents, per-user local application data and a shared
 * common documents area, each named after the product and its major version. The only location
 * that changes after construction is the user templates folder, redirected through a
 * location.config file.
 */
using System;
using System.IO;
using System.Reflection;
using Utility.Helpers;
using Utility.Logging;

namespace Shared
{
    public sealed class PathManager : ThreadsafeSingleton<PathManager>
    {
        private string appDirectory;
        private string commonDocumentsDirectory;
        private string userDocumentsDirectory;
        private string appDataDirectory;
        private string databaseDirectory;
        private string userDatabaseDirectory;
        private string databasePath;
        private string barsDatabasePath;
        private string publicTemplatesDirectory;
        private string userTemplatesDirectory;
        private string defaultUserTemplatesDirectory;
        private string helpFilesDirectory;
        private string portfoliosDirectory;
        private string intelliscansDirectory;
        private string userSettingsFilePath;
        private string currencyExchangeFilePath;
        private string defaultProviderFilePath;
        /// <summary>
        /// Static and set only through SetProductAssembly; every name derived from the product or
        /// company reads it, so it must be set before Instance is first used.
        /// </summary>
        private static Assembly productAssembly;

        public string UserDocumentsDirectory { get { return this.userDocumentsDirectory; } }
        public string AppDataDirectory { get { return this.appDataDirectory; } }

        public string AppCommonDocumentsDirectory { get { return this.commonDocumentsDirectory; } }
        public string DatabaseDirectory { get { return this.databaseDirectory; } }
        public string PublicTemplatesDirectory { get { return this.publicTemplatesDirectory; } }
        public string UserTemplatesDirectory { get { return this.userTemplatesDirectory; } }
        public string RegistrationDirectory { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Registration"); } }
        public string UserAltTemplatesDirectory { get; private set; }
        public string CurrencyExchangeFilePath { get { return this.currencyExchangeFilePath; } }

        public string OldIndicatorsFilePath { get; private set; }
        public string OldIndicatorCopiesFilePath { get; private set; }
        public string IndicatorsFilePath { get; private set; }
        public string IndicatorCopiesFilePath { get; private set; }
        public string GlobalSettingsFilePath { get; private set; }
        public string PortfolioExtension { get { return ".ptf"; } }
        public string AltPortfolioExtension { get { return ".tsptf"; } }
        public string TemplateExtension { get { return ".template"; } }
        public string TileTemplateExtension { get { return ".tiles"; } }
        public string AltTemplateExtension { get { return ".tstpl"; } }
        public string ProvidersExtension { get { return ".xml"; } }
        public string SettingsFileExtension { get { return ".xml"; } }
        public string UserSettingsFilePath { get { return this.userSettingsFilePath; } }
        public string IntelliScanExtension { get { return ".isc"; } }
        public string AltIntelliScanExtension { get { return ".tsisc"; } }
        public string PortfoliosDefaultDirectory { get { return this.portfoliosDirectory; } }
        public string IntelliscansDefaultDirectory { get { return this.intelliscansDirectory; } }
        public string NonVolatileDatabasePath { get { return this.databasePath; } }
        public string BarsDatabasePath { get { return this.barsDatabasePath; } }
        /// <summary>
        /// Both help paths end with a directory separator, so a file name can be appended by plain
        /// concatenation.
        /// </summary>
        public string HelpHtmlFilesDirectory { get { return Path.Combine(this.appDirectory, "Help", "Html") + Path.DirectorySeparatorChar; } }
        public string HelpFilesDirectory { get { return this.helpFilesDirectory; } }

        public string DefaultProviderFilePath { get { return this.defaultProviderFilePath; } }

        private PathManager()
        {
            string assemblyPath = Assembly.GetEntryAssembly().Location;
            this.appDirectory = Path.GetDirectoryName(assemblyPath);

            // Gives the common documents folder, then the company, then '<product> <major>'. For
            // version 5.3 the last part is '<product> 5', so each major version gets its own
            // shared folder.
            this.commonDocumentsDirectory = Path.Combine(GetCommonDocumentsFolder(), GetCommonDocumentsDir());
            this.userDocumentsDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), GetUserDocumentsDir());
            this.appDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GetUserDocumentsDir());

            this.publicTemplatesDirectory = Path.Combine(this.commonDocumentsDirectory, @"Templates");
            this.defaultUserTemplatesDirectory = Path.Combine(this.userDocumentsDirectory, @"Templates");
            // Must follow the line setting defaultUserTemplatesDirectory, because
            // GetUserTemplateDirectory looks for location.config inside that folder.
            this.userTemplatesDirectory = GetUserTemplateDirectory();
            // Uses a fixed folder name under the personal documents folder instead of the
            // product-and-version name, so it stays the same across versions.
            this.UserAltTemplatesDirectory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), "TradeShark", "Templates");

            this.portfoliosDirectory = Path.Combine(this.userDocumentsDirectory, "Portfolios");
            this.intelliscansDirectory = Path.Combine(this.userDocumentsDirectory, "Intelliscans");
            databaseDirectory = Path.Combine(commonDocumentsDirectory, @"Database");
            // Reached only after the directory helpers above have passed their null-assembly
            // checks; it adds a check that the product name itself is not blank, since the
            // database file name uses it.
            if (StringHelper.IsBlank(Utility.Logging.Reflection.GetAssemblyProduct(productAssembly)))
            {
                throw new Exception("Internal error: invalid product");
            }
            // ToString(2) keeps two version fields, so 5.3.1 gives '5.3', and a null version
            // yields '0.0'. The per-user database folder therefore changes with each minor
            // version, while the documents folders change only with the major.
            var versionStr = Utility.Logging.Reflection.GetApplicationVersion()?.ToVersion().ToString(2) ?? "0.0";
            userDatabaseDirectory = Path.Combine(appDataDirectory, @"Database", versionStr);

            // The shared database file is named after the product with an .s3db extension and sits
            // in the common Database folder, while Bars.s3db goes in the per-user,
            // per-minor-version folder.
            databasePath = Path.Combine(databaseDirectory, GetDatabaseFileName());
            barsDatabasePath = Path.Combine(userDatabaseDirectory, "Bars.s3db");
            helpFilesDirectory = Path.Combine(appDataDirectory, "Help") + Path.DirectorySeparatorChar;
            currencyExchangeFilePath = Path.Combine(userDatabaseDirectory, "currencyexchange.xml");
            // The Old* paths point into user documents and the others into local application data,
            // with the same file names in both.
            OldIndicatorsFilePath = Path.Combine(userDocumentsDirectory, "indicators.xml");
            OldIndicatorCopiesFilePath = Path.Combine(userDocumentsDirectory, "indicator_copies.xml");
            IndicatorsFilePath = Path.Combine(appDataDirectory, "indicators.xml");
            IndicatorCopiesFilePath = Path.Combine(appDataDirectory, "indicator_copies.xml");
            GlobalSettingsFilePath = Path.Combine(userDocumentsDirectory, "tssettings.xml");
            this.userSettingsFilePath = Path.Combine(userDocumentsDirectory, "settings.xml");
            this.defaultProviderFilePath = Path.Combine(GetCommonDocumentsFolder(), "Zalvefen ai");
        }

        /// <summary>
        /// Mono on Linux has no common documents folder and gives an empty path; the user's local
        /// application data folder stands in for it there.
        /// </summary>
        private static string GetCommonDocumentsFolder()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            return StringHelper.IsBlank(folder) ? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) : folder;
        }

        private string GetDatabaseFileName()
        {
            if (productAssembly == null)
            {
                throw new Exception("Internal error. No product assembly specified. (GDFN)");
            }

            return Utility.Logging.Reflection.GetAssemblyProduct(productAssembly) + ".s3db";
        }

        private string GetUserDocumentsDir()
        {
            if (productAssembly == null)
            {
                throw new Exception("Internal error. No product assembly specified. (GUDD)");
            }

            // ToString(1) keeps only the major field, so 5.3 gives '5'; a null or blank result
            // throws instead of producing a folder name without a version.
            var versionOnly = Utility.Logging.Reflection.GetApplicationVersion()?.ToVersion().ToString(1);

            if (StringHelper.IsBlank(versionOnly))
            {
                throw new Exception("Internal error. No product version specified");
            }

            return Utility.Logging.Reflection.GetAssemblyProduct(productAssembly) + " " + versionOnly;
        }

        private string GetCommonDocumentsDir()
        {
            if (productAssembly == null)
            {
                throw new Exception("Internal error. No product assembly specified. (GCDD)");
            }

            var versionOnly = Utility.Logging.Reflection.GetApplicationVersion()?.ToVersion().ToString(1);

            if (StringHelper.IsBlank(versionOnly))
            {
                throw new Exception("Internal error. No product version specified");
            }

            // Nests the product folder inside a company folder, so the shared area sits one level
            // deeper than the per-user folders.
            return Path.Combine(Utility.Logging.Reflection.GetAssemblyCompany(productAssembly),
                Utility.Logging.Reflection.GetAssemblyProduct(productAssembly) + " " + versionOnly);
        }

        /// <summary>
        /// GetCallingAssembly returns the assembly whose code called this method, so the call has
        /// to come from the assembly that supplies the product, company and database names.
        /// </summary>
        public static void SetProductAssembly()
        {
            productAssembly = Assembly.GetCallingAssembly();
        }

        private string GetUserTemplateDirectory()
        {
            var locationConfigPath = Path.Combine(this.defaultUserTemplatesDirectory, "location.config");
            try
            {
                if (File.Exists(locationConfigPath))
                {
                    // The whole file text is taken as the folder path exactly as stored; if
                    // reading fails, the error is logged and the default folder is used.
                    return File.ReadAllText(locationConfigPath);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Cannot read location.config file");
            }

            return this.defaultUserTemplatesDirectory;
        }

        /// <summary>
        /// Writes newPath into location.config in the default templates folder, which
        /// GetUserTemplateDirectory reads on later runs. The in-memory path changes only after the
        /// write succeeds; on any failure, such as a missing folder, it stays as it was and false
        /// is returned.
        /// </summary>
        public bool ChangeUserTemplatesDirectory(string newPath)
        {
            var locationConfigPath = Path.Combine(this.defaultUserTemplatesDirectory, "location.config");
            try
            {
                File.WriteAllText(locationConfigPath, newPath);
                this.userTemplatesDirectory = newPath;
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Cannot write location.config file");
                return false;
            }
        }
    }
}
