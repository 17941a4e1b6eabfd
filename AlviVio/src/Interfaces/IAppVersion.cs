/*
 * Contract for reporting the app's version number and build number separately, each as a string.
 */
namespace AlviVio.Interfaces
{
	public interface IAppVersion
	{
		string GetVersionNumber();

		string GetBuildNumber();
	}
}
