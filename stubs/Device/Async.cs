// Stand-in for the device library's asynchronous operations: each runs on a worker thread,
// reports progress and steps, and raises its completion handler when done (phones are folders).
using System;
using System.ComponentModel;
using System.Threading;
using A;

namespace WMM.Device
{
	public delegate void SyncCompletedHandler (object sender, SyncCompletedEventArgs e);

	public delegate void SyncItemCompletedHandler (object sender, SyncItemCompletedEventArgs e);

	public delegate void IAsyncTaskStepEventHandler (object sender, MHK e);

	public interface IAsyncTaskEvents
	{
		event IAsyncTaskStepEventHandler StepChanged;
	}

	public class SyncCompletedEventArgs : EventArgs
	{
		public IHK Result { get; internal set; }
		public int ErrorCode { get; internal set; }
		public Exception Error { get; internal set; }
		public object UserState { get; internal set; }
		public object SyncResult { get; internal set; }
	}

	public class BaseAsyncTaskCompletedEventArgs : SyncCompletedEventArgs
	{
	}

	public class SyncItemCompletedEventArgs : BaseAsyncTaskCompletedEventArgs
	{
		public object Item { get; internal set; }
	}
}

namespace A
{
	using WMM.Device;

	/// <summary>Result of an operation; the other names are the ones the program uses for the same values.</summary>
	public enum IHK
	{
		I = 0, Z = 1, AB = 2, BB = 3,
		OK = I, Success = I, Synchronized = I, Failed = Z, Crashed = BB,
	}

	/// <summary>Status of a step.</summary>
	public enum FGK { Started, Waiting, Finished }

	/// <summary>A step of an operation; a handler may answer it (UserValue) or cancel it.</summary>
	public class MHK : EventArgs
	{
		public string Name { get; internal set; }
		public FGK Status { get; internal set; }
		public bool Handled { get; set; }
		public bool Cancel { get; set; }
		public string UserValue { get; set; }
	}

	/// <summary>An asynchronous operation. BE waits for it and tells whether it succeeded; AB cancels it.</summary>
	public class AGK : IAsyncTaskEvents
	{
		readonly ManualResetEventSlim done = new ManualResetEventSlim ();
		volatile bool canceled;

		public event ProgressChangedEventHandler EE;
		public event IAsyncTaskStepEventHandler StepChanged;

		internal IHK Result { get; private set; }
		internal bool Canceled => canceled;

		protected AGK ()
		{
		}

		/// <summary>Runs work on a worker thread; the completion handler (and the item handler, when given) get the result.</summary>
		internal void Start (object sender, Func<AGK, IHK> work, SyncCompletedHandler completed, object state, SyncItemCompletedHandler itemCompleted = null, object item = null)
		{
			var t = new Thread (() => {
				var args = new SyncItemCompletedEventArgs { UserState = state, Item = item };
				try {
					args.Result = canceled ? IHK.AB : work (this);
				} catch (Exception e) {
					args.Result = IHK.Z;
					args.Error = e;
					args.ErrorCode = -1;
					Console.Error.WriteLine ("device: " + e.Message);
				}
				Result = args.Result;
				try {
					itemCompleted?.Invoke (sender, args);
					completed?.Invoke (sender, args);
				} finally {
					done.Set ();
				}
			}) { IsBackground = true, Name = "device" };
			t.Start ();
		}

		public bool BE ()
		{
			if (Standin.MainLoop.IsMainThread)
				Standin.MainLoop.RunNested (null, () => done.IsSet);
			else
				done.Wait ();
			return Result == IHK.I;
		}

		public void AB ()
		{
			canceled = true;
		}

		internal void Progress (int percent, object state = null)
		{
			EE?.Invoke (this, new ProgressChangedEventArgs (percent, state));
		}

		internal MHK Step (string name, FGK status, bool needsAnswer = false)
		{
			// A step that needs an answer waits (up to 2 s) for the caller to listen to the operation.
			for (int i = 0; needsAnswer && StepChanged == null && i < 100; i++)
				Thread.Sleep (20);
			var e = new MHK { Name = name, Status = status };
			StepChanged?.Invoke (this, e);
			return e;
		}
	}

	/// <summary>The operation object every call hands out.</summary>
	public class BGK : AGK
	{
		internal static BGK Run (object sender, Func<AGK, IHK> work, SyncCompletedHandler completed, object state, SyncItemCompletedHandler itemCompleted = null, object item = null)
		{
			var op = new BGK ();
			op.Start (sender, work, completed, state, itemCompleted, item);
			return op;
		}

		internal static BGK Done (object sender, SyncCompletedHandler completed, object state)
		{
			return Run (sender, _ => IHK.I, completed, state);
		}
	}

	/// <summary>A batch of queued writes (TE opens it, XE is its size, VE commits, UE drops it).</summary>
	public interface FHK
	{
		int XE { get; }
		bool TE ();
		void UE ();
		AGK VE (int steps, SyncCompletedHandler completed, object state);
	}

	public static class AQK
	{
		public static AGK I (FHK batch, SyncCompletedHandler completed, object state)
		{
			return batch.VE (batch.XE, completed, state);
		}
	}
}
