/*
 * Moves state left under locations derived from a given company name into the running
 * application's own locations, then deletes the old locations. The constructor derives two old
 * roots from that name, and Cleanup runs four steps in order: a registry value, per-user settings
 * folders, data files beside the entry assembly, and files beside the application base directory.
 * Each step logs its source and target through Trace and returns early when the source is absent.
 * Each step also catches and logs its own exceptions, so a failure in one step does not stop the
 * later ones.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using MarketView;
using Utility;
using Utility.Logging;

namespace ModelView
{
    public class CompanyNameCleaner
    {
        /// <summary>
        /// Upper bound applied by GetAppName when it truncates the sanitized name.
        /// </summary>
        private const int MaxNameLength = 25;
        /// <summary>
        /// Old settings root under LocalApplicationData, named by the sanitized form of the company
        /// name.
        /// </summary>
        private readonly string mSettingsAppRoot;
        /// <summary>
        /// Old data root under CommonDocuments, named by the company name exactly as given, without
        /// sanitizing.
        /// </summary>
        private readonly string mDataRoot;
        
        public CompanyNameCleaner( string fromCompanyName )
        {
            mDataRoot = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonDocuments ), fromCompanyName );
            mSettingsAppRoot = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), GetAppName( fromCompanyName ) );
        }

        public void Cleanup()
        {
            CleanupReg();
            CleanupSettings();
            CleanupDataFiles();
            CleanupLicenseFolder();
        }
        
        /// <summary>
        /// Reads the device id value from the old HKLM key and writes it into a key whose path is
        /// formatted with the entry assembly's name, then deletes the whole old key tree.
        /// </summary>
        private void CleanupReg()
        {
            try
            {
                var fromRegPath = ResourceStrings.Lookup( 5435 );
                var toRegPath = string.Format( ResourceStrings.Lookup( 5492 ), Assembly.GetEntryAssembly().GetName().Name );
                Trace.WriteLine( string.Concat(
                    ResourceStrings.Lookup( 5511 ),
                    fromRegPath,
                    ResourceStrings.Lookup( 5554 ),
                    toRegPath,
                    ResourceStrings.Lookup( 5567 ) ) );

                var fromKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( fromRegPath );
                if ( fromKey == null )
                {
                    Trace.WriteLine( string.Concat( ResourceStrings.Lookup( 5570 ), fromRegPath, ResourceStrings.Lookup( 5583 ) ) );
                    return;
                }

                try
                {
                    // The null-conditional call yields null when the value is missing, which sends
                    // control to the branch that only logs.
                    var deviceId = fromKey.GetValue( BusinessServer.BusinessMgr.DeviceIdValueName )?.ToString();
                    if ( deviceId == null )
                    {
                        Trace.WriteLine( ResourceStrings.Lookup( 5616 ) );
                    }
                    else
                    {
                        // OpenSubKey with true opens an existing key for writing; it does not
                        // create one.
                        var toKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( toRegPath, true );
                        try
                        {
                            // Copy data
                            toKey.SetValue( BusinessServer.BusinessMgr.DeviceIdValueName, deviceId );
                        }
                        finally
                        {
                            toKey?.Close();
                        }
                    }
                }
                finally
                {
                    // The old key is closed in this finally before DeleteSubKeyTree runs below.
                    fromKey.Close();
                }

                // Delete old key
                Trace.WriteLine( string.Concat( ResourceStrings.Lookup( 5673 ), toRegPath, ResourceStrings.Lookup( 5567 ) ) );
                // Runs even when no device id was found, so the old key tree is removed either way
                // once it exists.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree( fromRegPath );
            }
            catch ( Exception ex )
            {
                ex.Log( ResourceStrings.Lookup( 5690 ) );
            }
        }

        private void CleanupSettings()
        {
            try
            {
                // The per-user config file sits in a version folder, so two Parent steps reach the
                // folder that holds the version folders; the old root reuses that folder's name
                // under mSettingsAppRoot.
                var settingsDir = new DirectoryInfo( ConfigurationManager.OpenExeConfiguration( ConfigurationUserLevel.PerUserRoamingAndLocal ).FilePath ).Parent.Parent;
                var fromRoot = Path.Combine( mSettingsAppRoot, settingsDir.Name );
                var toRoot = settingsDir.FullName;
                Trace.WriteLine( string.Concat(
                    ResourceStrings.Lookup( 5872 ),
                    fromRoot,
                    ResourceStrings.Lookup( 5554 ),
                    toRoot,
                    ResourceStrings.Lookup( 5567 ) ) );

                if ( !Directory.Exists( fromRoot ) )
                {
                    Trace.WriteLine( string.Concat( ResourceStrings.Lookup( 5570 ), fromRoot, ResourceStrings.Lookup( 5583 ) ) );
                    return;
                }

                // Only subfolders whose names are not already present under the new root are moved
                // across.
                CopyDirNames( fromRoot, toRoot );
                
                Trace.WriteLine( string.Concat(
                    ResourceStrings.Lookup( 5673 ),
                    fromRoot,
                    ResourceStrings.Lookup( 5567 ) ) );
                // Deletes recursively, so any subfolder skipped because it already existed at the
                // target is discarded.
                Directory.Delete( fromRoot, true );
            }
            catch ( Exception ex )
            {
                ex.Log( ResourceStrings.Lookup( 5923 ) );
            }
        }
        
        private void CleanupDataFiles()
        {
            try
            {
                // The old location mirrors the last two segments of the entry assembly's folder;
                // for a folder X\Y\Z, fromRoot is mDataRoot\Y\Z.
                var toDir = new DirectoryInfo( Path.GetDirectoryName( Assembly.GetEntryAssembly().Location ) );
                var fromRoot = Path.Combine( mDataRoot, toDir.Parent.Name, toDir.Name );
                var toRoot = toDir.FullName;
                // The file pattern is a format string filled with the entry assembly's file name.
                var filePattern = string.Format( ResourceStrings.Lookup( 5737 ), Path.GetFileName( Assembly.GetEntryAssembly().Location ) );
                Trace.WriteLine( string.Concat(
                    ResourceStrings.Lookup( 5740 ),
                    fromRoot,
                    ResourceStrings.Lookup( 5554 ),
                    toRoot,
                    ResourceStrings.Lookup( 5567 ) ) );
                
                if ( !Directory.Exists( fromRoot ) )
                {
                    Trace.WriteLine( string.Concat( ResourceStrings.Lookup( 5570 ), fromRoot, ResourceStrings.Lookup( 5583 ) ) );
                    return;
                }

                // Passes overwrite as true, so matching files replace any same-named files at the
                // target.
                CopyDir( fromRoot, toRoot, filePattern, true );

                // Deletes one level above fromRoot (mDataRoot\Y in the example above), removing
                // everything under it, not only the moved files.
                var movedFromPath = Path.Combine( mDataRoot, toDir.Parent.Name );
                Trace.WriteLine( string.Concat(
                    ResourceStrings.Lookup( 5673 ),
                    movedFromPath,
                    ResourceStrings.Lookup( 5567 ) ) );
                Directory.Delete( movedFromPath, true );
            }
            catch ( Exception ex )
            {
                ex.Log( ResourceStrings.Lookup( 5799 ) );
            }
        }

        private void CleanupLicenseFolder()
        {
            try
            {
                // Uses the same two-segment mirroring as the data step, but based on the AppDomain
                // base directory.
                var root = AppDomain.CurrentDomain.BaseDirectory;
                var toDir = new DirectoryInfo( root );
                var fromRoot = Path.Combine( mDataRoot, toDir.Parent.Name, toDir.Name );
                var toRoot = toDir.FullName;
                Trace.WriteLine( string.Concat(
                    ResourceStrings.Lookup( 5988 ),
                    fromRoot,
                    ResourceStrings.Lookup( 5554 ),
                    toRoot,
                    ResourceStrings.Lookup( 5567 ) ) );
                
                if ( !Directory.Exists( fromRoot ) )
                {
                    Trace.WriteLine( string.Concat( ResourceStrings.Lookup( 5570 ), fromRoot, ResourceStrings.Lookup( 5583 ) ) );
                    return;
                }
                
                // No overwrite here: a file already present at the target stays in the source and
                // is then removed by the delete below.
                CopyDir( fromRoot, toRoot, ResourceStrings.Lookup( 6021 ) );

                Trace.WriteLine( string.Concat(
                    ResourceStrings.Lookup( 5673 ),
                    fromRoot,
                    ResourceStrings.Lookup( 5567 ) ) );
                // Unlike the data step, only fromRoot itself is deleted, not its parent.
                Directory.Delete( fromRoot, true );
            }
            catch ( Exception ex )
            {
                ex.Log( ResourceStrings.Lookup( 6028 ) );
            }
        }
        
        /// <summary>
        /// Processes only the top level of the source folder, and creates the target folder first
        /// if needed. New files are moved. When overwrite is true, an existing target file is
        /// replaced by a copy and the source is deleted. Otherwise an existing target file is kept
        /// and the source file is left in place.
        /// </summary>
        private static void CopyDir( string fromFolderName, string toFolderName, string searchPattern, bool overwrite = false )
        {
            if ( !Directory.Exists( toFolderName ) )
                Directory.CreateDirectory( toFolderName );

            foreach ( string file in Directory.GetFiles( fromFolderName, searchPattern ) )
            {
                var fileName = Path.GetFileName( file );
                var destFile = Path.Combine( toFolderName, fileName );
                var fileExists = File.Exists( destFile );
                if ( overwrite && fileExists )
                {
                    File.Copy( file, destFile, overwrite: true );
                    File.Delete( file );
                }
                else if ( !fileExists )
                    File.Move( file, destFile );
            }
        }

        /// <summary>
        /// Moves each immediate subfolder of fromDir whose name is not yet taken under the target
        /// folder. Subfolders with existing names are left untouched.
        /// </summary>
        private void CopyDirNames( string fromDir, string toFolderName )
        {
            // The directory list is captured with ToList before any Directory.Move changes the
            // source folder.
            var baseNames = Directory.GetDirectories( fromDir ).ToList();
            if ( !Directory.Exists( toFolderName ) )
                Directory.CreateDirectory( toFolderName );

            using ( var subDirs = baseNames.Select( a => new DirectoryInfo( a ) ).GetEnumerator() )
            {
                while ( subDirs.MoveNext() )
                {
                    var subDir = subDirs.Current;
                    var fromName = subDir.FullName;
                    var dirName = Path.Combine( toFolderName, subDir.Name );

                    if ( !Directory.Exists( dirName ) )
                        Directory.Move( fromName, dirName );
                }
            }
        }

        /// <summary>
        /// Replaces every invalid path character and every space with an underscore, then truncates
        /// to MaxNameLength. For example, "My Company Name" becomes "My_Company_Name", which is 15
        /// characters and so is kept whole. A null or empty name is returned unchanged.
        /// </summary>
        private string GetAppName( string name )
        {
            var pName = name;
            if ( !String.IsNullOrEmpty( pName ) )
            {
                foreach ( char c in Path.GetInvalidPathChars() )
                    pName = pName.Replace( c, '_' );

                pName = pName.Replace( ' ', '_' );

                if ( pName.Length > MaxNameLength )
                    pName = pName.Substring( 0, MaxNameLength );
            }

            return pName;
        }
    }
}
