/*
 * Contract: DashoProp and DashoPropsGroup lists plus an AfterSettingsSave hook.
 */
using System.Collections.Generic;

namespace Dasho
{
    interface IHasProps
    {
        List<DashoProp> Props { get; set; }
        List<DashoPropsGroup> PropsGroups { get; set; }

        void AfterSettingsSave();
    }
}
