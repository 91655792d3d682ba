namespace SudokuSolverMobile
{
    /// <summary>
    /// A point on the canvas in pixels; a value type, so its fields can be set in place inside a Line.
    /// </summary>
    public struct PointPixels
    {
        public int X;
        public int Y;

        public PointPixels(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
