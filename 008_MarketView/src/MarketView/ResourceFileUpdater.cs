using System;
using System.Collections.Generic;
using System.Linq;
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
		private readonly HashSet<string> usedIds = new HashSet<string>();

		public ResourceFileUpdater(PathManager pathManager)
		{
			sourceDirectory = SourcePathResolver.Invoke(pathManager);
			outputDirectory = PathLeafExtractor.Invoke(pathManager);
			searchDirectory = SingletonHolder0510.Invoke(pathManager);
			searchPattern = MessageFormatter2.Call(ResourceStrings.Lookup(5737), LayerCompositor.Invoke(pathManager));
		}

		/// <summary>
		/// Each file yields up to three results, one per variant, in the order processed.
		/// </summary>
		public FileResult[] ProcessFiles()
		{
			// Called on the shared results list before the files are processed.
			InstanceHolder051.Invoke(results);
			foreach (string item in FindFiles())
			{
				UpdateFile(item, ResourceStrings.Lookup(120641));
				UpdateFile(item, ResourceStrings.Lookup(120656));
				UpdateFile(item, ResourceStrings.Lookup(120669));
			}
			return ListToArray.Invoke(results);
		}

		public List<string> FindFiles()
		{
			return Enumerable.ToList(DirectoryFileLister.Call(searchDirectory, searchPattern));
		}

		private void UpdateFile(string filePath, string variant)
		{
			try
			{
				string baseName = FileReader.Call(filePath);
				// The document is loaded again for every variant, so edits made for one variant
				// never carry into another.
				XDocument document = Holder090.Call(filePath);
				XElement markerElement = InfoTip.Invoke(AccountSession.Invoke(document), SelfInstanceHolder007.Call(ResourceStrings.Lookup(120686)));
				// Three cases: a marker with a value is rewritten only when the check on its value
				// passes, a marker without a value is set to empty, and a missing marker is added
				// with an empty value.
				if (markerElement != null && Holder0772.Call(markerElement) != null)
				{
					if (SelfInstanceHolder006.Invoke(Holder0772.Invoke(markerElement), ResourceStrings.Lookup(120699)))
					{
						// The 4 is passed unchanged to the call that builds the new marker value.
						ElementValueSetter.Invoke(markerElement, SingletonMarker032.Invoke(Holder0772.Invoke(markerElement), 4, ResourceStrings.Lookup(120710)));
					}
				}
				else if (markerElement != null)
				{
					ElementValueSetter.Invoke(markerElement, "");
				}
				else
				{
					InstanceHolder73.Invoke(AccountSession.Invoke(document), NameCreator.Call(SelfInstanceHolder007.Call(ResourceStrings.Lookup(120686)), ""));
				}

				XElement idElement = InfoTip.Invoke(AccountSession.Invoke(document), SelfInstanceHolder007.Call(ResourceStrings.Lookup(120713)));
				// The id is replaced with a fresh value when the check on usedIds succeeds for the
				// current id; usedIds is never cleared between files or variants, so it spans the
				// whole run of this instance.
				if (InstanceHolder060.Invoke(usedIds, (idElement != null) ? Holder0772.Call(idElement) : null))
				{
					ElementValueSetter.Invoke(idElement, SharedHolder0292.Call().ToString());
				}

				// Runs after the replacement above, so it acts on the final id of this variant's
				// copy, not the one read from the file.
				bool isNewId = UniqueSetRemover.Invoke(usedIds, Holder0772.Invoke(idElement));
				XElement flagElement = InfoTip.Invoke(AccountSession.Invoke(document), SelfInstanceHolder007.Call(ResourceStrings.Lookup(120724)));
				if (flagElement == null)
				{
					InstanceHolder73.Invoke(AccountSession.Invoke(document), NameCreator.Call(SelfInstanceHolder007.Call(ResourceStrings.Lookup(120724)), ResourceStrings.Lookup(120771)));
				}
				else
				{
					ElementValueSetter.Invoke(flagElement, ResourceStrings.Lookup(120771));
				}

				// FirstOrDefault yields null when no child matches; the lookups below then receive
				// a null container, and any resulting exception is caught and reported as a
				// failure for this file and variant.
				XElement container = Enumerable.FirstOrDefault(ChildElementsProvider.Invoke(AccountSession.Invoke(document)), (XElement _) => StringEqualityChecker.Call(AttributeReader.Invoke(_), SelfInstanceHolder007.Call(ResourceStrings.Lookup(211829))));
				XElement targetNode = Enumerable.FirstOrDefault(ChildElementsProvider.Invoke(container), (XElement _) => StringEqualityChecker.Call(AttributeReader.Invoke(_), SelfInstanceHolder007.Call(ResourceStrings.Lookup(7206))));
				XElement keyNode = Enumerable.FirstOrDefault(ChildElementsProvider.Invoke(container), (XElement _) => StringEqualityChecker.Call(AttributeReader.Invoke(_), SelfInstanceHolder007.Call(ResourceStrings.Lookup(120780))));
				XElement valueNode = Enumerable.FirstOrDefault(ChildElementsProvider.Invoke(container), (XElement _) => StringEqualityChecker.Call(AttributeReader.Invoke(_), SelfInstanceHolder007.Call(ResourceStrings.Lookup(120803))));
				XElement selected = null;
				// Each variant removes the two sections it does not keep and re-adds them as new
				// elements under the same names, so the container keeps all three names but only
				// one still holds content.
				if (Davit.Call(variant, ResourceStrings.Lookup(120641)))
				{
					Holder0842.Invoke(keyNode);
					Holder0842.Invoke(valueNode);
					InstanceHolder73.Invoke(container, InstanceHolder0462.Call(SelfInstanceHolder007.Call(ResourceStrings.Lookup(120780))));
					InstanceHolder73.Invoke(container, InstanceHolder0462.Call(SelfInstanceHolder007.Call(ResourceStrings.Lookup(120803))));
					selected = InfoTip.Invoke(targetNode, SelfInstanceHolder007.Call(ResourceStrings.Lookup(95419)));
				}
				else if (Davit.Call(variant, ResourceStrings.Lookup(120656)))
				{
					Holder0842.Invoke(targetNode);
					Holder0842.Invoke(valueNode);
					InstanceHolder73.Invoke(container, InstanceHolder0462.Call(SelfInstanceHolder007.Call(ResourceStrings.Lookup(7206))));
					InstanceHolder73.Invoke(container, InstanceHolder0462.Call(SelfInstanceHolder007.Call(ResourceStrings.Lookup(120803))));
					selected = InfoTip.Invoke(keyNode, SelfInstanceHolder007.Call(ResourceStrings.Lookup(95419)));
				}
				else if (Davit.Call(variant, ResourceStrings.Lookup(120669)))
				{
					Holder0842.Invoke(keyNode);
					Holder0842.Invoke(targetNode);
					InstanceHolder73.Invoke(container, InstanceHolder0462.Call(SelfInstanceHolder007.Call(ResourceStrings.Lookup(7206))));
					InstanceHolder73.Invoke(container, InstanceHolder0462.Call(SelfInstanceHolder007.Call(ResourceStrings.Lookup(120780))));
					selected = InfoTip.Invoke(valueNode, SelfInstanceHolder007.Call(ResourceStrings.Lookup(95419)));
				}
				// selected stays null when the variant matches none of the three names or the kept
				// section lacks the looked-up child; the setting pass is then skipped.
				if (selected != null)
				{
					foreach (XElement item in ChildElementsProvider.Invoke(selected))
					{
						XElement settingElement = InfoTip.Invoke(item, SelfInstanceHolder007.Call(ResourceStrings.Lookup(120834)));
						if (Davit.Call(((settingElement != null) ? Holder0772.Call(settingElement) : null), ResourceStrings.Lookup(120853)))
						{
							ElementValueSetter.Invoke(settingElement, ResourceStrings.Lookup(120874));
						}
					}
				}

				string outputPath = SingletonHolder93.Call(ExtensionChanger.Call(sourceDirectory, MessageFormatter2.Call(baseName, variant)), outputDirectory);
				// An empty output path records the file as Secondary and writes nothing.
				if (EmptyStringChecker.Call(outputPath))
				{
					ResultAdder.Invoke(results, new FileResult(filePath, FileResultKind.Secondary));
				}
				else
				{
					XmlWriterSettings settings = WriterSettingsFactory.Call();
					VergeHolder.Invoke(settings, InstanceHolder042.Call());
					DataKeys.Invoke(settings, true);
					SingletonHolder0994.Invoke(document, BackupTask.Call(ResourceStrings.Lookup(120895), null, null));
					XmlWriter xmlWriter = XmlWriterFactory.Call(outputPath, settings);
					try
					{
						Holder1002.Invoke(document, xmlWriter);
					}
					finally
					{
						// Disposing before the read-back makes sure the writer has flushed and
						// released the file.
						xmlWriter?.Dispose();
					}
					string[] lines = SingletonMarker077.Call(outputPath);
					// The first line of the written file is replaced after saving, so whatever
					// declaration the writer emitted is overwritten; the file is read back in full
					// and rewritten once per variant.
					lines[0] = ResourceStrings.Lookup(120902);
					LineWriter.Call(outputPath, lines);
					ResultAdder.Invoke(results, new FileResult(filePath, FileResultKind.Primary));
				}
			}
			catch (Exception ex)
			{
				ErrorLogger.Call(ex, SingletonHolder1002.Call(ResourceStrings.Lookup(120945), filePath, ResourceStrings.Lookup(120968)));
				ResultAdder.Invoke(results, new FileResult(filePath, FileResultKind.Tertiary));
			}
		}
	}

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
			// A struct constructor must assign every field before the property setters can be
			// used.
			this.originalName = null;
			this.result = default(FileResultKind);
			OriginalName = originalName;
			Result = result;
		}
	}
}
