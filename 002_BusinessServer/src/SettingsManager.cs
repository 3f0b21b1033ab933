using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Utility;
using Utility.Helpers;
using Shared;
using DataModel;

// ReSharper disable once CheckNamespace
namespace BusinessServer
{
    /// <summary>
    /// The base class for all settings managers.
    /// </summary>
    /// <typeparam name="T">The type of settings.</typeparam>
    public abstract class SettingsManager<T> where T : class
    {
        #region Fields
        /// <summary>
        /// Exposed as MustRefresh. Startup sets it when the file is missing, unreadable or still
        /// marked as first use.
        /// </summary>
        protected bool mustReinit;
        protected bool mustSave;
        protected readonly object _syncRoot = new object();
        protected SettingsCache cache;
        protected IFileSerializationStrategy<SettingsCache> serializationStrategy;
        /// <summary>
        /// Must be set before Startup; its directory is created there when it does not exist.
        /// </summary>
        protected string _filePath;
        #endregion

        protected SettingsManager()
        {
            mustReinit = false;
            cache = new SettingsCache();
            serializationStrategy = new XmlSerializationStrategy<SettingsCache> { FileExtension = ".xml" };
        }

        #region Properties
        public IFileSerializationStrategy<SettingsCache> SerializationStrategy
        {
            get
            {
                lock (_syncRoot)
                {
                    return serializationStrategy;
                }
            }
            set
            {
                lock (_syncRoot)
                {
                    serializationStrategy = value;
                }
            }
        }

        public bool MustRefresh
        {
            get
            {
                lock (_syncRoot)
                {
                    return mustReinit;
                }
            }
            set
            {
                lock (_syncRoot)
                {
                    mustReinit = value;
                }
            }
        }

        public bool IsFirstUse
        {
            get
            {
                lock (_syncRoot)
                {
                    string firstUse = cache.GetValue("FirstUse");
                    // Only the exact text "True" (as written by bool.ToString) counts; a missing
                    // value reads as false.
                    return (firstUse == true.ToString());
                }
            }
            set
            {
                lock (_syncRoot)
                {
                    cache.SetValue("FirstUse", value.ToString());
                }
            }
        }
        #endregion

        #region Public Methods
        public Setting this[string name]
        {
            get
            {
                lock (_syncRoot)
                {
                    return cache.GetSetting(name);
                }
            }
            set
            {
                lock (_syncRoot)
                {
                    cache.SetSetting(value);
                }
            }
        }

        /// <summary>
        /// Gets whether a setting with the specified name exists.
        /// </summary>
        /// <param name="name">The name of the setting.</param>
        public bool HasSetting(string name)
        {
            // Unlike the indexer, this read is done without taking the lock.
            return cache.HasSetting(name);
        }

        /// <summary>
        /// Gets the value of the setting with the specified name.
        /// </summary>
        /// <param name="name">The name of the setting to get.</param>
        /// <returns>The setting value or null if it does not exist.</returns>
        public string GetValue(string name)
        {
            // Unlike the indexer, this read is done without taking the lock.
            return cache.GetValue(name);
        }

        /// <summary>
        /// Starts up the settings manager. Among other things will set the value to their default values on first use.
        /// </summary>
        /// <param name="exceptions">The list that will record and encountered exceptions.</param>
        public void Startup(List<Exception> exceptions)
        {
            lock (_syncRoot)
            {
                mustSave = false;
                mustReinit = false;
                string path = Path.GetDirectoryName(_filePath);
                // Try to autocreate directory, if it does not exists.
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                if (File.Exists(_filePath))
                {
                    try
                    {
                        DoLoad();
                        if (cache == null)
                            mustReinit = true;
                        else
                        {
                            // A stored FirstUse of true forces re-initialisation; false is the
                            // fallback when the value cannot be read as a boolean.
                            mustReinit = cache.GetValue("FirstUse").ToBoolean(false);
                        }
                    }
                    catch (Exception exception)
                    {
                        Utility.Logging.Log.Error(exception, "Error loading settings from [{0}]".FormatWith(_filePath));
                        // The caller receives the failure in its list, and the settings are
                        // re-initialised and saved over the unreadable file.
                        exceptions.Add(new Exception("{0} have been reset because of an error.".FormatWith(GetName()), exception));
                        mustReinit = true;
                    }
                }
                else
                    mustReinit = true;

                if (mustReinit)
                {
                    // Initialisation writes FirstUse as false, so the next Startup loads the saved
                    // file instead of resetting it again.
                    InitializeSettings();
                    mustSave = true;
                }

                // A save happens only after re-initialisation; a successful plain load leaves the
                // file untouched.
                if (mustSave)
                    DoSave();
            }
        }

        /// <summary>
        /// Cleans up any resources used by the settings manager.
        /// </summary>
        public void Cleanup()
        {
            lock (_syncRoot)
            {
                // Saves only unsaved changes; a successful save clears IsModified through
                // WriteXml.
                if (cache.IsModified)
                    DoSave();
            }
        }

        /// <summary>
        /// Loads settings from disk.
        /// </summary>
        public void Load()
        {
            lock (_syncRoot)
            {
                DoLoad();
            }
        }

        /// <summary>
        /// Saves settings to disk.
        /// </summary>
        public void Save()
        {
            lock (_syncRoot)
            {
                DoSave();
            }
        }

        /// <summary>
        /// Initializes the settings.
        /// </summary>
        protected virtual void InitializeSettings()
        {
            // Overrides should keep this value written, or every Startup would re-initialise.
            cache.SetValue("FirstUse", false.ToString());
        }
        #endregion

        protected void DoSave()
        {
            // File attributes are checked before the file is written.
            FileUtils.CheckFileAttributes(_filePath);
            serializationStrategy.Serialize(cache, _filePath);
        }
        protected virtual void DoLoad()
        {
            // The strategy gives null for a file it cannot read; that throws and leaves the cache as
            // it was, so Startup reports the error and re-initialises, and the cache is never null.
            // The whole cache is replaced, discarding unsaved changes.
            cache = serializationStrategy.Deserialize(_filePath) ?? throw new InvalidDataException("Cannot read settings from [{0}]".FormatWith(_filePath));
        }

        protected virtual string GetName()
        {
            return "Settings";
        }
    }
}
