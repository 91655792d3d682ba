/*
 * Reads a photographed sudoku and turns it into 81 numbers. When an image arrives, it is
 * binarised, the largest bordered region is found and its four corners are warped into a square,
 * and that square is cut into a 9×9 grid. Each cell's biggest blob is isolated, scaled and centred
 * on a 28×28 tile, and the tile is read by Tesseract. The numbers are raised through
 * OnImageRecognition in row-major order, then the page pops itself. The Tesseract language files
 * must be on disk before the first recognition, because the engine is built once on first use and
 * then reused.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.OCR;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using Xamarin.Forms;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace SudokuSolverMobile
{
	public class OcrPage : ButtonTextImagePage
	{
		/// <summary>
		/// Raised with one value per cell, where index = row*9 + column: 0 for a blank cell, -1 for
		/// unreadable text, otherwise the parsed number.
		/// </summary>
		public event EventHandler<int[]> OnImageRecognition;
		/// <summary>
		/// Built on the first RecognizeCharacter call from that call's path and language; later
		/// calls reuse it and their path and lang arguments have no effect.
		/// </summary>
		private Tesseract _ocr;
        public void InvokeOnSudokuRecognition(int[] grid)
        {
            if (OnImageRecognition != null)
            {
                OnImageRecognition(this, grid);
            }
        }

        /// <summary>
        /// Creates the folder if needed and downloads &lt;lang&gt;.traineddata only when that file
        /// is absent, so an existing file is kept as it is. The download is synchronous, and a
        /// network failure throws out to the caller.
        /// </summary>
        private static void TesseractDownloadLangFile(String folder, String lang)
        {
            String dataPath = folder;
            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }

            String fileName = Path.Combine(dataPath, String.Format("{0}.traineddata", lang));
            if (!File.Exists(fileName))
            {
                using (WebClient webclient = new WebClient())
                {
                    String source = Tesseract.GetLangFileUrl(lang);
                    Console.WriteLine(String.Format("Downloading file from '{0}' to '{1}'", source, fileName));
                    webclient.DownloadFile(source, fileName);
                    Console.WriteLine(String.Format("Download completed"));
                }
            }
        }

        public OcrPage()
		{
			LoadImages();
			SetMessage("Please wait. This may take a while...");
			// A null image means nothing was loaded, so the handler exits without raising the
			// event or leaving the page.
			OnImageLoaded += async (sender, image) => {
				if (image == null)
				{
					return;
				}

				// FindCornersOfLargestPolygon inverts this binary image in place; it is not used
				// again afterwards.
				var preProcessedImage = PreProcessImage(image);

				var outermostSquare = FindCornersOfLargestPolygon(preProcessedImage);

				// The warp is applied to the original colour image, because GetDigits runs
				// PreProcessImage again and that needs a BGR input.
				var img = CropAndWarp(image, outermostSquare);

				var squares = InferGrid(img);
				
				// 28 is the side length, in pixels, of each normalised cell tile.
				var digits = await GetDigits(img, squares, 28);

				string lang = "eng";
				IDevicePathsService devicePathsService = DependencyService.Get<IDevicePathsService>();
				String folder = devicePathsService.GetDownloadsPath();
				String externalStorageDirectory = devicePathsService.GetExternalStorageDirectory();
				String dataPath = Path.Combine(externalStorageDirectory, folder, "tessdata");
				// Both files must exist before the loop below, because RecognizeCharacter builds
				// the engine from dataPath on its first call.
				TesseractDownloadLangFile(dataPath, lang);
				TesseractDownloadLangFile(dataPath, "osd"); // Orientation and Script Detection (OSD)

				List<int> numbers = new List<int>();
				StringBuilder message = new StringBuilder();
                var counter = 1;
				// counter stays one ahead of i, so counter % 9 == 0 marks the last cell of each
				// row.
				for (int i = 0; i < digits.Count; counter++, i++)
				{
					var result = await RecognizeCharacter(digits[i], dataPath, lang);
                    // Empty text means a blank cell (0); text longer than two characters, not
                    // starting with a digit or not a number becomes -1.
                    if (string.IsNullOrEmpty(result))
                    {
						numbers.Add(0);
					}
                    else if (result.Length > 2 || !char.IsDigit(result[0]) || !Int32.TryParse(result, out int number))
                    {
						numbers.Add(-1);
					}
                    else
                    {
						numbers.Add(number);
					}

					// Lays the values out as a text grid with a line break after every ninth cell.
					String textToAppend = (counter % 9 != 0) ? $" {numbers.Last()} " : $" {numbers.Last()} " + "\n";

					message.Append(" " + textToAppend + " ");
				}

                // Subscribers get the array before the page is popped.
                InvokeOnSudokuRecognition(numbers.ToArray());

                await Navigation.PopAsync();
			};
		}

		/// <summary>
		/// Returns "-1" when Recognize reports a nonzero status; otherwise it returns whatever
		/// UTF-8 text Tesseract read, which may be empty.
		/// </summary>
		private async Task<string> RecognizeCharacter(Mat image, String path, String lang)
		{
			if (_ocr == null)
			{
				_ocr = new Tesseract(path, lang, OcrEngineMode.TesseractOnly);
			}

			_ocr.SetImage(image);

			if (_ocr.Recognize() != 0)
			{
				return "-1";
			}

			return _ocr.GetUTF8Text();
		}

		/// <summary>
		/// Returns one normalised size×size image per entry of squares, in the same order; a cell
		/// that throws is replaced by an all-black size×size image, so the list never drops or reorders
		/// cells.
		/// </summary>
		private async Task<List<Mat>> GetDigits(Mat image, List<Point[]> squares, int size)
		{
			List<Mat> extractedDigits = new List<Mat>(81);
			// The warped colour image is binarised again, so the cells are cut from inverted
			// white-on-black ink.
			Mat processedImage = PreProcessImage(image);

			var dummyMatrix = new Mat(processedImage.Rows, processedImage.Cols, DepthType.Cv8U, 1);
			CvInvoke.Rectangle(dummyMatrix, new Rectangle(0, 0, dummyMatrix.Rows, dummyMatrix.Cols), new MCvScalar(0), -1, LineType.EightConnected, 0);

			for (int i = 0; i < squares.Count; i++)
			{
				try
				{
					// CutFromRect draws each cell's outline onto processedImage itself, so this
					// shared image collects outlines as the loop goes on.
					var extracted = await ExtractDigit(processedImage, squares[i], size, i);

					extractedDigits.Add(extracted);
				}
				catch
				{
					extractedDigits.Add(GenerateFilledMat(size, 0));
				}
			}
			
			return extractedDigits;
		}

		private async Task<Mat> ExtractDigit(Mat image, Point[] boundingBox, int size, int counter)
		{
			// w takes the row count and h the column count. For a 50×50 cell, margin = 100/2.5 =
			// 40, so the feature search starts at (40,40) and moves down to just above (10,10),
			// covering a central 30×30 band.
			var digit = CutFromRect(image, boundingBox);

			int w = digit.Rows;
			int h = digit.Cols;
			int margin = (int)((w + h) / 2.5);

			var roiPoints = await FindLargestFeature(digit, new Point { X = margin, Y = margin }, new Point { X = w - margin, Y = h - margin });
			// The second cut narrows the cell to the bounding box of its largest blob.
			digit = CutFromRect(digit, roiPoints);
			w = roiPoints[1].X - roiPoints[0].X;
			h = roiPoints[1].Y - roiPoints[0].Y;

			try
			{
				if ((w > 0) && (h > 0) && (w * h > 100) && (digit.Rows * digit.Cols > 0))
				{
					return ScaleAndCentre(digit, size, 10);
				}
			}
			catch
			{
				return GenerateFilledMat(size, 0);
			}
			
			return GenerateFilledMat(size, 0);
		}

		/// <summary>
		/// Builds a size×size single-channel image filled with value; with 0 it stands for an empty
		/// cell.
		/// </summary>
		private Mat GenerateFilledMat(int size, int value)
        {
			var matrix = new Mat(size, size, DepthType.Cv8U, 1);
			CvInvoke.Rectangle(matrix, new Rectangle(0, 0, matrix.Rows, matrix.Cols), new MCvScalar(value), -1, LineType.EightConnected, 0);

			return matrix;
		}

		/// <summary>
		/// Fits the longer side to size - margin and centres the shorter one. For a 10-wide,
		/// 20-tall digit with size 28 and margin 10: top = bottom = 5, ratio = 0.9, giving 9×18.
		/// CentrePad(9, 28) gives left 9 and right 10, so the bordered image is already 28×28. The
		/// border is constant black, and background is not read.
		/// </summary>
		private Mat ScaleAndCentre(Mat digit, int size, int margin, int background = 0)
		{
			int height = digit.Height;
			int width = digit.Width;

			int top, bottom;
			int left, right;

			if (height > width)
			{
				top = margin / 2;
				bottom = top;
				double ratio = (double)(size - margin) / height;
				width = Scale(ratio, width);
				height = Scale(ratio, height);
				var padding = CentrePad(width, size);
				left = padding.X;
				right = padding.Y;
			}
			else
			{
				left = margin / 2;
				right = left;
				double ratio = (double)(size - margin) / width;
				width = Scale(ratio, width);
				height = Scale(ratio, height);
				var padding = CentrePad(height, size);
				top = padding.X;
				bottom = padding.Y;
			}

			CvInvoke.Resize(digit, digit, new Size(width, height), 0, 0, Inter.Linear);
			CvInvoke.CopyMakeBorder(digit, digit, top, bottom, left, right, BorderType.Constant);
			// Truncation in Scale can leave the padded image a pixel off, so this last resize
			// forces exactly size×size.
			CvInvoke.Resize(digit, digit, new Size(size, size), 0, 0, Inter.Linear);

			return digit;
		}

		/// <summary>
		/// Splits the free space into X (before) and Y (after). For an even length such as 18 in
		/// 28, both are 5. For an odd length such as 9, X = 9 and Y = 10, so the extra pixel goes
		/// to Y.
		/// </summary>
		private Point CentrePad(int length, int desiredSize)
		{
			var x = (desiredSize - length) / 2.0;
			var y = (length % 2 == 0) ? x : x + 1;

			return new Point { X = (int)x, Y = (int)y };
		}

		private int Scale(double ratio, int length)
		{
			// Truncates toward zero.
			return (int)(ratio * length);
		}

		/// <summary>
		/// Works on a copy. Between point1 and point2 it flood-fills each white (255) component
		/// with 64 and keeps the seed whose fill box has the largest bounding area, not the largest
		/// pixel count.
		/// </summary>
		private async Task<Point[]> FindLargestFeature(Mat inputImage, Point point1, Point point2)
		{
			var image = new Mat(inputImage.Rows, inputImage.Cols, DepthType.Cv8U, 1);
			inputImage.CopyTo(image);
			int rows = image.Height;
			int cols = image.Width;

			int maxArea = 0;
			var seedPoint = new Point();

			var processedImage = image.ToImage<Gray, Byte>();
			// Both loops count down, so point1 must lie beyond point2 on both axes, or nothing is
			// scanned.
			for (int x = point1.X; x > point2.X; --x)
			{
				for (int y = point1.Y; y > point2.Y; --y)
				{
					var pixel = processedImage[y, x];

					if (pixel.Intensity == 255 && x < cols && y < rows)
					{
						CvInvoke.FloodFill(image, null, new Point(x, y), new MCvScalar(64), out var rect, new MCvScalar(), new MCvScalar());

						var size = rect.Width * rect.Height;

						if (size > maxArea)
						{
							maxArea = size;
							seedPoint.X = x;
							seedPoint.Y = y;
						}
						processedImage = image.ToImage<Gray, Byte>();
					}
				}
			}

			// No white pixel in the band: a 2×2 box at point1 is returned, which ExtractDigit
			// rejects as too small.
			if (maxArea == 0)
			{
				return new Point[] { new Point { X = point1.X, Y = point1.Y }, new Point { X = point1.X + 2, Y = point1.Y + 2 } };
			}

			// Turns every remaining white component in the whole image grey, so that only the
			// chosen blob is restored to white next.
			for (int x = 0; x < cols; ++x)
			{
				for (int y = 0; y < rows; ++y)
				{
					var pixel = processedImage[y, x];

					if (pixel.Intensity == 255 && x < cols && y < rows)
					{
						CvInvoke.FloodFill(image, null, new Point(x, y), new MCvScalar(64), out var rect, new MCvScalar(), new MCvScalar());
						processedImage = image.ToImage<Gray, Byte>();
					}
				}
			}

			// OpenCV's flood-fill mask must be two pixels larger than the image on each axis. Fill
			// marks pixels in it and blocks later fills from crossing them.
			var mask = new Mat(rows + 2, cols + 2, DepthType.Cv8U, 1);
			CvInvoke.Rectangle(mask, new Rectangle(0, 0, mask.Rows, mask.Cols), new MCvScalar(0), -1, LineType.EightConnected, 0);

			// Refills the largest component, which is grey at this point, back to white, and
			// records it in the mask.
			CvInvoke.FloodFill(image, mask, seedPoint, new MCvScalar(255), out var _, new MCvScalar(), new MCvScalar());

			processedImage = image.ToImage<Gray, Byte>();

			var topCrop = rows;
			var bottomCrop = 0;

			var leftCrop = cols;
			var rightCrop = 0;

			// Blacks out every grey pixel and tracks the min/max row and column of the white
			// pixels left. This yields the blob's bounding box as [(left, top), (right, bottom)].
			for (int cols_i = 0; cols_i < cols; cols_i++)
			{
				for (int rows_i = 0; rows_i < rows; rows_i++)
				{
					var pixel = processedImage[rows_i, cols_i];
					if (pixel.Intensity == 64) // Hide points that are part of the largest feature, so this is the second largest feature, if any. Take it into consideration for cropping purposes
					{
						CvInvoke.FloodFill(image, mask, new Point { X = cols_i, Y = rows_i }, new MCvScalar(0), out var _, new MCvScalar(), new MCvScalar());
						processedImage = image.ToImage<Gray, Byte>();
					}

					pixel = processedImage[rows_i, cols_i]; // Reevaluating the pixel after the floodfilling of 64s in case it was affected as well
					if (pixel.Intensity == 255)
					{
						topCrop = (rows_i < topCrop) ? rows_i : topCrop;
						bottomCrop = (rows_i > bottomCrop) ? rows_i : bottomCrop;

						leftCrop = (cols_i < leftCrop) ? cols_i : leftCrop;
						rightCrop = (cols_i > rightCrop) ? cols_i : rightCrop;
					}
				}
			}

			return new Point[] { new Point { X = leftCrop, Y = topCrop }, new Point { X = rightCrop, Y = bottomCrop } };
		}

		/// <summary>
		/// square[0] is the top-left corner and square[1] the bottom-right one, which is exclusive.
		/// Before copying, a one-pixel white rectangle is drawn onto the input image itself, along
		/// the border of the region that is copied.
		/// </summary>
		private Mat CutFromRect(Mat image, Point[] square)
		{
			var mask = new Mat(image.Rows, image.Cols, DepthType.Cv8U, 1);
			CvInvoke.Rectangle(mask, new Rectangle(0, 0, mask.Rows, mask.Cols), new MCvScalar(0), -1, LineType.EightConnected, 0);

			var rhombusArray = new VectorOfPoint(new Point[] { square[0], new Point { X = square[0].X, Y = square[1].Y }, square[1], new Point { X = square[1].X, Y = square[0].Y } });
			CvInvoke.FillConvexPoly(mask, rhombusArray, new MCvScalar(255));

			var rectToCopy = new Rectangle(square[0].X, square[0].Y, square[1].X - square[0].X, square[1].Y - square[0].Y);

			CvInvoke.Rectangle(image, new Rectangle(square[0].X, square[0].Y, square[1].X - square[0].X, square[1].Y - square[0].Y), new MCvScalar(255), 1, LineType.EightConnected);

			return image.ToImage<Gray, Byte>().Copy(rectToCopy).Mat;
		}

		private List<Point[]> InferGrid(Mat image)
		{
			// Integer division: a 452-pixel-wide image gives 50-pixel cells covering 0..450, so
			// the last 2 columns fall outside every cell.
			int squareSize = image.Width / 9;

			var squaresList = new List<Point[]>();

			// i is the row and j the column, so the cells come out in row-major order to match the
			// event's indexing.
			for (int i = 0; i < 9; ++i)
			{
				for (int j = 0; j < 9; ++j)
				{
					var p1 = new Point { X = j * squareSize, Y = i * squareSize };
					var p2 = new Point { X = (j + 1) * squareSize, Y = (i + 1) * squareSize };

					squaresList.Add(new Point[] { p1, p2 });
				}
			}

			return squaresList;
		}

		/// <summary>
		/// Expects corners in the order top-left, bottom-left, bottom-right, top-right, as returned
		/// by FindCornersOfLargestPolygon. The side of the output square is the longest of the four
		/// edges, so the grid is stretched rather than shrunk.
		/// </summary>
		private Mat CropAndWarp(Mat mat, Point[] corners)
		{
			var topLeft = corners[0];
			var bottomLeft = corners[1];
			var bottomRight = corners[2];
			var topRight = corners[3];
			var squareSize = (int)new double[]
			{
				DistanceBetweenTwoPoints(bottomRight, topRight),
				DistanceBetweenTwoPoints(topLeft, bottomLeft),
				DistanceBetweenTwoPoints(bottomRight, bottomLeft),
				DistanceBetweenTwoPoints(topLeft, topRight)
			}.Max();
			var dstCrop = new PointF[4];
			dstCrop[0] = new PointF(0, 0);
			dstCrop[3] = new PointF(squareSize - 1, 0);
			dstCrop[2] = new PointF(squareSize - 1, squareSize - 1);
			dstCrop[1] = new PointF(0, squareSize - 1);
			var pointsSrc = new PointF[] { (PointF)topLeft, (PointF)bottomLeft, (PointF)bottomRight, (PointF)topRight };
			var warpMat = CvInvoke.GetPerspectiveTransform(pointsSrc, dstCrop);
			var cropped = new Mat(mat.Rows, mat.Cols, DepthType.Cv8U, 1);
			// WarpPerspective reallocates cropped to squareSize×squareSize with the input's type,
			// so a colour input stays colour.
			CvInvoke.WarpPerspective(mat, cropped, warpMat, new Size(squareSize, squareSize),
				Inter.Linear, Warp.Default, BorderType.Constant, new MCvScalar());

			return cropped;
		}

		private double DistanceBetweenTwoPoints(Point pointA, Point pointB)
		{
			int dX = pointB.X - pointA.X;
			int dY = pointB.Y - pointA.Y;
			return Math.Sqrt(dX * dX + dY * dY);
		}

		/// <summary>
		/// Finds an outermost square within a given image
		/// </summary>
		/// <param name="inputMatrix">Image to search for contour</param>
		/// <returns>Array of 4 points to construct polygon</returns>
		private Point[] FindCornersOfLargestPolygon(Mat inputMatrix)
		{
			VectorOfVectorOfPoint contours = new VectorOfVectorOfPoint();
			var maskMat = inputMatrix.Clone();
			// Inverts the caller's image in place before finding contours.
			CvInvoke.BitwiseNot(inputMatrix, inputMatrix);
			CvInvoke.FindContours(inputMatrix, contours, null, RetrType.List, ChainApproxMethod.ChainApproxSimple);
			var biggestContour = GetBiggestContourByArea(contours);
			CvInvoke.Rectangle(maskMat, new Rectangle(0, 0, inputMatrix.Rows, inputMatrix.Cols), new MCvScalar(0), -1, LineType.EightConnected, 0);

			Point bottomRight = new Point();
			Point bottomLeft = new Point();
			Point upperLeft = new Point();
			Point upperRight = new Point();

			// Sets the starting thresholds for the corners. A top-left point must beat rows/2 +
			// cols/2, a top-right point needs x > y, and a bottom-left point needs x < y; a corner
			// with no match stays at (0,0).
			int smallestSum = (inputMatrix.Rows / 2) + (inputMatrix.Cols / 2);
			int largestSum = 0;
			int smallestDifference = 0;
			int largestDifference = 0;

			// Min and max of x+y give the top-left and bottom-right corners; max and min of x−y
			// give the top-right and bottom-left. For example, with (10,12), (15,400), (410,405)
			// and (400,8), the sums 22 and 815 pick the top-left and bottom-right points, and the
			// differences 392 and -385 pick the top-right and bottom-left ones.
			for (int i = 0; i < biggestContour.Size; i++)
			{
				var sum = biggestContour[i].X + biggestContour[i].Y;

				if (sum > largestSum)
				{
					largestSum = sum;
					bottomRight = biggestContour[i];
				}

				if (sum < smallestSum)
				{
					smallestSum = sum;
					upperLeft = biggestContour[i];
				}

				var difference = biggestContour[i].X - biggestContour[i].Y;

				if (difference > largestDifference)
				{
					largestDifference = difference;
					upperRight = biggestContour[i];
				}

				if (difference < smallestDifference)
				{
					smallestDifference = difference;
					bottomLeft = biggestContour[i];
				}
			}

			return new Point[] { upperLeft, bottomLeft, bottomRight, upperRight };
		}

		/// <summary>
		/// Returns the contour with the largest area among those with no point on x = 0. If none
		/// qualifies, it falls back to the first contour.
		/// </summary>
		private VectorOfPoint GetBiggestContourByArea(VectorOfVectorOfPoint contours)
		{
			var biggestContourIndex = 0;
			var biggestContourArea = 0.0;

			for (int i = 0; i < contours.Size; i++)
			{
				var currentContourArea = GetContourArea(contours[i]);

				if (currentContourArea > biggestContourArea)
				{
					bool touchesLeftWall = false;
					for (int j = 0; j < contours[i].Size; j++)
					{
						if (contours[i][j].X == 0)
						{
							touchesLeftWall = true;
							break;
						}
					}
					if (!touchesLeftWall)
					{
						biggestContourArea = currentContourArea;
						biggestContourIndex = i;
					}

				}
			}

			return contours[biggestContourIndex];
		}

		private double GetContourArea(VectorOfPoint contour)
		{
			return CvInvoke.ContourArea(contour);
		}

		/// <summary>
		/// Returns all contours found in image with the given retrieval mode and approximation
		/// method.
		/// </summary>
		public static VectorOfVectorOfPoint FindContours(Mat image, ChainApproxMethod method, RetrType type)
		{
			VectorOfVectorOfPoint contours = new VectorOfVectorOfPoint();
			CvInvoke.FindContours(image, contours, null, type, method);
			return contours;
		}

		/// <summary>
		/// Needs a 3-channel BGR input. The adaptive threshold compares each pixel with a
		/// Gaussian-weighted 11×11 neighbourhood mean minus 2; after inversion, dark ink is 255 on
		/// a 0 background. Both calls in this class leave dilation on.
		/// </summary>
		private Mat PreProcessImage(Mat image, bool skipDilate = false)
		{
			var gray = new Mat(image.Rows, image.Cols, DepthType.Cv8U, 1);
			var blur = new Mat(image.Rows, image.Cols, DepthType.Cv8U, 1);
			var threshold = new Mat(image.Rows, image.Cols, DepthType.Cv8U, 1);

			// Convert bgr to gray
			CvInvoke.CvtColor(image, gray, ColorConversion.Bgr2Gray);

			// blur
			CvInvoke.GaussianBlur(gray, blur, new Size(9, 9), 0);

			// Adaptive threshold using thresholding type gaussian
			CvInvoke.AdaptiveThreshold(blur, threshold, 255, AdaptiveThresholdType.GaussianC, ThresholdType.Binary, 11, 2);

			// Invert colors
			CvInvoke.BitwiseNot(threshold, threshold);

			// Dilate the image to increase the size of the outlines
			if (!skipDilate)
			{
				// With a null kernel, OpenCV uses a 3×3 square, so strokes grow by one pixel on
				// each side in a single pass.
				CvInvoke.Dilate(threshold, threshold, null, new Point(1, 1), 1, BorderType.Constant, new MCvScalar(1));
			}

			return threshold;
		}
	}
}
