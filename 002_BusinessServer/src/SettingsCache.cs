using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using DataModel;

// ReSharper disable once CheckNamespace
namespace BusinessServer
{
    /// <summary>
    /// Represents a cache of settings, keyed by setting name.
    /// </summary>
    [Serializable]
    public sealed class SettingsCache: IXmlSerializable
    {
        #region Fields
        private Dictionary<string, Setting> cache;
        private bool modified;
        #endregion

        #region Constructor
        public SettingsCache()
        {
            cache = new Dictionary<string, Setting>();
            modified = false;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the setting with the specified name.
        /// </summary>
        public Setting this[string name]
        {
            get
            {
                return GetSetting(name);
            }
            set
            {
                SetSetting(value);
            }
        }

        /// <summary>
        /// Gets whether the settings cache has been modified since its last save.
        /// </summary>
        public bool IsModified
        {
            get
            {
                return modified;
            }
        }
        #endregion

        #region IXmlSerializable Members
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Steps past the outer wrapper element, which is expected before the Settings element.
            reader.ReadStartElement();
            if (reader.IsStartElement("Settings"))
            {
                reader.MoveToContent();
                if (reader.ReadToDescendant("Setting"))
                {
                    do
                    {
                        Setting setting = new Setting();
                        setting.ReadXml(reader);
                        // Add throws on a setting name that appears twice in the file.
                        cache.Add(setting.Name, setting);
                    }
                    while (reader.ReadToNextSibling("Setting"));
                    // The closing Settings element is consumed only when at least one Setting was
                    // read; otherwise Skip passes over the empty element.
                    reader.ReadEndElement();
                }
                else
                    reader.Skip();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // The Version attribute goes on the outer element, so it must be written before any
            // child element is started.
            writer.WriteAttributeString("Version", VersionInfo.FormatApplicationVersion());
            int index = 0;
            writer.WriteStartElement("Settings");
            foreach (Setting setting in cache.Values)
            {
                index++;
                writer.WriteStartElement("Setting");
                // IDs are renumbered from 1 in dictionary enumeration order on every write; IDs
                // read from the file are not kept.
                setting.ID = index;
                setting.WriteXml(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            // A completed write counts as a save and clears the modified flag.
            modified = false;
        }
        #endregion

        /// <summary>
        /// Gets the value of the setting with the specified name.
        /// </summary>
        /// <param name="name">The name of the setting to get.</param>
        /// <returns>The setting value or null if it does not exist.</returns>
        public string GetValue(string name)
        {
            if (cache.ContainsKey(name))
                return cache[name].Value;
            return null;
        }

        /// <summary>
        /// Sets the setting with the specified name to the given. If the setting does not exists, it is created. 
        /// </summary>
        /// <param name="name">The name of the setting to edit.</param>
        /// <param name="value">The setting value.</param>
        public void SetValue(string name, string value)
        {
            if (cache.ContainsKey(name))
            {
                Setting setting = cache[name];
                setting.Value = value;
                // Updated uses local time.
                setting.Updated = DateTime.Now;
            }
            else
            {
                var setting = new Setting
                {
                    Name = name,
                    Value = value,
                    Updated = DateTime.Now
                };
                cache.Add(name, setting);
            }
            modified = true;
        }

        /// <summary>
        /// Gets whether a setting with the specified name exists. 
        /// </summary>
        /// <param name="name">The name of the setting.</param>
        public bool HasSetting(string name)
        {
            return cache.ContainsKey(name);
        }

        /// <summary>
        /// Gets the setting with the specified name.
        /// </summary>
        /// <param name="name">The name of the setting to get.</param>
        /// <returns>The setting or null if it does not exist.</returns>
        public Setting GetSetting(string name)
        {
            if (cache.ContainsKey(name))
                return cache[name];

            return null;
        }

        /// <summary>
        /// Sets the setting with the specified name to the given. If the setting does not exists, it is created. 
        /// </summary>
        /// <param name="setting">The setting to set, including the name.</param>
        public void SetSetting(Setting setting)
        {
            // Keyed by the setting's own Name, so the indexer's name argument is not used; an
            // entry with the same name is replaced.
            cache[setting.Name] = setting;
            modified = true;
        }

        /// <summary>
        /// Removes the setting with the specified name. 
        /// </summary>
        /// <param name="name">The name of the setting to remove.</param>
        /// <returns>True if the setting was removed, else false.</returns>
        public bool Remove(string name)
        {
            if (cache.ContainsKey(name))
            {
                // The flag is set only when an entry really exists to remove.
                modified = true;
                return cache.Remove(name);
            }
            return false;
        }

        /// <summary>
        /// Removes all settings.
        /// </summary>
        public void Clear()
        {
            // Clearing does not set the modified flag, so Cleanup will not save a cache that was
            // only cleared.
            cache.Clear();
        }
    }
}
