namespace SudokuSolverMobile
{
    public class Helpers
    {
        public static int[,] OneDimensionArrayToTwo(int[] array, int rowSize)
        {
            int rows = array.Length / rowSize;
            int[,] grid = new int[rows, rowSize];

            for (int i = 0; i < array.Length; i++)
            {
                // Cell i lands at grid[i / rowSize, i % rowSize], so the first index picks the row;
                // for example, with rowSize 9, i = 20 goes to grid[2, 2].
                int column = i % rowSize;
                int row = i / rowSize;
                grid[row, column] = array[i];
            }

            return grid;
        }

        public static int[] TwoDimensionArrayToOne(int[,] array)
        {
            int[] result = new int[array.GetLength(0) * array.GetLength(1)];

            for (var i = 0; i < result.Length; i++)
            {
                // Reads cells back in the same row-major order, so result[i] = array[i / n, i % n]
                // with n the row length, and a round trip restores the list.
                int column = i % array.GetLength(1);
                int row = i / array.GetLength(1);
                result[i] = array[row, column];
            }

            return result;
        }
    }
}
