/*
 * Adapts a .NET delegate to Android's dialog dismiss callback. Subclassing Java.Lang.Object lets
 * the listener be handed to Java code.
 */
using Android.Content;
using Java.Lang;

namespace TalreRo.Listeners
{
    public class DialogOnDismissListener : Object, IDialogInterfaceOnDismissListener
    {
        private readonly System.Action<IDialogInterface> _action;

        public DialogOnDismissListener(System.Action<IDialogInterface> action)
        {
            _action = action;
        }

        public void OnDismiss(IDialogInterface dialog)
        {
            _action(dialog);
        }
    }
}
