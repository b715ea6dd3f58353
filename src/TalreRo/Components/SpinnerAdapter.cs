/*
 * Array adapter that restyles the closed spinner view with resized, top-left aligned text and no
 * font padding. Only GetView is overridden, so dropdown rows keep the base styling.
 */
using Android.Content;
using Android.Views;
using Android.Widget;

namespace TalreRo.Components
{
    class SpinnerAdapter<T> : ArrayAdapter<T>
    {
        Context _context;
        T[] _items;
        private int textSize;

        public SpinnerAdapter(Context context, int resource, T[] items, int textSize = 14)
            : base(context, resource, items)
        {
            this.textSize = textSize;
            _context = context;
            _items = items;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View v = base.GetView(position, convertView, parent);
            // The resource layout must contain android.R.id.text1; otherwise tv is null and the
            // next line throws.
            var tv = v.FindViewById<TextView>(Android.Resource.Id.Text1);

            tv.TextSize = textSize;
            tv.Gravity = GravityFlags.Top | GravityFlags.Left;
            tv.SetIncludeFontPadding(false);
            tv.SetPadding(0, 5, 0, 0);

            return v;
        }
    }
}
