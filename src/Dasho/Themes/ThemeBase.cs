/*
 * Base of the built-in themes that DashoScreens stores on the first start. A theme builds its
 * screens from real elements (a landscape and a portrait screen for each index), writes them with
 * GetXmlElement into an MDashTheme document, which is the format of an exported theme, adds itself
 * to DashoScreens.Themes and stores the document under its GUID. The elements are then released.
 * Positions and sizes are given as Length strings ("x y w h"), relative to the screen.
 */
using System;
using System.Linq;
using System.Xml;
using Android.Content;
using Android.Graphics;
using Dasho.Common;
using Dasho.DashoItemTypes;
using TalreRo;

namespace Dasho.Themes
{
    abstract class ThemeBase
    {
        protected Context Context { get; } = DashoActivity.act;

        XmlDocument doc = new XmlDocument();

        protected ThemeBase(string name, string guid)
        {
            var theme = new DashoTheme(name, guid);
            var root = doc.CreateElement("MDashTheme");
            root.SetAttribute("Name", theme.Name);
            root.SetAttribute("Guid", theme.GUID);
            doc.AppendChild(root);

            var landscape = doc.CreateElement("LandscapeScreens");
            var portrait = doc.CreateElement("PortraitScreens");
            root.AppendChild(landscape);
            root.AppendChild(portrait);
            for (int i = 0; i < ScreenCount; i++)
            {
                landscape.AppendChild(buildScreen(i, true));
                portrait.AppendChild(buildScreen(i, false));
            }

            DashoScreens.Themes.Add(theme);
            DashoScreens.AddThemeToStorage(theme.GUID, doc.OuterXml);
        }

        protected abstract int ScreenCount { get; }

        protected abstract Color Background { get; }

        protected abstract void addItems(DashoScreen screen, int index, bool landscape);

        XmlElement buildScreen(int index, bool landscape)
        {
            var screen = new DashoScreen(Context, index > 0);
            screen.SelectedDashoType = DashoScreenType.TYPE_INDEX;
            addProps(screen);
            screen.DashoType.BackBG.BackgroundColor = Background;
            screen.DashoType.BorderWidth.Set("0p");
            screen.DashoType.RoundHorizontal.Set("0p");
            screen.DashoType.RoundVertical.Set("0p");

            addItems(screen, index, landscape);

            var element = screen.GetXmlElement(doc);
            while (screen.Items.Count > 0)
                screen.Items[0].RemoveFromParent(true);
            screen.DashoType.Clean(true);
            return element;
        }

        /// <summary>
        /// Adds an element of the built-in catalog type at rect ("x y w h"). If parameter keywords
        /// are given, the first realtime value whose name contains one of them is shown, with the
        /// range a user gets by choosing it in the settings.
        /// </summary>
        protected DashoBase add(DashoScreen screen, int type, string rect, params string[] parameter)
        {
            var item = new DashoItem(Context);
            item.AddToParent(screen);
            item.CustomType = DashoBase.DashoTypes.FirstOrDefault(t => t.Index == type) ?? DashoBase.DashoTypes[0];
            item.SelectedDashoType = type;
            addProps(item);

            var r = rect.Split(' ');
            item.W.Set(r[2]);
            item.H.Set(r[3]);
            item.X.Set(r[0]);
            item.Y.Set(r[1]);

            int index = findParameter(parameter);
            if (index > -1)
            {
                var rtItem = Activity1.act.rtDataHandler[index];
                set(item.DashoType, "SelectedVehicleParamater", index);
                set(item.DashoType, "MinValue", (float)rtItem.MinValue);
                set(item.DashoType, "MaxValue", (float)rtItem.MaxValue);
                set(item.DashoType, "Scale", (float)rtItem.Scale);
            }
            return item;
        }

        /// <summary>
        /// Sets a property of the element's type, if the type has it.
        /// </summary>
        protected static void set(object target, string propName, object value)
        {
            new Prop(propName, target, propName).SetValue(value);
        }

        static void addProps(DashoBase item)
        {
            if (item.DashoType.Props.Count == 0)
                item.DashoType.AddProps();
        }

        static int findParameter(string[] keywords)
        {
            if (keywords.Length == 0)
                return -1;
            var groups = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Any);
            foreach (var keyword in keywords)
                foreach (var group in groups)
                    foreach (var item in group.LstSecondLevel)
                        if (item.Name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                            return item.Index;
            return -1;
        }
    }
}
