using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BusinessServer;
using DataModel;
using MarketView;
using Shared.TODataService;
using Utility.Logging;

namespace ModelView.ViewModels
{
    /// <summary>
    /// The IntelliScan collections uploaded to the data service (for the mobile app): the list,
    /// deleting, uploading the local files of the same names, and downloading one to open it.
    /// </summary>
    internal sealed class DialogViewModel : ObservableViewModel
    {
        public ObservableCollection<UserData> Items { get; } = new ObservableCollection<UserData>();

        public Task InitializeAsync() => LoadData(true);

        /// <summary>
        /// Reads the list again; with retry unset a failure leaves the list empty without asking.
        /// </summary>
        public async Task LoadData(bool retry)
        {
            try
            {
                var uploaded = await Task.Run(() => UploadDownloadHelpers.Instance.GetUploadedIntelliScanCollections());
                Items.Clear();
                foreach (var (id, name, _, modified, type) in uploaded)
                    Items.Add(new UserData { ID = id, Name = name, LastModified = modified, Type = ToUserDataType(type) });
            }
            catch (Exception e) when (!retry)
            {
                Log.Error(e);
                Items.Clear();
            }
        }

        public async Task Delete(UserData[] items)
        {
            foreach (var item in items)
                await Task.Run(() => BusinessMgr.Instance.DeleteIntelliScan(item.Name, ToUserDataTypes(item.Type)));
            await LoadData(false);
        }

        /// <summary>
        /// Uploads again, for each item, the local IntelliScan file of its name.
        /// </summary>
        public async Task Upload(UserData[] items)
        {
            foreach (var item in items)
            {
                var file = Path.Combine(DataMgr.Paths.IntelliscansDefaultDirectory, item.Name + DataMgr.Paths.IntelliScanExtension);
                await IntelliScanCollectionViewModel.Instance.UploadIntelliScanToTODSDirect(new Uri(file), item.Type);
            }
            await LoadData(false);
        }

        public Task Download(UserData item) =>
            item == null ? Task.CompletedTask : IntelliScanCollectionViewModel.Instance.DownloadAndOpenIntelliScan(item.ID);

        private static DataModel.UserDataType ToUserDataType(UserDataTypes type) =>
            type == UserDataTypes.FirmwideIntelliScanFile ? DataModel.UserDataType.FirmwideIntelliScanFile
            : type == UserDataTypes.SubscriptionIntelliScanFile ? DataModel.UserDataType.SubscriptionIntelliScanFile
            : DataModel.UserDataType.PersonalIntelliScanFile;

        private static UserDataTypes ToUserDataTypes(DataModel.UserDataType type) =>
            type == DataModel.UserDataType.FirmwideIntelliScanFile ? UserDataTypes.FirmwideIntelliScanFile
            : type == DataModel.UserDataType.SubscriptionIntelliScanFile ? UserDataTypes.SubscriptionIntelliScanFile
            : UserDataTypes.PersonalIntelliScanFile;
    }
}
