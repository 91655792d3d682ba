/*
 * Draws an interactive 9x9 sudoku board and a number keypad on one SkiaSharp canvas, and keeps the
 * board values, the highlight lists and the selected cell as page state. Every paint rebuilds line
 * widths, text sizes and the grid and keypad geometry from the canvas size, then fills highlights,
 * draws lines and draws numbers, in that order. A press inside the grid selects a cell. A press on
 * the keypad writes that key's value into the selected cell, after which the row, column and 3x3
 * box checks and the scan for '?' cells rebuild the highlight lists. The Solve button passes the
 * board to SudokuSolver only when all those lists are empty, and the image button opens an OcrPage
 * whose recognition event loads row-major values into the board. Hit-testing reads the coordinates
 * stored by the last paint.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using TouchTracking;
using Xamarin.Forms;

using SkiaSharp;
using SkiaSharp.Views.Forms;

using Xamarin.Forms.Internals;

using Xamarin.Forms.Xaml;

namespace SudokuSolverMobile
{
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        // canvas background
        private SKCanvas _gridCanvas;

        //drawing settings
        private int _canvasWidth;
        /// <summary>
        /// Pixel size of the drawing surface from the last paint; the height is passed on as the
        /// keypad's bottom edge.
        /// </summary>
        private int _canvasHeight;
        /// <summary>
        /// Amount subtracted from every touch Y before hit-testing, recomputed on each paint as
        /// 0.08·h/(1−0.08); for a 920 px tall canvas that gives 80 px.
        /// </summary>
        private double _canvasOffsetVertical;

        /// <summary>
        /// These are static, so every page instance shares them. The paint handler overwrites them
        /// from the canvas width, and these starting values are what the paint initializers below
        /// pick up.
        /// </summary>
        private static float _thickLineThickness = 4f;
        private static float _thinLineThickness = 2f;
        private static float _gridTextSize = 60f;
        private static float _keyboardTextSize = 60f;

        // sudoku array
        private int[,] _sudokuArray = new int[9, 9];

        // sudoku fields invalid identifiers
        private List<int> _invalidColumns;
        /// <summary>
        /// Together with _invalidColumns and _invalidSubSquareCells, holds indices 0 to 8 of rows,
        /// columns and 3x3 boxes in which a positive value repeats; box indices run left to right,
        /// top to bottom. CheckForInvalidFields only appends, so each rebuild is preceded by
        /// ResetInvalidLists.
        /// </summary>
        private List<int> _invalidRows;
        private List<int> _invalidSubSquareCells;
        /// <summary>
        /// Cells whose value is -1, stored with X as column and Y as row; they are shaded gray and
        /// drawn as '?', and any entry here blocks solving.
        /// </summary>
        private List<PointPixels> _uncertainFields;

        /// <summary>
        /// Cell with X as column and Y as row that the next keypad press writes to and that is
        /// painted light blue.
        /// </summary>
        private Cell _selectedCell;

        // paint settings
        private SKPaint _thinLinePaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.DarkGray, StrokeWidth = _thinLineThickness, StrokeCap = SKStrokeCap.Round, IsAntialias = true };
        private SKPaint _thickLinePaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.DarkGray, StrokeWidth = _thickLineThickness, StrokeCap = SKStrokeCap.Round, IsAntialias = true };
        
        private SKPaint _gridTextPaint = new SKPaint { TextSize = _gridTextSize, IsAntialias = true, Color = SKColors.Black, StrokeWidth = 1, TextAlign = SKTextAlign.Center };
        /// <summary>
        /// The keyboard paint starts at the grid text size; the paint handler then gives both text
        /// paints their own width-based sizes.
        /// </summary>
        private SKPaint _keyboardTextPaint = new SKPaint { TextSize = _gridTextSize, IsAntialias = true, Color = SKColors.Black, StrokeWidth = 1, TextAlign = SKTextAlign.Center };

        /// <summary>
        /// Fill paints for cell highlights; the order of the fill calls in the paint handler
        /// decides which colour shows where highlights overlap.
        /// </summary>
        private SKPaint _gridSelectedCellPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.LightBlue };
        private SKPaint _gridUncertainCellPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.LightGray };
        private SKPaint _gridInvalidRowOrColumnPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.LightCoral };
        private SKPaint _keypadBackgroundPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.LightGray };

        // grid paths
        private SKPath[] _gridHorizontalLines = new SKPath[10];
        /// <summary>
        /// Ten lines per direction: index k is the line before row or column k, so cell k lies
        /// between lines k and k+1.
        /// </summary>
        private SKPath[] _gridVerticalLines = new SKPath[10];
        /// <summary>
        /// Text anchor of each cell indexed [row, column]; X is the cell centre and Y the text
        /// baseline.
        /// </summary>
        private PointPixels[,] _gridCharacterPoints = new PointPixels[9, 9];

        /// <summary>
        /// Line elements are written field by field through the array, so they hold zeroed
        /// coordinates until the first paint fills them.
        /// </summary>
        private Line[] _gridHorizontalLinesPoints = new Line[10];
        private Line[] _gridVerticalLinesPoints = new Line[10];

        // keypad paths
        private Line[] _keypadVerticalLinesPoints = new Line[5];
        /// <summary>
        /// Four horizontal lines cut three rows of digit keys and five vertical lines cut four
        /// columns, the right-most column being one tall clear key.
        /// </summary>
        private Line[] _keypadHorizontalLinesPoints = new Line[4];

        private SKPath[] _keypadVerticalLines = new SKPath[5];
        private SKPath[] _keypadHorizontalLines = new SKPath[4];
        /// <summary>
        /// Keypad corners in the order top-left, bottom-left, bottom-right, top-right, as
        /// DrawRectangle takes them; indices 0 and 2 also serve as the keypad hit-test box.
        /// </summary>
        private PointPixels[] _keypadRectanglePoints = new PointPixels[4];
        /// <summary>
        /// Text anchors for digits 1 to 9 in row-major order, followed by the clear label at index
        /// 9.
        /// </summary>
        private PointPixels[] _keypadCharacterPoints = new PointPixels[10];


        public MainPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Created with -1 as its first coordinate; FillCell and UpdateSudokuArray treat a
            // negative X as no selection, so nothing is highlighted or edited until a grid cell is
            // pressed.
            _selectedCell = new Cell(-1, 0);

            _invalidColumns = new List<int>();
            _invalidRows = new List<int>();
            _invalidSubSquareCells = new List<int>();

            _uncertainFields = new List<PointPixels>();
        }


        //functions
        private void canvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            // Runs on every repaint: all sizes and geometry are rebuilt from the current canvas
            // size before drawing, so the layout follows size changes and touch hit-testing uses
            // freshly stored coordinates.
            var surface = e.Surface;
            _gridCanvas = surface.Canvas;
            _canvasWidth = e.Info.Width;
            _canvasHeight = e.Info.Height;
            _canvasOffsetVertical = 0.08 * _canvasHeight / (1 - 0.08);


            _thickLineThickness = (float)(_canvasWidth * 1 / 200.0);
            _thinLineThickness = (float)(_canvasWidth * 1 / 400.0);
            _gridTextSize = (float)(_canvasWidth * 1 / 10.0);
            _gridTextPaint.TextSize = _gridTextSize;
            _keyboardTextSize = (float)(_canvasWidth * 1 / 15.0);
            _keyboardTextPaint.TextSize = _keyboardTextSize;

            _thickLinePaint.StrokeWidth = _thickLineThickness;
            _thinLinePaint.StrokeWidth = _thinLineThickness;

            // Grid geometry has to come first, because the keypad's top edge is read from the
            // bottom grid line.
            GenerateGridGeometry(_canvasWidth, _canvasHeight);
            GenerateGridLines();

            GenerateKeypadGeometry(_canvasWidth, _canvasHeight);
            GenerateKeypadLines();




            // Fills are drawn before lines and numbers so they never cover them; the selected cell
            // is filled last among the fills, so its blue shows over red and gray.
            _gridCanvas.Clear(SKColors.White);

            DrawInvalidColumn();
            DrawInvalidRow();
            DrawInvalidSubSquare();
            DrawUncertainFields();
            FillCell(_selectedCell, _gridSelectedCellPaint);

            DrawGridLines(_gridCanvas);
            DrawGridNumbers(_gridCanvas, _gridCharacterPoints);

            DrawKeypadBackground(_gridCanvas, _keypadBackgroundPaint);
            DrawKeypadLines(_gridCanvas);
            DrawKeyboardNumbers(_gridCanvas);
        }

        void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            TouchTrackingPoint point = args.Location;

            // Touch locations arrive in view units while the geometry is in canvas pixels, so each
            // axis is scaled by pixel size over view size; with a 1080 px canvas in a 360 unit
            // wide view, X = 100 becomes 300.
            PointPixels touchPoint = new PointPixels
                ((int)(canvasView.CanvasSize.Width * point.X / canvasView.Width),
                    (int)(canvasView.CanvasSize.Height * point.Y / canvasView.Height));

            touchPoint.Y = (int)(touchPoint.Y - _canvasOffsetVertical);

            PointPixels gridTopLeft = new PointPixels(_gridHorizontalLinesPoints[0].Start.X, _gridVerticalLinesPoints[0].Start.Y);
            PointPixels gridBottomRight = new PointPixels(_gridHorizontalLinesPoints[0].End.X, _gridVerticalLinesPoints[0].End.Y);

            // Only presses change state; other touch types inside the grid or keypad still fall
            // through to a repaint.
            if (CheckWithinRectangle(touchPoint, gridTopLeft, gridBottomRight))
            {
                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        _selectedCell = GetGridCell(touchPoint);
                        break;
                    case TouchActionType.Moved:
                        break;
                    case TouchActionType.Released:
                        break;
                    case TouchActionType.Exited:
                        break;
                    default:
                        break;
                }
            }
            else if (CheckWithinRectangle(touchPoint, _keypadRectanglePoints[0], _keypadRectanglePoints[2]))
            {
                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        KeypadButtons result = GetKeypadButton(touchPoint);
                        UpdateSudokuArray(result);
                        break;
                    case TouchActionType.Moved:
                        break;
                    case TouchActionType.Released:
                        break;
                    case TouchActionType.Exited:
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Touches outside both areas return before any repaint.
                return;
            }

            canvasView.InvalidateSurface();
        }

        void SolveButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // Solving is tried only when no row, column or box conflict and no '?' cell is
            // recorded; these lists reflect the last edit or image load.
            if((_uncertainFields.Count == 0) && (_invalidColumns.Count == 0) && (_invalidRows.Count == 0) && (_invalidSubSquareCells.Count == 0))
            {
                try
                {
                    // Any exception from building or running the solver lands in the catch below
                    // and is reported like an unsolvable board.
                    var solver = new SudokuSolver(_sudokuArray);

                    if (solver.Solve()) //if it has solution
                    {
                        // The solved grid is read only after Solve reported success, then copied
                        // into the existing array value by value.
                        int[,] newSudokuArray = solver.ReturnSolvedPuzzle();
                        
                        for (int x = 0; x < _sudokuArray.GetLength(0); x++)
                        {
                            for (int y = 0; y < _sudokuArray.GetLength(1); y++)
                            {
                                _sudokuArray[x, y] = newSudokuArray[x, y];
                            }
                        }

                        this.canvasView.InvalidateSurface();

                        var widgetService = DependencyService.Get<IWidgetService>();
                        widgetService.PrintShortToast("Sudoku solved! &#10003");
                    }
                    else
                    {
                        base.DisplayAlert("Sorry", "We couldn't solve sudoku. Please check the values.", "OK");
                    }
                }
                catch
                {
                    base.DisplayAlert("Sorry", "We couldn't solve sudoku. Please check the values.", "OK");
                }

            }
            else
            {
                base.DisplayAlert("Alert", "Some cells are invalid", "OK");
            }
        }

        void ClearButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // The selected cell is kept, so the next keypad press still writes to it.
            ClearSudokuArray();
            ResetInvalidLists();
            canvasView.InvalidateSurface();
        }

        void FromImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                var ocrPage = new OcrPage();
                // The handler is attached before navigation so this page receives the recognition
                // result of the new OcrPage.
                ocrPage.OnImageRecognition += OcrPage_OnImageRecognition;

                base.Navigation.PushAsync(ocrPage);
            }
            catch
            {
                // If anything throws while the page is created or pushed, the user gets a toast
                // and navigation returns to the root page.
                var widgetService = DependencyService.Get<IWidgetService>();
                widgetService.PrintLongToast("Something went wrong! ");

                base.Navigation.PopToRootAsync();
            }
        }

        private void OcrPage_OnImageRecognition(object sender, int[] e)
        {
            // Old values and highlights are wiped first, so any cell the incoming array does not
            // reach stays 0.
            ClearSudokuArray();
            ResetInvalidLists();

            // Values are row-major: index i goes to row i / 9 and column i % 9, so index 13 lands
            // in row 1, column 4. Indices 0 to 80 fit the board; index 81 would address row 9.
            for (int i = 0; i < e.Length; i++)
            {
                int x = i / 9;
                int y = i % 9;

                _sudokuArray[x, y] = e[i];
            }

            // Checks run on the loaded values so duplicates are shaded and -1 cells become '?'
            // fields before the repaint.
            CheckForInvalidFields();
            this.canvasView.InvalidateSurface();

            // Any -1 from recognition leaves a '?' cell that has to be overwritten with the keypad
            // before Solve is allowed.
            if(_uncertainFields.Count != 0)
            {
                base.DisplayAlert("Sorry", "We couldn't recognize some of the sudoku cells. \nPlease fill cells with '?' manually.", "OK");
            }
            else
            {
                var widgetService = DependencyService.Get<IWidgetService>();
                widgetService.PrintLongToast("Image loaded successfully! ");
            }
        }
        // Logical Functions

        /// <summary>
        /// Given a KeypadButton enum value, assings a selected grid cells its corresponding value specified by an enum value
        /// </summary>
        /// <param name="selectedButton"></param>
        void UpdateSudokuArray(KeypadButtons selectedButton)
        {
            // With no cell selected the press is ignored and the current highlights stay as they
            // are.
            if(_selectedCell.X < 0)
            {
                return;
            }

            // Highlights are rebuilt from scratch after every edit, since CheckForInvalidFields
            // only adds to the lists.
            ResetInvalidLists();

            // The array is indexed [row, column], hence Y before X. The enum's numeric value is
            // stored as is, so the clear key stores whatever value KeypadButtons.Clear has.
            _sudokuArray[_selectedCell.Y, _selectedCell.X] = (int)selectedButton;

            CheckForInvalidFields();
        }

        /// <summary>
        /// Index i stands for row i, column i and box i in the same pass; a repeated positive value
        /// marks the unit invalid, while 0 and -1 never do. Callers reset the lists first, as
        /// entries are only added here.
        /// </summary>
        void CheckForInvalidFields()
        {
            for (int i = 0; i < 9; i++)
            {
                if (IsRowValid(i) == false)
                {
                    _invalidRows.Add(i);
                }

                if (IsColumnValid(i) == false)
                {
                    _invalidColumns.Add(i);
                }

                if (IsSubSquareValid(i) == false)
                {
                    _invalidSubSquareCells.Add(i);
                }
            }

            //add all empty cell with '?'
            for(int column = 0; column < 9; column++)
            {
                for (int row = 0; row < 9; row++)
                {
                    // A value of -1 is the marker for an unrecognised cell; it is recorded with X
                    // as column and Y as row, the order FillCell reads.
                    if(IsNotValue(row, column, -1) == false)
                    {
                        _uncertainFields.Add(new PointPixels(column, row));
                    }
                }
            }
        }

        /// <summary>
        /// Assign all 81 fields a '0' value
        /// </summary>
        void ClearSudokuArray()
        {
            // Zero is the empty value: DrawGridNumbers draws nothing for it and IsArrayAllUnique
            // ignores it.
            for(int i = 0; i < 9; i++)
            {
                for(int j = 0; j < 9; j++)
                {
                    _sudokuArray[j, i] = 0;
                }
            }
        }

        void ResetInvalidLists()
        {

            // Fresh lists replace the old ones, so all four highlight sets start empty.
            _invalidSubSquareCells = new List<int>();
            _invalidRows = new List<int>();
            _invalidColumns = new List<int>();
            _uncertainFields = new List<PointPixels>();
        }

        /// <summary>
        /// Given a row, column and a value, indicates whether particular field contains the given value
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        bool IsNotValue(int row, int column, int value)
        {
            // Returns false only when the cell equals value, so callers test for == false to find
            // a match.
            if (_sudokuArray[row, column] == value)
            {
                return false;
            }

            return true;
        }


        // Sudoku Array Helper Functions

        /// <summary>
        /// Checks whether the provided row (single value between 0 and 8) is valid
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        bool IsRowValid(int row)
        {
            // Copies cells [row, 0..8] into a buffer for the shared uniqueness test.
            int[] currentRow = new int[9];
            for (int i = 0; i < 9; i++)
            {
                currentRow[i] = _sudokuArray[row, i];
            }

            return IsArrayAllUnique(currentRow);
        }

        /// <summary>
        /// Checks whether the provided column (single value between 0 and 8) is valid
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        bool IsColumnValid(int column)
        {
            // Same as the row check but reads cells [0..8, column].
            int[] currentColumn = new int[9];
            for (int i = 0; i < 9; i++)
            {
                currentColumn[i] = _sudokuArray[i, column];
            }

            return IsArrayAllUnique(currentColumn);
        }

        /// <summary>
        /// Given a cell index between 0  and 8, checks whether the values of the sub square are valid
        /// </summary>
        /// <param name="cellIndex"></param>
        /// <returns></returns>
        bool IsSubSquareValid(int cellIndex)
        {
            //                   squ1    squ2    squ3    -------
            //      grid   :    var=0   var=1   var=2   |  
            //      actual:     x=0  |  x=3   |  x=6   |  actual x: col*3
            //                   y=0     y=0     y=0
            //
            //                   squ4    squ5    squ6
            //      grid   :    var=3   var=4   var=5   |
            //      actual:     x=0  |  x=3   |  x=6   |  actual x: col*3
            //                   y=1     y=1     y=1
            //
            //                   squ7    squ8    squ9
            //      grid   :    var=6   var=7   var=8   |
            //      actual:     x=0  |  x=3   |  x=6   |  actual x: col*3
            //                   y=2     y=2     y=2
            //                   |       |       |
            //                 actual  actual  actual  
            //                   y       y       y   
            //                 row*3   row*3   row*3

            Cell cell = IndexToCell(cellIndex);


            // The box covers rows cell.Y*3 to cell.Y*3+2 and columns cell.X*3 to cell.X*3+2; index
            // 5 gives X = 2, Y = 1, so rows 3 to 5 and columns 6 to 8 are collected.
            int[] squareArray = new int[9];
            int index = 0;

            for (int i = cell.Y * 3; i < (cell.Y + 1) * 3; i++)
            {
                for (int j = cell.X * 3; j < (cell.X + 1) * 3; j++)
                {
                    squareArray[index] = _sudokuArray[i, j];
                    index++;
                }
            }


            return IsArrayAllUnique(squareArray);
        }

        /// <summary>
        /// Maps a box index 0 to 8 to box coordinates in row-major order: X = index % 3, Y = index
        /// / 3, so index 7 gives X = 1, Y = 2.
        /// </summary>
        static Cell IndexToCell(int cellIndex)
        {
            Cell cell = new Cell
            {
                X = cellIndex % 3,
                Y = cellIndex / 3
            };
            return cell;
        }

        /// <summary>
        /// Check whether the number from 1 to 9 appears exactly once in the given array
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        bool IsArrayAllUnique(int[] array)
        {
            // Only positive values take part, so empty (0) and unknown (-1) cells never cause a
            // conflict. A duplicate makes the distinct count smaller: [5, 0, 5] has two positives
            // but one distinct value, so the check fails. An array with no positive value passes.
            if(array.Where(x => x > 0).Distinct().Count() != array.Where(x => x > 0).Count()) // checks wheter all elements are unique. If it's unique, then duplicate count would move to 0
            {
                return false;
            }

            return true;
        }

        KeypadButtons GetKeypadButton(PointPixels point)
        {
            Cell cell = new Cell();

            for(int y = _keypadHorizontalLinesPoints.Length - 1; y > -1; y--)
            {
                if(point.Y > _keypadHorizontalLinesPoints[y].Start.Y)
                {
                    cell.Y = y;
                    break;
                }
            }

            for (int x = _keypadVerticalLinesPoints.Length - 1; x > -1; x--)
            {
                if (point.X > _keypadVerticalLinesPoints[x].Start.X)
                {
                    cell.X = x;
                    break;
                }
            }


            // Everything right of the third vertical line is the clear key over the full keypad
            // height, which is why the horizontal keypad lines stop short of that column.
            if(cell.X > 2)
            {
                return KeypadButtons.Clear; 
            }

            // Digit keys are numbered row-major: column 1 of row 2 gives 1 + 2*3 = 7, which maps
            // to Eight. Row 3 only occurs in leftover pixels below the last line when the keypad
            // height is not a multiple of three, and maps to None.
            int indexValue = cell.X + cell.Y * 3;

            return indexValue switch
            {
                0 => KeypadButtons.One,
                1 => KeypadButtons.Two,
                2 => KeypadButtons.Three,
                3 => KeypadButtons.Four,
                4 => KeypadButtons.Five,
                5 => KeypadButtons.Six,
                6 => KeypadButtons.Seven,
                7 => KeypadButtons.Eight,
                8 => KeypadButtons.Nine,
                _ => KeypadButtons.None,
            };
        }

        Cell GetGridCell(PointPixels point)
        {
            // Recomputes the same grid bounds as the touch handler; for a point outside them the
            // cell is returned as new Cell() created it.
            PointPixels gridTopLeft = new PointPixels(_gridHorizontalLinesPoints[0].Start.X, _gridVerticalLinesPoints[0].Start.Y);
            PointPixels gridBottomRight = new PointPixels(_gridHorizontalLinesPoints[0].End.X, _gridVerticalLinesPoints[0].End.Y);
            Cell cell = new Cell();

            if (CheckWithinRectangle(point, gridTopLeft, gridBottomRight))
            {
                for (int y = _gridHorizontalLinesPoints.GetLength(0) - 1; y > 0; y--)
                {
                    if (point.Y > _gridHorizontalLinesPoints[y].Start.Y)
                    {
                        cell.Y = y;
                        break;
                    }
                }

                // The scan starts at line 8: the horizontal lines can reach past the last vertical
                // line, so a touch right of it still lands in column 8.
                for (int x = _gridVerticalLinesPoints.GetLength(0) - 2; x > 0; x--)
                {
                    if (point.X > _gridVerticalLinesPoints[x].Start.X)
                    {
                        cell.X = x;
                        break;
                    }
                }
            }

            return cell;
        }

        /// <summary>
        /// Given a point and [A, B] points of area, returns whether point is located within the area
        /// </summary>
        /// <param name="point"></param>
        /// <param name="A">upper left corner</param>
        /// <param name="B">lower right corner</param>
        /// <returns></returns>
        bool CheckWithinRectangle(PointPixels point, PointPixels A, PointPixels B)
        {
            // Edges are exclusive: a point lying exactly on a border counts as outside.
            if (point.X <= A.X || point.X >= B.X || point.Y <= A.Y || point.Y >= B.Y)
            {
                return false;
            }

            return true;
        }

        // GRID //
        ///<summary>
        ///Generate grid's lines geometries
        ///</summary>
        public void GenerateGridGeometry(int width, int height,
            int verticalPadding = 0, int horizontalPadding = 0)
        {
            // Cell size is the padded width split into nine with integer division; 1080 px gives
            // 120 px cells. Height is not used, so the grid is square and starts at the top of the
            // canvas.
            int rowAmount = 9;
            int lineMargin = (width - 2 * horizontalPadding) / rowAmount;

            int start = verticalPadding;
            int padding = horizontalPadding;

            for (int i = 0; i < rowAmount + 1; i++)
            {
                // Line i sits at Y = verticalPadding + i * cell size and ends one thick-line width
                // before the right edge.
                _gridHorizontalLinesPoints[i].Start.X = horizontalPadding;
                _gridHorizontalLinesPoints[i].Start.Y = start;
                _gridHorizontalLinesPoints[i].End.X = width - horizontalPadding - (int)_thickLineThickness;
                _gridHorizontalLinesPoints[i].End.Y = start;


                if (i < rowAmount)
                {
                    for(int j = 0; j < rowAmount; j++)
                    {
                        // Baseline of each row's text: two thirds down the cell plus a fifth of
                        // the text size; with 120 px cells and 108 px text, row 0 gets 80 + 21 =
                        // 101.
                        _gridCharacterPoints[i, j].Y = verticalPadding + start
                            + (int)(lineMargin / 1.5f) + (int)(_gridTextSize / 5);
                    }
                }

                start += lineMargin;

            }
            for (int i = 0; i < rowAmount + 1; i++)
            {
                // Vertical line i sits at X = horizontalPadding + i * cell size and spans exactly
                // nine cells in height.
                _gridVerticalLinesPoints[i].Start.X = padding;
                _gridVerticalLinesPoints[i].Start.Y = verticalPadding;
                _gridVerticalLinesPoints[i].End.X = padding;
                _gridVerticalLinesPoints[i].End.Y = verticalPadding + (lineMargin * rowAmount);


                if (i < rowAmount)
                {
                    for (int j = 0; j < rowAmount; j++)
                    {
                        // Text X is the cell centre and the paint centres text on it, so column 0
                        // with 120 px cells uses X = 60.
                        _gridCharacterPoints[j, i].X = padding + lineMargin / 2;
                    }
                }

                padding += lineMargin;

            }
        }

        public void GenerateKeypadGeometry(int width, int height,
            int verticalPadding = 0, int horizontalPadding = 0)
        {
            // The keypad starts at the bottom grid line and fills the space from there down to the
            // canvas bottom.
            int keypadTop = _gridHorizontalLinesPoints[_gridHorizontalLines.Length - 1].Start.Y;
            // The keypad runs to the canvas bottom, so its height is whatever the canvas leaves
            // below the square grid.
            int keypadBottom = height;

            int keypadHeight = keypadBottom - keypadTop;

            _keypadRectanglePoints[0] = new PointPixels(0, keypadTop);
            _keypadRectanglePoints[1] = new PointPixels(0, keypadBottom);
            _keypadRectanglePoints[2] = new PointPixels(width, keypadBottom);
            _keypadRectanglePoints[3] = new PointPixels(width, keypadTop);

            // Three equal key rows and four equal key columns; integer division can leave a few
            // pixels below the last row line and right of the last column line.
            int offsetHeight = keypadHeight / 3;
            int offsetWidth = width / 4;

            int rectStartY = keypadTop;
            int start = 0;

            // Horizontal lines stop one column short of the right edge so the clear column stays a
            // single tall key.
            for(int i = 0; i < _keypadHorizontalLinesPoints.GetLength(0); i++)
            {
                _keypadHorizontalLinesPoints[i].Start = new PointPixels(0, rectStartY);
                _keypadHorizontalLinesPoints[i].End = new PointPixels(width - offsetWidth, rectStartY);

                rectStartY += offsetHeight;
            }
            for (int i = 0; i < _keypadVerticalLinesPoints.GetLength(0); i++)
            {
                _keypadVerticalLinesPoints[i].Start = new PointPixels(start, keypadTop);
                _keypadVerticalLinesPoints[i].End = new PointPixels(start, keypadBottom);

                start += offsetWidth;
            }

            // Digit baselines start 1/1.6 of a row height below the keypad top; with 300 px rows
            // the first is at keypadTop + 187.
            int keypadCharacterY = keypadTop + (int)(offsetHeight / 1.6f);

            for(int i = 0; i < 3; i++)
            {
                // Key k (0 to 8) sits in column k % 3 and row k / 3, centred in its column.
                int keypadCharacterX = horizontalPadding + offsetWidth / 2;
                for(int j = 0; j < 3; j++)
                {
                    _keypadCharacterPoints[j + i * 3] = new PointPixels(keypadCharacterX, keypadCharacterY);
                    keypadCharacterX += offsetWidth;
                }
                keypadCharacterY += offsetHeight;
            }

            // The clear label is centred in the right-most column at the vertical middle of the
            // keypad.
            _keypadCharacterPoints[_keypadCharacterPoints.GetLength(0) - 1] = new PointPixels(width - offsetWidth / 2, keypadTop + keypadHeight / 2);
        }

        ///<summary>
        ///Generate grid's lines
        ///</summary>
        public void GenerateGridLines()
        {
            // Both line arrays have ten entries, so one loop builds the horizontal and vertical
            // path with the same index from the coordinates stored by GenerateGridGeometry.
            for (int i = 0; i < _gridHorizontalLinesPoints.GetLength(0); i++)
            {
                var hPath = new SKPath();
                hPath.MoveTo(_gridHorizontalLinesPoints[i].Start.X, _gridHorizontalLinesPoints[i].Start.Y);
                hPath.LineTo(_gridHorizontalLinesPoints[i].End.X, _gridHorizontalLinesPoints[i].End.Y);
                _gridHorizontalLines[i] = hPath;

                var vPath = new SKPath();
                vPath.MoveTo(_gridVerticalLinesPoints[i].Start.X, _gridVerticalLinesPoints[i].Start.Y);
                vPath.LineTo(_gridVerticalLinesPoints[i].End.X, _gridVerticalLinesPoints[i].End.Y);
                _gridVerticalLines[i] = vPath;
            }
        }

        private void GenerateKeypadLines()
        {
            // Paths are recreated on every paint from the coordinates stored by
            // GenerateKeypadGeometry.
            for (int i = 0; i < _keypadHorizontalLines.GetLength(0); i++)
            {
                var path = new SKPath();
                path.MoveTo(_keypadHorizontalLinesPoints[i].Start.X, _keypadHorizontalLinesPoints[i].Start.Y);
                path.LineTo(_keypadHorizontalLinesPoints[i].End.X, _keypadHorizontalLinesPoints[i].End.Y);
                _keypadHorizontalLines[i] = path;
            }
            for (int i = 0; i < _keypadVerticalLines.GetLength(0); i++)
            {
                var path = new SKPath();
                path.MoveTo(_keypadVerticalLinesPoints[i].Start.X, _keypadVerticalLinesPoints[i].Start.Y);
                path.LineTo(_keypadVerticalLinesPoints[i].End.X, _keypadVerticalLinesPoints[i].End.Y);
                _keypadVerticalLines[i] = path;
            }
        }

        ///<summary>
        ///Given structure grid is made of, draw the grid lines
        ///</summary>
        private void DrawGridLines(SKCanvas canvas)
        {
            for (int i = 0; i < _gridHorizontalLines.Length; i++)
            {
                if (i % 3 == 0)
                {
                    canvas.DrawPath(_gridHorizontalLines[i], _thickLinePaint);
                    canvas.DrawPath(_gridVerticalLines[i], _thickLinePaint);
                }
                else
                {
                    canvas.DrawPath(_gridHorizontalLines[i], _thinLinePaint);
                    canvas.DrawPath(_gridVerticalLines[i], _thinLinePaint);
                }
            }
        }

        private void DrawKeypadBackground(SKCanvas canvas, SKPaint paint)
        {
            DrawRectangle(canvas, paint, _keypadRectanglePoints[0], _keypadRectanglePoints[1], _keypadRectanglePoints[2], _keypadRectanglePoints[3]);
        }

        private void DrawKeypadLines(SKCanvas canvas)
        {
            for (int i = 1; i < _keypadHorizontalLines.Length; i++)
            {
                canvas.DrawPath(_keypadHorizontalLines[i], _thickLinePaint);
                canvas.DrawPath(_keypadHorizontalLines[i], _thickLinePaint);
            }
            for (int i = 1; i < _keypadVerticalLines.Length; i++)
            {
                canvas.DrawPath(_keypadVerticalLines[i], _thickLinePaint);
                canvas.DrawPath(_keypadVerticalLines[i], _thickLinePaint);
            }
        }

        private void DrawGridNumbers(SKCanvas canvas, PointPixels[,] characterPoints)
        {
            for (int i = 0; i < characterPoints.GetLength(0); i++)
            {
                for (int j = 0; j < characterPoints.GetLength(1); j++)
                {
                    // Only 1 to 9 are drawn as digits and -1 as '?'; 0 and any other value leave
                    // the cell blank. The array and the anchors are both indexed [row, column].
                    if (_sudokuArray[j, i] > 0 && _sudokuArray[j, i] < 10)
                    {
                        canvas.DrawText(_sudokuArray[j, i].ToString(), characterPoints[j, i].X, characterPoints[j, i].Y, _gridTextPaint);
                    }
                    else if(_sudokuArray[j, i] == -1)
                    {
                        canvas.DrawText("?", characterPoints[j, i].X, characterPoints[j, i].Y, _gridTextPaint);
                    }
                }
            }
        }

        private void DrawKeyboardNumbers(SKCanvas canvas)
        {
            int value = 1;
            // Anchors 0 to 8 get labels 1 to 9 in order, matching the row-major value mapping in
            // GetKeypadButton.
            for (int i = 0; i < _keypadCharacterPoints.GetLength(0) - 1; i++)
            {
                canvas.DrawText(value.ToString(), _keypadCharacterPoints[i].X, _keypadCharacterPoints[i].Y, _keyboardTextPaint);
                value++;
            }

            canvas.DrawText("clear", _keypadCharacterPoints[9].X, _keypadCharacterPoints[9].Y, _keyboardTextPaint);

        }

        /// <summary>
        /// given Sudoku cell [x,y] value, fills the corresponding grid cell with a given color
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="paintStyle"></param>
        private void FillCell(Cell cell, SKPaint paintStyle)
        {
            // A negative X is the no-selection marker, so nothing is drawn.
            if(cell.X < 0)
            {
                return;
            }
            // Corners come from the lines on both sides of the cell, so X and Y must be 0 to 8 for
            // lines X+1 and Y+1 to exist.
            PointPixels A = new PointPixels(_gridVerticalLinesPoints[cell.X].Start.X, _gridHorizontalLinesPoints[cell.Y].Start.Y);
            PointPixels B = new PointPixels(_gridVerticalLinesPoints[cell.X].Start.X, _gridHorizontalLinesPoints[cell.Y + 1].Start.Y);
            PointPixels C = new PointPixels(_gridVerticalLinesPoints[cell.X + 1].Start.X, _gridHorizontalLinesPoints[cell.Y + 1].Start.Y);
            PointPixels D = new PointPixels(_gridVerticalLinesPoints[cell.X + 1].Start.X, _gridHorizontalLinesPoints[cell.Y].Start.Y);

            DrawRectangle(_gridCanvas, paintStyle, A, B, C, D);
        }

        private void DrawRectangle(SKCanvas canvas, SKPaint paint, PointPixels A, PointPixels B, PointPixels C, PointPixels D)
        {
            // Builds a closed four-point path in the order given; with the fill paints this covers
            // the area between the corners. The path is disposed after drawing.
            using var path = new SKPath();
            path.MoveTo(A.X, A.Y);
            path.LineTo(B.X, B.Y);
            path.LineTo(C.X, C.Y);
            path.LineTo(D.X, D.Y);
            path.Close();

            canvas.DrawPath(path, paint);
        }

        /// <summary>
        /// Draws invalid sub squares with given paint
        /// </summary>
        void DrawInvalidSubSquare()
        {
            foreach (int cellIndex in _invalidSubSquareCells)
            {
                Cell cell = IndexToCell(cellIndex);
                PointPixels A = new PointPixels(_gridVerticalLinesPoints[cell.X * 3].Start.X, _gridHorizontalLinesPoints[cell.Y * 3].Start.Y);
                PointPixels B = new PointPixels(_gridVerticalLinesPoints[cell.X * 3].Start.X, _gridHorizontalLinesPoints[(cell.Y + 1) * 3].Start.Y);
                PointPixels C = new PointPixels(_gridVerticalLinesPoints[(cell.X + 1) * 3].Start.X, _gridHorizontalLinesPoints[(cell.Y + 1) * 3].Start.Y);
                PointPixels D = new PointPixels(_gridVerticalLinesPoints[(cell.X + 1) * 3].Start.X, _gridHorizontalLinesPoints[cell.Y * 3].Start.Y);

                DrawRectangle(_gridCanvas, _gridInvalidRowOrColumnPaint, A, B, C, D);
            }
        }

        /// <summary>
        /// Given list of invalid columns, fills the corresponding columns with a given color
        /// </summary>
        void DrawInvalidColumn()
        {
            foreach (int i in _invalidColumns)
            {
                PointPixels A = new PointPixels(_gridVerticalLinesPoints[i].Start.X, _gridHorizontalLinesPoints[0].Start.Y);
                PointPixels B = new PointPixels(_gridVerticalLinesPoints[i].Start.X, _gridHorizontalLinesPoints[_gridHorizontalLinesPoints.GetLength(0) - 1].Start.Y);
                PointPixels C = new PointPixels(_gridVerticalLinesPoints[i + 1].Start.X, _gridHorizontalLinesPoints[_gridHorizontalLinesPoints.GetLength(0) - 1].Start.Y);
                PointPixels D = new PointPixels(_gridVerticalLinesPoints[i + 1].Start.X, _gridHorizontalLinesPoints[0].Start.Y);

                DrawRectangle(_gridCanvas, _gridInvalidRowOrColumnPaint, A, B, C, D);
            }
        }

        /// <summary>
        /// Given list of invalid rows, fills the corresponding rows with a given color
        /// </summary>
        void DrawInvalidRow()
        {
            foreach (int i in _invalidRows)
            {
                PointPixels A = new PointPixels(_gridVerticalLinesPoints[0].Start.X, _gridHorizontalLinesPoints[i].Start.Y);
                PointPixels B = new PointPixels(_gridVerticalLinesPoints[0].Start.X, _gridHorizontalLinesPoints[i + 1].Start.Y);
                PointPixels C = new PointPixels(_gridVerticalLinesPoints[_gridVerticalLinesPoints.GetLength(0) - 1].Start.X, _gridHorizontalLinesPoints[i + 1].Start.Y);
                PointPixels D = new PointPixels(_gridVerticalLinesPoints[_gridVerticalLinesPoints.GetLength(0) - 1].Start.X, _gridHorizontalLinesPoints[i].Start.Y);

                DrawRectangle(_gridCanvas, _gridInvalidRowOrColumnPaint, A, B, C, D);
            }
        }
        
        /// <summary>
        /// Fills rectangles spanned across "null" fields with specified paint value
        /// </summary>
        void DrawUncertainFields()
        {
            // Stored points carry X as column and Y as row, which FillCell reads directly.
            foreach(PointPixels point in _uncertainFields)
            {
                FillCell(new Cell(point.X, point.Y), _gridUncertainCellPaint);
            }
        }
    }
}
