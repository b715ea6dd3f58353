/*
 * Builds and measures the square-cell dashboard grid and supplies helpers that the item dialogs
 * use. CalcGrid or CalcGridMin fix pixelSize, HeaderRect, gridRects and gridUsed.
 * UpdateGridUsedTable then marks the cells covered by each item of the current layout.
 * TestIfSizeFitsInPosition checks candidate sizes against that table, so CreateAndAddSize offers
 * only sizes that fit at lastGridClickPos. The static view helpers create rows, grids and divider
 * lines and place views into GridLayout cells using 1-based row and column numbers. The other
 * members refresh item colours, toggle switch option visibility, add items, and show the error and
 * changelog dialogs on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Widget;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using FFImageLoading.Cache;
using Java.Lang;
using TalreRo.Components;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;

namespace TalreRo
{
    public partial class GUIGridController
    {
        /// <summary>
        /// Puts the size spinner on the entry equal to the edited item's current gridSize. X and Y
        /// are compared because the list holds separate GridSize objects, and the first match wins.
        /// With no item, only a gauge gets a default: the last entry. For a gauge the list runs
        /// from 2x2 up to 8x8, filtered by fit, so this is the largest size that fits; for example
        /// 4x4 when 2x2, 3x3 and 4x4 fit. Other new items keep the spinner's own position. When the
        /// item's size is not in the list, the selection is left unchanged.
        /// </summary>
        static void SetLastSpinValue(ItemType itemType, GUIItemBase? item, Spinner ItemSizeSpin, List<GridSize> gridSizeList)
        {
            if (item != null)
            {
                for (int i = 0; i < gridSizeList.Count; i++)
                {
                    if (gridSizeList[i].X == item.gridSize.X && gridSizeList[i].Y == item.gridSize.Y)
                    {
                        ItemSizeSpin.SetSelection(i);
                        break;
                    }
                }
            }
            else
            {
                if (itemType == ItemType.GAUGE)
                {
                    ItemSizeSpin.SetSelection(ItemSizeSpin.Adapter.Count - 1);
                }
            }
        }

        /// <summary>
        /// Returns a gray divider 2 pixels wide that stretches to the parent's height, with a
        /// 10-pixel margin on each side. The dialogs put it between a left and a right option grid
        /// and hide or show it together with the right-hand grid.
        /// </summary>
        public static View CreateVericalLine(MainView mainView)
        {
            View line = new View(mainView.act)
            {
                LayoutParameters = new LinearLayout.LayoutParams(2, ViewGroup.LayoutParams.MatchParent)
                {
                    LeftMargin = 10,
                    RightMargin = 10,
                }
            };
            line.SetBackgroundColor(Color.Gray);

            return line;
        }

        /// <summary>
        /// Places view in a GridLayout cell given 1-based row and column numbers, which become
        /// 0-based specs; row 2, column 1 lands in grid row 1, column 0. Width is set to 0 so the
        /// column weight decides the cell width, and height wraps the content. Returns the same
        /// view, so callers can keep a handle for later visibility changes.
        /// </summary>
        public static View AddToGrid(GridLayout gridLayout, View view, int row, int column, int rowSize = 1, int colSize = 1, float rowWeight = 1.0f, float colWeight = 1.0f, bool marginRight = false)
        {

            GridLayout.LayoutParams gridLayoutParams = new GridLayout.LayoutParams();


            gridLayoutParams.RowSpec = GridLayout.InvokeSpec(row - 1);
            gridLayoutParams.ColumnSpec = GridLayout.InvokeSpec(column - 1, colSize, colWeight);
            // This row spec carries the span and weight, and it is the one the layout keeps, since
            // it is assigned last.
            gridLayoutParams.RowSpec = GridLayout.InvokeSpec(row - 1, rowSize, rowWeight);

            // A top margin of 5 density-independent pixels is converted to device pixels; at a
            // density of 2.0 that is 10 pixels. The same value becomes the right margin only when
            // marginRight is set.
            int pixelMargin = (int)(5f * Resources.System.DisplayMetrics.Density);
            gridLayoutParams.SetMargins(0, pixelMargin, marginRight ? pixelMargin : 0, 0);
            gridLayoutParams.SetGravity(GravityFlags.CenterVertical);

            gridLayoutParams.Width = 0;
            gridLayoutParams.Height = GridLayout.LayoutParams.WrapContent;

            view.LayoutParameters = gridLayoutParams;

            gridLayout.AddView(view);

            return view;
        }


        /// <summary>
        /// Creates a GridLayout with the given row and column counts, 8 by 2 by default. Its width
        /// is 0 with weight 1, so several grids added to one horizontal LinearLayout split its
        /// width evenly. The grid is attached to layout only when one is given; otherwise the
        /// caller must add it.
        /// </summary>
        public static GridLayout CreateAndAddGrid(LinearLayout? layout, MainView mainView, int Rows = 8, int Columns = 2)
        {
            GridLayout grid = new GridLayout(mainView.act)
            {
                RowCount = Rows,
                ColumnCount = Columns,
                LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f)
            };

            if (layout != null)
            {
                layout.AddView(grid);
            }

            return grid;
        }

        /// <summary>
        /// Builds a fresh list of the sizes, in offering order, that fit at lastGridClickPos for
        /// the item type. The passed-in list is discarded and a new one is returned, so callers
        /// must use the return value. Each candidate goes through TestIfSizeFitsSpotAndAddToList,
        /// which rebuilds the occupancy table and ignores LastSelectedItem, so an item being edited
        /// does not block its own cells. The square flag changes only the switch candidates,
        /// cutting them to 1x1, 2x2 and 3x3. Unlisted types, gauges among them, get square sizes
        /// from 2x2 to 8x8. If nothing fits, the list comes back empty.
        /// </summary>
        private List<GridSize> CreateAndAddSize(ItemType itemType, List<GridSize> gridSizeList, bool square = false)
        {
            gridSizeList = new();
            if (itemType == ItemType.LINEARGUAGE)
            {
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 2));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 2));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 3));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(2, 3));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(2, 4));
            }
            else if (itemType == ItemType.ICON)
            {
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(2, 2));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 3));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 4));
            }
            else if (itemType == ItemType.WARNINGLIGHT)
            {
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(2, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(2, 2));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 2));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 3));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 2));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 3));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 4));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(5, 3));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(5, 5));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(6, 3));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(6, 6));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(7, 7));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(8, 8));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(10, 8));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(17, 8));
            }
            else if (itemType == ItemType.ShiftLightRow)
            {
                // Horizontal bars one cell high and 3 to 17 cells wide come first, so they head
                // the spinner.
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(5, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(6, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(7, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(8, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(9, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(10, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(11, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(12, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(13, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(14, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(15, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(16, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(17, 1));

                // Vertical bars one cell wide and 3 to 17 cells tall follow. The size picked in
                // the dialog decides whether it offers left/right or top/bottom direction labels.
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 3));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 4));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 5));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 6));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 7));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 8));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 9));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 10));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 11));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 12));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 13));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 14));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 15));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 16));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 17));
            }
            else if (itemType == ItemType.TEXTVALUE || itemType == ItemType.VALUEMAPPER)
            {
                Console.WriteLine("Size: TEXTVALUE");

                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(2, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 1));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(2, 2));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 2));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 2));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 3));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(2, 3));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 3));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 3));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(5, 3));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(6, 3));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 4));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(2, 4));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 4));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 4));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 5));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(2, 5));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 5));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 5));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(10, 8));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(17, 8));
            }
            else if (itemType == ItemType.SWITCH)
            {
                if (square)
                {
                    TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 1));
                    TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(2, 2));
                    TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 3));
                }
                else
                {
                    Console.WriteLine("Size: SWITCH");
                    TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 1));
                    TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(2, 1));
                    TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 1));
                    TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 1));
                    TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(2, 2));
                    TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 2));
                    TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 2));
                    TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 3));
                    TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 3));
                    TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(5, 3));
                }
            }
            else
            {
                Console.WriteLine("Size: ELSE");

                // Gauges and every other unlisted type land here, so the gauge default in
                // SetLastSpinValue, the last entry, is the largest square that fits.
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(2, 2));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(3, 3));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(4, 4));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(5, 5));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(6, 6));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(7, 7));
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(8, 8));
            }
            return gridSizeList;
        }

        /// <summary>
        /// Creates a LinearLayout with width 0 and weight 1, so sibling rows in a horizontal parent
        /// share its width, with 10-pixel top, left and right margins. IsHorizontal picks
        /// horizontal or vertical stacking, and children start at the leading edge.
        /// </summary>
        public static LinearLayout CreateRow(MainView mainView, bool IsHorizontal = true)
        {
            LinearLayout layout = new LinearLayout(mainView.act)
            {
                LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f)
                {
                    TopMargin = 10,
                    LeftMargin = 10,
                    RightMargin = 10,
                }
            };
            layout.Orientation = IsHorizontal ? Android.Widget.Orientation.Horizontal : Android.Widget.Orientation.Vertical;
            layout.SetGravity(GravityFlags.Start);

            return layout;
        }

        /// <summary>
        /// Adds an EditText showing value.ToString() to layout and returns it. With isNumber set,
        /// input is limited to numbers that may contain a decimal point.
        /// </summary>
        private EditText addValueEditor(string name, LinearLayout layout, MainView mainView, ref bool localDisplayAdvancedSettings, object value, bool isNumber = true)
        {
            EditText edit = new EditText(mainView.act);
            if (isNumber)
            {
                edit.InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal;
            }
            edit.Text = value.ToString();
            layout.AddView(edit);
            return edit;
        }

        /// <summary>
        /// Reapplies colours to every item on every layout, not only the current one. It then
        /// copies the dashboard border colour from the global colour settings into BorderPaint.
        /// </summary>
        internal void UpdateColors()
        {
            foreach (var layout in guiLayoutList)
            {
                foreach (var item in layout)
                {
                    item.SetColors();
                }
            }
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
        }

        /// <summary>
        /// Handles a change of switch function. Positions 0 and 1 of the function list built by the
        /// item dialog hold switch indexes 0 and 9. For those, touch control is shown, and the
        /// return-to-off timer and the symbol option are hidden, with the symbol unchecked. Any
        /// other function shows the timer and symbol and hides touch control. The fields are
        /// null-checked because some of them are assigned only while the switch dialog is built.
        /// </summary>
        private void SwitchItemNameSpin_ItemSelected(object? sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner? spinner = sender as Spinner;
            if (spinner != null)
            {
                if (spinner.SelectedItemPosition == 0 || spinner.SelectedItemPosition == 1)
                {
                    if (ReturnToOffAfter != null) ReturnToOffAfter.Layout.Visibility = ViewStates.Gone;
                    if (ReturnToOffAfterLabel != null) ReturnToOffAfterLabel.Visibility = ViewStates.Gone;
                    if (EnableControl != null) EnableControl.Visibility = ViewStates.Visible;
                    if (EnableControlLabel != null) EnableControlLabel.Visibility = ViewStates.Visible;
                    if (EnableSymbol != null)
                    {
                        // If the symbol option was checked, unchecking it raises the dialog's
                        // change handler, which rebuilds the size list with the non-symbol switch
                        // sizes.
                        EnableSymbol.Checked = false;
                        EnableSymbol.Visibility = ViewStates.Gone;
                        EnableSymbolLabel.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    if (ReturnToOffAfter != null) ReturnToOffAfter.Layout.Visibility = ViewStates.Visible;
                    if (ReturnToOffAfterLabel != null) ReturnToOffAfterLabel.Visibility = ViewStates.Visible;
                    if (EnableControl != null) EnableControl.Visibility = ViewStates.Gone;
                    if (EnableControlLabel != null) EnableControlLabel.Visibility = ViewStates.Gone;
                    if (EnableSymbol != null) EnableSymbol.Visibility = ViewStates.Visible;
                    if (EnableSymbolLabel != null) EnableSymbolLabel.Visibility = ViewStates.Visible;
                }
            }
        }

        private void HandleItemSelected(object? sender, AdapterView.ItemSelectedEventArgs e)
        {
        }


        /// <summary>
        /// Rebuilds the occupancy table from the current layout, then adds size to the list only
        /// when it fits at lastclick, treating cells of ignoreitem as free. Returns whether the
        /// size was added. The table is rebuilt on every call, so each test sees items added since
        /// the previous one.
        /// </summary>
        bool TestIfSizeFitsSpotAndAddToList(ref List<GridSize> gridSizeList, GridSize size, GridPos lastclick, GUIItemBase ignoreitem)
        {
            UpdateGridUsedTable();
            if (TestIfSizeFitsInPosition(lastclick, size, ignoreitem))
            {
                gridSizeList.Add(size);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does the same test using the controller's lastGridClickPos and LastSelectedItem, which
        /// the item dialog sets before it builds its size list. CreateAndAddSize calls this for
        /// each candidate.
        /// </summary>
        bool TestIfSizeFitsSpotAndAddToList(ref List<GridSize> gridSizeList, GridSize size)
        {
            UpdateGridUsedTable();
            if (TestIfSizeFitsInPosition(lastGridClickPos, size, LastSelectedItem))
            {
                gridSizeList.Add(size);
                return true;
            }

            return false;
        }


        public void SetScreenSize(int xSize, int ySize)
        {
            screenSizeX = xSize;
            screenSizeY = ySize;
        }

        /// <summary>
        /// Sizes a fixed GridXSize by GridYSize grid of square cells, with one extra cell-high row
        /// at the top for the header. The cell edge is the smaller of width/GridXSize and
        /// height/(GridYSize+1), and one pixel is subtracted before dividing. For an 800x480 rect
        /// and a 10x5 grid both ratios are 80, so the width branch gives 79.9; for 1000x480 the
        /// height branch gives 479/6, about 79.8. Cells start at the top-left corner with no
        /// centring, and all are marked free.
        /// </summary>
        public void CalcGrid(int GridXSize, int GridYSize, RectF totalRect)
        {
            gridRects = new RectF[GridXSize, GridYSize];
            gridUsed = new bool[GridXSize, GridYSize];
            if ((totalRect.Width() / GridXSize) > (totalRect.Height() / (GridYSize + 1)))
            {
                pixelSize = (totalRect.Height() - 1) / (GridYSize + 1);
            }
            else
            {
                pixelSize = (totalRect.Width() - 1) / GridXSize;
            }

            HeaderRect = new RectF(0, 0, totalRect.Width(), pixelSize);
            for (int x = 0; x < GridXSize; x++)
            {
                for (int y = 0; y < GridYSize; y++)
                {
                    // Row y sits one cell below the header, so cell (0,0) spans from pixelSize to
                    // 2*pixelSize vertically.
                    gridRects[x, y] = new RectF(x * pixelSize, (y + 1) * pixelSize, x * pixelSize + pixelSize, (y + 1) * pixelSize + pixelSize);
                    gridUsed[x, y] = false;
                }
            }
        }



        /// <summary>
        /// Chooses the cell edge so that at least GridXSize by GridYSize cells fit below a header
        /// of headerHeight, then lets the float CalcGrid recount how many cells actually fit.
        /// Because of the recount, the longer axis can gain cells. A 1000x530 rect with a 50-pixel
        /// header and a 10x6 request gives an edge of 480/6 = 80, and the recount yields 12 by 6
        /// cells.
        /// </summary>
        public void CalcGridMin(float psize, int GridXSize, int GridYSize, RectF totalRect, float headerHeight, float strokeWidth)
        {
            if ((totalRect.Width() / GridXSize) > (totalRect.Height() - headerHeight) / GridYSize)
            {
                pixelSize = (totalRect.Height() - headerHeight) / GridYSize;
            }
            else
            {
                pixelSize = (totalRect.Width() - 1) / GridXSize;
            }

            CalcGrid(pixelSize, totalRect, headerHeight, strokeWidth);
        }


        /// <summary>
        /// Builds the grid from a given cell edge. The counts are the whole number of cells that
        /// fit across and below the header, truncated, and the leftover space is split evenly on
        /// both sides so the grid is centred. With width 1000 and pSize 80, 12 cells use 960 pixels
        /// and offsetLeft is 20. Both arrays are reallocated, so every cell starts free and
        /// occupancy must be rebuilt with UpdateGridUsedTable.
        /// </summary>
        public void CalcGrid(float pSize, RectF totalRect, float headerHeight, float strokeWidth)
        {
            int GridXSize = (int)(totalRect.Width() / pSize);
            int GridYSize = (int)((totalRect.Height() - headerHeight) / pSize);
            gridRects = new RectF[GridXSize, GridYSize];
            gridUsed = new bool[GridXSize, GridYSize];

            pixelSize = pSize;
            HeaderRect = new RectF(0, 0, totalRect.Width(), headerHeight);


            float offsetLeft = (totalRect.Width() - GridXSize * pSize) / 2;
            // The vertical leftover leaves out the header, so the offset centres the cells in the
            // area below it. A height of 530, a 50-pixel header and 6 cells of 80 leave an offset
            // of 0.
            float offsetTop = (totalRect.Height() - GridYSize * pSize - HeaderRect.Bottom) / 2;

            Console.WriteLine("Set RectF to " + HeaderRect.ToShortString());

            for (int x = 0; x < GridXSize; x++)
            {
                for (int y = 0; y < GridYSize; y++)
                {


                    gridRects[x, y] = new RectF(x * pixelSize + offsetLeft, y * pixelSize + HeaderRect.Bottom + offsetTop, x * pixelSize + pixelSize + offsetLeft, y * pixelSize + HeaderRect.Bottom + pixelSize + offsetTop);
                    gridUsed[x, y] = false;
                }
            }
        }



        /// <summary>
        /// Returns the rect of cell (X,Y) when both indexes are below the array bounds, otherwise
        /// the away rect. Positions past the grid's right or bottom edge therefore yield a rect
        /// rather than an exception.
        /// </summary>
        public RectF GetGridRect(int X, int Y)
        {
            if (gridRects.GetLength(0) > X && gridRects.GetLength(1) > Y)
            {
                return gridRects[X, Y];
            }
            else
            {
                return away;
            }
        }

        /// <summary>
        /// Builds a rect that starts at the top-left of cell (X,Y) and extends sizeX by sizeY cell
        /// edges. It is not clipped to the grid, so a span can run past the last column or row.
        /// </summary>
        public RectF GetGridRects(int X, int Y, int sizeX, int sizeY)
        {
            return new RectF(GetGridRect(X, Y).Left, GetGridRect(X, Y).Top, GetGridRect(X, Y).Left + pixelSize * sizeX, GetGridRect(X, Y).Top + pixelSize * sizeY);
        }


        /// <summary>
        /// Clamps negative coordinates to 0 before building the rect, so an unset position such as
        /// (-1,-1) maps to the first cell.
        /// </summary>
        public RectF GetGridRects(GridPos pos, GridSize size)
        {
            int x = pos.X;
            int y = pos.Y;
            if (x < 0) x = 0;
            if (y < 0) y = 0;
            return GetGridRects(x, y, size.X, size.Y);
        }


        /// <summary>
        /// Spins until guiItemsAccess is false. It then sets the item up with the realtime data
        /// handler, this controller and the switch handler, and appends it to the current layout's
        /// list. Setup runs before the item is added.
        /// </summary>
        public void AddGUIItem(GUIItemBase item)
        {
            do
            {
            } while (guiItemsAccess);
            item.Setup(Activity1.act.rtDataHandler, this, BTComHandlerTask.SwitchHandler);
            guiLayoutList[CurrentLayoutNr].Add(item);
        }



        /// <summary>
        /// Rebuilds the occupancy table from scratch for the current layout: every cell is cleared,
        /// then every cell covered by an item's position and size is marked. Items on other layouts
        /// are ignored. Cells past the right or bottom edge are skipped, so an item that overhangs
        /// after a grid resize marks only its visible part. An item at (10,0) of size 3x1 on a
        /// 12-wide grid marks columns 10 and 11.
        /// </summary>
        private void UpdateGridUsedTable()
        {
            //Clear all grid used flags
            for (xUpdateGridUsedTable = 0; xUpdateGridUsedTable < gridRects.GetLength(0); xUpdateGridUsedTable++)
            {
                for (yUpdateGridUsedTable = 0; yUpdateGridUsedTable < gridRects.GetLength(1); yUpdateGridUsedTable++)
                {
                    gridUsed[xUpdateGridUsedTable, yUpdateGridUsedTable] = false;
                }
            }

            //Set all used grid parts
            foreach (var item in guiLayoutList[CurrentLayoutNr])
            {
                for (xUpdateGridUsedTable = 0; xUpdateGridUsedTable < item.gridSize.X; xUpdateGridUsedTable++)
                {
                    for (yUpdateGridUsedTable = 0; yUpdateGridUsedTable < item.gridSize.Y; yUpdateGridUsedTable++)
                    {
                        if ((xUpdateGridUsedTable + item.gridPos.X < gridUsed.GetLength(0)) && (yUpdateGridUsedTable + item.gridPos.Y < gridUsed.GetLength(1)))
                        {
                            gridUsed[xUpdateGridUsedTable + item.gridPos.X, yUpdateGridUsedTable + item.gridPos.Y] = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for the unset position (-1 in either coordinate), for any cell of the size
        /// that falls outside the grid, and for any occupied cell that does not belong to
        /// ignoreItem. Take an item at (2,1) of size 2x2 grown to 3x3 in the same spot: its own
        /// cells (2..3,1..2) pass, but (4,1), (4,2) and (2..4,3) must be free. It relies on
        /// UpdateGridUsedTable having run first.
        /// </summary>
        private bool TestIfSizeFitsInPosition(GridPos pos, GridSize size, GUIItemBase? ignoreItem)
        {
            if (pos.X == -1 || pos.Y == -1) return false;
            for (xTestIfSizeFitsInPosition = 0; xTestIfSizeFitsInPosition < size.X; xTestIfSizeFitsInPosition++)
            {
                for (yTestIfSizeFitsInPosition = 0; yTestIfSizeFitsInPosition < size.Y; yTestIfSizeFitsInPosition++)
                {
                    if (pos.X + xTestIfSizeFitsInPosition >= gridRects.GetLength(0)) return false;
                    if (pos.Y + yTestIfSizeFitsInPosition >= gridRects.GetLength(1)) return false;

                    if (gridUsed[pos.X + xTestIfSizeFitsInPosition, pos.Y + yTestIfSizeFitsInPosition] == true)
                    {
                        if (ignoreItem == null) return false;
                        testIfSizeFitsInPosition = new GridPos(pos.X + xTestIfSizeFitsInPosition, pos.Y + yTestIfSizeFitsInPosition);
                        if (!GridAreaContainsPos(ignoreItem.gridPos, ignoreItem.gridSize, testIfSizeFitsInPosition)) return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Tests whether testPos lies inside the rectangle that starts at pos with the given size,
        /// by walking each covered cell. A zero width or height contains nothing.
        /// </summary>
        private bool GridAreaContainsPos(GridPos pos, GridSize size, GridPos testPos)
        {
            for (gridAreaContainsPosX = 0; gridAreaContainsPosX < size.X; gridAreaContainsPosX++)
            {
                for (gridAreaContainsPosY = 0; gridAreaContainsPosY < size.Y; gridAreaContainsPosY++)
                {
                    if (gridAreaContainsPosX + pos.X == testPos.X && gridAreaContainsPosY + pos.Y == testPos.Y) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps codes 221 to 229 to channels 1 to 9, and 231 to 237 to channels 10 to 16. Code 230
        /// and all other codes fall back to channel 1, so the result always lies between 1 and 16.
        /// </summary>
        int CelCodeToUserWarningSystemChannel(int celCode)
        {
            switch (celCode)
            {
                case 221:
                    return 1;

                case 222:
                    return 2;

                case 223:
                    return 3;

                case 224:
                    return 4;

                case 225:
                    return 5;

                case 226:
                    return 6;

                case 227:
                    return 7;

                case 228:
                    return 8;

                case 229:
                    return 9;

                case 231:
                    return 10;

                case 232:
                    return 11;

                case 233:
                    return 12;

                case 234:
                    return 13;

                case 235:
                    return 14;

                case 236:
                    return 15;

                case 237:
                    return 16;

                default:
                    return 1;
            }
        }

        /// <summary>
        /// Shows the generic same-button error by passing an empty name list.
        /// </summary>
        public void DisplaySwitchErrorMessage()
        {
            DisplaySwitchErrorMessage(new List<string>());
        }

        /// <summary>
        /// Sets the activity's alert-shown flag at once, then builds and shows the dialog on the UI
        /// thread. With names, the {{names}} placeholder in the multiple-button text becomes the
        /// names joined with commas; A and B give A, B. With no names, the single-button text is
        /// used. The OK button only closes the dialog.
        /// </summary>
        public void DisplaySwitchErrorMessage(IEnumerable<string> names)
        {
            Activity1.act.MultipleSameSwitchAlertDisplayed = true;
            Activity1.act.RunOnUiThread(() =>
            {
                string text;
                if (names.Count() > 0)
                {
                    text = GlobalVars.Texts.SameBluetoothButtonMultiple.Replace("{{names}}", string.Join(", ", names));
                }
                else
                {
                    text = GlobalVars.Texts.SameBluetoothButton;
                }

                AlertDialog.Builder alert = new AlertDialog.Builder(mainView.act);
                alert.SetTitle("Error");
                alert.SetMessage(text);
                alert.SetPositiveButton("Ok", (senderAlert, args) =>
                {
                    return;
                });
                alert.Show();
            });
        }

        /// <summary>
        /// Clears the new-version and show-changelog flags before posting the dialog. The changelog
        /// text sits in a selectable, scrollable TextView inside a ScrollView sized to the main
        /// layout width divided by 1.2 and to half the display height. A 1200-pixel layout on a
        /// display 1600 pixels high gives 1000 by 800.
        /// </summary>
        public void DisplayChangeLog()
        {
            GlobalVars.NewAppVersion = false;
            GlobalVars.ShowChangelog = false;

            Activity1.act.RunOnUiThread(() =>
            {
                var w = (int)(mainView.act.MainLayout.Width / 1.2f);
                var h = (int)(mainView.act.Resources.DisplayMetrics.HeightPixels * 0.5f);

                var tv = new TextView(mainView.act);
                tv.Text = GlobalVars.Changelog;
                tv.SetPadding(20, 20, 20, 20);
                tv.SetTextIsSelectable(true);
                tv.MovementMethod = new Android.Text.Method.ScrollingMovementMethod();

                var scrollView = new ScrollView(mainView.act);
                scrollView.AddView(tv, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                scrollView.LayoutParameters = new ViewGroup.LayoutParams(w, h);

                AlertDialog.Builder builder = new AlertDialog.Builder(mainView.act);
                builder.SetTitle(GlobalVars.Texts.NewAppVersionTitle);
                builder.SetView(scrollView);
                builder.SetPositiveButton("OK", (sender, args) =>
                {
                    return;
                });

                Android.App.Dialog dialog = builder.Create();
                dialog.Show();

                // The window layout is set after Show so the dialog takes the computed width; its
                // height wraps the content.
                Window window = dialog.Window;
                if (window != null)
                {
                    window.SetLayout(w, ViewGroup.LayoutParams.WrapContent);
                }
            });
        }
    }
}
