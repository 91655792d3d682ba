using System;
using System.IO;
using System.Reflection;
using Device;
using SkiaSharp;
using SudokuSolverMobile;
using Xunit;

// The app's platform and pages are process-wide, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SudokuSolverMobile.Tests
{
    /// <summary>The app started on the phone stand-in, driven with its commands.</summary>
    public sealed class PhoneSession : IDisposable
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly string _screenPath = Path.Combine(Path.GetTempPath(), $"screen-{Guid.NewGuid()}.png");

        public PhoneSession()
        {
            Phone = new Phone(_output, _screenPath);
            Phone.Start();
        }

        public Phone Phone { get; }

        public string Output => _output.ToString();

        public void Run(params string[] commands)
        {
            foreach (string command in commands)
            {
                Phone.Execute(command);
            }
        }

        public void TapCell(int row, int column) => Run($"tap {40 * column + 20} {71.2 + 40 * row}");

        /// <summary>Keypad digit 1 to 9, or 0 for its clear key.</summary>
        public void TapKey(int digit) =>
            Run(digit == 0 ? "tap 315 525" : $"tap {90 * ((digit - 1) % 3) + 45} {449 + 76 * ((digit - 1) / 3)}");

        /// <summary>Enters a puzzle written row by row, 0 for a blank cell.</summary>
        public void Enter(string puzzle)
        {
            for (int i = 0; i < puzzle.Length; i++)
            {
                if (puzzle[i] != '0')
                {
                    TapCell(i / 9, i % 9);
                    TapKey(puzzle[i] - '0');
                }
            }
        }

        public int[,] Board
        {
            get
            {
                var page = (MainPage)((Xamarin.Forms.NavigationPage)Phone.App.MainPage).RootPage;
                var board = (int[,])typeof(MainPage).GetField("_sudokuArray", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
                return (int[,])board.Clone();
            }
        }

        /// <summary>The colour of a board cell on the screen, near its top left corner.</summary>
        public SKColor CellColor(int row, int column)
        {
            using (SKBitmap screen = SKBitmap.Decode(_screenPath))
            {
                return screen.GetPixel((40 * column + 6) * Phone.PixelsPerUnit, (int)((51.2 + 40 * row + 6) * Phone.PixelsPerUnit));
            }
        }

        public void Dispose()
        {
            File.Delete(_screenPath);
        }
    }
}
