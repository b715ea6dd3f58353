/*
 * Describes a dashboard colour theme: background, item, label, value, border, connecting, needle,
 * rev-limit and shadow colours, plus the needle type. Four preset themes are static instances
 * matched to the names in DashColorOptions. Create maps a spinner's selected text to one of those
 * presets. The integer constructor builds a Custom theme from stored ARGB values and replaces any
 * zero with that colour's default.
 */
using Android.Graphics;
using System;
using System.Collections.Generic;

namespace TalreRo.Settings
{
    public class DashColorSettings
    {
        /// <summary>
        /// This list is declared before the presets because static fields initialise in textual
        /// order and each preset reads its SelectedThemeName from it. Moved below them, it would
        /// still be null when they read it, and type initialisation would throw.
        /// </summary>
        public static readonly List<string> DashColorOptions = new List<string>
        {
            "Red/Black (Default)",
            "Blue/White",
            "Blue/Yellow",
            "Black/White",
            "Custom"
        };

        /// <summary>
        /// None of the presets set DashRevLimitColor or ShadowColor, so these keep the field
        /// defaults, DarkRed and DarkGray.
        /// </summary>
        public static DashColorSettings RedAndBlack = new DashColorSettings()
        {
            DashBackgroundColor = Color.Black,
            DashItemBackgroundColor = Color.Argb(255, 40, 40, 40),
            DashLabelColor = Color.White,
            DashValueColor = Color.Argb(255, 70, 70, 70),
            DashBorderColor = Color.Argb(255, 255, 0, 0),
            DashConnectingColor = Color.Yellow,
            DashNeedleColor = Color.Red,
            SelectedThemeName = DashColorOptions[0],
            PointerType=NeedleType.Default
        };

        public static DashColorSettings BlueAndWhite = new DashColorSettings()
        {
            DashBackgroundColor = Color.Black,
            DashItemBackgroundColor = Color.White,
            DashLabelColor = Color.Blue,
            DashValueColor = Color.White,
            DashBorderColor = Color.Argb(255, 255, 0, 0),
            DashConnectingColor = Color.Yellow,
            DashNeedleColor = Color.Red,
            SelectedThemeName = DashColorOptions[1],
            PointerType = NeedleType.Default
        };

        public static DashColorSettings BlueAndYellow = new DashColorSettings()
        {
            DashBackgroundColor = Color.Argb(255, 207, 206, 206),
            DashItemBackgroundColor = Color.Yellow,
            DashLabelColor = Color.Blue,
            DashValueColor = Color.White,
            DashConnectingColor = Color.Yellow,
            DashNeedleColor = Color.Red,
            DashBorderColor = Color.Argb(255, 255, 0, 0),
            SelectedThemeName = DashColorOptions[2],
            PointerType = NeedleType.Default
        };

        public static DashColorSettings BlackAndWhite = new DashColorSettings()
        {
            DashBackgroundColor = Color.Black,
            DashItemBackgroundColor = Color.Argb(255, 40, 40, 40),
            DashLabelColor = Color.White,
            DashValueColor = Color.Argb(255, 70, 70, 70),
            DashBorderColor = Color.Argb(255, 192, 192, 192),
            DashConnectingColor = Color.White,
            DashNeedleColor = Color.White,
            SelectedThemeName = DashColorOptions[3],
            PointerType = NeedleType.Default
        };

        public const string PreferenceKey = "DashColorSettings";

        public string SelectedThemeName;

        /// <summary>
        /// These initialisers are the defaults for anything a preset or caller leaves unset. The
        /// parameterless constructor keeps all of them, with SelectedThemeName null and PointerType
        /// at NeedleType's default value.
        /// </summary>
        public Color DashBackgroundColor = Color.Black;
        public Color DashItemBackgroundColor = Color.Argb(255, 40, 40, 40);
        public Color DashLabelColor = Color.White;
        public Color DashValueColor = Color.Argb(255, 70, 70, 70);
        public Color DashBorderColor = Color.Argb(255, 255, 0, 0);
        public Color DashConnectingColor = Color.Yellow;
        public Color DashNeedleColor = Color.Red;
        public Color DashRevLimitColor = Color.DarkRed;
        public Color ShadowColor = Color.DarkGray;

        public NeedleType PointerType;

        public DashColorSettings() { }

        /// <summary>
        /// Zero means unset: for example, dashBorderColor 0 becomes Color.Red, while opaque green
        /// is kept as given. As a result, a fully transparent black can never be stored.
        /// DashConnectingColor is always yellow, since there is no parameter for it.
        /// </summary>
        public DashColorSettings(int dashBackgroundColor, int dashItemBackgroundColor, int dashItemLabelColor,
            int dashItemValueColor, int dashBorderColor, int dashPointerColor, int revlimitColor, int shadowColor, NeedleType pointerType)
        {
            try
            {
                DashBackgroundColor = dashBackgroundColor == 0 ? Color.Black : new Color(dashBackgroundColor);
                DashItemBackgroundColor = dashItemBackgroundColor == 0 ? Color.Argb(255, 40, 40, 40) : new Color(dashItemBackgroundColor);
                DashLabelColor = dashItemLabelColor == 0 ? Color.White : new Color(dashItemLabelColor);
                DashValueColor = dashItemValueColor == 0 ? Color.Argb(255, 70, 70, 70) : new Color(dashItemValueColor);
                DashBorderColor = dashBorderColor == 0 ? Color.Red : new Color(dashBorderColor);
                DashNeedleColor = dashPointerColor == 0 ? Color.Red : new Color(dashPointerColor);
                DashConnectingColor = Color.Yellow;
                DashRevLimitColor = revlimitColor == 0 ? Color.DarkRed : new Color(revlimitColor);
                ShadowColor = shadowColor == 0 ? Color.DarkGray : new Color(shadowColor);
                SelectedThemeName = DashColorOptions[4];//"Custom"
                PointerType = pointerType;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Create instance based on selected 'DasboardColorScheme' text
        /// Should be same selected items in Spinner_DashboardColorScheme 
        /// </summary>
        /// <param name="selectedItem">the selected item's text value</param>
        /// <returns>returns DashColorSettings instance with selected theme</returns>
        public static DashColorSettings Create(string selectedItem)
        {
            // Each case returns the shared preset instance itself, so changing the result changes
            // that preset for every later caller. Any unknown text, including "Custom", falls back
            // to RedAndBlack, and the case strings must match DashColorOptions exactly.
            switch (selectedItem)
            {
                case "Red/Black (Default)":
                    return RedAndBlack;
                case "Blue/White":
                    return BlueAndWhite;
                case "Blue/Yellow":
                    return BlueAndYellow;
                case "Black/White":
                    return BlackAndWhite;
                default:
                    return RedAndBlack;
            }
        }
    }
}
