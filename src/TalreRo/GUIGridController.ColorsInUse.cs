/*
 * Walks every item of every layout and collects the colours of switches, symbols, warning lights
 * and linear gauges as labelled pairs. It then reduces them to one entry per ARGB value. Warning
 * light colours are held as integers and are wrapped in Color here so that all entries have one
 * type.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;

namespace TalreRo
{
    public partial class GUIGridController
    {
        /// <summary>
        /// The colours the items of all layouts use, each once, named after the first item kind
        /// that uses it; the colour pickers offer them as recent colours.
        /// </summary>
        public List<(string, Color)> GetColorsInUse()
        {
            var colors = new List<(string, Color)>();
            // SelectMany flattens all layouts, so colours from layouts not on screen are included
            // too; items of any other kind add nothing.
            foreach (var item in guiLayoutList.SelectMany(x => x))
            {
                if (item is GUIItemSwitch sw)
                {
                    colors.Add(("Switch active", sw.ActiveColor));
                    colors.Add(("Switch passive", sw.PassiveColor));
                }
                else if (item is GUIItemIcon icon)
                {
                    colors.Add(("Symbol active", icon.ActiveColor));
                    colors.Add(("Symbol passive", icon.PassiveColor));
                }
                else if (item is GUIItemWarningLight light)
                {
                    colors.Add(("Warning light normal", new Color(light.NormalStateColor)));
                    colors.Add(("Warning light warning", new Color(light.WarningStateColor)));
                    colors.Add(("Warning light low", new Color(light.LowStateColor)));
                }
                else if (item is GUIItemLinearGuage gauge)
                {
                    colors.Add(("Linear gauge", gauge.infillColor));
                    colors.Add(("Linear gauge min", gauge.MinColor));
                    colors.Add(("Linear gauge area", gauge.AreaColor));
                    colors.Add(("Linear gauge max", gauge.MaxColor));
                }
            }
            // Entries whose ARGB value is zero are dropped, and grouping by ARGB keeps the first
            // label met in iteration order. Example: a switch whose active colour is red, followed
            // by a linear gauge whose infill is also red, gives one entry labelled "Switch
            // active".
            return colors.Where(x => x.Item2.ToArgb() != 0).GroupBy(x => x.Item2.ToArgb()).Select(x => x.First()).ToList();
        }
    }
}
