/*
 * Android launcher activity that initializes Xamarin.Essentials, the current-activity plugin and
 * Xamarin.Forms with itself, then hosts the shared App and passes push-token refreshes on to it.
 */
using Android.App;
using Android.OS;
using Plugin.CurrentActivity;
using Plugin.PushNotification;

namespace AlviVio.Droid
{
    [Activity(MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            // Forms.Init has to run before LoadApplication, because constructing App builds Forms
            // pages.
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
            // The push service's token (at start and whenever it changes) goes to the app.
            CrossPushNotification.Current.OnTokenRefresh += (s, e) => App.DevicePushNotificationToken = e.Token;
        }
    }
}
