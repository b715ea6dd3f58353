/*
 * Adds a settings button at the left edge, vertically centered, that raises ShowSettings when
 * clicked. It also offers a helper that shows a yes/no alert dialog and returns the user's choice
 * as a Task. A click does nothing until a handler subscribes to ShowSettings. The button's
 * visibility and image work like the other control buttons and need init to have created it.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Dasho.Common;
using System.Threading.Tasks;
using System;
using Android.App;

namespace Dasho.DashoItemParents
{
    class SettingsableItem : FlippableItem
    {
        RoundedImageView button;

        bool canShowSettings;
        public bool CanShowSettings
        {
            get { return canShowSettings; }
            set
            {
                canShowSettings = value;
                button.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        public int SettingsImageResource
        {
            set { button.SetImageResource(value); }
        }

        public event Action ShowSettings;

        public SettingsableItem(Context context) : base(context)
        {
            init(context);
        }
        public SettingsableItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(context);
        }
        public SettingsableItem(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            init(context);
        }

        void init(Context context)
        {
            button = new RoundedImageView(context);
            addButtonClick(button, GravityFlags.Left | GravityFlags.CenterVertical, Button_OnClick);
        }
        ~SettingsableItem()
        {
            removeButton(button.ImageView);
        }

        private void Button_OnClick(System.EventArgs e)
        {
            ShowSettings?.Invoke();
        }

        /// <summary>
        /// Returns at once with an unfinished task; awaiting it waits for the dialog. The positive
        /// button completes it with true, the negative button with false, and cancelling the
        /// dialog, such as with the back key, with false.
        /// </summary>
        public Task<bool> DisplayCustomDialog(string dialogTitle, string dialogMessage, string dialogPositiveBtnLabel, string dialogNegativeBtnLabel)
        {
            var tcs = new TaskCompletionSource<bool>();
            var builder = new AlertDialog.Builder(Context);

            builder.SetTitle(dialogTitle);
            builder.SetMessage(dialogMessage);
            builder.SetPositiveButton(dialogPositiveBtnLabel,
                              (senderAlert, args) => tcs.SetResult(true));
            builder.SetNegativeButton(dialogNegativeBtnLabel, (senderAlert, args) =>
            {
                tcs.SetResult(false);
            });

            var dialog = builder.Create();
            // TrySetResult leaves the task unchanged if it already has a result, whereas SetResult
            // throws on a second completion.
            dialog.CancelEvent += (sender, args) => tcs.TrySetResult(false);
            dialog.Show();
            return tcs.Task;
        }
    }
}
