// Stand-in for Emgu.CV (not served by any registry here): the OpenCV calls the app makes,
// handed on to OpenCvSharp.
using System.Drawing;
using System.Linq;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using OpenCvSharp;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace Emgu.CV
{
    public static class CvInvoke
    {
        public static Mat Imread(string filename, CvEnum.ImreadModes loadType)
        {
            return new Mat(Cv2.ImRead(filename, (OpenCvSharp.ImreadModes)loadType));
        }

        public static void CvtColor(Mat src, Mat dst, ColorConversion code)
        {
            Cv2.CvtColor(src.Inner, dst.Inner, (ColorConversionCodes)code);
        }

        public static void GaussianBlur(Mat src, Mat dst, Size ksize, double sigmaX)
        {
            Cv2.GaussianBlur(src.Inner, dst.Inner, ToSize(ksize), sigmaX);
        }

        public static void AdaptiveThreshold(Mat src, Mat dst, double maxValue, AdaptiveThresholdType adaptiveType,
            ThresholdType thresholdType, int blockSize, double param1)
        {
            Cv2.AdaptiveThreshold(src.Inner, dst.Inner, maxValue, (AdaptiveThresholdTypes)adaptiveType,
                (ThresholdTypes)thresholdType, blockSize, param1);
        }

        public static void BitwiseNot(Mat src, Mat dst)
        {
            Cv2.BitwiseNot(src.Inner, dst.Inner);
        }

        public static void Dilate(Mat src, Mat dst, Mat element, Point anchor, int iterations, BorderType borderType,
            MCvScalar borderValue)
        {
            Cv2.Dilate(src.Inner, dst.Inner, element?.Inner, ToPoint(anchor), iterations, (BorderTypes)borderType,
                borderValue.ToScalar());
        }

        public static void FindContours(Mat image, VectorOfVectorOfPoint contours, Mat hierarchy, RetrType mode,
            ChainApproxMethod method)
        {
            // The hierarchy argument is left untouched, whereas Emgu fills it with one entry per
            // contour; only the contours come back.
            Cv2.FindContours(image.Inner, out OpenCvSharp.Point[][] found, out HierarchyIndex[] _,
                (RetrievalModes)mode, (ContourApproximationModes)method);
            contours.Vectors = found
                .Select(contour => new VectorOfPoint(contour.Select(p => new Point(p.X, p.Y)).ToArray()))
                .ToArray();
        }

        public static double ContourArea(VectorOfPoint contour)
        {
            return Cv2.ContourArea(contour.Points.Select(ToPoint));
        }

        public static void Rectangle(Mat img, Rectangle rect, MCvScalar color, int thickness, LineType lineType,
            int shift = 0)
        {
            Cv2.Rectangle(img.Inner, ToRect(rect), color.ToScalar(), thickness, (LineTypes)lineType, shift);
        }

        public static void FillConvexPoly(Mat img, VectorOfPoint points, MCvScalar color)
        {
            Cv2.FillConvexPoly(img.Inner, points.Points.Select(ToPoint), color.ToScalar());
        }

        public static void FloodFill(Mat src, Mat mask, Point seedPoint, MCvScalar newVal, out Rectangle rect,
            MCvScalar loDiff, MCvScalar upDiff)
        {
            Rect filled;
            if (mask == null)
            {
                Cv2.FloodFill(src.Inner, ToPoint(seedPoint), newVal.ToScalar(), out filled, loDiff.ToScalar(),
                    upDiff.ToScalar(), FloodFillFlags.Link4);
            }
            else
            {
                Cv2.FloodFill(src.Inner, mask.Inner, ToPoint(seedPoint), newVal.ToScalar(), out filled,
                    loDiff.ToScalar(), upDiff.ToScalar(), FloodFillFlags.Link4);
            }
            rect = new Rectangle(filled.X, filled.Y, filled.Width, filled.Height);
        }

        public static void Resize(Mat src, Mat dst, Size dsize, double fx, double fy, Inter interpolation)
        {
            Cv2.Resize(src.Inner, dst.Inner, ToSize(dsize), fx, fy, (InterpolationFlags)interpolation);
        }

        public static void CopyMakeBorder(Mat src, Mat dst, int top, int bottom, int left, int right,
            BorderType borderType)
        {
            Cv2.CopyMakeBorder(src.Inner, dst.Inner, top, bottom, left, right, (BorderTypes)borderType);
        }

        public static Mat GetPerspectiveTransform(PointF[] src, PointF[] dest)
        {
            return new Mat(Cv2.GetPerspectiveTransform(src.Select(ToPoint2f), dest.Select(ToPoint2f)));
        }

        public static void WarpPerspective(Mat src, Mat dst, Mat mapMatrix, Size dsize, Inter interpolationType,
            Warp warpType, BorderType borderMode, MCvScalar borderValue)
        {
            Cv2.WarpPerspective(src.Inner, dst.Inner, mapMatrix.Inner, ToSize(dsize),
                (InterpolationFlags)((int)interpolationType | (int)warpType), (BorderTypes)borderMode,
                borderValue.ToScalar());
        }

        internal static Rect ToRect(Rectangle rect) => new Rect(rect.X, rect.Y, rect.Width, rect.Height);

        private static OpenCvSharp.Point ToPoint(Point point) => new OpenCvSharp.Point(point.X, point.Y);

        private static Point2f ToPoint2f(PointF point) => new Point2f(point.X, point.Y);

        private static OpenCvSharp.Size ToSize(Size size) => new OpenCvSharp.Size(size.Width, size.Height);
    }
}
