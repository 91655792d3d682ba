namespace SudokuSolverMobile
{
    /// <summary>
    /// A cell of a grid: X is the column and Y the row.
    /// </summary>
    public struct Cell
    {
        public int X;
        public int Y;

        public Cell(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
