using System.IO;
using Xamarin.Forms;
using AlviVio;
using AlviVio.Interfaces;

[assembly: Dependency(typeof(AlviVio.Droid.LocalFileProvider))]

namespace AlviVio.Droid
{
	public class LocalFileProvider : ILocalFileProvider
	{
		/// <summary>
		/// Returns filePath as passed in.
		/// </summary>
		public async System.Threading.Tasks.Task<string> SaveFileToDisk(Stream pdfStream, string filePath)
		{
			return filePath;
		}
	}
}
