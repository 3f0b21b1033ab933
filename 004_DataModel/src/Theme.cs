/*
 * Defines a plain Theme entity with a name and description, and UserData, a record of stored user
 * data whose last-modified time is read back marked as UTC and is also offered in local time.
 */
using System;

namespace DataModel
{
	public class Theme : Entity
	{
		public string Name { get; set; }

		public string Description { get; set; }

		public Theme()
		{
		}
	}

	public class UserData
	{
		public int ID { get; set; }

		public string Name { get; set; }

		private DateTime lastModified;
		public DateTime LastModified
		{
			get
			{
				// SpecifyKind only relabels the value: a stored 10:00 of any kind reads back as
				// 10:00 UTC, with no conversion.
				return DateTime.SpecifyKind(lastModified, DateTimeKind.Utc);
			}
			set
			{
				lastModified = value;
			}
		}

		public UserDataType Type { get; set; }

		public string Data { get; set; }

		public int DataItemCount { get; set; }

		public string ClientId { get; set; }

		public DateTime LastModifiedLocal => LastModified.ToLocalTime();

		public string LastModifiedLocalString => LastModifiedLocal.ToLocalTime().ToShortDateString() + " " + LastModifiedLocal.ToLocalTime().ToShortTimeString();
	}
}
