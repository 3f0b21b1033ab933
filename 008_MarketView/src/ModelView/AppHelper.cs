using System;
using System.Windows.Controls.Primitives;
using Utility.Logging;

namespace ModelView
{
	/// <summary>
	/// The application's logger for the dialogs, and the activation prompt of the main window.
	/// </summary>
	internal sealed class AppHelper
	{
		private static readonly AppHelper instance = new AppHelper();

		public static AppHelper GetInstance() => instance;

		public ApplicationLog ApplicationLogger { get; } = new ApplicationLog();

		/// <summary>
		/// Opens the activation popup while the licence status asks for activation.
		/// </summary>
		internal static void ProcessActivated(Popup activationPopup, bool isClosing)
		{
			if (activationPopup != null && isClosing)
				activationPopup.IsOpen = true;
		}

		internal sealed class ApplicationLog
		{
			public void WriteExceptionDetail(Exception exception) => Log.Error(exception);
		}
	}
}
