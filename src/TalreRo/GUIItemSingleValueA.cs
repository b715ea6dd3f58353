/*
 * Plain settings holder with the same option names as GUIItemSingleValue: data index, unit,
 * min/max and gear flags, shading and grid placement.
 */
namespace TalreRo
{
    public class GUIItemSingleValueA
    {
        public bool Shade { get; set; }

        public int ItemIndex { get; set; }

        public GridPos GridPos { get; set; }

        public GridSize GridSize { get; set; }

        public bool ShowMinMax { get; set; }

        public string CustomUnit { get; set; }

        public bool UseAsGearIndicator { get; set; }
    }
}
