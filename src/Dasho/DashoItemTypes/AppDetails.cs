/*
 * Group list entry for one installed app, carrying its package name and ApplicationInfo alongside
 * the inherited name and index.
 */
using Android.Content.PM;
using Dasho.Common.GroupList;

namespace Dasho.DashoItemTypes
{
  internal class AppDetails : ItemsGroupItem
  {
    public string PackageName { get; set; }
    public ApplicationInfo ApplicationInfo { get; set; }

    public AppDetails(string name, int index) : base(name, index)
    {

    }
  }
}
