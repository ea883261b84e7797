// Stand-in for the statistics service that the data collector sends to: each record is a line in a
// local log, $HOME/.config/phone-transfer/statistics.log or the file named by STANDIN_STATISTICS.
using System;
using System.IO;

namespace A
{
	public static class StatisticsLog
	{
		static readonly object sync = new object ();

		public static string FilePath {
			get {
				var p = Environment.GetEnvironmentVariable ("STANDIN_STATISTICS");
				if (!string.IsNullOrEmpty (p))
					return p;
				return Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), ".config", "phone-transfer", "statistics.log");
			}
		}

		public static void Write (string kind, string category, string value)
		{
			lock (sync) {
				try {
					Directory.CreateDirectory (Path.GetDirectoryName (FilePath));
					File.AppendAllText (FilePath, string.Format ("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}\t{3}\n", DateTime.Now, kind, category, value));
				} catch (IOException e) {
					Console.Error.WriteLine ("statistics: " + e.Message);
				}
			}
		}
	}
}
