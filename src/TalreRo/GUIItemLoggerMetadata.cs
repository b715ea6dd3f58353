/*
 * Holds a logger tile's grid position and size. The tile counts as invalid while its size is still
 * the default one-by-one cell.
 */
namespace TalreRo
{
    public class GUIItemLoggerMetadata
    {
        public GridPos GridPos = new GridPos(0, 0);

        public GridSize GridSize = new GridSize(1, 1);

        public bool IsInvalid
        {
            get
            {
                return GridSize.Y == 1 && GridSize.X == 1;
            }
        }
    }
}
