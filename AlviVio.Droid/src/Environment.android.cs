/*
 * Reports whether the device is in light or dark mode by reading the night bits of the app's
 * current UI configuration; the async variant simply wraps the synchronous result.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Plugin.CurrentActivity;
using AlviVio.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(AlviVio.Droid.Environment_Droid))]

namespace AlviVio.Droid
{
    public class Environment_Droid : IEnvironment
    {
        public Task<Theme> GetOperatingSystemThemeAsync() => Task.FromResult(GetOperatingSystemTheme());

        public Theme GetOperatingSystemTheme()
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 8)
            {
                var nightMode = (CrossCurrentActivity.Current.AppContext.Resources.Configuration.UiMode & UiMode.NightMask);
                // Only the two definite night modes map to a theme; any other masked value, such
                // as an undefined mode, throws instead of falling back to a default.
                return nightMode switch
                {
                    UiMode.NightNo => Theme.Light,
                    UiMode.NightYes => Theme.Dark,
                    _ => throw new NotSupportedException($"UiMode {nightMode} not supported"),
                };
            }
            else
            {
                return Theme.Light;
            }
        }
    }
}
