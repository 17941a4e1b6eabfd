using System;
namespace AlviVio.Mobile.Web
{
	/// <summary>
	/// The public modifier on an interface member needs C# 8, which .NET Standard 2.1 supports.
	/// </summary>
	public interface IPushRegistration
	{
		public Int32 fkLoginID { get; set; }
	}
}
