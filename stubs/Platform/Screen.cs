// Stand-in for the macOS main thread, its event loop and the screen. The main loop runs posted
// work and the lines a user types; the screen prints one plain line per change on standard output,
// and each typed line is a command that does one thing a person does in the native windows.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Standin
{
	/// <summary>The main thread's queues: posted actions first, then the lines a user typed.</summary>
	public static class MainLoop
	{
		static readonly BlockingCollection<Action> actions = new BlockingCollection<Action> ();
		static readonly BlockingCollection<string> lines = new BlockingCollection<string> ();
		static Thread mainThread;
		static volatile bool stopping;
		// Set after posted work runs, so that a typed line that waits is taken next, as a window's
		// clicks are read between its events.
		static bool lineTurn;

		public static bool IsMainThread => Thread.CurrentThread == mainThread;

		/// <summary>Runs the loop on the calling thread, which becomes the main thread, until Stop.</summary>
		public static void Run ()
		{
			lock (actions)
				mainThread = Thread.CurrentThread;
			stopping = false;
			while (!stopping) {
				if (!TakeOne (Timeout.Infinite, out var action, out var line))
					continue;
				if (action != null)
					Safe (action);
				else
					Safe (() => Screen.Dispatch (line));
			}
		}

		static bool TakeOne (int timeout, out Action action, out string line)
		{
			action = null;
			line = null;
			if (lineTurn && lines.TryTake (out line)) {
				lineTurn = false;
				return true;
			}
			if (lineTurn = actions.TryTake (out action))
				return true;
			var until = timeout < 0 ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds (timeout);
			while (!stopping) {
				if (lineTurn = actions.TryTake (out action, 10))
					return true;
				if (lines.TryTake (out line))
					return true;
				if (DateTime.UtcNow >= until)
					return false;
			}
			return false;
		}

		/// <summary>Makes the calling thread the main thread before its loop runs, so that work posted meanwhile waits for it.</summary>
		public static void Claim ()
		{
			lock (actions)
				mainThread = Thread.CurrentThread;
		}

		public static void Stop ()
		{
			stopping = true;
		}

		static void EnsureRunning ()
		{
			lock (actions) {
				if (mainThread != null && mainThread.IsAlive)
					return;
				mainThread = new Thread (Run) { IsBackground = true, Name = "main" };
				mainThread.Start ();
			}
		}

		public static void Post (Action action)
		{
			EnsureRunning ();
			actions.Add (action);
		}

		/// <summary>Runs an action on the main thread and waits for it.</summary>
		public static void Invoke (Action action)
		{
			EnsureRunning ();
			if (IsMainThread) {
				action ();
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim ()) {
				actions.Add (() => {
					try { action (); } catch (Exception e) { error = e; } finally { done.Set (); }
				});
				done.Wait ();
			}
			if (error != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (error).Throw ();
		}

		/// <summary>Queues a typed line, as if the user had typed it.</summary>
		public static void Type (string line)
		{
			EnsureRunning ();
			lines.Add (line);
		}

		/// <summary>
		/// A nested loop (a modal window, an alert, a wait): runs posted work until done() is true. With
		/// onLine, typed lines go to it until it returns true; without, typed lines wait their turn.
		/// </summary>
		public static void RunNested (Func<string, bool> onLine, Func<bool> done)
		{
			while (!(done?.Invoke () ?? false) && !stopping) {
				if (onLine == null) {
					if (actions.TryTake (out var a, 10))
						Safe (a);
					continue;
				}
				if (!TakeOne (50, out var action, out var line))
					continue;
				if (action != null)
					Safe (action);
				else if (Screen.IsGlobal (line))
					Safe (() => Screen.Dispatch (line));
				else if (onLine (line))
					return;
			}
		}

		/// <summary>Waits for the next typed line, running posted work meanwhile.</summary>
		public static string ReadLine ()
		{
			string answer = null;
			bool got = false;
			RunNested (t => { answer = t; got = true; return true; }, () => got);
			return answer;
		}

		static void Safe (Action a)
		{
			try {
				a ();
			} catch (Exception e) {
				Console.Error.WriteLine ("error: " + e);
			}
		}
	}

	/// <summary>The console screen: printed lines and typed commands.</summary>
	public static class Screen
	{
		static readonly object sync = new object ();
		static readonly Dictionary<string, KeyValuePair<string, Action<string>>> commands = new Dictionary<string, KeyValuePair<string, Action<string>>> ();
		static readonly List<string> printed = new List<string> ();
		static Thread reader;
		static Action endOfInput;

		static Screen ()
		{
			Command ("help", "list the commands", _ => {
				foreach (var c in commands.OrderBy (c => c.Key))
					Print ("  " + c.Key + (c.Value.Key.Length > 0 ? " - " + c.Value.Key : ""));
			});
			Command ("wait", "<text>: wait (up to 60 s) until a printed line holds the text", text => {
				if (!WaitFor (text, TimeSpan.FromSeconds (60)))
					Print ("wait: no line with '" + text + "' after 60 s");
			});
			Command ("sleep", "<seconds>: let the program run for a while", s => {
				var until = DateTime.UtcNow.AddSeconds (double.TryParse (s, out var n) ? n : 1);
				MainLoop.RunNested (null, () => DateTime.UtcNow >= until);
			});
		}

		/// <summary>Every line printed so far.</summary>
		public static IList<string> Printed {
			get { lock (sync) return printed.ToList (); }
		}

		public static void Print (string line)
		{
			lock (sync) {
				printed.Add (line);
				Console.Out.WriteLine (line);
				Console.Out.Flush ();
			}
		}

		/// <summary>Registers a typed command; the handler gets the rest of the line.</summary>
		public static void Command (string name, string help, Action<string> handler)
		{
			lock (sync)
				commands [name] = new KeyValuePair<string, Action<string>> (help ?? "", handler);
		}

		internal static bool IsGlobal (string line)
		{
			if (line == null)
				return true;
			var name = Split (line).Key;
			return name == "wait" || name == "sleep" || name == "help";
		}

		static KeyValuePair<string, string> Split (string line)
		{
			line = (line ?? "").Trim ();
			int sp = line.IndexOf (' ');
			return sp < 0 ? new KeyValuePair<string, string> (line, "") : new KeyValuePair<string, string> (line.Substring (0, sp), line.Substring (sp + 1).Trim ());
		}

		internal static void Dispatch (string line)
		{
			if (line == null) {
				endOfInput?.Invoke ();
				return;
			}
			var parts = Split (line);
			if (parts.Key.Length == 0 || parts.Key.StartsWith ("#"))
				return;
			KeyValuePair<string, Action<string>> cmd;
			lock (sync) {
				if (!commands.TryGetValue (parts.Key, out cmd)) {
					Print ("unknown command '" + parts.Key + "' (type help)");
					return;
				}
			}
			cmd.Value (parts.Value);
		}

		/// <summary>Runs the main loop until a line holding the text is printed (or was, since the last wait).</summary>
		public static bool WaitFor (string text, TimeSpan timeout)
		{
			int from;
			lock (sync)
				from = waitMark;
			var until = DateTime.UtcNow + timeout;
			bool Found ()
			{
				lock (sync) {
					for (int i = from; i < printed.Count; i++) {
						if (printed [i].Contains (text)) {
							waitMark = i + 1;
							return true;
						}
					}
				}
				return false;
			}
			if (MainLoop.IsMainThread)
				MainLoop.RunNested (null, () => Found () || DateTime.UtcNow >= until);
			else
				while (!Found () && DateTime.UtcNow < until)
					Thread.Sleep (20);
			return Found ();
		}

		static int waitMark;

		/// <summary>Reads standard input on a background thread; each line goes to the main loop. After the last line, onEnd runs.</summary>
		public static void StartInput (Action onEnd)
		{
			if (reader != null)
				return;
			reader = new Thread (() => {
				string line;
				while ((line = Console.In.ReadLine ()) != null)
					MainLoop.Type (line);
				endOfInput = onEnd;
				MainLoop.Type (null);
			}) { IsBackground = true, Name = "input" };
			reader.Start ();
		}
	}
}
