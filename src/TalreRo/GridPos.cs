namespace TalreRo
{
    /// <summary>
    /// A cell of the dashboard grid (column X, row Y). Stored in the layouts as {"X":..,"Y":..}.
    /// </summary>
    public class GridPos
    {
        public int X { get; set; }
        public int Y { get; set; }

        public GridPos()
        {
        }

        public GridPos(int x, int y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return X + "," + Y;
        }
    }

    /// <summary>
    /// The number of grid cells an item covers: X columns wide, Y rows high. Shown in the size
    /// spinners as "XxY".
    /// </summary>
    public class GridSize
    {
        public int X { get; set; }
        public int Y { get; set; }

        public GridSize()
        {
        }

        public GridSize(int x, int y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return X + "x" + Y;
        }
    }
}
