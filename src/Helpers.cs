using System;

namespace SudokuSolverMobile
{
    public class Helpers
    {
        public static int[,] OneDimensionArrayToTwo(int[] array, int rowSize)
        {
            int rows = array.Length / rowSize;
            int[,] grid = new int[rowSize, rows];

            for (int i = 0; i < array.Length; i++)
            {
                // Cell i lands at grid[i / 9, i % 9], so the first index picks the row of nine;
                // for example, i = 20 goes to grid[2, 2].
                int position = i % 9;
                int col = (int)Math.Floor((double)i / 9d);
                grid[col, position] = array[i];
            }

            return grid;
        }

        public static int[] TwoDimensionArrayToOne(int[,] array)
        {
            int[] result = new int[array.GetLength(0) * array.GetLength(1)];

            for (var i = 0; i < result.Length; i++)
            {
                // Reads cells back in the same row-major order, so result[i] = array[i / 9, i % 9]
                // and a round trip restores the list.
                int position = i % 9;
                int col = (int)Math.Floor((double)i / 9d);
                result[i] = array[col, position];
            }

            return result;
        }
    }
}
