using System;
using System.IO;
using DnTradosStudio;

namespace PExceptionLogger
{
	/// <summary>
	/// Appends errors to the add-in's log file in the add-in's data folder.
	/// </summary>
	public class AddinLogger
	{
		public const string FileName = "DnTradosStudio.log";

		private static readonly AddinLogger _Instance = new AddinLogger();

		public static AddinLogger Singleton()
		{
			return _Instance;
		}

		public void LogMessage(string context, Exception ex)
		{
			string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}: {3}{4}", DateTime.Now, context, ex.GetType().Name, ex.Message, Environment.NewLine);
			// Locking the one instance keeps lines written from concurrent threads from
			// interleaving in the file.
			lock(this)
			{
				// With an empty data path, the log lands in the current directory.
				File.AppendAllText(Path.Combine(AddInComponent.AddinDataPath, FileName), line);
			}
		}
	}
}
