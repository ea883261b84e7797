using System;

using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace A {
	public class SFI : VIE {
		XIE task;
		string location;		
		
		public SFI () : base () {
		}

		public override void I (XIE task, string location) {
			this.task = task;

			if (location != null) {
				// A null location is stored as string.Empty, so the handler and the delegate never
				// receive null.
				this.location = string.Copy (location);
			}
			else {
				this.location = string.Empty;
			}

			this.PerformSelector (new Selector ("_SendCheckResult:"), NSThread.MainThread, new NSNumber (1), false);
		}

		/// <summary>
		/// This exported name must match the selector string used in I, or the queued call finds no
		/// method.
		/// </summary>
		[Export ("_SendCheckResult:")]
		void SendCheckResult (NSNumber value) {
			Console.WriteLine (QKI.I ("Check {0} task in {1}", task, location));

			TFI appDelegate = PKI.I (NSApplication.SharedApplication.Delegate);
			appDelegate.I (task, location);
		}
	}
}
