using System;

namespace DataModel
{
	/// <summary>
	/// One row of the product database's Provider table: a data provider and how to reach it.
	/// </summary>
	[Serializable]
	public class Provider : Entity
	{
		private MyData current;
		private MyData? backup;

		public Provider()
		{
		}

		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);
			if (source is Provider provider)
			{
				current = provider.current;
			}
		}

		protected override void InitializeData()
		{
			base.InitializeData();
			current.Name = string.Empty;
			current.DisplayName = string.Empty;
		}

		protected override void DoBackupInstanceData()
		{
			base.DoBackupInstanceData();
			backup = current;
		}

		protected override void DoClearBackupData()
		{
			base.DoClearBackupData();
			backup = null;
		}

		protected override void DoRestoreInstanceData()
		{
			base.DoRestoreInstanceData();
			current = backup.Value;
			backup = null;
		}

		public string Name { get { return current.Name; } set { SetWithNotification(ref current.Name, value ?? string.Empty); } }
		public string DisplayName { get { return current.DisplayName; } set { SetWithNotification(ref current.DisplayName, value ?? string.Empty); } }
		public string Server { get { return current.Server; } set { SetWithNotification(ref current.Server, value); } }
		public string DataPath { get { return current.DataPath; } set { SetWithNotification(ref current.DataPath, value); } }
		public string Url { get { return current.Url; } set { SetWithNotification(ref current.Url, value); } }
		public string UserName { get { return current.UserName; } set { SetWithNotification(ref current.UserName, value); } }
		public string Password { get { return current.Password; } set { SetWithNotification(ref current.Password, value); } }
		public bool IsActive { get { return current.IsActive; } set { SetWithNotification(ref current.IsActive, value); } }
		public bool IsIntraDay { get { return current.IsIntraDay; } set { SetWithNotification(ref current.IsIntraDay, value); } }

		private struct MyData
		{
			public string Name;
			public string DisplayName;
			public string Server;
			public string DataPath;
			public string Url;
			public string UserName;
			public string Password;
			public bool IsActive;
			public bool IsIntraDay;
		}
	}
}
