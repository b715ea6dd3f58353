/*
 * Builds two parallel lists, one of colors and one of display labels, from the colors currently in
 * use on the grid followed by the fixed set of theme colors. Both lists put in-use entries first
 * and theme entries second, so an index in AllNames matches the same index in AllColors if the
 * in-use colors don't change between the two reads.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Java.Lang;
using TalreRo;
using String = System.String;

namespace Dasho.Common;

public static class ColorHandler
{
    public static List<Color> AllColors
    {
        get
        {
            var result = new List<Color>();
            result.AddRange(latestColors.Select(x => x.Item2));
            result.AddRange(themeColors.Values);
            return result;
        }
    }

    public static List<string> AllNames
    {
        get
        {
            var result = new List<string>();
            foreach (var lc in latestColors)
            {
                // Substring(2) drops the alpha byte from the hex text, e.g. opaque red "ffff0000"
                // becomes "#ff0000 (name)".
                result.Add($"#{(lc.Item2 == Color.Transparent? "Transparent" : Integer.ToHexString(lc.Item2).Substring(2))} ({lc.Item1})");
            }
            result.AddRange(themeColors.Keys);
            return result;
        }
    }

    public static List<(string, Color)> latestColors => Activity1.act.mainView.gridCtrlr.GetColorsInUse();

    /// <summary>
    /// Builds a new dictionary on every read, so it always reflects the current theme settings.
    /// </summary>
    public static Dictionary<string, Color> themeColors => new()
    {
        { "Theme background color", GlobalVars.DashColorSettings.DashBackgroundColor },
        { "Theme border color", GlobalVars.DashColorSettings.DashBorderColor },
        { "Theme item background color", GlobalVars.DashColorSettings.DashItemBackgroundColor },
        { "Theme label color", GlobalVars.DashColorSettings.DashLabelColor },
        { "Theme needle color", GlobalVars.DashColorSettings.DashNeedleColor },
        { "Theme revlimit color", GlobalVars.DashColorSettings.DashRevLimitColor },
        { "Theme shadow Color", GlobalVars.DashColorSettings.ShadowColor },
        { "Theme value color", GlobalVars.DashColorSettings.DashValueColor },
    };
}
