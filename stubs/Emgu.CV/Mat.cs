// Stand-in for Emgu.CV (not served by any registry here): the image types the app uses, each
// holding an OpenCvSharp image, so that the pixels are OpenCV's own.
using System.Drawing;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    public class Mat
    {
        internal readonly OpenCvSharp.Mat Inner;

        internal Mat(OpenCvSharp.Mat inner)
        {
            Inner = inner;
        }

        public Mat(int rows, int cols, DepthType type, int channels)
            : this(new OpenCvSharp.Mat(rows, cols, OpenCvSharp.MatType.MakeType((int)type, channels)))
        {
        }

        public int Rows => Inner.Rows;

        public int Cols => Inner.Cols;

        public int Width => Inner.Width;

        public int Height => Inner.Height;

        public void CopyTo(Mat destination)
        {
            Inner.CopyTo(destination.Inner);
        }

        public Mat Clone()
        {
            return new Mat(Inner.Clone());
        }

        /// <summary>A copy of the pixels as an image; only single channel bytes (Gray, Byte) are read here.</summary>
        public Image<TColor, TDepth> ToImage<TColor, TDepth>()
        {
            return new Image<TColor, TDepth>(Inner.Clone());
        }
    }

    public class Image<TColor, TDepth>
    {
        private readonly OpenCvSharp.Mat _pixels;

        internal Image(OpenCvSharp.Mat pixels)
        {
            _pixels = pixels;
        }

        /// <summary>
        /// The pixel is read as one byte and cast to Gray whatever TColor is, so any other colour
        /// type throws InvalidCastException, whereas Emgu reads the pixel by the image's own colour
        /// and depth.
        /// </summary>
        public TColor this[int row, int column] => (TColor)(object)new Gray(_pixels.At<byte>(row, column));

        public Image<TColor, TDepth> Copy(Rectangle roi)
        {
            return new Image<TColor, TDepth>(new OpenCvSharp.Mat(_pixels, CvInvoke.ToRect(roi)).Clone());
        }

        public Mat Mat => new Mat(_pixels);
    }
}

namespace Emgu.CV.Structure
{
    public struct MCvScalar
    {
        public MCvScalar(double v0)
        {
            _value = v0;
        }

        private readonly double _value;

        internal OpenCvSharp.Scalar ToScalar() => new OpenCvSharp.Scalar(_value);
    }

    public struct Gray
    {
        public Gray(double intensity)
        {
            Intensity = intensity;
        }

        public double Intensity { get; }
    }
}

namespace Emgu.CV.Util
{
    public class VectorOfPoint
    {
        internal readonly Point[] Points;

        public VectorOfPoint(Point[] points)
        {
            Points = points;
        }

        public int Size => Points.Length;

        public Point this[int index] => Points[index];
    }

    public class VectorOfVectorOfPoint
    {
        internal VectorOfPoint[] Vectors = new VectorOfPoint[0];

        public int Size => Vectors.Length;

        public VectorOfPoint this[int index] => Vectors[index];
    }
}

namespace Emgu.CV.CvEnum
{
    // Values are OpenCV's, so they pass on to OpenCvSharp unchanged.
    public enum DepthType { Cv8U = 0 }

    public enum LineType { EightConnected = 8 }

    public enum Inter { Linear = 1 }

    public enum BorderType { Constant = 0 }

    public enum Warp { Default = 0 }

    public enum RetrType { List = 1 }

    public enum ChainApproxMethod { ChainApproxSimple = 2 }

    public enum ColorConversion { Bgr2Gray = 6 }

    public enum AdaptiveThresholdType { GaussianC = 1 }

    public enum ThresholdType { Binary = 0 }

    public enum ImreadModes { Color = 1 }
}
