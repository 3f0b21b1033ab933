using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using BusinessServer;
using MarketView;

namespace ModelView
{
	/// <summary>
	/// A new text buffer for a message.
	/// </summary>
	internal static class Fmt
	{
		public static StringBuilder String() => new StringBuilder();
	}

	/// <summary>
	/// Messages by key from the program's string resource, which this build ships empty, so a key
	/// it lacks answers an empty string.
	/// </summary>
	internal static class Loc
	{
		public static string Message(string key) => UiStrings.ResourceManager.GetString(key) ?? string.Empty;
	}

	/// <summary>
	/// Shows a message box on the UI thread, whichever thread asks.
	/// </summary>
	internal sealed class MessageBoxHost
	{
		public static MessageBoxHost Instance { get; } = new MessageBoxHost();

		public void Show(string message) =>
			Application.Current?.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show(message)));
	}

	/// <summary>
	/// The part of the program that a refresh signal goes to.
	/// </summary>
	internal enum Id
	{
		Core,
	}

	/// <summary>
	/// Refresh signals to the data layer.
	/// </summary>
	internal static class R
	{
		/// <summary>
		/// Drops the symbols' cached bars, so their next load reads them from the data service.
		/// </summary>
		public static void SignalUpdateSymbol(Id target, IEnumerable<long> symbolIds)
		{
			if (target == Id.Core)
				BusinessMgr.Instance.ClearCache(symbolIds);
		}
	}
}
