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
		/// Writes the stream to filePath (replacing a file there) and returns filePath.
		/// </summary>
		public async System.Threading.Tasks.Task<string> SaveFileToDisk(Stream stream, string filePath)
		{
			using (var fs = File.Create(filePath)) await stream.CopyToAsync(fs);
			return filePath;
		}
	}
}
