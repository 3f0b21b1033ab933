using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace MarketView
{
	/// <summary>
	/// The start page's editor: the announcements as editable items, and the news file (Xaml) they
	/// make, in the form StartPageReader reads.
	/// </summary>
	internal sealed class StartPageEditorViewModel : ObservableViewModel
	{
		private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
		private static readonly XNamespace XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
		private readonly StartPageViewModel source;

		public StartPageEditorViewModel(StartPageViewModel source)
		{
			this.source = source;
			var items = source.Announcements?.AllItems.Select(item => new AnnouncementItem(source.AnnouncementPermissionOptions, item)) ?? Enumerable.Empty<AnnouncementItem>();
			Items = new ObservableCollection<AnnouncementItem>(items);
			UpdateMoveFlags();
		}

		public ObservableCollection<AnnouncementItem> Items { get; }

		public void AddItem()
		{
			Items.Insert(0, new AnnouncementItem(source.AnnouncementPermissionOptions));
			UpdateMoveFlags();
		}

		public void Move(AnnouncementItem item, int offset)
		{
			var index = Items.IndexOf(item);
			var target = index + offset;
			if (index < 0 || target < 0 || target >= Items.Count)
				return;
			Items.Move(index, target);
			UpdateMoveFlags();
		}

		private void UpdateMoveFlags()
		{
			for (var i = 0; i < Items.Count; i++)
			{
				Items[i].CanMoveUp = i > 0;
				Items[i].CanMoveDown = i < Items.Count - 1;
			}
		}

		/// <summary>
		/// One "NewFeed" document per item not removed: its tags in a leading comment, its date (an
		/// undated item keeps its year below 2000), its text and its link.
		/// </summary>
		public string Xaml =>
			new XElement(Presentation + "ResourceDictionary",
				new XAttribute(XNamespace.Xmlns + "x", XamlNs.NamespaceName),
				Items.Where(item => item.IsAvailable).Select(item => new XElement(Presentation + "FlowDocument",
					new XAttribute(XamlNs + "Key", "NewFeed"),
					new XComment(string.Join("###", item.SelectedPermissions())),
					new XElement(Presentation + "Paragraph", new XAttribute("date", (item.HideDate ? UndatedDate(item.DateUtc) : item.DateUtc).ToString("o"))),
					new XElement(Presentation + "Paragraph", string.IsNullOrEmpty(item.Tail) ? item.Header : item.Header + ". " + item.Tail),
					new XElement(Presentation + "Hyperlink", new XAttribute("NavigateUri", AnnouncementFormatter.Escape(item.Hyperlink ?? "")))))).ToString();

		private static DateTime UndatedDate(DateTime date) => date.Year >= 2900 ? date.AddYears(-1000) : new DateTime(1900, 1, 1);
	}
}
