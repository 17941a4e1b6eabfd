/*
 * Collects formatted log lines in one static buffer shared by all callers and echoes each line to
 * the console; Contents returns everything written since the last Clear.
 */
using System;
using System.Text;

namespace AlviVio.Mobile.Logging
{
	public class Log
	{		
		protected static StringBuilder _logBuilder  = new StringBuilder();

		public static void Clear ()
		{
            _logBuilder.Length = 0;
		}

		public static string Contents {
			get {
				return _logBuilder.ToString ();
			}
		}

		public static void WriteLine(string format, params object[] args)
		{
			// format it
			string text = null;
			try
			{
				text = string.Format( format, args );
			}
			catch (Exception ex)
			{
				// A bad format string or an argument mismatch is logged as this message instead of
				// throwing to the caller.
				text = "There was an error logging your message: " + ex.Message;
			};
			
            _logBuilder.AppendLine (text);
			Console.WriteLine(text);
		}
	}
}
