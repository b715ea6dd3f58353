// Stand-in of Android.Content.ISharedPreferences and ISharedPreferencesEditor (Mono.Android): each
// store is one XML file, as on a phone (DeviceHost.DataDir/shared_prefs/NAME.xml), so settings
// and layouts survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.StandIn;

namespace Android.Content
{
    public partial interface ISharedPreferences : IDisposable
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
    }

    public partial interface ISharedPreferencesEditor : IDisposable
    {
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
        ISharedPreferencesEditor Remove(string key);
    }

    /// <summary>One store: the values in memory, written to its file on Commit/Apply.</summary>
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> stores = new Dictionary<string, SharedPreferences>();
        readonly Dictionary<string, object> values;
        readonly string file;

        SharedPreferences(string file)
        {
            this.file = file;
            values = Load(file);
        }

        /// <summary>The same store object for the same name, as Android gives.</summary>
        public static SharedPreferences Open(string name)
        {
            if (name != null && name.IndexOfAny(new[] { '/', '\\' }) >= 0)
            {
                throw new Java.Lang.IllegalArgumentException($"File {name}.xml contains a path separator");
            }
            string file = Path.GetFullPath(Path.Combine(DeviceHost.DataDir, "shared_prefs", (name ?? "null") + ".xml"));
            lock (stores)
            {
                if (!stores.TryGetValue(file, out var prefs))
                {
                    stores[file] = prefs = new SharedPreferences(file);
                }
                return prefs;
            }
        }

        public IDictionary<string, object> All
        {
            get { lock (values) return new Dictionary<string, object>(values); }
        }

        public bool Contains(string key)
        {
            lock (values) return values.ContainsKey(key);
        }

        T Get<T>(string key, T defValue)
        {
            lock (values)
            {
                if (!values.TryGetValue(key, out var v))
                {
                    return defValue;
                }
                if (v is T t)
                {
                    return t;
                }
                if (v == null && !typeof(T).IsValueType)
                {
                    return defValue;
                }
                // A stored value of another type throws InvalidCastException here, where Android's
                // getters throw Java's ClassCastException.
                throw new InvalidCastException($"{v?.GetType().Name} cannot be cast to {typeof(T).Name} (key {key})");
            }
        }

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public string GetString(string key, string defValue) => Get(key, defValue);
        public ICollection<string> GetStringSet(string key, ICollection<string> defValues) => Get(key, defValues);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        /// <summary>Android's file: &lt;map&gt; with &lt;string name&gt;text&lt;/string&gt;, &lt;int name value/&gt; ...</summary>
        static Dictionary<string, object> Load(string file)
        {
            var map = new Dictionary<string, object>();
            if (!File.Exists(file))
            {
                return map;
            }
            foreach (var e in XDocument.Load(file).Root.Elements())
            {
                string key = (string)e.Attribute("name");
                string v = (string)e.Attribute("value");
                switch (e.Name.LocalName)
                {
                    case "string": map[key] = e.Value; break;
                    case "boolean": map[key] = v == "true"; break;
                    case "int": map[key] = int.Parse(v, CultureInfo.InvariantCulture); break;
                    case "long": map[key] = long.Parse(v, CultureInfo.InvariantCulture); break;
                    case "float": map[key] = float.Parse(v, CultureInfo.InvariantCulture); break;
                    case "set": map[key] = e.Elements("string").Select(s => s.Value).ToList(); break;
                }
            }
            return map;
        }

        void Save()
        {
            XElement root;
            lock (values)
            {
                root = new XElement("map", values.Select(kv => Element(kv.Key, kv.Value)));
            }
            lock (stores)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                string tmp = file + ".tmp";
                new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root).Save(tmp);
                File.Move(tmp, file, true);
            }
        }

        static XElement Element(string key, object value)
        {
            var name = new XAttribute("name", key);
            switch (value)
            {
                case string s: return new XElement("string", name, s);
                case bool b: return new XElement("boolean", name, new XAttribute("value", b ? "true" : "false"));
                case int i: return new XElement("int", name, new XAttribute("value", i.ToString(CultureInfo.InvariantCulture)));
                case long l: return new XElement("long", name, new XAttribute("value", l.ToString(CultureInfo.InvariantCulture)));
                case float f: return new XElement("float", name, new XAttribute("value", f.ToString("R", CultureInfo.InvariantCulture)));
                case ICollection<string> set: return new XElement("set", name, set.Select(s => new XElement("string", s)));
                default: return new XElement("null", name);
            }
        }

        /// <summary>Collects the changes; Commit/Apply clear first (if asked), then apply them in order.</summary>
        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly List<(string key, object value, bool remove)> changes = new List<(string, object, bool)>();
            bool clear;

            public Editor(SharedPreferences prefs) { this.prefs = prefs; }

            ISharedPreferencesEditor Put(string key, object value)
            {
                lock (changes) changes.Add((key, value, value == null));
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            /// <summary>
            /// The collection is copied into a list, so duplicates and their order are kept, where
            /// Android copies it into a hash set.
            /// </summary>
            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put(key, values?.ToList());
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            public ISharedPreferencesEditor Clear()
            {
                clear = true;
                return this;
            }

            public bool Commit()
            {
                lock (prefs.values)
                {
                    if (clear)
                    {
                        prefs.values.Clear();
                        clear = false;
                    }
                    lock (changes)
                    {
                        foreach (var (key, value, remove) in changes)
                        {
                            if (remove)
                            {
                                prefs.values.Remove(key);
                            }
                            else
                            {
                                prefs.values[key] = value;
                            }
                        }
                        changes.Clear();
                    }
                }
                prefs.Save();
                // Returns true whenever Save returns, and a failed write throws from here, where
                // Android's Commit returns false instead.
                return true;
            }

            /// <summary>
            /// Writes the file before returning, where Android's Apply updates memory at once and
            /// writes the file in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}
