/*
 * Small shared helpers for reflection, dictionaries, buttons and view tags. They read an object's
 * properties into a dictionary by reflection, merge dictionaries, colour buttons and store one tag
 * per view keyed by its own Id. A Json.NET converter writes Android colours as ARGB integers.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Java.Lang;
using Object = Java.Lang.Object;
using System.Reflection;

namespace TalreRo.Helpers
{
    public static class CommonHelpers
    {
        public static Dictionary<string, object> GetPropertyDictionaryFromType(object source)
        {
            if (source == null)
            {
                return new Dictionary<string, object>();
            }
            // Only public properties are read. Each getter is called, so a getter that throws
            // stops the whole read.
            PropertyInfo[] typeProperties = source.GetType().GetProperties();
            Dictionary<string, object> propDictionary = new Dictionary<string, object>();
            foreach (PropertyInfo propertyInfo in typeProperties)
            {
                object propertyValue = propertyInfo.GetValue(source);
                propDictionary.Add(propertyInfo.Name, propertyValue);
            }
            return propDictionary;
        }
    }

    public static class Extensions
    {
        public static void Append<K, V>(this Dictionary<K, V> finalDictionary, Dictionary<K, V> dictionaryToAppendFrom, bool excludeEmptyValues = false)
        {
            dictionaryToAppendFrom.ToList().ForEach(pair =>
            {
                if (!excludeEmptyValues || pair.Value != null)
                {
                    // Assignment through the indexer overwrites a key that is already present
                    // instead of adding a duplicate.
                    finalDictionary[pair.Key] = pair.Value;
                }
            });
        }

        public static void SetButtonBackgroundAndTextColor(this Button button, Color color)
        {
            button.SetBackgroundColor(color);
            // The text colour is the RGB inverse of the background and always fully opaque; for
            // example, (200, 30, 0) gives (55, 225, 255).
            button.SetTextColor(Color.Argb(255, 255 - color.R, 255 - color.G, 255 - color.B));
            // The colour is kept as an ARGB integer tag under the button's Id, through the SetTag
            // extension below.
            button.SetTag(new Java.Lang.Integer(color.ToArgb()));
        }
        public static void SetButtonBackgroundAndTextColor(this Button button, int color)
        {
            button.SetButtonBackgroundAndTextColor(new Color(color));
        }

        public static Java.Lang.Object GetTag(this View item)
        {
            return item.GetTag(item.Id);
        }

        public static void SetTag(this View item, Java.Lang.Object tagObject)
        {
            item.SetTag(item.Id, tagObject);
        }
    }

    public class JsonColorConverter : JsonConverter<Color>
    {
        public override void WriteJson(JsonWriter writer, Color value, JsonSerializer serializer)
        {
            // Opaque colours have the high bit set, so they are written as negative numbers;
            // opaque black, for example, is -16777216.
            writer.WriteValue(value.ToArgb());
        }

        public override Color ReadJson(JsonReader reader, System.Type objectType, Color existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Json.NET reads integers as Int64, and Convert.ToInt32 narrows that value, throwing
            // for anything outside the Int32 range.
            return new Color(System.Convert.ToInt32(reader.Value));
        }
    }
}
