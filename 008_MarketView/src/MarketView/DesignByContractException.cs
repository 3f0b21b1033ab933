using System;

namespace MarketView
{
    /// <summary>
    /// A broken contract of a method: an argument or state the method is not written for.
    /// </summary>
    internal sealed class DesignByContractException : Exception
    {
        public DesignByContractException(string message)
            : base(message)
        {
        }
    }
}
