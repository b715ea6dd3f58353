// Stand-in of Android.App.Dialog, AlertDialog and ProgressDialog (Mono.Android): Show puts a window
// on the device's window stack (title, message, the app's view, buttons as real views, so the device
// can `click OK`), Dismiss takes it off.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.Content
{
    /// <summary>What a dialog offers its listeners (Cancel, Dismiss: members of Dialog).</summary>
    public partial interface IDialogInterface
    {
    }

    public partial interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public partial class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }
}

namespace Android.App
{
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        string title;
        View contentView;
        bool noTitle;
        DialogLayout root;

        public Dialog(Context context) : this(context, 0) { }

        /// <summary>
        /// The theme id is ignored here, while Android styles the dialog with that theme.
        /// </summary>
        public Dialog(Context context, int themeResId)
        {
            Context = context;
            Window = new Window(context);
            // A dialog's window floats: as large as its content unless the app sets a size.
            Window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        }

        public Context Context { get; }

        public Window Window { get; }

        public bool IsShowing { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;

        public virtual void SetTitle(string title)
        {
            this.title = title;
            Rebuild();
        }

        public void SetContentView(View view)
        {
            contentView = view;
            Rebuild();
        }

        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, null));

        /// <summary>
        /// Only NoTitle has any effect here, and the call always returns true. Android applies the
        /// other window features as well.
        /// </summary>
        public bool RequestWindowFeature(int featureId)
        {
            if (featureId == (int)WindowFeatures.NoTitle)
            {
                noTitle = true;
            }
            return true;
        }

        public void SetCancelable(bool flag) => Cancelable = flag;

        public virtual void Show()
        {
            if (IsShowing)
            {
                return;
            }
            root ??= BuildRoot();
            IsShowing = true;
            DeviceHost.PushWindow(root, this, Window);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            DeviceHost.PopWindow(this);
            DeviceHost.Post(() => DismissEvent?.Invoke(this, EventArgs.Empty));
        }

        public virtual void Cancel()
        {
            DeviceHost.Post(() => CancelEvent?.Invoke(this, EventArgs.Empty));
            Dismiss();
        }

        /// <summary>The views shown above and below the app's view (AlertDialog's message and buttons).</summary>
        internal virtual void AddParts(DialogLayout layout, View content) => layout.Content = content;

        DialogLayout BuildRoot()
        {
            var layout = new DialogLayout(Context);
            layout.SetBackgroundColor(Color.Argb(0xFF, 0x30, 0x30, 0x30));
            if (!noTitle && !string.IsNullOrEmpty(title))
            {
                var t = new TextView(Context) { Text = title, TextSize = 22 };
                t.SetTextColor(Color.White);
                t.SetPadding(24, 18, 24, 12);
                layout.Title = t;
            }
            AddParts(layout, contentView);
            return layout;
        }

        /// <summary>Builds the window's views again when the dialog changes while shown.</summary>
        internal void Rebuild()
        {
            if (root == null)
            {
                return;
            }
            root.RemoveAllViews();
            root = BuildRoot();
            if (IsShowing)
            {
                DeviceHost.PushWindow(root, this, Window);
            }
        }
    }

    /// <summary>The dialog's window root: title, the app's view, then buttons; the app's view gets what the others leave.</summary>
    internal sealed class DialogLayout : ViewGroup
    {
        View title, content, message, buttons;

        public DialogLayout(Context context) : base(context) { }

        public View Title { set => Put(ref title, value); }
        public View Message { set => Put(ref message, value); }
        public View Content { set => Put(ref content, value); }
        public View Buttons { set => Put(ref buttons, value); }

        void Put(ref View slot, View v)
        {
            slot = v;
            if (v != null)
            {
                (v.Parent as ViewGroup)?.RemoveView(v);
                AddView(v, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            }
        }

        IEnumerable<View> Parts()
        {
            foreach (var v in new[] { title, message, content, buttons })
            {
                if (v != null && v.Visibility != ViewStates.Gone)
                {
                    yield return v;
                }
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = MeasureSpec.GetSize(widthMeasureSpec);
            int maxHeight = MeasureSpec.GetSize(heightMeasureSpec);
            bool exact = MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Exactly;
            if (MeasureSpec.GetMode(widthMeasureSpec) != MeasureSpecMode.Exactly)
            {
                // Wrapped: as wide as the widest part.
                int widest = 0;
                foreach (var v in Parts())
                {
                    v.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(maxHeight, MeasureSpecMode.AtMost));
                    widest = Math.Max(widest, v.MeasuredWidth);
                }
                width = widest;
            }
            int ws = MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly);
            int used = 0;
            foreach (var v in Parts())
            {
                if (v != content)
                {
                    v.Measure(ws, MeasureSpec.MakeMeasureSpec(maxHeight, MeasureSpecMode.AtMost));
                    used += v.MeasuredHeight;
                }
            }
            if (content != null && content.Visibility != ViewStates.Gone)
            {
                int left = Math.Max(0, maxHeight - used);
                content.Measure(ws, MeasureSpec.MakeMeasureSpec(left, exact ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost));
                used += content.MeasuredHeight;
            }
            SetMeasuredDimension(width, exact ? maxHeight : Math.Min(used, maxHeight));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int y = 0;
            foreach (var v in Parts())
            {
                v.Layout(0, y, Width, y + v.MeasuredHeight);
                y += v.MeasuredHeight;
            }
        }
    }

    public partial class AlertDialog : Dialog
    {
        const int ButtonPositive = -1, ButtonNegative = -2;

        string message;
        View view;
        readonly SortedDictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> buttons =
            new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        protected internal AlertDialog(Context context) : base(context) { }

        public void SetMessage(string message)
        {
            this.message = message;
            Rebuild();
        }

        public void SetView(View view)
        {
            this.view = view;
            Rebuild();
        }

        internal override void AddParts(DialogLayout layout, View content)
        {
            if (message != null)
            {
                var m = new TextView(Context) { Text = message, TextSize = 18 };
                m.SetTextColor(Color.White);
                m.SetPadding(24, 12, 24, 12);
                layout.Message = m;
            }
            layout.Content = view ?? content;
            if (buttons.Count > 0)
            {
                var row = new LinearLayout(Context) { Orientation = Orientation.Horizontal };
                row.SetGravity(GravityFlags.Right);
                // Negative (-2) left of Positive (-1), as Android lays them out.
                foreach (var kv in buttons)
                {
                    int which = kv.Key;
                    var handler = kv.Value.handler;
                    var b = new Button(Context) { Text = kv.Value.text };
                    b.Click += (s, e) =>
                    {
                        handler?.Invoke(this, new DialogClickEventArgs(which));
                        Dismiss();
                    };
                    row.AddView(b);
                }
                layout.Buttons = row;
            }
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title, message;
            View view;
            bool cancelable = true;
            readonly List<(int which, string text, EventHandler<DialogClickEventArgs> handler)> buttons =
                new List<(int, string, EventHandler<DialogClickEventArgs>)>();

            public Builder(Context context) { this.context = context; }

            public Builder SetTitle(string title) { this.title = title; return this; }

            public Builder SetMessage(string message) { this.message = message; return this; }

            public Builder SetView(View view) { this.view = view; return this; }

            public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(ButtonPositive, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(ButtonNegative, text, handler);

            Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons.Add((which, text, handler));
                return this;
            }

            public AlertDialog Create()
            {
                var d = new AlertDialog(context);
                if (title != null)
                {
                    d.SetTitle(title);
                }
                d.message = message;
                d.view = view;
                foreach (var b in buttons)
                {
                    d.buttons[b.which] = (b.text, b.handler);
                }
                d.SetCancelable(cancelable);
                return d;
            }

            public AlertDialog Show()
            {
                var d = Create();
                d.Show();
                return d;
            }
        }
    }

    public enum ProgressDialogStyle
    {
        Spinner = 0,
        Horizontal = 1,
    }

    public partial class ProgressDialog : AlertDialog
    {
        ProgressDialogStyle style;
        int progress;
        TextView progressText;

        public ProgressDialog(Context context) : base(context) { }

        public void SetProgressStyle(ProgressDialogStyle style) => this.style = style;

        public int Max { get; set; } = 100;

        public int Progress
        {
            get => progress;
            set
            {
                // The value is stored as given, while Android's progress bar clamps it to the
                // range 0 to Max.
                progress = value;
                if (progressText != null)
                {
                    progressText.Text = ProgressLabel;
                }
            }
        }

        public void IncrementProgressBy(int diff) => Progress += diff;

        string ProgressLabel => style == ProgressDialogStyle.Horizontal ? $"{progress}/{Max}" : "...";

        /// <summary>
        /// Android shows a spinner or a progress bar. Here a text label takes the content slot
        /// instead of the app's view, showing "progress/Max" for the horizontal style and "..."
        /// otherwise.
        /// </summary>
        internal override void AddParts(DialogLayout layout, View content)
        {
            base.AddParts(layout, content);
            progressText = new TextView(Context) { Text = ProgressLabel, TextSize = 18 };
            progressText.SetTextColor(Color.White);
            progressText.SetPadding(24, 12, 24, 12);
            layout.Content = progressText;
        }
    }
}
