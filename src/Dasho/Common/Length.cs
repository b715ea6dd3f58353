/*
 * A length that can be expressed in pixels ('p'), density-independent pixels ('d') or percent of
 * another Length ('%' plus a symbol such as 'w' or 'h'), and converts between them. Set(string)
 * parses a number with its unit suffix, Set(float) applies min/max checks, and valueChanged caches
 * the pixel size, fires OnChange and then recomputes each Length that depends on this one in
 * percent. AddPercentOf builds that two-way link: PercentOfs maps symbols to references and each
 * reference's Percents lists its dependents. Clean tears the links down.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Content.Res;
using Android.Util;


namespace Dasho.Common
{
    class Length:Bindable<float>
    {
        public const string WIDTH_SYMBOL = "w";
        public const string HEIGHT_SYMBOL = "h";
        public const string PIXEL_UNIT = "p";
        public const string PERCENT_UNIT = "%";
        public const string DP_UNIT = "d";
        /// <summary>
        /// Hides the base member and reports the lower bound in whole pixels via the int conversion
        /// of the bound Length.
        /// </summary>
        public new int Min {
            get {
                return (int)min;
            }
        }
        public new int Max
        {
            get
            {
                return (int)max;
            }
        }
        public string PercentSymbol { get; set; }//symbol of percentOf
        public event Action<Length> OnChange;
        private Length min;
        private Length max;
        /// <summary>
        /// Cached pixel size, refreshed only in valueChanged; Get(PIXEL_UNIT) with default
        /// arguments and every implicit conversion read this cache.
        /// </summary>
        private float pixels = 0;
        public string Unit { get; set; } = DP_UNIT;//количество - в чём
        /// <summary>
        /// Lengths that registered this one as a percentage reference and are recomputed when it
        /// changes.
        /// </summary>
        public List<Length> Percents { get; private set; } = new List<Length>();
        public Dictionary<string, Length> PercentOfs { get; private set; } = new Dictionary<string, Length>();//к чему заданный процент относится

        private Context context;
        public Length(
                        Context context,
                        string initialVal= "0p",
                        Bindable<float> bind=null
                    ):
                        base(bind)
        {
            this.context = context;
            Set(initialVal);
        }

        /// <summary>
        /// Re-applies the current value by round-tripping it through ToString and Set(string),
        /// keeping unit and symbol, e.g. '25%w' is parsed back to 25 percent of the width
        /// reference; returns this for chaining.
        /// </summary>
        public Length InvokeOnChange()
        {
            Set(ToString());
            return this;
        }
        public void RemoveOnChangeListeners()
        {
            OnChange = null;
        }
        /// <summary>
        /// Bounds are separate Lengths created lazily with no references of their own, so a bound
        /// in '%' resolves against a factor of 1.
        /// </summary>
        public void SetMin(string val)
        {
            if (min == null)
                min = new Length(context);
            min.Set(val);
        }
        public void SetMax(string val)
        {
            if (max == null)
                max = new Length(context);
            max.Set(val);
        }
       
        /// <summary>
        /// Drops the binding, removes this Length from the Percents list of each reference it
        /// depends on, then clears both of its own collections.
        /// </summary>
        public void Clean()
        {
            RemoveBond();
            removePercentOfs();
        }
        void removePercentOfs()
        {
            foreach (var depend in PercentOfs)
            {
                var dependency = depend.Value;
                if (dependency == null)
                    continue;
                lock (dependency.Percents)
                {
                    dependency.Percents.Remove(this);
                }
            }
            PercentOfs.Clear();
            Percents.Clear();
        }
        /// <summary>
        /// Throws KeyNotFoundException when PercentSymbol isn't a registered key, for example the
        /// empty symbol while the unit isn't percent.
        /// </summary>
        public Length GetPercentOf()
        {
            return PercentOfs[PercentSymbol];
        }
        public Length AddPercentOfWH(Length width, Length height)
        {
            AddPercentOf(WIDTH_SYMBOL, width);
            AddPercentOf(HEIGHT_SYMBOL, height);
            return this;
        }
        public Length AddPercentOfHW(Length height, Length width)
        {
            AddPercentOf(HEIGHT_SYMBOL, height);
            AddPercentOf(WIDTH_SYMBOL, width);
            return this;
        }
        /// <summary>
        /// Ignored if the same reference is already registered under any symbol; a different
        /// reference under an existing symbol makes Dictionary.Add throw. A null reference is
        /// stored but not linked, and conversions then use a factor of 1. The link is copied to
        /// every bound Length so they resolve percentages the same way.
        /// </summary>
        public Length AddPercentOf(string symbol, Length percentOf)
        {
            if (PercentOfs.ContainsValue(percentOf))
                return this;

            PercentOfs.Add(symbol, percentOf);
            if (percentOf != null)
            {
                lock (percentOf.Percents)
                {
                    percentOf.Percents.Add(this);
                }
                lock (Binded)
                {
                    foreach (var i in Binded)
                    {
                        if (i is Length)
                            ((Length)i).AddPercentOf(symbol, percentOf);
                    }
                }
            }
            return this;
        }

        /// <summary>
        /// Clean also runs from the finalizer, which is why the Percents edits are locked.
        /// </summary>
        ~Length()
        {
            Clean();
        }

        /// <summary>
        /// e.g. '%w' for a width percentage, 'p' or 'd' otherwise.
        /// </summary>
        public string GetFullUnitString()
        {
            if (Unit == PERCENT_UNIT)
                return Unit + PercentSymbol;
            else
                return Unit;
        }

        public void Set(Length value)
        {
            Set(value.ToString());
        }
        /// <summary>
        /// Parses a number with an optional unit suffix. '50%w' matches a registered symbol and
        /// gives 50 percent of that reference; '50%' uses the first reference's key, or '' if there
        /// is none; '12p' and '12d' set pixels and dp; a bare '12' keeps the current unit. Empty or
        /// unparsable text is ignored and the value stays as it was.
        /// </summary>
        public void Set(string value)
        {
            if (value == "")
                return;
            string percentSymbol = "";
            string unit = "";
            // Only keys already in PercentOfs are recognised, so a symbol suffix used before
            // AddPercentOf leaves an unparsable string.
            foreach (var relationy in PercentOfs)
            {
                if (value.EndsWith(PERCENT_UNIT + relationy.Key))
                {
                    unit = PERCENT_UNIT;
                    percentSymbol = relationy.Key;
                    value = value.Remove(value.Length - (PERCENT_UNIT + relationy.Key).Length);
                }
            }
            if (unit == "")
            {
                if (value.EndsWith(PERCENT_UNIT))
                {
                    percentSymbol = PercentOfs.FirstOrDefault().Value != null ? PercentOfs.FirstOrDefault().Key : "";
                    unit = PERCENT_UNIT;
                    value = value.Remove(value.Length - PERCENT_UNIT.Length);
                }
                else if (value.EndsWith(PIXEL_UNIT[0]))
                {
                    unit = PIXEL_UNIT;
                    value = value.Remove(value.Length - 1);
                }
                else if (value.EndsWith(DP_UNIT[0]))
                {
                    unit = DP_UNIT;
                    value = value.Remove(value.Length - 1);
                }
            }
            // float.TryParse uses the current culture, as ToString does, so the decimal separator
            // must match the device setting.
            if(float.TryParse(value, out float val))
            {
                if (unit != "")
                    Set(val, unit, percentSymbol);
                else
                    Set(val);
            }
        }




        /// <summary>
        /// Percent values scale by the reference's cached pixel size, e.g. 25 with PercentSymbol
        /// 'w' and a 400 px width reference gives 400 * 25 / 100 = 100 px. An unknown symbol falls
        /// back to the first reference, and a null or absent reference uses factor 1.
        /// </summary>
        float convertToPixels(float val, string unit)
        {
            float coef;
            switch (unit)
            {
                case PIXEL_UNIT:
                    return val;
                case PERCENT_UNIT:
                    if (PercentOfs.ContainsKey(PercentSymbol))
                    {
                        Length percentOf = PercentOfs[PercentSymbol];
                        if (percentOf == null)
                            coef = 1;
                        else
                            coef = percentOf.Get(PIXEL_UNIT, true);

                        return coef * val / 100;
                    }
                    else
                    {
                        var first = PercentOfs.FirstOrDefault();
                        coef = first.Value != null ? first.Value.Get(PIXEL_UNIT, true) : 1;
                        return coef * val / 100;
                    }
                case DP_UNIT:
                    return convertDpToPixel(val);
                default:
                    return val;
            }
        }
        /// <summary>
        /// Mirror of convertToPixels in dp: pixels divide by the density factor, and percentages
        /// scale by the reference's size computed afresh in dp.
        /// </summary>
        float convertToDp(float val, string unit)
        {
            float coef;
            switch (unit)
            {
                case PIXEL_UNIT:
                    return convertPixelToDp(val);
                case PERCENT_UNIT:
                    if (PercentOfs.ContainsKey(PercentSymbol))
                    {
                        Length percentOf = PercentOfs[PercentSymbol];
                        if (percentOf == null)
                            coef = 1;
                        else
                            coef = percentOf.Get(DP_UNIT, true);
                        return coef * val / 100;
                    }
                    else
                    {
                        var first = PercentOfs.FirstOrDefault();
                        coef = first.Value != null ? first.Value.Get(DP_UNIT, true) : 1;
                        return coef * val / 100;
                    }
                case DP_UNIT:
                    return val;
                default:
                    return val;
            }
        }
        /// <summary>
        /// Branches on the Length's own Unit; 100 px against a 400 px reference gives 100 * 100 /
        /// 400 = 25.
        /// </summary>
        float convertToPercent(float val, string unit)
        {
            switch (Unit)
            {
                case PIXEL_UNIT:
                    if (PercentOfs.ContainsKey(PercentSymbol))
                    {
                        Length percentOf = PercentOfs[PercentSymbol];
                        float val_ = val * 100;
                        float coef;
                        if (percentOf == null)
                            coef = 1;
                        else
                            coef = percentOf.Get(PIXEL_UNIT, true);

                        return val_ / coef;
                    }
                    else
                    {
                        var first = PercentOfs.FirstOrDefault();
                        return (val * 100 / (first.Value != null ? first.Value.Get(PIXEL_UNIT, true) : 1));
                    }
                case PERCENT_UNIT:
                    return val;
                case DP_UNIT:
                    if (PercentOfs.ContainsKey(PercentSymbol))
                    {
                        Length percentOf = PercentOfs[PercentSymbol];
                        float val_ = val * 100;
                        float coef;
                        if (percentOf == null)
                            coef = 1;
                        else
                            coef = percentOf.Get(DP_UNIT, true);

                        return val_ / coef;
                    }
                    else
                    {
                        var first = PercentOfs.FirstOrDefault();
                        return (val * 100 / (first.Value != null ? first.Value.Get(DP_UNIT, true) : 1));
                    }
                default:
                    return val;
            }
        }

        /// <summary>
        /// Pixel requests with cashing return the value cached at the last change; any other
        /// request converts the stored value on the spot. Unknown units return the stored number
        /// unchanged.
        /// </summary>
        public float Get(string convertToNumberUnit=PIXEL_UNIT, bool cashing=true)
        {
            if (convertToNumberUnit == PIXEL_UNIT && cashing)
                return pixels;
            switch (convertToNumberUnit)
            {
                case PIXEL_UNIT:
                    return convertToPixels(val, Unit);
                case DP_UNIT:
                    return convertToDp(val, Unit);
                case PERCENT_UNIT:
                    return convertToPercent(val, Unit);
                default:
                    return val;
            }
        }

        /// <summary>
        /// Scales by DensityDpi / 160, e.g. on a 320 dpi screen 10 dp becomes 20 px;
        /// convertPixelToDp divides by the same factor.
        /// </summary>
        float convertDpToPixel(float dp)
        {
            DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;
            float px = dp * ((int)displayMetrics.DensityDpi / 160f);

            return px;
        }
        float convertPixelToDp(float pixel)
        {
            DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;
            float dp = pixel / ((int)displayMetrics.DensityDpi / 160f);

            return dp;
        }

        /// <summary>
        /// The cache is refreshed before OnChange so listeners reading Get(PIXEL_UNIT) see the new
        /// size, and dependents update last so they read this Length's new pixels.
        /// </summary>
        protected override void valueChanged()
        {
            pixels = Get(PIXEL_UNIT, false);

            OnChange?.Invoke(this);

            UpdateDependValues();
        }

        /// <summary>
        /// Converts a pixel amount into the current unit before storing it, e.g. with Unit '%' and
        /// a 400 px reference, 100 px is stored as 25.
        /// </summary>
        public void SetFromPixel(float v)
        {
            float setValue=v;
            switch (Unit)
            {
                case PIXEL_UNIT:
                    break;
                case PERCENT_UNIT:
                    if (PercentOfs.ContainsKey(PercentSymbol))
                    {
                        Length percentOf = PercentOfs[PercentSymbol];
                        float val_ = v;
                        float coef;
                        if (percentOf == null)
                            coef = 1;
                        else
                            coef = percentOf.Get(PIXEL_UNIT, true);

                        setValue = val_ / coef * 100;
                    }
                    else
                    {
                        var first = PercentOfs.FirstOrDefault();
                        setValue = v / (first.Value != null ? first.Value.Get(PIXEL_UNIT, true) : 1) * 100;
                    }
                    break;
                case DP_UNIT:
                    setValue = convertPixelToDp(v);
                    break;
                default:
                    break;
            }
            Set(setValue);
        }

        /// <summary>
        /// Unit and symbol are set on this and every bound Length before the value, so Set(v)
        /// already checks bounds and converts in the new unit.
        /// </summary>
        public void Set(float v, string unit, string percentSymbol)
        {
            Unit = unit;
            PercentSymbol = percentSymbol;
            lock (Binded)
            {
                foreach (var i in Binded)
                {
                    if (i is Length)
                    {
                        ((Length)i).Unit = unit;
                        ((Length)i).PercentSymbol = percentSymbol;
                    }
                }
            }
            Set(v);
        }

        /// <summary>
        /// Values outside min or max, compared in pixels, are rejected rather than clamped: with a
        /// 100p max, setting 150p leaves the previous value in place.
        /// </summary>
        public override void Set(float v)
        {
            if (IsNumber(v))
            {
                if (min!=null && min.Get(PIXEL_UNIT) > convertToPixels(v, Unit))//minimize
                    return;
                if (max != null && max.Get(PIXEL_UNIT) < convertToPixels(v, Unit))//maximize
                    return;

                base.Set(v);
            }
        }
        /// <summary>
        /// Only dependents currently in percent react; each recomputes its pixels and fires its own
        /// OnChange, which can cascade down further chains.
        /// </summary>
        public void UpdateDependValues()
        {
            lock (Percents)
            {
                foreach (var i in Percents)
                {
                    if (i.Unit == PERCENT_UNIT)
                        i.valueChanged();
                }
            }
        }
        /// <summary>
        /// e.g. 25 percent of width gives '25%w', and 12 pixels gives '12p'.
        /// </summary>
        public override string ToString()
        {
            return Get(Unit).ToString() + GetFullUnitString();
        }

        /// <summary>
        /// Every conversion reads the cached pixel value, and integer targets truncate, e.g. 12.7
        /// px becomes 12.
        /// </summary>
        public static implicit operator sbyte(Length number) { return (sbyte)number.Get(PIXEL_UNIT); }
        public static implicit operator byte(Length number) { return (byte)number.Get(PIXEL_UNIT); }
        public static implicit operator short(Length number) { return (short)number.Get(PIXEL_UNIT); }
        public static implicit operator ushort(Length number) { return (ushort)number.Get(PIXEL_UNIT); }
        public static implicit operator int(Length number) { return (int)number.Get(PIXEL_UNIT); }
        public static implicit operator uint(Length number) { return (uint)number.Get(PIXEL_UNIT); }
        public static implicit operator long(Length number) { return (long)number.Get(PIXEL_UNIT); }
        public static implicit operator ulong(Length number) { return (ulong)number.Get(PIXEL_UNIT); }
        public static implicit operator float(Length number) { return number.Get(PIXEL_UNIT); }
        public static implicit operator double(Length number) { return number.Get(PIXEL_UNIT); }
        public static implicit operator decimal(Length number) { return (decimal)number.Get(PIXEL_UNIT); }
        public static implicit operator string(Length number) { return number.ToString(); }

        public bool IsNumber(object value)
        {
            return value is sbyte
                    || value is byte
                    || value is short
                    || value is ushort
                    || value is int
                    || value is uint
                    || value is long
                    || value is ulong
                    || value is float
                    || value is double
                    || value is decimal;
        }

    }
}
