/*
 * Holds a segment as two PointPixels endpoints, Start and End, in a struct.
 */
namespace SudokuSolverMobile
{
    public struct Line
    {
        public PointPixels Start;
        public PointPixels End;

        public Line(PointPixels start, PointPixels end)
        {
            Start = start;
            End = end;
        }
    }
}
