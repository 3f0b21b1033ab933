/*
 * Lists six file comparison keys, valued 0 to 5 in the order declared.
 */
namespace Utility.Logging
{
    public enum FileInfoCompareType
    {
        LastAccessDateTime,
        LastWriteDateTime,
        CreationDateTime,
        Name,
        NameNumeric,
        Extension
    }
}
