/*
 * The five built-in themes. Theme0 is the one shown after the first start (index 1 of
 * DashoScreens.Themes, after "Custom Theme"). Realtime values are found by keywords of their names,
 * so a value the ECU does not list is simply left unset.
 */
using Android.Graphics;
using Dasho.DashoItemTypes;

namespace Dasho.Themes
{
    /// <summary>
    /// Two round gauges with six values, and a second screen of switches and a clock.
    /// </summary>
    class Theme0 : ThemeBase
    {
        /// <summary>
        /// Constructing the theme is what stores it: the base constructor builds both orientations
        /// of every screen, adds the theme to DashoScreens.Themes and saves the document under
        /// "MDashTheme0". Every new instance repeats that.
        /// </summary>
        public Theme0() : base("Classic", "MDashTheme0") { }

        /// <summary>
        /// With two screens, addItems runs for index 0 and 1, each once for landscape and once for
        /// portrait.
        /// </summary>
        protected override int ScreenCount => 2;

        protected override Color Background => Color.Black;

        protected override void addItems(DashoScreen screen, int index, bool landscape)
        {
            // Screen 0 holds the gauges and values. Every other index falls to the switch page,
            // which with a ScreenCount of 2 is only index 1.
            if (index == 0)
            {
                // Landscape gives width and height both in %h, and portrait gives both in %w, so
                // the gauge stays square in either orientation.
                add(screen, CircularGauge.TYPE_INDEX, landscape ? "4%w 4%h 60%h 60%h" : "3%w 3%h 45%w 45%w", "rpm");
                // The outer loop of the search runs over the keywords in order, so a value whose
                // name contains "vehicle speed" wins over any that only contains "speed". Matching
                // ignores case.
                add(screen, CircularGauge.TYPE_INDEX, landscape ? "58%w 4%h 60%h 60%h" : "52%w 3%h 45%w 45%w", "vehicle speed", "speed");
                add(screen, DashoLabel.TYPE_INDEX, landscape ? "42%w 12%h 16%w 22%h" : "3%w 35%h 45%w 14%h", "coolant", "water");
                add(screen, DashoLabel.TYPE_INDEX, landscape ? "42%w 38%h 16%w 22%h" : "52%w 35%h 45%w 14%h", "oil press");
                add(screen, DashoLabel.TYPE_INDEX, landscape ? "2%w 70%h 23%w 26%h" : "3%w 52%h 45%w 14%h", "batt");
                add(screen, DashoLabel.TYPE_INDEX, landscape ? "26%w 70%h 23%w 26%h" : "52%w 52%h 45%w 14%h", "afr", "lambda");
                add(screen, DashoLabel.TYPE_INDEX, landscape ? "51%w 70%h 23%w 26%h" : "3%w 69%h 45%w 14%h", "throttle", "tps");
                add(screen, DashoLabel.TYPE_INDEX, landscape ? "75%w 70%h 23%w 26%h" : "52%w 69%h 45%w 14%h", "map", "boost");
                // With no keywords, no realtime value is bound. The size is a fixed 50d instead of
                // a percentage.
                add(screen, DiagnosisButton.TYPE_INDEX, landscape ? "87%w 1%h 50d 50d" : "80%w 88%h 50d 50d");
                add(screen, SettingsButton.TYPE_INDEX, landscape ? "94%w 1%h 50d 50d" : "90%w 88%h 50d 50d");
            }
            else
            {
                // Six switches go in a grid: three columns and two rows in landscape, two columns
                // and three rows in portrait.
                for (int i = 0; i < 6; i++)
                {
                    // The column is i % 3 (landscape) or i % 2 (portrait), and the row is i / 3 or
                    // i / 2. For i = 4, landscape gives column 1, row 1, so "25%w 54%h 20%w 40%h";
                    // portrait gives column 0, row 2, so "3%w 77%h 45%w 19%h".
                    string x = landscape ? (3 + (i % 3) * 22) + "%w" : (3 + (i % 2) * 49) + "%w";
                    string y = landscape ? (8 + (i / 3) * 46) + "%h" : (35 + (i / 2) * 21) + "%h";
                    // add returns the item so its type can be given Function i, which maps the six
                    // switches to functions 0 to 5.
                    var item = add(screen, DashoSwitch.TYPE_INDEX, x + " " + y + (landscape ? " 20%w 40%h" : " 45%w 19%h"));
                    set(item.DashoType, "Function", i);
                }
                // In landscape the clock is placed right of the third switch column, which ends at
                // 67%w.
                add(screen, AnalogClock.TYPE_INDEX, landscape ? "69%w 26%h 48%h 48%h" : "25%w 3%h 50%w 50%w");
            }
        }
    }

    /// <summary>
    /// A bar of engine speed over a large road speed and four values.
    /// </summary>
    class Theme1 : ThemeBase
    {
        public Theme1() : base("Race", "MDashTheme1") { }

        /// <summary>
        /// With a single screen, addItems is called only with index 0, so the index is not read.
        /// </summary>
        protected override int ScreenCount => 1;

        protected override Color Background => Color.Argb(255, 20, 20, 30);

        protected override void addItems(DashoScreen screen, int index, bool landscape)
        {
            // The rpm bar spans 96% of the width in landscape and 94% in portrait, above the speed
            // label.
            add(screen, LinearGauge.TYPE_INDEX, landscape ? "2%w 3%h 96%w 25%h" : "3%w 3%h 94%w 15%h", "rpm");
            add(screen, DashoLabel.TYPE_INDEX, landscape ? "30%w 30%h 40%w 38%h" : "10%w 20%h 80%w 28%h", "vehicle speed", "speed");
            add(screen, DashoLabel.TYPE_INDEX, landscape ? "2%w 72%h 23%w 24%h" : "3%w 52%h 45%w 14%h", "coolant", "water");
            add(screen, DashoLabel.TYPE_INDEX, landscape ? "26%w 72%h 23%w 24%h" : "52%w 52%h 45%w 14%h", "oil press");
            add(screen, DashoLabel.TYPE_INDEX, landscape ? "51%w 72%h 23%w 24%h" : "3%w 69%h 45%w 14%h", "afr", "lambda");
            add(screen, DashoLabel.TYPE_INDEX, landscape ? "75%w 72%h 23%w 24%h" : "52%w 69%h 45%w 14%h", "map", "boost");
            add(screen, SettingsButton.TYPE_INDEX, landscape ? "94%w 30%h 50d 50d" : "90%w 88%h 50d 50d");
        }
    }

    /// <summary>
    /// Six values in a grid.
    /// </summary>
    class Theme2 : ThemeBase
    {
        /// <summary>
        /// Each entry is one label's keyword list, passed as add's params array, in grid order.
        /// </summary>
        static readonly string[][] values =
        {
            new[] { "rpm" }, new[] { "vehicle speed", "speed" }, new[] { "coolant", "water" },
            new[] { "oil press" }, new[] { "batt" }, new[] { "afr", "lambda" },
        };

        public Theme2() : base("Minimal", "MDashTheme2") { }

        protected override int ScreenCount => 1;

        protected override Color Background => Color.Black;

        protected override void addItems(DashoScreen screen, int index, bool landscape)
        {
            for (int i = 0; i < values.Length; i++)
            {
                // Landscape puts column i % 3 at 3 + 32·column %w and row i / 3 at 8 + 44·row %h.
                // Portrait puts column i % 2 at 3 + 49·column and row i / 2 at 4 + 28·row. For i =
                // 5 that gives "67%w 52%h 30%w 40%h" and "52%w 60%h 45%w 25%h".
                string rect = landscape
                    ? (3 + (i % 3) * 32) + "%w " + (8 + (i / 3) * 44) + "%h 30%w 40%h"
                    : (3 + (i % 2) * 49) + "%w " + (4 + (i / 2) * 28) + "%h 45%w 25%h";
                add(screen, DashoLabel.TYPE_INDEX, rect, values[i]);
            }
            // In portrait the button sits at 92%h, below the last row, which ends at 60 + 25 =
            // 85%h.
            add(screen, SettingsButton.TYPE_INDEX, landscape ? "94%w 1%h 50d 50d" : "90%w 92%h 50d 50d");
        }
    }

    /// <summary>
    /// Four round gauges.
    /// </summary>
    class Theme3 : ThemeBase
    {
        static readonly string[][] values =
        {
            new[] { "rpm" }, new[] { "vehicle speed", "speed" }, new[] { "coolant", "water" }, new[] { "oil press" },
        };

        public Theme3() : base("Gauges", "MDashTheme3") { }

        protected override int ScreenCount => 1;

        protected override Color Background => Color.Argb(255, 10, 10, 10);

        protected override void addItems(DashoScreen screen, int index, bool landscape)
        {
            for (int i = 0; i < values.Length; i++)
            {
                // Landscape puts the four gauges in one row at 2, 26, 50 and 74 %w, as squares
                // sized by width. Portrait makes a 2 × 2 grid with rows at 5%h and 45%h.
                string rect = landscape
                    ? (2 + i * 24) + "%w 25%h 23%w 23%w"
                    : (3 + (i % 2) * 49) + "%w " + (5 + (i / 2) * 40) + "%h 45%w 45%w";
                add(screen, CircularGauge.TYPE_INDEX, rect, values[i]);
            }
            add(screen, DiagnosisButton.TYPE_INDEX, landscape ? "87%w 1%h 50d 50d" : "80%w 92%h 50d 50d");
            add(screen, SettingsButton.TYPE_INDEX, landscape ? "94%w 1%h 50d 50d" : "90%w 92%h 50d 50d");
        }
    }

    /// <summary>
    /// A large clock with four values.
    /// </summary>
    class Theme4 : ThemeBase
    {
        public Theme4() : base("Clock", "MDashTheme4") { }

        protected override int ScreenCount => 1;

        protected override Color Background => Color.Argb(255, 0, 20, 40);

        protected override void addItems(DashoScreen screen, int index, bool landscape)
        {
            // The clock is square: 80%h in landscape and 80%w in portrait. The labels form a
            // column at 60%w in landscape and a 2 × 2 grid from 58%h in portrait.
            add(screen, AnalogClock.TYPE_INDEX, landscape ? "5%w 10%h 80%h 80%h" : "10%w 3%h 80%w 80%w");
            add(screen, DashoLabel.TYPE_INDEX, landscape ? "60%w 8%h 37%w 20%h" : "3%w 58%h 45%w 17%h", "vehicle speed", "speed");
            add(screen, DashoLabel.TYPE_INDEX, landscape ? "60%w 30%h 37%w 20%h" : "52%w 58%h 45%w 17%h", "rpm");
            add(screen, DashoLabel.TYPE_INDEX, landscape ? "60%w 52%h 37%w 20%h" : "3%w 77%h 45%w 17%h", "coolant", "water");
            add(screen, DashoLabel.TYPE_INDEX, landscape ? "60%w 74%h 37%w 20%h" : "52%w 77%h 45%w 17%h", "batt");
            add(screen, SettingsButton.TYPE_INDEX, landscape ? "94%w 1%h 50d 50d" : "90%w 1%h 50d 50d");
        }
    }
}
