using Android.App;
using Android.Content.PM;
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
		/// LongVersionCode is the numeric version code, formatted as a string.
		/// </summary>
		public string GetVersionNumber() => appInfo.LongVersionCode.ToString();
	}
}
