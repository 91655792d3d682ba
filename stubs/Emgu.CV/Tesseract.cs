// Stand-in for Emgu.CV.OCR (not served by any registry here): the Tesseract engine, handed on to
// the system's libtesseract (Debian's libtesseract5) through its C API.
using System;
using System.Runtime.InteropServices;

namespace Emgu.CV.OCR
{
    // Values are Tesseract's own engine modes.
    public enum OcrEngineMode { TesseractOnly = 0 }

    public class Tesseract
    {
        private const string Library = "libtesseract.so.5";

        private readonly IntPtr _api;

        /// <param name="dataPath">the tessdata folder holding the language files</param>
        public Tesseract(string dataPath, string language, OcrEngineMode mode)
        {
            _api = TessBaseAPICreate();
            if (TessBaseAPIInit2(_api, dataPath, language, (int)mode) != 0)
            {
                throw new ArgumentException($"Tesseract could not load '{language}' from '{dataPath}'");
            }
        }

        /// <summary>
        /// Where a language file is fetched from: the folder or address in the setting TESSDATA_URL,
        /// else the upstream tessdata repository.
        /// </summary>
        public static string GetLangFileUrl(string lang)
        {
            string source = Environment.GetEnvironmentVariable("TESSDATA_URL");
            if (string.IsNullOrEmpty(source))
            {
                source = "https://github.com/tesseract-ocr/tessdata/raw/main";
            }
            return $"{source.TrimEnd('/')}/{lang}.traineddata";
        }

        /// <summary>Hands over a single channel 8-bit image; Tesseract keeps its own copy.</summary>
        public void SetImage(Mat image)
        {
            OpenCvSharp.Mat pixels = image.Inner.IsContinuous() ? image.Inner : image.Inner.Clone();
            TessBaseAPISetImage(_api, pixels.Data, pixels.Width, pixels.Height, pixels.Channels(), (int)pixels.Step());
        }

        /// <returns>0 on success</returns>
        public int Recognize()
        {
            return TessBaseAPIRecognize(_api, IntPtr.Zero);
        }

        public string GetUTF8Text()
        {
            IntPtr text = TessBaseAPIGetUTF8Text(_api);
            if (text == IntPtr.Zero)
            {
                return string.Empty;
            }
            try
            {
                int length = 0;
                while (Marshal.ReadByte(text, length) != 0)
                {
                    length++;
                }
                byte[] bytes = new byte[length];
                Marshal.Copy(text, bytes, 0, length);
                return System.Text.Encoding.UTF8.GetString(bytes);
            }
            finally
            {
                TessDeleteText(text);
            }
        }

        [DllImport(Library)]
        private static extern IntPtr TessBaseAPICreate();

        [DllImport(Library)]
        private static extern int TessBaseAPIInit2(IntPtr handle, string datapath, string language, int oem);

        [DllImport(Library)]
        private static extern void TessBaseAPISetImage(IntPtr handle, IntPtr imagedata, int width, int height,
            int bytesPerPixel, int bytesPerLine);

        [DllImport(Library)]
        private static extern int TessBaseAPIRecognize(IntPtr handle, IntPtr monitor);

        [DllImport(Library)]
        private static extern IntPtr TessBaseAPIGetUTF8Text(IntPtr handle);

        [DllImport(Library)]
        private static extern void TessDeleteText(IntPtr text);
    }
}
