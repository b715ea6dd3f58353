// Stand-in of Android.Text (input types, text change event data, editable text), Android.Text.Method
// and Android.Util.Base64 (Mono.Android).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Text
{
    /// <summary>The keyboard and text kind of an editable field (android.text.InputType).</summary>
    [Flags]
    public enum InputTypes
    {
        ClassText = 0x1,
        ClassNumber = 0x2,
        NumberFlagSigned = 0x1000,
        NumberFlagDecimal = 0x2000,
        TextFlagMultiLine = 0x20000,
    }

    /// <summary>Editable text (the text of an EditText).</summary>
    public partial interface IEditable
    {
    }

    public partial class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        private readonly string text;

        public SpannableStringBuilder(string text)
        {
            this.text = text ?? "";
        }

        public override string ToString() => text;
    }

    /// <summary>Data of TextView.TextChanged: the new text, in which at Start BeforeCount characters were replaced by AfterCount new ones.</summary>
    public partial class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    /// <summary>Data of TextView.AfterTextChanged: the changed text.</summary>
    public partial class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; }
    }
}

namespace Android.Text.Method
{
    /// <summary>How a TextView moves its text for keys and touches.</summary>
    public partial interface IMovementMethod
    {
    }

    /// <summary>Lets a TextView's text scroll when it is longer than the view.</summary>
    public partial class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }
}

namespace Android.Util
{
    [Flags]
    public enum Base64Flags
    {
        Default = 0,
        UrlSafe = 8,
    }

    public partial class Base64 : Java.Lang.Object
    {
        /// <summary>
        /// The bytes of Base64 text; line breaks and spaces are skipped and padding may be left out.
        /// With UrlSafe, '-' and '_' stand for '+' and '/'.
        /// </summary>
        public static byte[] Decode(string str, Base64Flags flags)
        {
            string s = new string(str.Where(c => !char.IsWhiteSpace(c)).ToArray()).TrimEnd('=');
            if ((flags & Base64Flags.UrlSafe) != 0)
            {
                s = s.Replace('-', '+').Replace('_', '/');
            }
            if (s.Length % 4 == 1)
            {
                throw new ArgumentException("bad base-64");
            }
            s = s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=');
            try
            {
                return Convert.FromBase64String(s);
            }
            catch (FormatException)
            {
                throw new ArgumentException("bad base-64");
            }
        }
    }
}
