/*
 * Checks solving in two ways: through the phone, and directly on SudokuSolver and Helpers. Through
 * the phone, Solve must fill a valid board, refuse one with shaded conflicts and leave an
 * unsolvable one as it was. AssertSolves checks a result against the sudoku rules and the givens
 * it started from.
 */
using System.Linq;
using Xunit;

namespace SudokuSolverMobile.Tests
{
    public class SolveTests
    {
        private const string Puzzle = "530070000600195000098000060800060003400803001700020006060000280000419005000080079";

        // 17 givens, hard for a search in reading order.
        private const string Sparse = "000000010400000000020000000000050407008000300001090000300400200050100000000806000";

        // No conflict, but the last cell of the first row takes no digit.
        private const string Unsolvable = "123456780000000009";

        [Fact]
        public void SolveFillsTheBoard()
        {
            using var phone = new PhoneSession();
            phone.Enter(Puzzle);

            phone.Run("press Solve");

            Assert.Contains("TOAST Sudoku solved! &#10003", phone.Output);
            AssertSolves(Puzzle, phone.Board);
        }

        [Fact]
        public void SolveRefusesHighlightedBoard()
        {
            using var phone = new PhoneSession();
            // The 5s at (0, 0) and (0, 1) conflict in row 0, so Solve must refuse and fill
            // nothing: (0, 2) stays 0.
            phone.Enter("55");

            phone.Run("press Solve");

            Assert.Contains("ALERT Alert: Some cells are invalid", phone.Output);
            Assert.Equal(5, phone.Board[0, 1]);
            Assert.Equal(0, phone.Board[0, 2]);
        }

        [Fact]
        public void UnsolvableBoardStaysAsItWas()
        {
            using var phone = new PhoneSession();
            phone.Enter(Unsolvable);
            // Board returns a clone, so this is a snapshot for the later board to be compared
            // with.
            int[,] before = phone.Board;

            phone.Run("press Solve");

            Assert.Contains("ALERT Sorry: We couldn't solve sudoku. Please check the values.", phone.Output);
            Assert.Equal(before, phone.Board);
        }

        [Fact]
        public void SolverKeepsGivensAndRules()
        {
            var solver = new SudokuSolver(ToBoard(Sparse));

            Assert.True(solver.Solve());
            AssertSolves(Sparse, solver.ReturnSolvedPuzzle());
        }

        [Fact]
        public void SolverReportsNoSolutionAndLeavesItsInputAlone()
        {
            int[,] board = ToBoard(Unsolvable);

            Assert.False(new SudokuSolver(board).Solve());
            // A fresh board built from the same string shows that Solve did not change the array
            // it was given.
            Assert.Equal(ToBoard(Unsolvable), board);
        }

        [Fact]
        public void HelpersKeepTheRowSize()
        {
            int[,] grid = Helpers.OneDimensionArrayToTwo(Enumerable.Range(0, 16).ToArray(), 4);

            // Sixteen values in rows of 4: row 3 starts at 12, so column 1 holds 13.
            Assert.Equal(13, grid[3, 1]);
        }

        private static int[,] ToBoard(string puzzle) =>
            Helpers.OneDimensionArrayToTwo(puzzle.PadRight(81, '0').Select(c => c - '0').ToArray(), 9);

        private static void AssertSolves(string puzzle, int[,] solution)
        {
            int[,] givens = ToBoard(puzzle);
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    // Every given must survive unchanged in the solution.
                    Assert.True(givens[i, j] == 0 || givens[i, j] == solution[i, j]);
                }
                var digits = Enumerable.Range(1, 9);
                Assert.Equal(digits, Enumerable.Range(0, 9).Select(j => solution[i, j]).OrderBy(d => d));
                Assert.Equal(digits, Enumerable.Range(0, 9).Select(j => solution[j, i]).OrderBy(d => d));
                // Row i, column i and box i must each sort to 1 through 9, which rejects blanks
                // and repeats. Box i starts at row i / 3 * 3 and column i % 3 * 3, so box 5 covers
                // rows 3 to 5 and columns 6 to 8.
                Assert.Equal(digits, Enumerable.Range(0, 9).Select(j => solution[i / 3 * 3 + j / 3, i % 3 * 3 + j % 3]).OrderBy(d => d));
            }
        }
    }
}
