/*
 * Checks the camera path of the app: a photo of a known puzzle must fill the board with its
 * digits, and no photo must leave the camera page open. Each test points DEVICE_STORAGE at its own
 * temporary folder, which Dispose deletes.
 */
using System;
using System.IO;
using SkiaSharp;
using Xunit;

namespace SudokuSolverMobile.Tests
{
    public class CameraTests : IDisposable
    {
        private const string Puzzle = "530070000600195000098000060800060003400803001700020006060000280000419005000080079";

        private readonly string _storage = Path.Combine(Path.GetTempPath(), $"device-storage-{Guid.NewGuid()}");

        public CameraTests()
        {
            Environment.SetEnvironmentVariable("DEVICE_STORAGE", _storage);
            Environment.SetEnvironmentVariable("DEVICE_CAMERA", null);
        }

        /// <summary>Needs OpenCV's runtime (x64 only) and the language files from scripts/tessdata.sh.</summary>
        [Fact]
        [Trait("Category", "Camera")]
        public void PhotoFillsTheBoard()
        {
            string repository = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(repository, "tessdata")))
            {
                // The trailing '/' is trimmed so that GetDirectoryName steps up one folder instead
                // of only dropping the separator.
                repository = Path.GetDirectoryName(repository.TrimEnd('/'));
            }
            // The app fetches its language data from this file URI; the copy is expected under
            // Download/tessdata in the storage folder.
            Environment.SetEnvironmentVariable("TESSDATA_URL", new Uri(Path.Combine(repository, "tessdata")).AbsoluteUri);
            Environment.SetEnvironmentVariable("DEVICE_CAMERA", Path.Combine(AppContext.BaseDirectory, "data", "puzzle.png"));
            using var phone = new PhoneSession();

            phone.Run("press Camera");

            // Ending on the main page means the camera page closed after the photo was read.
            Assert.EndsWith("PAGE MainPage\n", phone.Output.Replace("\r", ""));
            Assert.True(File.Exists(Path.Combine(_storage, "Download", "tessdata", "eng.traineddata")));
            int read = 0;
            bool unreadable = false;
            for (int i = 0; i < 81; i++)
            {
                int cell = phone.Board[i / 9, i % 9];
                // -1 marks a cell that could not be read, and such a cell must be painted light
                // gray; every other cell must match the puzzle, with 0 for blank.
                if (cell == -1)
                {
                    unreadable = true;
                    Assert.Equal(SKColors.LightGray, phone.CellColor(i / 9, i % 9));
                }
                else
                {
                    Assert.Equal(Puzzle[i] - '0', cell);
                    read += (cell > 0) ? 1 : 0;
                }
            }
            // The puzzle has 30 givens, so at most 5 of them may go unread.
            Assert.True(read >= 25, $"{read} digits read");
            Assert.Contains(unreadable ? "ALERT Sorry: We couldn't recognize some of the sudoku cells" : "TOAST Image loaded successfully! ", phone.Output);
        }

        [Fact]
        public void NoPhotoKeepsTheCameraPageOpen()
        {
            using var phone = new PhoneSession();

            // DEVICE_CAMERA is unset, so the photo is null and the camera page stays shown until
            // back.
            phone.Run("press Camera");
            Assert.IsType<OcrPage>(phone.Phone.ShownPage);

            phone.Run("back");
            Assert.IsType<MainPage>(phone.Phone.ShownPage);
        }

        public void Dispose()
        {
            if (Directory.Exists(_storage))
            {
                Directory.Delete(_storage, true);
            }
        }
    }
}
