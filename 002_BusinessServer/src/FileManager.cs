/*
 * Keeps one domain object of type T loaded from, or created for, a single file, under a singleton
 * per concrete manager. The file's location is held in three fields, directory, name and
 * extension, and the Path property rebuilds the full path from them. Each public method takes
 * syncRoot and hands off to a protected virtual Do method, so derived managers change behaviour by
 * overriding those. Startup ensures the home folder exists. Open closes the current object before
 * it rewrites the path fields and deserializes through the optional serialization strategy. SaveAs
 * rewrites the path fields before saving.
 */
namespace BusinessServer
{
    using DataModel;
    using Shared;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Utility.Helpers;

    public abstract partial class FileManager<S, T> : ThreadsafeSingleton<S> where S : FileManager<S, T> where T : IDomainEntity, new()
    {
        /// <summary>
        /// The loaded or newly created object; it is null until New or a successful open assigns
        /// it, and Name and DoCleanup test it.
        /// </summary>
        protected T current;
        protected string name;
        protected string extension;
        protected string directory;
        /// <summary>
        /// The home folder is created by DoStartup and always scanned by ListAvailable, while
        /// directory follows the current file and may point elsewhere.
        /// </summary>
        protected string homeDirectory;
        protected string baseDirectory;
        /// <summary>
        /// This is optional; while it is null, DoOpen leaves current unchanged.
        /// </summary>
        protected IFileSerializationStrategy<T> serializationStrategy;

        public virtual T Current
        {
            get
            {
                return this.current;
            }
            set
            {
                this.current = value;
            }
        }

        public string Directory
        {
            get
            {
                return this.directory;
            }
            set
            {
                // A folder that does not exist is ignored silently, and the previous value is
                // kept.
                if (System.IO.Directory.Exists(value))
                {
                    this.directory = value;
                }
            }
        }

        public string Path
        {
            get
            {
                // If any of the three parts is missing, or the folder is gone, the result is
                // empty; otherwise "C:\\data\\", "plan" and ".xml" give "C:\\data\\plan.xml".
                if (StringHelper.HasValue(this.directory) && StringHelper.HasValue(this.name) && StringHelper.HasValue(this.extension) && System.IO.Directory.Exists(this.directory))
                {
                    return System.IO.Path.Combine(this.directory, this.name + this.extension);
                }
                return string.Empty;
            }
        }

        public string Name
        {
            get
            {
                // The name comes from the rebuilt Path rather than the name field, so a name set
                // without a valid folder still reads as "Unnamed".
                if ((this.Current != null) && (string.Empty != this.Path))
                {
                    return System.IO.Path.GetFileNameWithoutExtension(this.Path);
                }
                return "Unnamed";
            }
        }

        public IFileSerializationStrategy<T> Serializer
        {
            get
            {
                if (this.serializationStrategy == null)
                {
                    return null;
                }
                return this.serializationStrategy;
            }
            set
            {
                this.serializationStrategy = value;
            }
        }

        public void Startup(INonVolatileSchemaManager schemaManager)
        {
            lock (syncRoot)
            {
                this.DoStartup(schemaManager);
            }
        }

        public void Open(string filePath, bool saveCurrentIfChanged = false)
        {
            lock (syncRoot)
            {
                // DoClose runs before DoOpen rewrites directory, name and extension, so anything
                // it does through Path still refers to the file being closed.
                DoClose(saveCurrentIfChanged);
                DoOpen(filePath);
            }
        }

        public void Close()
        {
            lock (syncRoot)
            {
                DoClose(false);
            }
        }

        public void Save()
        {
            lock (syncRoot)
            {
                this.DoSave();
            }
        }

        public void SaveAs(string newFilePath)
        {
            lock (syncRoot)
            {
                // If the new folder does not exist, this throws before DoSave runs, and the old
                // path fields stay in place.
                this.DoUpdatePathInfo(newFilePath);
                this.DoSave();
            }
        }

        public T New(string name)
        {
            lock (syncRoot)
            {
                // Replacing the current instance with a new, empty set.
                name = name.Replace(':', '_');
                name = name.Replace('/', '_');
                name = name.Replace('\\', '_');
                // For example, "Q1/Q2:old" becomes "Q1_Q2_old", which then serves as the file name
                // part of Path.
                this.name = name;
                return this.DoCreateNew(name);
            }
        }

        public List<string> ListAvailable()
        {
            lock (syncRoot)
            {
                List<string> filenames = new List<string>();
                // The list holds full paths, and a file qualifies when its path ends with the
                // current extension.
                foreach (string fullName in System.IO.Directory.GetFiles(homeDirectory))
                {
                    if (fullName.EndsWith(this.extension))
                    {
                        filenames.Add(fullName);
                    }
                }
                // Trailing separators are trimmed before comparing, so "C:\\data\\" and "C:\\data"
                // count as one folder and its files are not listed twice.
                if (directory.TrimEnd(System.IO.Path.DirectorySeparatorChar) != homeDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar))
                {
                    foreach (string fullName in System.IO.Directory.GetFiles(directory))
                    {
                        if (fullName.EndsWith(this.extension))
                        {
                            filenames.Add(fullName);
                        }
                    }
                }
                return filenames;
            }
        }

        protected void DoUpdatePathInfo(string newFilePath)
        {
            // The trailing separator keeps the stored directory in the same form as other callers
            // expect; GetDirectoryName returns null for a root path, which yields a bare separator.
            string newDir = System.IO.Path.GetDirectoryName(newFilePath) + System.IO.Path.DirectorySeparatorChar;
            // The existence check comes before any field is assigned, so a failed call leaves the
            // earlier path fully intact.
            if (!System.IO.Directory.Exists(newDir))
            {
                throw new InvalidOperationException("You try to access folder that does not exist: " + newDir);
            }
            this.directory = newDir;
            // For "C:\\data\\plan.xml", this leaves directory "C:\\data\\", name "plan" and
            // extension ".xml".
            this.name = System.IO.Path.GetFileNameWithoutExtension(newFilePath);
            this.extension = System.IO.Path.GetExtension(newFilePath);
        }

        protected virtual void DoStartup(INonVolatileSchemaManager schemaManager)
        {
            if (!System.IO.Directory.Exists(this.homeDirectory))
            {
                // CreateDirectory also creates any missing parent folders.
                System.IO.Directory.CreateDirectory(this.homeDirectory);
            }
        }

        protected FileManager()
        {
        }

        protected virtual void DoCleanup()
        {
            if (this.current != null)
            {
                // Close takes syncRoot again; C# locks are reentrant for the same thread, so this
                // also works from a caller that already holds it.
                this.Close();
            }
        }

        protected virtual void DoOpen(string filePath)
        {
            // The path fields must be updated first, because the parameterless DoOpen reads the
            // file through Path.
            this.DoUpdatePathInfo(filePath);
            this.DoOpen();
        }

        protected virtual T DoCreateNew(string name)
        {
            this.name = name;
            // The new() constraint on T allows this, and the previous object is replaced without
            // being saved.
            T cur = new T();
            this.current = cur;
            return cur;
        }

        protected virtual void DoOpen()
        {
            // If there is no serializer or no file at Path, current is left as it was before this
            // call.
            if (this.Serializer != null && System.IO.File.Exists(Path))
            {
                this.current = this.Serializer.Deserialize(Path);
            }
        }
    }
}
