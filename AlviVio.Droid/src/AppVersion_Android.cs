using Android.App;
using Android.Content.PM;
using Android.OS;
using AlviVio;
using AlviVio.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(AlviVio.Droid.AppVersion_Android))]

namespace AlviVio.Droid
{
	public class AppVersion_Android : IAppVersion
	{
		readonly PackageInfo appInfo;

		public AppVersion_Android()
		{
			var context = Android.App.Application.Context;
			appInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
		}
		/// <summary>
		/// Returns the VersionName string from the package manifest.
		/// </summary>
		public string GetBuildNumber() => appInfo.VersionName;

		/// <summary>
		/// The numeric version code, formatted as a string: LongVersionCode from API 28 (P), VersionCode before.
		/// </summary>
		public string GetVersionNumber() => (int)Build.VERSION.SdkInt >= 28 ? appInfo.LongVersionCode.ToString() : appInfo.VersionCode.ToString();
	}
}
