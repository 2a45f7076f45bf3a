namespace Zaltenor.Toys
{
    /// <summary>
    /// Indexes of common icons in shell32.dll, for ExtractIcons.GetShellIcon.
    /// </summary>
    public enum ShellIconIndex : int
    {
        UnknownFile  = 0,
        Document     = 1,
        Application  = 2,
        FolderClosed = 3,
        FolderOpen   = 4,
        Floppy       = 6,
        HardDisk     = 8,
        NetworkDrive = 9,
        CDDrive      = 11,
        Printer      = 16,
        RecycleBin   = 31,
    }
}
