// Stand-in of Android.Net.Uri (Mono.Android): an immutable URI reference split into scheme,
// authority, path, query and fragment as Android does (also opaque ones as "package:NAME").
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Net
{
    public partial class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
            string rest = text;
            int hash = rest.IndexOf('#');
            if (hash >= 0)
            {
                EncodedFragment = rest.Substring(hash + 1);
                rest = rest.Substring(0, hash);
            }
            int colon = rest.IndexOf(':');
            if (colon > 0 && rest.IndexOfAny(new[] { '/', '?' }) is int stop && (stop < 0 || colon < stop))
            {
                Scheme = rest.Substring(0, colon);
                rest = rest.Substring(colon + 1);
            }
            EncodedSchemeSpecificPart = rest;
            IsOpaque = Scheme != null && !rest.StartsWith("/");
            if (IsOpaque)
            {
                return;
            }
            int q = rest.IndexOf('?');
            if (q >= 0)
            {
                EncodedQuery = rest.Substring(q + 1);
                rest = rest.Substring(0, q);
            }
            if (rest.StartsWith("//"))
            {
                int slash = rest.IndexOf('/', 2);
                EncodedAuthority = slash < 0 ? rest.Substring(2) : rest.Substring(2, slash - 2);
                rest = slash < 0 ? "" : rest.Substring(slash);
            }
            EncodedPath = rest;
        }

        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        static string Decode(string s) => s == null ? null : System.Uri.UnescapeDataString(s);

        public string Scheme { get; }

        public bool IsOpaque { get; }

        public string EncodedSchemeSpecificPart { get; }

        public string EncodedAuthority { get; }

        public string Authority => Decode(EncodedAuthority);

        public string Host => Authority?.Split('@').Last().Split(':')[0];

        public string EncodedPath { get; }

        public string Path => Decode(EncodedPath);

        public string EncodedQuery { get; }

        public string EncodedFragment { get; }

        public string Fragment => Decode(EncodedFragment);

        public IList<string> PathSegments => (EncodedPath ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Decode).ToList();

        public string LastPathSegment => PathSegments.LastOrDefault();

        public override string ToString() => text;

        public override bool Equals(object obj) => obj is Uri u && u.text == text;

        public override int GetHashCode() => text.GetHashCode();
    }
}
