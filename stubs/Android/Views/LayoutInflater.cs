// Stand-in of Android.Views.LayoutInflater (Mono.Android): builds views from the app's
// Resources/layout/NAME.xml (NAME found from the id through the app's Resource class), and the
// framework's simple list/spinner item layouts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.StandIn;
using Android.Widget;

namespace Android.Views
{
    public partial class LayoutInflater : Java.Lang.Object
    {
        public LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            XElement element;
            // The two framework item layouts are built in code here as a bare TextView with fixed
            // padding and text size; Android inflates its own layout files for them, styled from
            // the theme.
            if (resource == Android.Resource.Layout.SimpleSpinnerItem || resource == Android.Resource.Layout.SimpleListItem1)
                element = new XElement("TextView", new XAttribute("id", "@android:id/text1"),
                    new XAttribute("padding", resource == Android.Resource.Layout.SimpleListItem1 ? "12dp" : "4dp"),
                    new XAttribute("textSize", resource == Android.Resource.Layout.SimpleListItem1 ? "18sp" : "16sp"));
            else
            {
                string name = ResourceNames.NameOf("Layout", resource)
                    ?? throw new ArgumentException("No layout with id 0x" + resource.ToString("x"));
                element = XDocument.Load(System.IO.Path.Combine(DeviceHost.ResourcesDir, "layout", name + ".xml")).Root;
            }

            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                AddChildren(element, root);
                return root;
            }
            var view = Build(element);
            if (root != null)
            {
                var p = LayoutParamsFor(root, element);
                if (attachToRoot) root.AddView(view, p);
                else view.LayoutParameters = p;
            }
            return attachToRoot && root != null ? root : view;
        }

        View Build(XElement e)
        {
            string tag = e.Name.LocalName;
            if (tag == "include")
                return Inflate(ResourceNames.IdOf("Layout", Attr(e, "layout").Split('/').Last()), null, false);
            if (tag == "view") tag = Attr(e, "class");
            var view = Create(tag);
            foreach (var a in e.Attributes()) Apply(view, a.Name.LocalName, a.Value);
            if (view is ViewGroup g) AddChildren(e, g);
            return view;
        }

        void AddChildren(XElement e, ViewGroup parent)
        {
            foreach (var c in e.Elements())
            {
                // requestFocus elements are skipped here, whereas Android gives focus to the view
                // that holds one.
                if (c.Name.LocalName == "requestFocus") continue;
                var child = Build(c);
                parent.AddView(child, LayoutParamsFor(parent, c));
            }
        }

        View Create(string tag)
        {
            Type type = tag.Contains('.')
                ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(tag)).FirstOrDefault(t => t != null)
                : typeof(View).Assembly.GetType("Android.Widget." + tag) ?? typeof(View).Assembly.GetType("Android.Views." + tag);
            if (type == null) throw new InvalidOperationException("Binary XML: Error inflating class " + tag);
            return (View)Activator.CreateInstance(type, Context);
        }

        static ViewGroup.LayoutParams LayoutParamsFor(ViewGroup parent, XElement e)
        {
            int w = Size(Attr(e, "layout_width")), h = Size(Attr(e, "layout_height"));
            float weight = Attr(e, "layout_weight") is string ws ? float.Parse(ws, CultureInfo.InvariantCulture) : 0f;
            var gravity = Attr(e, "layout_gravity") is string gs ? Gravity(gs) : GravityFlags.NoGravity;
            ViewGroup.MarginLayoutParams p = parent switch
            {
                LinearLayout => new LinearLayout.LayoutParams(w, h, weight) { Gravity = gravity },
                FrameLayout => new FrameLayout.LayoutParams(w, h) { Gravity = gravity },
                _ => new ViewGroup.MarginLayoutParams(w, h),
            };
            int all = Attr(e, "layout_margin") is string m ? Dimension(m) : 0;
            int Margin(params string[] names) => names.Select(n => Attr(e, "layout_margin" + n)).FirstOrDefault(x => x != null) is string found ? Dimension(found) : all;
            p.SetMargins(Margin("Left", "Start", "Horizontal"), Margin("Top", "Vertical"), Margin("Right", "End", "Horizontal"), Margin("Bottom", "Vertical"));
            return p;
        }

        void Apply(View view, string name, string value)
        {
            var tv = view as TextView;
            switch (name)
            {
                case "id": view.Id = ResourceId(value); break;
                case "tag": view.Tag = value; break;
                case "visibility": view.Visibility = value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible; break;
                case "enabled": view.Enabled = value == "true"; break;
                case "clickable": view.Clickable = value == "true"; break;
                case "focusable": view.Focusable = value == "true"; break;
                case "background":
                    if (value.StartsWith("#")) view.SetBackgroundColor(ParseColor(value));
                    else if (value.StartsWith("@drawable/")) view.SetBackgroundResource(ResourceNames.IdOf("Drawable", value.Substring(10)));
                    break;
                case "padding": int pad = Dimension(value); view.SetPadding(pad, pad, pad, pad); break;
                case "paddingLeft": case "paddingStart": view.SetPadding(Dimension(value), view.PaddingTop, view.PaddingRight, view.PaddingBottom); break;
                case "paddingTop": view.SetPadding(view.PaddingLeft, Dimension(value), view.PaddingRight, view.PaddingBottom); break;
                case "paddingRight": case "paddingEnd": view.SetPadding(view.PaddingLeft, view.PaddingTop, Dimension(value), view.PaddingBottom); break;
                case "paddingBottom": view.SetPadding(view.PaddingLeft, view.PaddingTop, view.PaddingRight, Dimension(value)); break;
                case "orientation" when view is LinearLayout ll: ll.Orientation = value == "vertical" ? Orientation.Vertical : Orientation.Horizontal; break;
                case "gravity" when view is LinearLayout ll: ll.SetGravity(Gravity(value)); break;
                case "gravity" when tv != null: tv.Gravity = Gravity(value); break;
                case "text" when tv != null: tv.Text = Text(value); break;
                case "hint" when tv != null: tv.Hint = Text(value); break;
                case "textSize" when tv != null: tv.SetTextSize(Android.Util.ComplexUnitType.Px, Dimension(value)); break;
                case "textColor" when tv != null && value.StartsWith("#"): tv.SetTextColor(ParseColor(value)); break;
                // Only bold is read here; italic, which Android also takes from textStyle, has no
                // effect.
                case "textStyle" when tv != null && value.Contains("bold"): tv.SetTypeface(Typeface.Create("sans-serif", TypefaceStyle.Bold)); break;
                case "inputType" when tv != null: tv.InputType = value.Split('|').Aggregate((Android.Text.InputTypes)0, (t, part) => t | InputType(part)); break;
                case "maxLines" when tv != null: tv.SetMaxLines(int.Parse(value)); break;
                case "singleLine" when tv != null && value == "true": tv.SetMaxLines(1); break;
                case "checked" when view is CompoundButton cb: cb.Checked = value == "true"; break;
                case "prompt" when view is Spinner sp: sp.Prompt = Text(value); break;
                case "src" when view is ImageView iv && value.StartsWith("@drawable/"): iv.SetImageResource(ResourceNames.IdOf("Drawable", value.Substring(10))); break;
            }
        }

        string Text(string value)
        {
            if (value.StartsWith("@string/")) return Context.Resources.GetString(ResourceNames.IdOf("String", value.Substring(8)));
            return value.StartsWith("\\@") ? value.Substring(1) : value;
        }

        static int ResourceId(string value)
        {
            if (value.StartsWith("@android:id/")) return ResourceNames.IdOf("Id", value.Substring(12), framework: true);
            int slash = value.IndexOf('/');
            return ResourceNames.IdOf("Id", slash < 0 ? value : value.Substring(slash + 1));
        }

        static Android.Text.InputTypes InputType(string name) => name switch
        {
            "text" => Android.Text.InputTypes.ClassText,
            "textMultiLine" => Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagMultiLine,
            "number" => Android.Text.InputTypes.ClassNumber,
            "numberDecimal" => Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal,
            "numberSigned" => Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagSigned,
            _ => 0,
        };

        static string Attr(XElement e, string localName) => e.Attributes().FirstOrDefault(a => a.Name.LocalName == localName)?.Value;

        static int Size(string value) => value switch
        {
            null or "wrap_content" => ViewGroup.LayoutParams.WrapContent,
            "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
            _ => Dimension(value),
        };

        /// <summary>Pixels of "12dp", "12sp", "12px" or "12".</summary>
        internal static int Dimension(string value)
        {
            // Every unit but px is multiplied by the one density here, so sp ignores the font
            // scale and pt, in and mm count as dp, unlike Android, which converts each unit by its
            // own factor; for example "12dp" or "12sp" at density 2 gives 24, and "12px" gives 12.
            string number = value.TrimEnd('d', 'i', 'p', 's', 'x', 't', 'm');
            float v = float.Parse(number, CultureInfo.InvariantCulture);
            return (int)Math.Round(value.EndsWith("px") ? v : v * DeviceHost.Density);
        }

        static Color ParseColor(string hex)
        {
            uint v = uint.Parse(hex.Substring(1), NumberStyles.HexNumber);
            // Android expands the short forms #RGB and #ARGB, but here they are read as plain hex
            // numbers; only #RRGGBB (made opaque, so "#336699" becomes 0xff336699) and #AARRGGBB
            // match Android.
            if (hex.Length <= 7) v |= 0xff000000;
            return new Color(unchecked((int)v));
        }

        static readonly Dictionary<string, GravityFlags> gravities = new Dictionary<string, GravityFlags>
        {
            ["center"] = GravityFlags.Center, ["center_vertical"] = GravityFlags.CenterVertical, ["center_horizontal"] = GravityFlags.CenterHorizontal,
            ["left"] = GravityFlags.Left, ["right"] = GravityFlags.Right, ["top"] = GravityFlags.Top, ["bottom"] = GravityFlags.Bottom,
            ["start"] = GravityFlags.Start, ["end"] = GravityFlags.End, ["fill"] = GravityFlags.Fill,
            ["fill_horizontal"] = GravityFlags.FillHorizontal, ["fill_vertical"] = GravityFlags.FillVertical,
        };

        static GravityFlags Gravity(string value)
        {
            var g = GravityFlags.NoGravity;
            foreach (var part in value.Split('|')) g |= gravities.TryGetValue(part.Trim(), out var f) ? f : 0;
            return g;
        }
    }

    /// <summary>Maps resource ids to names and back through the app's Resource class
    /// (DeviceHost.ResourceClass) or, for framework ids, Android.Resource.</summary>
    internal static class ResourceNames
    {
        static readonly Dictionary<(Type, string), FieldInfo[]> cache = new Dictionary<(Type, string), FieldInfo[]>();

        static FieldInfo[] Fields(string kind, bool framework)
        {
            var owner = framework ? typeof(Android.Resource) : DeviceHost.ResourceClass;
            if (owner == null) return Array.Empty<FieldInfo>();
            lock (cache)
            {
                if (!cache.TryGetValue((owner, kind), out var fields))
                    cache[(owner, kind)] = fields = owner.GetNestedType(kind)?.GetFields(BindingFlags.Public | BindingFlags.Static) ?? Array.Empty<FieldInfo>();
                return fields;
            }
        }

        public static string NameOf(string kind, int id)
        {
            bool framework = (id >> 24) == 1;
            var f = Fields(kind, framework).FirstOrDefault(x => x.FieldType == typeof(int) && (int)x.GetValue(null) == id);
            return f == null ? null : framework ? "android:" + f.Name : f.Name;
        }

        public static int IdOf(string kind, string name, bool framework = false)
        {
            var fields = Fields(kind, framework);
            var f = fields.FirstOrDefault(x => x.Name == name) ?? fields.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            return f == null ? 0 : (int)f.GetValue(null);
        }
    }
}
