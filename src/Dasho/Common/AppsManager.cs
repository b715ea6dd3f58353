/*
 * Builds and caches the list of installed apps as one selectable group, and starts an app by its
 * package name. LoadInstalledApps fills the static AppGroups cache. LaunchApp does not use that
 * cache and queries the package manager each time it runs.
 */
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Content;
using Dasho.Common;
using Dasho.DashoItemTypes;
using System.Linq;
using Android.App;
using Newtonsoft.Json.Linq;

namespace Dasho.Common
{
    class AppsManager
    {
        /// <summary>
        /// Null until the first LoadInstalledApps call; after that it holds exactly one group,
        /// headed "Apps".
        /// </summary>
        public static List<GroupList.ItemsGroup> AppGroups;

        public static void LoadInstalledApps()
        {
            // The scan runs only once. Later calls keep the cached list, so apps installed
            // afterwards do not appear unless AppGroups is reset to null.
            if (AppGroups == null)
            {
                AppGroups = new List<GroupList.ItemsGroup>();

                GroupList.ItemsGroup group = new GroupList.ItemsGroup();
                group.HeaderText = "Apps";
                group.LstSecondLevel = new List<GroupList.ItemsGroupItem>();

                IList<ApplicationInfo> installedApps = Application.Context.PackageManager.GetInstalledApplications(PackageInfoFlags.MatchAll);
                for (int i = 0; i < installedApps.Count; i++)
                {
                    // Each entry gets the app's display label and its index in the package
                    // manager's result.
                    group.LstSecondLevel.Add(new AppDetails(installedApps[i].LoadLabel(Application.Context.PackageManager), i)
                    {
                        PackageName = installedApps[i].PackageName,
                        ApplicationInfo = installedApps[i]
                    });
                }

                AppGroups.Add(group);
            }
        }
        public static void LaunchApp(string packageName)
        {
            Intent intent = DashoActivity.act.PackageManager.GetLaunchIntentForPackage(packageName);
            if (intent != null)
            {
                // NewTask is needed because the activity is started from the application context
                // rather than from an activity.
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ResetTaskIfNeeded);
                Application.Context.StartActivity(intent);
            }
            else
            {
                // This fallback runs when the package has no launch intent. It finds every
                // activity that matches an intent limited to this package and sorts them by
                // display name. The first one that starts without throwing is used; if none
                // starts, nothing happens.
                Intent launcher = new Intent();
                launcher.SetPackage(packageName);
                PackageManager packageManager = DashoActivity.act.PackageManager;
                List<ResolveInfo> infoList = packageManager.QueryIntentActivities(launcher, 0).ToList();
                Java.Util.Collections.Sort(infoList, new ResolveInfo.DisplayNameComparator(packageManager));
                foreach (ResolveInfo info in infoList)
                {
                    try
                    {
                        ActivityInfo activity = info.ActivityInfo;
                        ComponentName name = new ComponentName(activity.ApplicationInfo.PackageName, activity.Name);
                        Intent mainIntent = new Intent(Intent.ActionMain);
                        mainIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ResetTaskIfNeeded);
                        mainIntent.SetComponent(name);
                        DashoActivity.act.StartActivity(mainIntent);
                        return;
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }
    }
}
