using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.TODataService
{
    /// <summary>
    /// Opens a channel to the data service for each call. The address is the "DataServiceAddress"
    /// setting of the program's configuration, or what the program sets in Address.
    /// </summary>
    public static class DataServiceClient
    {
        public const string AddressSetting = "DataServiceAddress";
        private const string HeaderNamespace = "http://tempuri.org/";
        private static string _address;
        private static readonly ConcurrentDictionary<int, ICommunicationObject> Calls = new ConcurrentDictionary<int, ICommunicationObject>();

        public class LicenseReissuedEventArgs : EventArgs
        {
            public LicenseReissuedEventArgs(DateTime signDate)
            {
                SignDate = signDate;
            }

            public DateTime SignDate { get; }
        }

        /// <summary>
        /// Raised when an answer of the service carries a newly signed licence.
        /// </summary>
        public static event EventHandler<LicenseReissuedEventArgs> LicenseReissued;

        /// <summary>
        /// The end of the data subscription, as the service last told it; null until it does.
        /// </summary>
        public static DateTime? DataSubscriptionExpiryDateUTC { get; private set; }

        public static string Address
        {
            get => _address ?? ConfigurationManager.AppSettings[AddressSetting];
            set => _address = value;
        }

        public static string GetAuthority()
        {
            return string.IsNullOrEmpty(Address) ? "" : new Uri(Address).Authority;
        }

        public static T Invoke<T>(Func<ITODataService, T> call)
        {
            if (string.IsNullOrEmpty(Address))
                throw new EndpointNotFoundException("No data service address is set (" + AddressSetting + ").");
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, SendTimeout = TimeSpan.FromMinutes(5), ReceiveTimeout = TimeSpan.FromMinutes(5) };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            var factory = new ChannelFactory<ITODataService>(binding, new EndpointAddress(Address));
            var channel = factory.CreateChannel();
            var threadId = Thread.CurrentThread.ManagedThreadId;
            Calls[threadId] = factory;
            try
            {
                T result;
                using (new OperationContextScope((IContextChannel)channel))
                {
                    result = call(channel);
                    ReadHeaders(OperationContext.Current?.IncomingMessageHeaders);
                }
                ((ICommunicationObject)channel).Close();
                factory.Close();
                return result;
            }
            catch
            {
                ((ICommunicationObject)channel).Abort();
                factory.Abort();
                throw;
            }
            finally
            {
                Calls.TryRemove(threadId, out _);
            }
        }

        public static Task<T> InvokeAsync<T>(Func<ITODataService, T> call)
        {
            return Task.Run(() => Invoke(call));
        }

        /// <summary>
        /// Aborts the call that the given thread is waiting on; false when it waits on none.
        /// </summary>
        public static bool Abort(int threadId)
        {
            if (!Calls.TryRemove(threadId, out var call))
                return false;
            call.Abort();
            return true;
        }

        private static void ReadHeaders(MessageHeaders headers)
        {
            if (headers == null)
                return;
            var i = headers.FindHeader("DataSubscriptionExpiryDateUTC", HeaderNamespace);
            if (i >= 0)
                DataSubscriptionExpiryDateUTC = headers.GetHeader<DateTime>(i);
            i = headers.FindHeader("LicenseSignDate", HeaderNamespace);
            if (i >= 0)
                LicenseReissued?.Invoke(null, new LicenseReissuedEventArgs(headers.GetHeader<DateTime>(i)));
        }
    }
}
