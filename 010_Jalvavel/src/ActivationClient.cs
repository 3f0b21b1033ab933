/*
 * Carries out license activation for one product through core activation services. Online
 * activation builds a request blob from the key, the product tuple and the distribution public
 * keys, then sends it. It passes the response blob to the handler given at construction, and the
 * synchronous form blocks on the same asynchronous send. Manual requests and activation addresses
 * come through the advanced interface, which this class also implements and reaches through
 * GetAdvanced. A malformed key surfaces as an ArgumentException that names the key.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Jalvavel.Agent.Activation;
using Jalvavel.Agent.Internal;
using Jalvavel.Agent.Internal.CoreServices;

internal class ActivationClient : IActivateLicenses, IHideObjectMembers, IActivateLicensesAdvanced
{
    private readonly ICoreActivationServices m_coreActivationServices;
    private readonly ReadOnlyCollection<Guid> m_distributionPublicKeys;
    /// <summary>
    /// Receives the response blob after a successful online send and is not reached when the send
    /// faults.
    /// </summary>
    private readonly Action<byte[]> m_handler;
    /// <summary>
    /// All three items go into request creation, and Item2 and Item3 also go with every server call
    /// as control information.
    /// </summary>
    private readonly Tuple<string, string, string> m_productConfig;

    internal ActivationClient(Action<byte[]> blobStorageHandler, ReadOnlyCollection<Guid> distributionPublicKeys,
        ICoreActivationServices coreActivationServices, Tuple<string, string, string> productConfig)
    {
        m_productConfig = productConfig;
        m_handler = blobStorageHandler;
        m_distributionPublicKeys = distributionPublicKeys;
        m_coreActivationServices = coreActivationServices;
    }

    bool IActivateLicenses.IsWellFormedKey(string activationKey)
    {
        if (activationKey == null)
        {
            throw new ArgumentNullException("activationKey");
        }

        return m_coreActivationServices.IsWellFormed(activationKey);
    }

    void IActivateLicenses.OnlineActivate(string activationKey)
    {
        ((IActivateLicenses)this).OnlineActivate(activationKey, null);
    }

    void IActivateLicenses.OnlineActivate(string activationKey, object state)
    {
        var advanced = GetAdvanced();
        var requestBlob = advanced.CreateDeferredRequest(activationKey, state);

        byte[] responseBlob;
        try
        {
            // StartNew with Unwrap turns even a synchronous throw from the send into a task fault,
            // and Result blocks this thread until the response arrives.
            responseBlob = Task.Factory.StartNew(() => advanced.SendDeferredRequestAsync(requestBlob)).Unwrap().Result;
        }
        catch (AggregateException aggregateException)
        {
            // Flatten collapses nested aggregates so that the first underlying exception is
            // rethrown instead of the wrapper. If there is none, the aggregate itself propagates.
            var first = aggregateException.Flatten().InnerException;
            if (first != null)
            {
                throw first;
            }
            throw;
        }

        m_handler(responseBlob);
    }

    Task IActivateLicenses.OnlineActivateAsync(string activationKey)
    {
        return ((IActivateLicenses)this).OnlineActivateAsync(activationKey, null);
    }

    Task IActivateLicenses.OnlineActivateAsync(string activationKey, object state)
    {
        // Request creation runs inside the task, so a null or malformed key faults the returned
        // task instead of throwing from this call.
        return Task.Factory.StartNew(() =>
        {
            var advanced = GetAdvanced();
            var requestBlob = advanced.CreateDeferredRequest(activationKey, state);
            return advanced.SendDeferredRequestAsync(requestBlob);
        }).Unwrap().Then(blob =>
            Task.Factory.StartNew(() =>
            {
                // Runs only after the send succeeded, because Then passes a fault or cancellation
                // straight to the returned task. The returned number only gives StartNew a result
                // type that Then accepts.
                m_handler(blob);
                return 42;
            }));
    }

    Task<int> IActivateLicenses.GetCurrentLicenseRevisionAync(string activationKey)
    {
        // Wrapped the same way, so a synchronous throw from the core call becomes a fault of the
        // returned task.
        return Task.Factory.StartNew(
            () => m_coreActivationServices.GetCurrentRevisionAync(activationKey, QueryControlInformation))
            .Unwrap();
    }

    internal IActivateLicensesAdvanced GetAdvanced()
    {
        return this;
    }

    byte[] IActivateLicensesAdvanced.CreateDeferredRequest(string activationKey, object state)
    {
        // Checked outside the try, so a null key stays an ArgumentNullException rather than the
        // reworded key message.
        if (activationKey == null)
        {
            throw new ArgumentNullException("activationKey");
        }

        try
        {
            return m_coreActivationServices.CreateRequest(activationKey, m_productConfig, m_distributionPublicKeys,
                state);
        }
        catch (ArgumentException)
        {
            // Any ArgumentException from request creation, derived types included, is replaced by
            // one that names the key and points to IsWellFormedKey.
            throw OnInvalidKeyWarning(activationKey);
        }
    }

    string IActivateLicensesAdvanced.CreateManualActivationRequest(string activationKey, object state)
    {
        if (activationKey == null)
        {
            throw new ArgumentNullException("activationKey");
        }

        try
        {
            return m_coreActivationServices.CreateManualActivationRequest(activationKey, m_productConfig, m_distributionPublicKeys,
                state);
        }
        catch (ArgumentException)
        {
            throw OnInvalidKeyWarning(activationKey);
        }
    }

    /// <summary>
    /// Builds the exception without throwing it, and both request builders throw the result
    /// themselves.
    /// </summary>
    private static Exception OnInvalidKeyWarning(string activationKey)
    {
        return new ArgumentException("Supplied key '" + activationKey +
                                     "' does not adhere to standard Activation Key format rules. The " +
                                     typeof (IActivateLicenses).Name +
                                     "IsWellFormedKey() predicate can be used to test validity.",
            "activationKey");
    }

    Task<byte[]> IActivateLicensesAdvanced.SendDeferredRequestAsync(byte[] requestBlob)
    {
        if (requestBlob == null)
        {
            throw new ArgumentNullException("requestBlob");
        }

        return m_coreActivationServices.SendRequestAsync(requestBlob, QueryControlInformation);
    }

    Uri IActivateLicensesAdvanced.ActivationUrl
    {
        // Equals the address for zero previous attempts.
        get { return GetAdvanced().GenerateActivationAddress(0); }
    }

    Uri IActivateLicensesAdvanced.GenerateActivationAddress(int previousAttempts)
    {
        return m_coreActivationServices.ComputeActivationUrl(QueryControlInformation, previousAttempts);
    }

    /// <summary>
    /// Makes a new pair from the product tuple's second and third items on each access.
    /// </summary>
    private Tuple<string, string> QueryControlInformation
    {
        get { return Tuple.Create(m_productConfig.Item2, m_productConfig.Item3); }
    }

    Type IHideObjectMembers.GetType()
    {
        return GetType();
    }
}
