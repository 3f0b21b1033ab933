/*
 * Classifies an IOException as a sharing violation by searching its Message for a fixed English
 * phrase, so any other wording returns false.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Jalvavel.Agent.Local.Core.Stores
{
    /// <exclude/>
    public static class FileIOExceptionExtensions
    {
        // both hresults and messages are language dependent :(
        public static bool IsSharingViolation(this IOException ex)
        {
            return ex.Message.Contains("it is being used by another process");
        }
    }
}
