/*
 * Holds a switch item's settings (index, auto-off delay, control and push-button flags, border
 * radius, colours, icon names, grid position and size), mostly matching GUIItemSwitch's
 * properties, with no behaviour of its own.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Java.IO;

namespace TalreRo
{
    public class GUIItemSwitchA
    {
        public bool Shade { get; set; }
        public int ItemIndex { get; set; }
        public int ReturnToOffAfterMS { get; set; }
        public bool EnableControl { get; set; }
        public bool UsePushButton { get; set; }

        public float BorderRadius { get; set; }

        public Color PassiveColor{ get; set; }
        public Color ActiveColor { get; set; }
        public string PassiveIconName
        {
            get; set;
        }

        public string ActiveIconName
        {
            get; set;
        }
        public GridPos GridPos
        {
            get; set;
        }
        public GridSize GridSize
        {
            get; set;
        }
    }
}
