namespace SudokuSolverMobile
{
    /// <summary>
    /// Folders of the device; each platform registers its own.
    /// </summary>
    public interface IDevicePathsService
    {
        string GetDownloadsPath();
        string GetExternalStorageDirectory();
    }
}
