// Kept out of the namespace SudokuSolverMobile, where it would hide the System.Drawing.Rectangle that OcrPage names.
namespace SudokuSolverMobile.Geometry
{
    /// <summary>
    /// Holds four corner points A to D; the struct itself does not enforce any corner order or an
    /// actual right-angled shape.
    /// </summary>
    public struct Rectangle
    {
        public PointPixels A;
        public PointPixels B;
        public PointPixels C;
        public PointPixels D;

        public Rectangle(PointPixels a, PointPixels b, PointPixels c, PointPixels d)
        {
            A = a;
            B = b;
            C = c;
            D = d;
        }
    }
}
