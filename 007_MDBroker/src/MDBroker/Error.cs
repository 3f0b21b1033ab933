using System;

namespace MDBroker
{
    /// <summary>
    /// Offered a failure; true when the handler has dealt with it, false to let it be thrown.
    /// </summary>
    public delegate bool Error(Exception ex);
}
