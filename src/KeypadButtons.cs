namespace SudokuSolverMobile
{
    /// <summary>
    /// A keypad key; its value is what goes into the selected cell, 0 being a blank cell.
    /// </summary>
    public enum KeypadButtons
    {
        Clear = 0,
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        Six = 6,
        Seven = 7,
        Eight = 8,
        Nine = 9,
        None = Clear
    }
}
