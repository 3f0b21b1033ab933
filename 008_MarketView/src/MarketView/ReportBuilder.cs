/*
 * Turns an exception into an indented JSON error report. ToReportJson fills a private
 * ReportPayload with a one-line gist, the exception itself, the current time, product and device
 * identifiers, machine name, OS version and three culture settings, then serializes it with
 * Newtonsoft.Json. The gist starts with GetLockingProcessInfo's description of the processes
 * holding a locked file, or with the base exception's type name when that comes back empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using ModelView;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace MarketView
{
	/// <summary>
	/// Serves all errors reporters.
	/// </summary>
	internal static class ReportBuilder
	{
		#region Exception Extensions

		public static string ToReportJson(this Exception exception, string tags = null)
		{
			var report = new ReportPayload
			{
				Gist = Gist(exception, tags),
				Exception = exception,
				DateTime = DateTimeOffset.Now,
				ProductInfo = new AppVersionInfo(),
				DeviceId = Slps.LicenseOperations.DeviceId,
				LicenseDeviceId = Slps.License.GetDeviceId(),
				MachineInfo = Environment.MachineName,
				OSVersion = Environment.OSVersion,
				InstalledUICulture = CultureInfo.InstalledUICulture,
				CurrentUICulture = CultureInfo.CurrentUICulture,
				CurrentCulture = CultureInfo.CurrentCulture,
				Tags = tags
			};

			var payload = JsonConvert.SerializeObject(report, Formatting.Indented);

			return payload;
		}

		/// <summary>
		/// The prologue is appended after a dot unless it is null or empty, and only the message
		/// text before its first line break is kept; a message "Bad data\r\nmore" with prologue
		/// "A|B" gives a gist ending in "Bad data.A|B".
		/// </summary>
		private static string Gist(Exception exception, string prologue)
		{
			var headline = exception.GetLockingProcessInfo();
			if (headline == "")
			{
				headline = exception.GetBaseException().GetType().FullName;
			}

			var message = exception.Message.Split('\r', '\n')[0];

			var userDescription = "";
			if (!String.IsNullOrEmpty(prologue))
			{
				userDescription = $".{prologue}";
			}

			return $"{headline}{message}{userDescription}";
		}

		#endregion Exception Extensions

		#region Environment

		/// <summary>
		/// Describes the processes that lock the file named by an IOException.
		/// </summary>
		public static string GetLockingProcessInfo(this Exception exception)
		{
			try
			{
				var baseException = exception.GetBaseException();
				// The exact type test means subclasses such as FileNotFoundException are never
				// inspected.
				if (baseException.GetType() == typeof(IOException))
				{
					var message = baseException.Message;
					const string KEY = "' because it is being used by another process.";
					const string END_MARK = "'";
					var keyStart = message.IndexOf(KEY);
					// The message is cut off before the key text, and the part after its first '\''
					// is then passed on as the file name.
					if (keyStart > -1)
					{
						// cut string
						var substr = message.Substring(0, keyStart);
						// extract filename
						var endStart = substr.IndexOf(END_MARK);
						if (endStart > -1)
						{
							// A message like "The process cannot access the file 'C:\data.txt'
							// because it is being used by another process." is cut to text ending
							// in 'C:\data.txt, and taking what follows the first quote leaves
							// C:\data.txt.
							substr = substr.Substring(endStart + 1);
							List<Process> processes = null;
							// The processes list is read only when this call returns zero.
							if (Tools.WhoIsLocking(Enumerable.Repeat(substr, 1), ref processes) == 0)
							{
								if (processes.Count > 0)
								{
									var fmt = (processes.Count == 1)
										? "1 process is locking the file:"
										: "{0} processes are locking the file";
									// At most three processes are listed, one per line; a process
									// whose MainModule is null shows only its name.
									var fxt = String.Join(
										"\n",
										processes
											.Take(3)
											.Select(process => $"{process.ProcessName} {process.MainModule?.FileName}"));
									return string.Concat(new[]
									{
										"(",
										substr,
										")",
										fmt,
										"\n",
										fxt,
										"\n"
									});
								}
							}
						}
					}
				}
			}
			catch { }

			// Any failure while parsing or querying processes is swallowed, so callers get an
			// empty string rather than a second exception.
			return "";
		}

		#endregion Environment

		/// <summary>
		/// JsonProperty pins the JSON keys, so renaming a field does not change the report layout.
		/// </summary>
		private sealed class ReportPayload
		{
			[JsonProperty("Gist")]
			public string Gist;

			[JsonProperty("ProductInfo")]
			public AppVersionInfo ProductInfo;

			[JsonProperty("Exception")]
			public Exception Exception;

			[JsonProperty("Tags")]
			public string Tags;

			[JsonProperty("DateTime")]
			public DateTimeOffset DateTime;

			[JsonProperty("DeviceId")]
			public string DeviceId;

			[JsonProperty("LicenseDeviceId")]
			public string LicenseDeviceId;

			[JsonProperty("MachineInfo")]
			public string MachineInfo;

			[JsonProperty("OSVersion")]
			public OperatingSystem OSVersion;

			[JsonProperty("InstalledUICulture")]
			public CultureInfo InstalledUICulture;

			[JsonProperty("CurrentUICulture")]
			public CultureInfo CurrentUICulture;

			[JsonProperty("CurrentCulture")]
			public CultureInfo CurrentCulture;
		}
	}
}
