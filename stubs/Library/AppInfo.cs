// Stand-in for the helper library's application facts (ZJK), text lookup (BJN) and log (VPK): the
// log goes to the program's Trace listeners; there are no translation tables, so a lookup gives
// the text it is handed.
using System;
using System.Diagnostics;
using System.Reflection;

namespace A
{
	public static class ZJK
	{
		static Assembly Program => Assembly.GetEntryAssembly () ?? typeof (ZJK).Assembly;

		/// <summary>The path of the running program.</summary>
		public static string I => Program.Location;

		/// <summary>The operating system it runs on.</summary>
		public static string BB => Environment.OSVersion.ToString ();

		/// <summary>The program's version.</summary>
		public static string CB => Program.GetName ().Version.ToString (3);
	}

	public static class BJN
	{
		/// <summary>The translated text of key; with no translations the fallback text is given.</summary>
		public static string I (string key, string fallback) => fallback;
	}

	public enum UPK
	{
		Debug = 1,
		Info = 2,
		Warning = 4,
		Error = 8,
		Critical = 16,
	}

	public static class VPK
	{
		public static void I (string message, UPK level) => Trace.WriteLine (message, level.ToString ());

		public static void Z (string message, Exception error) => Trace.WriteLine (message + ": " + error, UPK.Error.ToString ());
	}
}
