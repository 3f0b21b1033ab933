/*
 * Keeps an in-memory catalog of chart templates and tiled templates, keyed by RefID and backed by
 * XML files in a public directory, a user directory and a factory "Templates" folder under the
 * application base directory. Startup creates the directories, copies factory files missing from
 * the public directory, moves public files with no factory counterpart into a "Deleted" subfolder,
 * then loads user, tiled and system templates, collecting per-file errors instead of stopping, and
 * finally requires a standard template. Loading, saving and resetting go through the Do* helpers,
 * which deserialize or serialize through the strategies, set SourcePath and flags, and register
 * the object with AddOrReplace. The dictionaries are shared under the inherited syncRoot lock,
 * though the save, delete and reset entry points do not take it themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataModel;
using Shared;
using Utility;
using Utility.Helpers;
using Utility.Logging;

namespace BusinessServer
{
    /// <summary>
    /// TemplateManager manages access to chart templates
    /// </summary>
    public sealed class TemplateManager : ThreadsafeSingleton<TemplateManager>
    {
        /// <summary>
        /// Chart template serializer, replaceable through SerializationStrategy; the tiled
        /// serializer below has no setter and is fixed by the constructor.
        /// </summary>
        IFileSerializationStrategy<Template> _serializationStrategy;
        IFileSerializationStrategy<TiledTemplate> _tiledSerializationStrategy;
        /// <summary>
        /// A dictionary of a template id and a corresponding chart template
        /// </summary>
        readonly Dictionary<Guid, Template> _templates = new();
        /// <summary>
        /// Holds a list of all tiles templates
        /// </summary>
        readonly Dictionary<Guid, TiledTemplate> _tileTemplates = new();

        /// <summary>
        /// Assigned only at the end of a successful Startup; until then it holds Guid.Empty, so
        /// StandardTemplate and GetTemplate's fallback look up that key.
        /// </summary>
        Guid _standardTemplateId;
        /// <summary>
        /// True only while Startup runs; FixIndicatorItemsFlags checks it, so templates loaded
        /// during Startup skip the DataMgr indicator fix.
        /// </summary>
        bool _batchLoading;

        /// <summary>
        /// Carries an optional RecoveryAction: DoLoadSystemTemplate attaches a full factory reset
        /// for a file that throws while loading, and passes null for a file that deserializes to
        /// null.
        /// </summary>
        public class TemplateLoadException : System.IO.FileLoadException
        {
            public System.Action RecoveryAction { get; private set; }
            public TemplateLoadException(string message, string fileName, Exception inner, System.Action recoveryAction) : base(message, fileName, inner)
            {
                RecoveryAction = recoveryAction;
            }
        }

        /// <summary>
        /// Extensions come from PathManager, the same values used to filter directory listings and
        /// to build save paths, so files written here are found again on the next load.
        /// </summary>
        private TemplateManager()
        {
            _serializationStrategy = new XmlSerializationStrategy<Template> { FileExtension = PathManager.Instance.TemplateExtension };
            _tiledSerializationStrategy = new XmlSerializationStrategy<TiledTemplate> { FileExtension = PathManager.Instance.TileTemplateExtension };
        }

        /// <summary>
        /// Loads templates from files in Public or User directories.
        /// </summary>
        public void Startup(List<Exception> exceptions)
        {
            // Set before any loading so every template read during Startup bypasses the indicator
            // fix; the finally block clears it even when Startup throws.
            _batchLoading = true;

            try
            {
                if (!Directory.Exists(PathManager.Instance.PublicTemplatesDirectory))
                {
                    Directory.CreateDirectory(PathManager.Instance.PublicTemplatesDirectory);
                }

                if (!Directory.Exists(PathManager.Instance.UserTemplatesDirectory))
                {
                    Directory.CreateDirectory(PathManager.Instance.UserTemplatesDirectory);
                }

                // Order matters: factory files must be copied into the public directory before
                // LoadSystemTemplates reads it. System templates load last, so a system template
                // sharing a RefID with a user template replaces it in the dictionary.
                UpdateFactoryTemplates();
                LoadUserTemplates(exceptions);
                LoadTileTemplates(exceptions);
                LoadSystemTemplates(exceptions);

                // The standard template is picked by its IsStandardTemplate flag, not by id; if
                // several carry it, the first in dictionary enumeration order wins.
                var standardTemplate = Templates.FirstOrDefault(t => t.IsStandardTemplate);
                if (standardTemplate == null)
                {
                    // Unlike per-file errors, which go into the exceptions list, this propagates
                    // out of Startup because nothing can fall back without a standard template.
                    throw new StandardTemplateNotFoundException("Standard Template cannot be loaded.\n\nThat can be because it was deleted or 3rd party software prevents it from loading.\n\nUnfortunately, application cannot operate without it.\nIf this happens again, please call our customer support to resolve this issue.");
                }

                _standardTemplateId = standardTemplate.RefID;
            }
            finally
            {
                _batchLoading = false;
            }
        }

        /// <summary>
        /// Tries to find the template for a given guid
        /// </summary>
        /// <param name="guid">template ref id</param>
        /// <returns>Template object of falls back to the standard template if guid was null or the template is not found</returns>
        public Template GetTemplate(Guid? guid)
        {
            // A null id and an unknown id both fall back to StandardTemplate; no lock is taken
            // here.
            if (guid == null || !_templates.ContainsKey((Guid)guid))
                return StandardTemplate;
            return _templates[(Guid)guid];
        }

        /// <summary>
        /// StandardTemplate for public use
        /// </summary>
        public Template StandardTemplate
        {
            get { return _templates.ItemWithKeyOrDefault(_standardTemplateId); }
        }

        /// <summary>
        /// Returns all public and user chart templates
        /// </summary>
        public Template[] Templates
        {
            // Returns a new array each call, so callers can iterate it while the dictionary is
            // being changed by another method.
            get { return _templates.Values.ToArray(); }
        }

        /// <summary>
        /// Returns all public and user tiled templates
        /// </summary>
        public TiledTemplate[] TiledTemplates
        {
            get { return _tileTemplates.Values.ToArray(); }
        }

        /// <summary>
        /// Returns tiled template by guid
        /// </summary>
        /// <param name="guid">Tiled template ID</param>
        /// <returns>Tiled template if found null otherwise</returns>
        public TiledTemplate GetTiledTemplate(Guid guid)
        {
            // Returns null for an unknown id, unlike GetTemplate, which falls back to the standard
            // template.
            return _tileTemplates.ContainsKey(guid) ? _tileTemplates[guid] : null;
        }

        public IFileSerializationStrategy<Template> SerializationStrategy
        {
            get { lock (syncRoot) return _serializationStrategy; }
            // A null value or one equal to the current strategy is ignored, so the serializer can
            // never be cleared.
            set
            {
                lock (syncRoot)
                    if (value != null && !value.Equals(_serializationStrategy))
                        _serializationStrategy = value;
            }
        }

        /// <summary>
        /// Parses system chart templates and loads data into the dictionary
        /// </summary>
        public void LoadSystemTemplates(List<Exception> exceptions)
        {
            lock (syncRoot)
            {
                // Each file goes through DoLoadSystemTemplate, which catches its own errors, so
                // one bad file does not stop the rest.
                foreach (var filePath in Directory.GetFiles(PathManager.Instance.PublicTemplatesDirectory, String.Format("*{0}", PathManager.Instance.TemplateExtension)))
                {
                    DoLoadSystemTemplate(exceptions, filePath);
                }
            }
        }

        /// <summary>
        /// Parses user chart templates and loads data into the dictionary
        /// </summary>
        public void LoadUserTemplates(List<Exception> exceptions)
        {
            lock (syncRoot)
            {
                // Errors are collected per file and the loop continues; a file outside nothing but
                // the user directory is listed here, so DoLoadUserTemplate never re-saves during
                // this pass.
                foreach (var filePath in Directory.GetFiles(PathManager.Instance.UserTemplatesDirectory, string.Format("*{0}", PathManager.Instance.TemplateExtension)))
                {
                    try
                    {
                        DoLoadUserTemplate(filePath);
                    }
                    catch (Exception error)
                    {
                        exceptions.Add(error);
                    }
                }
            }
        }

        /// <summary>
        /// Remove user templates from collection.
        /// </summary>
        public void ClearUserTemplates()
        {
            lock (syncRoot)
            {
                // Removes user templates from memory only; their files stay on disk and come back
                // on the next LoadUserTemplates.
                var userTemplates = Templates.ToList().Where(x => x.IsUserTemplate).ToList();

                foreach (Template template in userTemplates)
                {
                    _templates.Remove(template.RefID);
                }
            }
        }

        public void ClearTileTemplates()
        {
            lock (syncRoot)
            {
                // Only the in-memory collection is cleared; tiled template files are left in
                // place.
                _tileTemplates.Clear();
            }
        }

        /// <summary>
        /// Loads tile templates from user directory
        /// </summary>
        public void LoadTileTemplates(List<Exception> exceptions)
        {
            lock (syncRoot)
            {
                // Tiled templates are read only from the user directory and recognised by
                // TileTemplateExtension.
                foreach (var filePath in Directory.GetFiles(PathManager.Instance.UserTemplatesDirectory, string.Format("*{0}", PathManager.Instance.TileTemplateExtension)))
                {
                    try
                    {
                        DoLoadTiledTemplate(filePath);
                    }
                    catch (Exception error)
                    {
                        exceptions.Add(error);
                    }
                }
            }
        }
        /// <summary>
        /// <para>
        ///     Loads a specified user template
        /// </para>
        /// A system template already loaded from that path is returned as it is, so its public
        /// file is not moved into the user folder.
        /// </summary>
        public Template LoadUserTemplate(string filePath)
        {
            // If the path belongs to an already loaded system template, that object is returned
            // unchanged; otherwise DoLoadUserTemplate reads the file and may copy it into the user
            // folder.
            lock (syncRoot)
                return _templates.Values.FirstOrDefault(x => x.IsSystemTemplate && StringHelper.IsSamePath(filePath, x.SourcePath)) ?? DoLoadUserTemplate(filePath);
        }

        public void LoadTileTemplate(string filePath)
        {
            lock (syncRoot)
                DoLoadTiledTemplate(filePath);
        }

        /// <summary>
        /// Saves all user templates
        /// </summary>
        public void SaveUserTemplates()
        {
            lock (syncRoot)
            {
                // ForEach has no catch, so the first template that fails to save, such as one with
                // a blank name, stops the remaining saves.
                var userTemplates = Templates.ToList().Where(t => t.IsUserTemplate).ToList();

                userTemplates.ForEach(DoSaveTemplate);
            }
        }

        /// <summary>
        /// Saves specified template.
        /// </summary>
        /// <param name="template">Template to be saved.</param>
        public void SaveTemplate(Template template)
        {
            // No lock here; DoSaveTemplate only locks inside AddOrReplaceTemplate and
            // GetNextTemplateId.
            DoSaveTemplate(template);
        }

        /// <summary>
        /// Saves tiled template
        /// </summary>
        public void SaveTiledTemplate(TiledTemplate template)
        {
            DoSaveTiledTemplate(template);
        }

        void UpdateFactoryTemplates()
        {
            lock (syncRoot)
            {
                // Lists every file in the factory folder regardless of extension, keeping bare
                // file names for the two passes below.
                var factoryTemplateNames = Directory.GetFiles(GetSystemDefaultTemplatePath()).Select(x => Path.GetFileName(x)).ToList();
                foreach (var templateName in factoryTemplateNames)
                {
                    // The name keeps its factory extension, but GetSystemTemplatePath swaps it for
                    // TemplateExtension, so a factory "Default" file is checked as "Default" plus
                    // the template extension in the public directory.
                    if (File.Exists(GetSystemTemplatePath(templateName)))
                    {
                        continue;
                    }

                    // Only missing files are copied, so a customised public template with a
                    // factory name survives Startup.
                    ReplaceTemplateWithDefault(templateName);
                }
                // Failures in this moving pass are only logged, while exceptions from the copy
                // pass above (other than the IOException ReplaceTemplateWithDefault catches)
                // propagate out of Startup.
                try
                {
                    var publicDir = PathManager.Instance.PublicTemplatesDirectory;
                    var deletedDir = Path.Combine(publicDir, "Deleted");
                    // Lists every public template file; only those whose exact file name is not
                    // among the factory names are moved. The match is an ordinary List.Contains
                    // string comparison.
                    var deletedTemplates = Directory.GetFiles(publicDir, string.Format("*{0}", PathManager.Instance.TemplateExtension));
                    foreach (var deletedTemplate in deletedTemplates)
                    {
                        var fileName = Path.GetFileName(deletedTemplate);
                        if (!factoryTemplateNames.Contains(fileName))
                        {
                            Directory.CreateDirectory(deletedDir);
                            var unique = FileName.MakeUnique(Path.Combine(deletedDir, fileName));
                            // Files are moved rather than deleted, out of the folder that
                            // LoadSystemTemplates scans.
                            File.Move(deletedTemplate, unique);
                        }
                    }
                }
                catch (Exception error)
                {
                    Log.Error(error, $"Failed to remove system templates");
                }
            }
        }

        /// <summary>
        /// Delete file assosiated with template
        /// </summary>
        public void DeleteTemplate(Template template)
        {
            // Deletes the file only; the dictionary entry stays until RemoveTemplate is called
            // with the same path. A missing file throws.
            if (!File.Exists(template.SourcePath))
            {
                throw new Exception(String.Format("Template file {0} does not exist", template.Name));
            }

            File.Delete(template.SourcePath);
        }

        /// <summary>
        /// Delete file assosiated with template
        /// </summary>
        public void DeleteTiledTemplate(TiledTemplate template)
        {
            // Same rule as DeleteTemplate: the file must exist, and the in-memory entry is left
            // for RemoveTileTemplate.
            if (!File.Exists(template.SourcePath))
            {
                throw new Exception(String.Format("Template file {0} does not exist", template.Name));
            }

            File.Delete(template.SourcePath);
        }

        /// <summary>
        /// Restores a system template from its factory default.
        /// </summary>
        /// <param name="template">Template to be reset</param>
        public void ResetTemplate(Template template, params ViewType[] applyTo)
        {
            // Both the factory and public paths are built from the name, so an empty name cannot
            // be resolved to a file.
            if (string.IsNullOrEmpty(template.Name))
            {
                throw new ArgumentException("Cannot copy template without name");
            }

            RestoreSystemTemplateDefaults(template.Name, applyTo);
        }

        /// <summary>
        /// After restoring the file on disk, rereads it and replaces the in-memory entry by RefID;
        /// when the restore step fails it returns without touching the dictionary.
        /// </summary>
        void RestoreSystemTemplateDefaults(string templateName, params ViewType[] applyTo)
        {
            bool success;
            // No view types, or all of Chart, HistoryGrid and IntelliScanGrid, copies the whole factory file. Any
            // other set merges only those views into the existing public file.
            if (applyTo.IsNone() ||
                (applyTo.Contains(ViewType.Chart) && applyTo.Contains(ViewType.HistoryGrid) && applyTo.Contains(ViewType.IntelliScanGrid)))
            {
                // For example, no view types or Chart plus HistoryGrid plus IntelliScanGrid copy
                // the factory file over the public one; only Chart merges just that view.
                success = ReplaceTemplateWithDefault(templateName);
            }
            else
            {
                success = CopyFromTemplate(templateName, applyTo);
            }
            if (!success)
            {
                return;
            }

            var filePath = GetSystemTemplatePath(templateName);
            // The restored public file is read back so the dictionary holds exactly what is now on
            // disk, marked as a system template.
            var template = _serializationStrategy.Deserialize(filePath);

            FixIndicatorItemsFlags(template);

            template.SourcePath = filePath;
            template.IsSystemTemplate = true;

            AddOrReplaceTemplate(template);
        }

        public Template LoadFactoryDefaultTemplate(string templateName)
        {
            // Reads straight from the factory folder and never registers the result, so the
            // catalog is unchanged; SourcePath points at the factory file and
            // IsFactoryDefaultTemplate marks the copy.
            var filePath = GetSystemDefaultTemplatePath(templateName);
            var template = _serializationStrategy.Deserialize(filePath);

            FixIndicatorItemsFlags(template);

            template.SourcePath = filePath;
            template.IsSystemTemplate = true;
            template.IsFactoryDefaultTemplate = true;
            return template;
        }

        /// <summary>
        /// Saves template with the proper extensions
        /// Creates templates dirs if needed
        /// </summary>
        /// <param name="template">template to be saved</param>
        void DoSaveTemplate(Template template)
        {
            // A blank name throws below, before any id or file is touched.
            if (!StringHelper.IsBlank(template.Name))
            {
                if (template.RefID == Guid.Empty)
                {
                    // A template without a RefID gets a fresh one here, since the dictionary is
                    // keyed by it.
                    template.RefID = Guid.NewGuid();
                }

                if (template.Id == 0)
                {
                    // New ids are one above the highest existing id; with loaded ids 3 and 7 the
                    // new template gets 8.
                    template.Id = GetNextTemplateId();
                }

                // The path is derived from the current name and system flag, so renaming or
                // changing the flag sends the file to a new location.
                var filePath = GetTemplateFilePath(template);

                FileUtils.CheckFileAttributes(filePath);

                _serializationStrategy.Serialize(template, filePath);

                // Registered before the old file is removed, so the dictionary already reflects
                // the new file if the delete throws.
                AddOrReplaceTemplate(template);

                // When the path changed, the previous file is deleted; renaming "A" to "B" writes
                // B with the extension, then deletes A. SourcePath is updated last.
                if (File.Exists(template.SourcePath) && !StringHelper.IsSamePath(template.SourcePath, filePath))
                {
                    File.Delete(template.SourcePath);
                }
                template.SourcePath = filePath;
            }
            else
            {
                throw new Exception("Attempt to save template without name");
            }
        }

        /// <summary>
        /// Saves template with the proper extensions
        /// Creates templates dirs if needed
        /// </summary>
        /// <param name="template">Tile template to be saved</param>
        void DoSaveTiledTemplate(TiledTemplate template)
        {
            if (!StringHelper.IsBlank(template.Name))
            {
                if (template.RefID == Guid.Empty)
                {
                    template.RefID = Guid.NewGuid();
                }

                if (template.Id == 0)
                {
                    // Tiled ids are counted separately from chart ids, one above the highest tiled
                    // id.
                    template.Id = GetNextTiledTemplateId();
                }

                // Tiled templates are always written to the user directory, whatever their
                // previous location.
                var filePath = GetTiledTemplateFilePath(template);

                FileUtils.CheckFileAttributes(filePath);

                _tiledSerializationStrategy.Serialize(template, filePath);

                AddOrReplaceTiledTemplate(template);

                // As with chart templates, a file at a different previous path is deleted after
                // the new one is written and registered.
                if (File.Exists(template.SourcePath) && !StringHelper.IsSamePath(template.SourcePath, filePath))
                {
                    File.Delete(template.SourcePath);
                }

                template.SourcePath = filePath;
            }
            else
            {
                throw new Exception("Attempt to save template without name");
            }
        }

        /// <summary>
        /// Gets file path for a template with a specific name
        /// by combining it with chart template directory path
        /// </summary>
        /// <param name="templateName">Template name</param>
        /// <returns>Template File path</returns>
        string GetSystemTemplatePath(string templateName)
        {
            // ChangeExtension replaces any extension already present on the name with
            // TemplateExtension.
            return Path.ChangeExtension(Path.Combine(PathManager.Instance.PublicTemplatesDirectory, templateName), PathManager.Instance.TemplateExtension);
        }

        string GetSystemDefaultTemplatePath()
        {
            // Factory templates ship in a "Templates" folder beside the application binaries.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates");
        }

        string GetSystemDefaultTemplatePath(string templateName)
        {
            return Path.ChangeExtension(Path.Combine(GetSystemDefaultTemplatePath(), templateName), PathManager.Instance.TemplateExtension);
        }

        /// <summary>
        /// Gets file path for a template with a specific name
        /// by combining it with chart template directory path
        /// </summary>
        /// <param name="templateName">Template name</param>
        /// <returns>Template File path</returns>
        string GetUserTemplatePath(string templateName)
        {
            return Path.ChangeExtension(Path.Combine(PathManager.Instance.UserTemplatesDirectory, templateName), PathManager.Instance.TemplateExtension);
        }

        /// <summary>
        /// Loads both the factory and the current public template, applies each requested view from
        /// the factory onto the public one, and writes the public file back. Any exception is
        /// logged and reported as false, leaving the caller to skip the reload.
        /// </summary>
        private bool CopyFromTemplate(string templateName, params ViewType[] applyTo)
        {
            try
            {
                var defaultFilePath = GetSystemDefaultTemplatePath(templateName);
                var factoryDefault = _serializationStrategy.Deserialize(defaultFilePath);
                var systemTemplatePath = GetSystemTemplatePath(templateName);
                var systemTemplate = _serializationStrategy.Deserialize(systemTemplatePath);
                foreach (var viewType in applyTo)
                {
                    var factoryDefaultView = factoryDefault.GetTemplateViewFor(viewType);
                    systemTemplate.ApplyFrom(factoryDefaultView, false);
                }
                _serializationStrategy.Serialize(systemTemplate, systemTemplatePath);

                return true;
            }
            catch (Exception error)
            {
                var viewTypeString = String.Join(",", applyTo.Select(x => x.ToString()));
                Log.Error(error, "Cannot copy from default template to {0}", viewTypeString);
                return false;
            }
        }

        /// <summary>
        /// Returns false when the factory file is missing or the copy raises an IOException; an
        /// existing public file is overwritten. Other exception types from File.Copy propagate.
        /// </summary>
        private bool ReplaceTemplateWithDefault(string templateName)
        {
            var sourceFileName = GetSystemDefaultTemplatePath(templateName);
            var destFileName = GetSystemTemplatePath(templateName);
            if (!File.Exists(sourceFileName))
            {
                return false;
            }

            try
            {
                File.Copy(sourceFileName, destFileName, true);
                return true;
            }
            catch (IOException exception)
            {
                Log.Error(exception, "Cannot copy {0} to {1}", sourceFileName, destFileName);
                return false;
            }
        }

        private string GetTemplateFilePath(Template template)
        {
            // The system flag alone decides between the public and user directories.
            string directory = template.IsSystemTemplate ? PathManager.Instance.PublicTemplatesDirectory : PathManager.Instance.UserTemplatesDirectory;
            string fileName = $"{template.Name}{PathManager.Instance.TemplateExtension}";
            return Path.Combine(directory, fileName);
        }

        private string GetTiledTemplateFilePath(TiledTemplate template)
        {
            string directory = PathManager.Instance.UserTemplatesDirectory;
            string fileName = $"{template.Name}{PathManager.Instance.TileTemplateExtension}";
            return Path.Combine(directory, fileName);
        }

        long GetNextTemplateId()
        {
            lock (syncRoot)
            {
                // Taken under the lock so two saves in a row see each other's ids.
                return Templates.MaxOrDefault(t => t.Id) + 1;
            }
        }

        long GetNextTiledTemplateId()
        {
            lock (syncRoot)
            {
                return TiledTemplates.MaxOrDefault(t => t.Id) + 1;
            }
        }

        /// <summary>
        /// <para>
        ///     Loads a template from a specified file
        /// </para>
        /// </summary>
        Template DoLoadUserTemplate(string filePath)
        {
            // Read templates are marked as user templates regardless of where the file lives.
            var template = _serializationStrategy.Deserialize(filePath);

            FixIndicatorItemsFlags(template);

            template.IsSystemTemplate = false;
            template.SourcePath = filePath;

            // Directories are compared as plain strings against UserTemplatesDirectory; a file
            // elsewhere is saved into the user folder by DoSaveTemplate, which then deletes the
            // original because its path differs.
            if (string.Format("{0}", Path.GetDirectoryName(filePath)) != PathManager.Instance.UserTemplatesDirectory)
            {
                DoSaveTemplate(template);
            }

            // When DoSaveTemplate already registered the object, this replaces the entry with the
            // same object.
            AddOrReplaceTemplate(template);

            return template;
        }

        /// <summary>
        /// Loads Tiled template from a specified file
        /// </summary>
        void DoLoadTiledTemplate(string filePath)
        {
            // A null result is skipped silently, with no entry and no error.
            var template = _tiledSerializationStrategy.Deserialize(filePath);

            if (template != null)
            {
                template.SourcePath = filePath;

                // Same relocation as chart templates: a file outside the user directory is
                // re-saved there and its original deleted.
                if (string.Format("{0}", Path.GetDirectoryName(filePath)) != PathManager.Instance.UserTemplatesDirectory)
                {
                    DoSaveTiledTemplate(template);
                }

                AddOrReplaceTiledTemplate(template);
            }
        }

        /// <summary>
        /// Removes only the in-memory entry of the first template whose SourcePath matches via
        /// StringHelper.IsSame; the file is not touched.
        /// </summary>
        public void RemoveTemplate(string filePath)
        {
            lock (syncRoot)
            {
                // just remove from the collection
                var template = _templates.Values.FirstOrDefault(x => StringHelper.IsSame(filePath, x.SourcePath));
                if (template != null && _templates.ContainsKey(template.RefID))
                {
                    _templates.Remove(template.RefID);
                }
            }
        }

        public void RemoveTileTemplate(string filePath)
        {
            lock (syncRoot)
            {
                // Same as RemoveTemplate for tiled templates: memory only, first matching
                // SourcePath.
                var template = _tileTemplates.Values.FirstOrDefault(x => StringHelper.IsSame(filePath, x.SourcePath));
                if (template != null && _tileTemplates.ContainsKey(template.RefID))
                {
                    _tileTemplates.Remove(template.RefID);
                }
            }
        }

        private void DoLoadSystemTemplate(List<Exception> exceptions, string filePath)
        {
            string templateName;
            try
            {
                var template = _serializationStrategy.Deserialize(filePath);
                // A null result is reported without a recovery action, so the caller cannot offer
                // a reset for it.
                if (template is null)
                {
                    exceptions.Add(new TemplateLoadException($"Template [{filePath}] cannot be loaded.\n\nThat can be because it was deleted or 3rd party software prevents it from loading.\n\nUnfortunately, application cannot operate without it.\nPlease call our customer support to resolve this issue.", filePath, null, null));
                    return;
                }
                var expectedName = Path.GetFileNameWithoutExtension(filePath);
                // The stored Name must match the file name without extension: "Default" inside a
                // "Default" file loads, "Copy" inside it is logged and skipped.
                if (!StringHelper.IsSame(template.Name, expectedName))
                {
                    Log.Info($"System template file {filePath} was skipped due to mismatching template name");
                    return;
                }
                template.SourcePath = filePath;
                template.IsSystemTemplate = true;
                AddOrReplaceTemplate(template);
            }
            catch (Exception error)
            {
                // file is corrupt
                Log.Error(error, "Error loading template from [{0}]", filePath);
                // The name is captured by the recovery lambda, which restores the whole factory
                // file because the view list is empty.
                templateName = Path.GetFileNameWithoutExtension(filePath);
                exceptions.Add(new TemplateLoadException(
                    $"There was an error loading system template [{filePath}].\r\n\r\nDo you want to reset template [{templateName}].",
                    filePath, error, () => RestoreSystemTemplateDefaults(templateName, new ViewType[0])));
            }
        }

        /// <summary>
        /// Add a Template to the Template dictionary.
        /// </summary>
        /// <param name="template"></param>
        private void AddOrReplaceTemplate(Template template)
        {
            lock (syncRoot)
            {
                // A second file carrying an already registered RefID replaces the earlier entry
                // rather than throwing.
                if (_templates.ContainsKey(template.RefID))
                {
                    _templates[template.RefID] = template;
                }
                else
                {
                    _templates.Add(template.RefID, template);
                }
            }
        }

        private void AddOrReplaceTiledTemplate(TiledTemplate template)
        {
            lock (syncRoot)
            {
                // Same replace-by-RefID rule for tiled templates.
                if (_tileTemplates.ContainsKey(template.RefID))
                {
                    _tileTemplates[template.RefID] = template;
                }
                else
                {
                    _tileTemplates.Add(template.RefID, template);
                }
            }
        }

        void FixIndicatorItemsFlags(Template template)
        {
            if (!_batchLoading)
            {
                // Outside Startup every loaded or restored template gets DataMgr's indicator fix;
                // during Startup this is skipped by the batch flag.
                DataMgr.Instance.FixTemplateIndicators(template);
            }
        }
    }
}
