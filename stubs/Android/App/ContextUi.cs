// Stand-in of the UI members of Android.Content.Context (Mono.Android): starting activities goes
// through the device (Android.StandIn.DeviceHost).
using System;
using Android.StandIn;

namespace Android.Content
{
    public partial class Context
    {
        public virtual void StartActivity(Intent intent) => DeviceHost.StartActivity(intent, -1, this);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }
}
