/*
 * A tappable item that launches an installed app chosen from AppsManager.AppGroups. The choice is
 * stored as the app entry's Index, with -1 meaning none. When GetImageFromAppIcon is set, each
 * settings save loads that app's icon as the item's background. Lookups search only the first
 * group's second-level entries.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Views;
using Dasho.Common;
using Dasho.Common.GroupList;
using Dasho.DashoPropEditors;
using System;
using System.Linq;
using System.Text;

namespace Dasho.DashoItemTypes
{
  class LauncherButton : ClickableDashoType
  {
    public bool GetImageFromAppIcon { get; set; } = false;

    public int SelectedApp { get; set; } = -1;
    public const int TYPE_INDEX = 6;
    Drawable appIcon;

    public LauncherButton(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType)
    {

    }

    protected override void addCustomProps()
    {
      base.addCustomProps();
      AddProp("", new DashoProp(typeof(SingleChoiceGroupedSearchEditor), Context, this, nameof(this.SelectedApp),
          Context.Resources.GetString(Resource.String.App)) { Advanced = false }).Choices = AppsManager.AppGroups.Cast<Object>().ToList();
      AddProp("", new DashoProp(typeof(BoolEditor), Context, this, nameof(this.GetImageFromAppIcon),
          Context.Resources.GetString(Resource.String.UseImageFromAppIcon)) { Advanced = false });
    }

    public override void AfterSettingsSave()
    {
      base.AfterSettingsSave();
      if (GetImageFromAppIcon == true)
      {
        // FirstOrDefault gives null when no entry has that Index, which skips setting the icon.
        AppDetails selectedApp = AppsManager.AppGroups[0].LstSecondLevel.FirstOrDefault(a => a.Index == SelectedApp) as AppDetails;
        if (selectedApp != null)
        {
          appIcon = selectedApp.ApplicationInfo.LoadIcon(Android.App.Application.Context.PackageManager);
          BackBG.SetImage(appIcon);
        }
      }
    }

    protected override void initBeforeAddingProps(DashoBase dashoItem)
    {
      base.initBeforeAddingProps(dashoItem);
      // The installed app list is loaded here, before addCustomProps reads AppGroups for the
      // choices.
      AppsManager.LoadInstalledApps();
    }

    protected override void handleClick()
    {
      base.handleClick();
      openApp();
    }

    void openApp ()
    {
      // Nothing happens with no app selected or with no app groups loaded.
      if (SelectedApp == -1 || AppsManager.AppGroups.Count == 0)
        return;
      try
      {
        // If the selected Index is missing, the null from FirstOrDefault throws on PackageName;
        // the catch below swallows that and any launch error, so the tap does nothing.
        AppsManager.LaunchApp((AppsManager.AppGroups[0].LstSecondLevel.FirstOrDefault(a => a.Index == SelectedApp) as AppDetails).PackageName);
      }
      catch (Exception e)
      {
        
      }
    }
  }
}
