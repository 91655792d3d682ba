namespace SudokuSolverMobile
{
    /// <summary>
    /// Solves a 9x9 sudoku (0 for a blank cell) by backtracking, always filling next the blank
    /// cell with the fewest allowed digits. Works on its own copy, so the board handed in is
    /// never changed.
    /// </summary>
    public class SudokuSolver
    {
        private readonly int[] _cells;

        public SudokuSolver(int[,] puzzle)
        {
            _cells = Helpers.TwoDimensionArrayToOne(puzzle);
        }

        public bool Solve()
        {
            int bestIndex = -1;
            int bestCount = 10;

            for (int i = 0; i < _cells.Length; i++)
            {
                if (_cells[i] != 0)
                {
                    continue;
                }

                int count = 0;
                for (int value = 1; value < 10; value++)
                {
                    if (IsAllowed(i, value))
                    {
                        count++;
                    }
                }

                if (count < bestCount)
                {
                    bestIndex = i;
                    bestCount = count;
                }
            }

            // No blank cell left: every digit was placed under the rules.
            if (bestIndex < 0)
            {
                return true;
            }

            for (int value = 1; value < 10; value++)
            {
                if (IsAllowed(bestIndex, value))
                {
                    _cells[bestIndex] = value;
                    if (Solve())
                    {
                        return true;
                    }
                }
            }

            _cells[bestIndex] = 0;
            return false;
        }

        public int[,] ReturnSolvedPuzzle()
        {
            return Helpers.OneDimensionArrayToTwo(_cells, 9);
        }

        /// <summary>
        /// Whether the value appears nowhere else in the row, column and 3x3 box of the cell.
        /// </summary>
        private bool IsAllowed(int index, int value)
        {
            int row = index / 9;
            int column = index % 9;
            int boxStart = (row / 3) * 27 + (column / 3) * 3;

            for (int i = 0; i < 9; i++)
            {
                if (_cells[row * 9 + i] == value || _cells[i * 9 + column] == value
                    || _cells[boxStart + (i / 3) * 9 + i % 3] == value)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
