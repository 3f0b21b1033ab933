/*
 * Reads each template file that matches a pattern in one directory and writes three variants of
 * it. Each variant keeps one of three child nodes of a container element and replaces the other
 * two with empty elements. ProcessFiles gets the paths from FindFiles and calls UpdateFile once
 * per variant. The results list and the set of used ids are instance state shared by these calls.
 * The id set is never cleared, so an id seen earlier is swapped for a new GUID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Shared;
using Utility;

namespace MarketView
{
	internal sealed class ResourceFileUpdater
	{
		private readonly string sourceDirectory;
		private readonly string outputDirectory;
		private readonly string searchDirectory;
		private readonly string searchPattern;
		private readonly List<FileResult> results = new List<FileResult>();
		/// <summary>
		/// Holds every id written so far by this instance, across all files and variants.
		/// </summary>
		private readonly HashSet<string> usedIds = new HashSet<string>();

		public ResourceFileUpdater(PathManager pathManager)
		{
			sourceDirectory = pathManager.PublicTemplatesDirectory;
			outputDirectory = pathManager.TemplateExtension;
			searchDirectory = pathManager.PublicTemplatesDirectory;
			// The pattern is a looked-up prefix followed by the template extension.
			searchPattern = ResourceStrings.Lookup(5737) + pathManager.TemplateExtension;
		}

		public FileResult[] ProcessFiles()
		{
			// Only the results are reset here, so a second call still treats ids from the first
			// call as taken.
			results.Clear();
			foreach (string item in FindFiles())
			{
				// Each call reloads the file from disk, so one variant's edits never carry into
				// the next. The id does carry over: the first variant stores the file's id, and
				// the second and third find it in the set and get fresh GUIDs.
				UpdateFile(item, ResourceStrings.Lookup(120641));
				UpdateFile(item, ResourceStrings.Lookup(120656));
				UpdateFile(item, ResourceStrings.Lookup(120669));
			}
			return results.ToArray();
		}

		public List<string> FindFiles()
		{
			return Enumerable.ToList(Directory.GetFiles(searchDirectory, searchPattern));
		}

		private void UpdateFile(string filePath, string variant)
		{
			try
			{
				string baseName = Path.GetFileNameWithoutExtension(filePath);
				XDocument document = XDocument.Load(filePath);
				XElement markerElement = document.Root.Element(XName.Get(ResourceStrings.Lookup(120686)));
				if (markerElement != null && markerElement.Value != null)
				{
					if (markerElement.Value.StartsWith(ResourceStrings.Lookup(120699)))
					{
						// If the value is shorter than four characters, Insert throws and the
						// catch records the file as Tertiary.
						markerElement.Value = markerElement.Value.Insert(4, ResourceStrings.Lookup(120710));
					}
				}
				else if (markerElement != null)
				{
					markerElement.Value = "";
				}
				else
				{
					document.Root.Add(new XElement(XName.Get(ResourceStrings.Lookup(120686)), ""));
				}

				XElement idElement = document.Root.Element(XName.Get(ResourceStrings.Lookup(120713)));
				if (usedIds.Contains((idElement != null) ? idElement.Value : null))
				{
					idElement.Value = Guid.NewGuid().ToString();
				}

				bool isNewId = usedIds.Add(idElement.Value);
				XElement flagElement = document.Root.Element(XName.Get(ResourceStrings.Lookup(120724)));
				if (flagElement == null)
				{
					document.Root.Add(new XElement(XName.Get(ResourceStrings.Lookup(120724)), ResourceStrings.Lookup(120771)));
				}
				else
				{
					flagElement.Value = ResourceStrings.Lookup(120771);
				}

				// If the container or one of its three children is missing, a later member access
				// throws and the file is recorded as Tertiary.
				XElement container = Enumerable.FirstOrDefault(document.Root.Elements(), (XElement _) => _.Name == XName.Get(ResourceStrings.Lookup(211829)));
				XElement targetNode = Enumerable.FirstOrDefault(container.Elements(), (XElement _) => _.Name == XName.Get(ResourceStrings.Lookup(7206)));
				XElement keyNode = Enumerable.FirstOrDefault(container.Elements(), (XElement _) => _.Name == XName.Get(ResourceStrings.Lookup(120780)));
				XElement valueNode = Enumerable.FirstOrDefault(container.Elements(), (XElement _) => _.Name == XName.Get(ResourceStrings.Lookup(120803)));
				XElement selected = null;
				// In each branch, the two dropped nodes are re-added as empty elements at the end
				// of the container, so the container's child order changes. The kept node supplies
				// the collection edited below.
				if (variant == ResourceStrings.Lookup(120641))
				{
					keyNode.Remove();
					valueNode.Remove();
					container.Add(new XElement(XName.Get(ResourceStrings.Lookup(120780))));
					container.Add(new XElement(XName.Get(ResourceStrings.Lookup(120803))));
					selected = targetNode.Element(XName.Get(ResourceStrings.Lookup(95419)));
				}
				else if (variant == ResourceStrings.Lookup(120656))
				{
					targetNode.Remove();
					valueNode.Remove();
					container.Add(new XElement(XName.Get(ResourceStrings.Lookup(7206))));
					container.Add(new XElement(XName.Get(ResourceStrings.Lookup(120803))));
					selected = keyNode.Element(XName.Get(ResourceStrings.Lookup(95419)));
				}
				else if (variant == ResourceStrings.Lookup(120669))
				{
					keyNode.Remove();
					targetNode.Remove();
					container.Add(new XElement(XName.Get(ResourceStrings.Lookup(7206))));
					container.Add(new XElement(XName.Get(ResourceStrings.Lookup(120780))));
					selected = valueNode.Element(XName.Get(ResourceStrings.Lookup(95419)));
				}
				if (selected != null)
				{
					foreach (XElement item in selected.Elements())
					{
						// Only items whose setting element holds one exact value are switched to
						// the replacement value. Items without that element are left alone.
						XElement settingElement = item.Element(XName.Get(ResourceStrings.Lookup(120834)));
						if (((settingElement != null) ? settingElement.Value : null) == ResourceStrings.Lookup(120853))
						{
							settingElement.Value = ResourceStrings.Lookup(120874);
						}
					}
				}

				// The result is sourceDirectory, then baseName joined with the variant, then
				// outputDirectory.
				string outputPath = Path.Combine(Path.Combine(sourceDirectory, baseName + variant), outputDirectory);
				// An empty path records Secondary and nothing is written.
				if (string.IsNullOrEmpty(outputPath))
				{
					results.Add(new FileResult(filePath, FileResultKind.Secondary));
				}
				else
				{
					XmlWriterSettings settings = new XmlWriterSettings();
					settings.Encoding = Encoding.UTF8;
					settings.Indent = true;
					document.Declaration = new XDeclaration(ResourceStrings.Lookup(120895), null, null);
					XmlWriter xmlWriter = XmlWriter.Create(outputPath, settings);
					try
					{
						document.Save(xmlWriter);
					}
					finally
					{
						xmlWriter?.Dispose();
					}
					// The indented save puts the XML declaration on the first line. That line is
					// then overwritten with a fixed looked-up line.
					string[] lines = File.ReadAllLines(outputPath);
					lines[0] = ResourceStrings.Lookup(120902);
					File.WriteAllLines(outputPath, lines);
					results.Add(new FileResult(filePath, FileResultKind.Primary));
				}
			}
			catch (Exception ex)
			{
				// The exception is logged with the file path. ProcessFiles then goes on with the
				// next variant.
				ErrorLogger.Call(ex, ResourceStrings.Lookup(120945) + filePath + ResourceStrings.Lookup(120968));
				results.Add(new FileResult(filePath, FileResultKind.Tertiary));
			}
		}
	}

	/// <summary>
	/// Pairs an input file path with the outcome of one variant attempt. Neither value can be
	/// changed after construction.
	/// </summary>
	internal struct FileResult
	{
		private string originalName;
		private FileResultKind result;

		public string OriginalName
		{
			get
			{
				return originalName;
			}
			private set
			{
				originalName = value;
			}
		}

		public FileResultKind Result
		{
			get
			{
				return result;
			}
			private set
			{
				result = value;
			}
		}

		public FileResult(string originalName, FileResultKind result)
		{
			// A struct constructor must assign every field before it can call the property
			// setters.
			this.originalName = null;
			this.result = default(FileResultKind);
			OriginalName = originalName;
			Result = result;
		}
	}
}
