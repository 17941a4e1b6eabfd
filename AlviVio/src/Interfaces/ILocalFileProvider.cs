/*
 * Contract for writing a stream to a given file path asynchronously, yielding a string result.
 */
using System.Threading.Tasks;

namespace AlviVio.Interfaces
{
	public interface ILocalFileProvider
	{
		Task<string> SaveFileToDisk(System.IO.Stream stream, string filePath);
	}
}
