namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// The all-users folders the installers put shortcuts in (FolderUtils.GetFolderPath).
    /// </summary>
    public enum SpecialFolders
    {
        CommonStartup,
        CommonPrograms,
        CommonDesktopDirectory
    }
}
