/*
 * Decides whether an exception means the data subscription or client licence was refused, so
 * callers in DownloadTODS rethrow those and swallow the rest. It looks only at the innermost
 * exception. The locally thrown ClientGeneratedDataSubscriptionException always counts. WCF fault,
 * communication and timeout errors count when their message contains one of two phrases, and a web
 * error counts only for a 400 response whose status description begins with one of them.
 */
using System;
using System.Net;
using System.ServiceModel;
using Utility.Helpers;

namespace BusinessServer {

    public static class ExceptionExtensions {
        private const string DATA_SUBSCRIPTION_NOT_ACTIVE = "data subscription is not active";
        private const string INVALID_CLIENT_LICENSE = "invalid client license";

        public static bool IsDataSubscriptionException(this Exception exception) {
            bool isDataSubscription = false;
            var innerException = exception.GetBaseException();
            if (innerException is ClientGeneratedDataSubscriptionException) {
                isDataSubscription = true;
            } else if (innerException is FaultException || innerException is CommunicationException || innerException is TimeoutException) {
                isDataSubscription = StringHelper.Has(innerException.Message, DATA_SUBSCRIPTION_NOT_ACTIVE) || StringHelper.Has(innerException.Message, INVALID_CLIENT_LICENSE);
            } else if (innerException is WebException webException) {
                var resp = webException.Response as HttpWebResponse;
                isDataSubscription = resp != null && resp.StatusCode == HttpStatusCode.BadRequest && (StringHelper.HasPrefix(resp.StatusDescription, INVALID_CLIENT_LICENSE) || StringHelper.HasPrefix(resp.StatusDescription, DATA_SUBSCRIPTION_NOT_ACTIVE));
            }
            return isDataSubscription;
        }
    }
}
