namespace SudokuSolverMobile
{
    /// <summary>
    /// Short messages shown by the platform (toasts); each platform registers its own.
    /// </summary>
    public interface IWidgetService
    {
        void PrintShortToast(string message);
        void PrintLongToast(string message);
    }
}
