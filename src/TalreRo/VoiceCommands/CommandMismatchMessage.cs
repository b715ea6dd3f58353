using Android.App;

namespace TalreRo.VoiceCommands
{
    /// <summary>
    /// Told about a sentence that had the hotword but matched no command: offers to add the words
    /// as the phrase of a new command on the settings tab.
    /// </summary>
    internal class CommandMismatchMessage
    {
        private Activity1 activity;
        private VoiceCommandsTabManager tabManager;

        public CommandMismatchMessage(Activity1 activity, VoiceCommandsTabManager tabManager)
        {
            this.activity = activity;
            this.tabManager = tabManager;
        }

        public void ShowMessage(string phrase)
        {
            activity.RunOnUiThread(() =>
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(activity);
                alert.SetTitle("Unknown voice command");
                alert.SetMessage("\"" + phrase + "\" matches no voice command. Add it as a new command?");
                alert.SetPositiveButton("Add", (sender, args) =>
                {
                    var grid = activity.mainView.gridCtrlr;
                    if (grid.CurrentSelectedTab != grid.SettingstabIndex)
                    {
                        grid.SetCurrentTab(grid.SettingstabIndex);
                    }
                    tabManager.AddCommand(phrase);
                });
                alert.SetNegativeButton("Cancel", (sender, args) => { });
                alert.Show();
            });
        }
    }
}
