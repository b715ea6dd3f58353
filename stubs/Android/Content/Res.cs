// Stand-in of Android.Content.Res (Mono.Android): Resources reads the app's values/*.xml (strings,
// dimens) and drawables from DeviceHost.ResourcesDir, ids matched to names through the app's
// Resource class; DisplayMetrics and Configuration follow the device's screen.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using BitmapFactory = Android.Graphics.BitmapFactory;
using Android.Graphics.Drawables;
using Android.StandIn;
using Android.Util;
using Android.Views;

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
        Square = 3,
    }

    public partial class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; }

        public int ScreenWidthDp { get; set; }

        public int ScreenHeightDp { get; set; }

        public int DensityDpi { get; set; }

        public float FontScale { get; set; } = 1f;
    }

    public partial class Resources : Java.Lang.Object
    {
        internal static readonly Resources App = new Resources();
        static Dictionary<string, string> values;
        readonly Configuration configuration = new Configuration();

        /// <summary>The framework's resources (no app values).</summary>
        public static Resources System { get; } = new Resources();

        public sealed partial class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }

        public DisplayMetrics DisplayMetrics
        {
            get
            {
                float density = DeviceHost.Density;
                return new DisplayMetrics
                {
                    WidthPixels = DeviceHost.ScreenWidth,
                    HeightPixels = DeviceHost.ScreenHeight,
                    Density = density,
                    ScaledDensity = density,
                    DensityDpi = (DisplayMetricsDensity)(int)global::System.Math.Round(160 * density),
                    Xdpi = 160 * density,
                    Ydpi = 160 * density,
                };
            }
        }

        /// <summary>The one configuration, its orientation and size following the screen.</summary>
        public Configuration Configuration
        {
            get
            {
                var m = DisplayMetrics;
                configuration.Orientation = m.WidthPixels > m.HeightPixels ? Orientation.Landscape : Orientation.Portrait;
                // Uses the whole screen; Android's ScreenWidthDp and ScreenHeightDp count only the
                // space left after system decorations such as the status bar.
                configuration.ScreenWidthDp = (int)(m.WidthPixels / m.Density);
                configuration.ScreenHeightDp = (int)(m.HeightPixels / m.Density);
                configuration.DensityDpi = (int)m.DensityDpi;
                return configuration;
            }
        }

        #region Values

        /// <summary>"string:NAME" / "dimen:NAME" to the text of every values/*.xml of the app.</summary>
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    var map = new Dictionary<string, string>();
                    string dir = Path.Combine(DeviceHost.ResourcesDir, "values");
                    if (Directory.Exists(dir))
                    {
                        foreach (var file in Directory.GetFiles(dir, "*.xml"))
                        {
                            foreach (var e in XDocument.Load(file).Root.Elements())
                            {
                                if ((string)e.Attribute("name") is string name)
                                {
                                    map[e.Name.LocalName + ":" + name] = string.Concat(e.Nodes().Select(n => n is XText t ? t.Value : n.ToString()));
                                }
                            }
                        }
                    }
                    values = map;
                }
                return values;
            }
        }

        string Value(string type, string kind, int id)
        {
            // The framework's resources hold no values here, so every lookup on System throws
            // NotFoundException; Android's System resources give the framework's strings and
            // dimensions.
            string name = this == System ? null : ResourceNames.NameOf(kind, id);
            if (name == null || !Values.TryGetValue(type + ":" + name, out var text))
            {
                throw new NotFoundException($"{kind} resource ID #0x{id:x}");
            }
            return text;
        }

        public string GetString(int id)
        {
            string s = Unescape(Value("string", "String", id));
            return s.StartsWith("@string/") ? GetString(ResourceNames.IdOf("String", s.Substring(8))) : s;
        }

        public string GetText(int id) => GetString(id);

        /// <summary>As aapt reads a string: quoted text kept, else whitespace collapsed; backslash escapes.</summary>
        static string Unescape(string raw)
        {
            string s = raw.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
            {
                s = s.Substring(1, s.Length - 2);
            }
            else
            {
                s = Regex.Replace(s, @"\s+", " ");
            }
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c != '\\' || i + 1 >= s.Length)
                {
                    sb.Append(c);
                    continue;
                }
                c = s[++i];
                if (c == 'n') sb.Append('\n');
                else if (c == 't') sb.Append('\t');
                else if (c == 'u' && i + 4 < s.Length) { sb.Append((char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber)); i += 4; }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        public int GetDimensionPixelSize(int id)
        {
            // Only px, dp, dip and sp are read, and a bare number counts as dp; Android also takes
            // pt, in and mm, and sp is scaled by density alone here, not by font scale.
            var m = Regex.Match(Value("dimen", "Dimension", id).Trim(), @"^(-?[\d.]+)\s*(px|dp|dip|sp)?$");
            if (!m.Success)
            {
                throw new NotFoundException($"Dimension resource ID #0x{id:x}");
            }
            float v = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            float px = m.Groups[2].Value == "px" ? v : v * DeviceHost.Density;
            // Android gives -1 for a small negative size and keeps larger negatives; here any
            // negative becomes 1, for example -4dp at density 2 gives 1 rather than -7.
            return px == 0 ? 0 : global::System.Math.Max(1, (int)(px + 0.5f));
        }

        #endregion

        public Drawable GetDrawable(int id)
        {
            var bitmap = BitmapFactory.DecodeResource(this, id) ?? throw new NotFoundException($"Drawable resource ID #0x{id:x}");
            return new BitmapDrawable(this, bitmap);
        }

        /// <summary>The id of a resource by name ("name", "type/name" or "package:type/name"), 0 if none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            int colon = name.IndexOf(':');
            if (colon >= 0)
            {
                defPackage = name.Substring(0, colon);
                name = name.Substring(colon + 1);
            }
            int slash = name.IndexOf('/');
            if (slash >= 0)
            {
                defType = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            string kind;
            switch (defType)
            {
                case "string": kind = "String"; break;
                case "dimen": kind = "Dimension"; break;
                case "attr": kind = "Attribute"; break;
                default: kind = string.IsNullOrEmpty(defType) ? null : char.ToUpperInvariant(defType[0]) + defType.Substring(1); break;
            }
            return kind == null ? 0 : ResourceNames.IdOf(kind, name, defPackage == "android");
        }
    }
}
