// Stand-in for the Android-only parts of Plugin.CurrentActivity and Xamarin.Essentials (Platform):
// both are told the running activity by its OnCreate.
using Android.App;
using Android.Content;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public sealed class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();
        public Activity Activity { get; private set; }
        public Context AppContext => Application.Context;
        public void Init(Activity activity, Bundle bundle) => Activity = activity;
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }
        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;
    }
}
