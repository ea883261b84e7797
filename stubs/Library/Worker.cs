// Stand-in for the helper library's worker threads: a worker (ITK) runs its body (GUK) on its own
// thread as an operation of the device library (AGK), and a registry (VUK) keeps the running ones.
using System.Collections.Generic;
using WMM.Device;

namespace A
{
	public delegate bool GUK (ITK worker);

	public class ITK : AGK
	{
		readonly GUK body;
		readonly SyncCompletedHandler completed;
		readonly object state;

		ITK (GUK body, SyncCompletedHandler completed, object state)
		{
			this.body = body;
			this.completed = completed;
			this.state = state;
		}

		public static ITK VF (string name, GUK body, SyncCompletedHandler completed, object state) => new ITK (body, completed, state);

		/// <summary>True while the worker may go on (until it is canceled).</summary>
		public bool AE => !Canceled;

		internal bool Finished { get; private set; }

		/// <summary>Starts the body on the worker's thread.</summary>
		public void IB ()
		{
			Start (this, op => {
				try {
					return body (this) ? IHK.I : IHK.Z;
				} finally {
					Finished = true;
				}
			}, completed, state);
		}
	}

	public class VUK
	{
		readonly List<ITK> workers = new List<ITK> ();

		public void I (ITK worker)
		{
			lock (workers) {
				workers.RemoveAll (w => w.Finished);
				workers.Add (worker);
			}
		}
	}
}
