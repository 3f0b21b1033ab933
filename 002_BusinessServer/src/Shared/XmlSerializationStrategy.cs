/*
 * Saves and loads T objects as XML files with XmlSerializer. Both directions first pass the path
 * through EnsureFileExtension, so a path whose extension matches neither FileExtension nor
 * AltFileExtension is rewritten to use FileExtension. Loading retries a failed read and logs each
 * failure, returning default(T) instead of throwing.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Utility.Logging;
using Utility.Helpers;

namespace Shared
{
    public class XmlSerializationStrategy<T> : IFileSerializationStrategy<T>
        where T : IXmlSerializable
    {
        public string FileExtension { get; set; } = ".xml";

        public string AltFileExtension { get; set; }

        public void Serialize(T serializable, string filePath)
        {
            string appendFilePath = EnsureFileExtension(filePath);
            // The folder is taken from the path as given, before the extension swap. It is only
            // created when the name is non-empty, so a bare file name is written to the current
            // directory.
            string directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            var serializer = new XmlSerializer(typeof(T));
            // FileMode.Create truncates any existing file, and FileShare.Read lets other readers
            // open it during the write.
            var stream = new FileStream(appendFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
            serializer.Serialize(stream, serializable);
            stream.Close();
        }

        public T Deserialize(string filePath)
        {
            string appendFilePath = EnsureFileExtension(filePath);
            if (File.Exists(appendFilePath))
            {
                // Up to three attempts are made. Each exception is logged and the loop tries again
                // at once, with no pause between attempts.
                int nTries = 3;
                while (nTries-- > 0)
                {
                    try
                    {
                        var serializer = new XmlSerializer(typeof(T));
                        using (var stream = new FileStream(appendFilePath, FileMode.Open, FileAccess.Read))
                        {
                            T serializable = (T)serializer.Deserialize(stream);
                            Thread.Sleep(50);
                            return serializable;
                        }
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        Log.Error(e, "Cannot access " + filePath);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "Error deserializing {0} from {1}", typeof(T), filePath);
                    }
                }
            }
            else
            {
                Log.Error(String.Format("File {0} does not exist to be deserialized to {1}", filePath, typeof(T)));
            }
            // This is reached when the file is missing or all three attempts failed; for a
            // reference-type T it is null.
            return default(T);
        }

        private string EnsureFileExtension(string filePath)
        {
            // For example, with the default FileExtension, "report.txt" becomes "report.xml",
            // while "report", which has no extension, is returned unchanged.
            if (!Path.GetExtension(filePath).IsSame(FileExtension, AltFileExtension))
            {
                string ext = Path.GetExtension(filePath);
                if (!ext.Equals(string.Empty))
                {
                    return filePath.Replace(ext, FileExtension);
                }
            }
            return filePath;
        }
    }
}
