/*
 * Defines three folder-attribute check modes with the explicit values 0, 1 and 2.
 */
namespace Utility
{
    public enum CheckFolderAttributesMode
    {
        OnelLevel = 0,
        FolderAndQualifiedSubfolders = 1,
        FullCheck = 2
    }
}
