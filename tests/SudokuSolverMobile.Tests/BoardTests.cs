using SkiaSharp;
using Xunit;

namespace SudokuSolverMobile.Tests
{
    public class BoardTests
    {
        [Fact]
        public void TouchEntersAndClearsDigits()
        {
            using var phone = new PhoneSession();
            Assert.Contains("PAGE MainPage", phone.Output);

            phone.TapCell(0, 0);
            phone.TapKey(5);
            Assert.Equal(5, phone.Board[0, 0]);
            // The tapped cell stays selected and is painted light blue.
            Assert.Equal(SKColors.LightBlue, phone.CellColor(0, 0));

            phone.TapCell(0, 4);
            phone.TapKey(5);
            // A second 5 in row 0 shades the whole row, so even the empty cell (0, 7) turns light
            // coral.
            Assert.Equal(SKColors.LightCoral, phone.CellColor(0, 7));

            // Key 0 clears the cell still selected, (0, 4); with only one 5 left in the row the
            // shading goes back to white.
            phone.TapKey(0);
            Assert.Equal(0, phone.Board[0, 4]);
            Assert.Equal(SKColors.White, phone.CellColor(0, 7));
        }

        [Fact]
        public void ClearAllWipesDigitsAndHighlights()
        {
            using var phone = new PhoneSession();
            phone.Enter("500050000");

            phone.Run("press Clear all");

            // new int[9, 9] is all zeros, so every one of the 81 cells must be blank.
            Assert.Equal(new int[9, 9], phone.Board);
            Assert.Equal(SKColors.White, phone.CellColor(0, 7));
        }

        [Fact]
        public void EachKeyFillsTheCellTapped()
        {
            using var phone = new PhoneSession();
            for (int digit = 1; digit <= 9; digit++)
            {
                // Digit d goes to (d - 1, 9 - d), the anti-diagonal from (0, 8) to (8, 0), so each
                // key is pressed once and no two digits share a row or column.
                phone.TapCell(digit - 1, 9 - digit);
                phone.TapKey(digit);
                Assert.Equal(digit, phone.Board[digit - 1, 9 - digit]);
            }
        }

        [Fact]
        public void KeypadWithoutSelectionAndTapsOutsideChangeNothing()
        {
            using var phone = new PhoneSession();
            // With nothing selected the key press has no cell to fill.
            phone.TapKey(5);
            Assert.Equal(new int[9, 9], phone.Board);

            phone.TapCell(2, 2);
            // y 20 lies above the board, whose first row starts at 51.2 units; the tap must
            // neither move the selection nor change a cell.
            phone.Run("tap 10 20");
            Assert.Equal(SKColors.LightBlue, phone.CellColor(2, 2));
            Assert.Equal(new int[9, 9], phone.Board);
        }

        [Fact]
        public void TouchRightOfTheLastLineOnANarrowCanvasSelectsColumnEight()
        {
            using var phone = new PhoneSession();
            // An 800 px canvas: 88 px cells end at 792, the horizontal lines at 795.
            ((MainPage)((Xamarin.Forms.NavigationPage)phone.Phone.App.MainPage).RootPage).GenerateGridGeometry(800, 1400);

            // This touch falls right of the ninth cell on this canvas, and it must still select
            // column 8 of row 0 rather than be dropped.
            phone.Run("tap 264.5 71.2");
            phone.TapKey(5);

            Assert.Equal(5, phone.Board[0, 8]);
        }

        [Theory]
        [InlineData(0, 8, 0, 4)] // same row
        [InlineData(8, 0, 4, 0)] // same column
        [InlineData(2, 2, 1, 1)] // same box
        public void EqualDigitsInOneUnitAreHighlighted(int row, int column, int shadedRow, int shadedColumn)
        {
            // In each case the second 5 shares exactly one unit with the 5 at (0, 0). The empty
            // shaded cell lies in that unit, and (5, 5) lies in no unit of either 5.
            using var phone = new PhoneSession();
            phone.TapCell(0, 0);
            phone.TapKey(5);
            phone.TapCell(row, column);
            phone.TapKey(5);

            Assert.Equal(SKColors.LightCoral, phone.CellColor(shadedRow, shadedColumn));
            Assert.Equal(SKColors.White, phone.CellColor(5, 5));
        }

        [Fact]
        public void EqualDigitsInDifferentUnitsAreNotHighlighted()
        {
            using var phone = new PhoneSession();
            phone.TapCell(0, 0);
            phone.TapKey(5);
            phone.TapCell(4, 4);
            phone.TapKey(5);

            // (0, 4) shares a row with one 5 and a column with the other, and (1, 1) shares a box
            // with the first, yet no unit holds both, so nothing is shaded.
            Assert.Equal(SKColors.White, phone.CellColor(0, 4));
            Assert.Equal(SKColors.White, phone.CellColor(1, 1));
        }
    }
}
