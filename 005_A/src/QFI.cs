using System;

using MonoMac.AppKit;
using MonoMac.Foundation;

namespace A {
	/// <summary>
	/// Passes interface callbacks on to the controller. Some members check for a null controller
	/// and others do not, so those without the check throw if no controller was given.
	/// </summary>
	public class QFI : EIK  {
		LHI controller;
		AIJ statusProvider;

		public QFI (LHI controller) : base () {
			this.controller = controller;		
		}

		public override void I (bool enabled) {
			if (controller != null) {
				controller.SB (enabled);
			}
		}

		public override void Z () {
			// No null check here; a QFI built with a null controller throws.
			controller.FC ();
		}

		public override void AB () {
			controller.AC (null, EventArgs.Empty);
		}

		public override void BB () {
			TFI appDelegate = PKI.I (NSApplication.SharedApplication.Delegate);
			appDelegate.Z ("ClearCopyBtn");
		}

		public override void CB () {
			TFI appDelegate = PKI.I (NSApplication.SharedApplication.Delegate);
			// The flag is set before the controller is told, so the controller can read it while
			// handling the event.
			appDelegate.IsCopyBtnClicked = true;
			controller.ZB (this, EventArgs.Empty);
		}
		
		public override void DB () {
			controller.WB (this, EventArgs.Empty);
		}

		public override void EB (KIK item, bool state) {
			if (controller != null) {
				controller.PB (item, state);
			}
		}

		/// <summary>
		/// JIK.I maps to VFI.I and any other side maps to VFI.Z.
		/// </summary>
		public override void FB (JIK side) {
			if (side == JIK.I) {
				controller.PB (VFI.I);
			}
			else {
				controller.PB (VFI.Z);
			}
		}

		public override void GB (JIK side) {
			// The test is written the other way round from FB, but the mapping is the same: JIK.Z
			// gives VFI.Z and any other side gives VFI.I.
			if (side == JIK.Z) {
				controller.QB (VFI.Z);
			}
			else {
				controller.QB (VFI.I);
			}
		}

		public override RIK HB (JIK side) {
			return controller.PB (side);
		}

		public override void IB () {
			TFI appDelegate = PKI.I (NSApplication.SharedApplication.Delegate);
			appDelegate.BB ();
		}

		public override void JB () {
			TFI appDelegate = PKI.I (NSApplication.SharedApplication.Delegate);
			appDelegate.VB ();
		}

		public override void KB (VIK mode, WIK option) {
			// With a mode, the option is applied before the mode is set; VIK_None falls back to
			// the same call as LB.
			if (mode != VIK.VIK_None) {
				controller.pj (option);
				controller.PB (mode);
			}
			else {
				controller.YB ();
			}
		}

		public override void LB () {
			controller.YB ();
		}

		public override void MB (WIK option) {
			controller.QB (option);
		}

		public override NSArray NB () {
			return controller.pg ();
		}

		public override void OB (NSDictionary info, JIK side) {
			controller.PB (info, side);
		}

		public override void PB (NSDictionary info) {
			controller.PB (info);
		}

		public override void QB (NSString text) {
			controller.QB (text);
		}

		public override void RB (NSDictionary info) {
			controller.VB (info);
		}

		public override void SB (NSArray items) {
			controller.PB (items);
		}

		public override void TB (int value) {
			controller.PB (this, EventArgs.Empty, value);
		}

		public override void UB () {
			controller.XB (this, EventArgs.Empty);
		}

		public override void VB () {
			controller.YB (this, EventArgs.Empty);
		}

		public AIJ YC {
			set {
				statusProvider = value;
			}
		}
		
		/// <summary>
		/// Returns 1 or 0 so the value can cross to the base as an int; it is 0 while no provider
		/// is set.
		/// </summary>
		public override int WB () {
			if (statusProvider != null) {
				return statusProvider.AB () ? 1 : 0;
			}
			
			return 0;
		}

		public override int XB () {	
			return controller.ph ();
		}

		public override void YB (NSString text) {
			if (controller != null) {
				controller.PB (text);
			}
		}

		public override void ZB () {	
			controller.XB ();
		}

		public override void AC (string first, string second, string third) {	
			controller.PB (first, second, third);
		}

		public override void CC () {
			controller.VB ();
		}
		
		public override void EC () {
			controller.WB ();
		}

		public override void FC () {
			controller.EC ();
		}
		
		public override void GC (NSString first, NSString second) {
			if (controller != null) {
				controller.SB (first, second);
			}
		}
		
		public override void HC () {
			if (controller != null) {
				controller.TB ();
			}
		}

		public override void IC (NSDictionary info) {
			if (controller != null) {
				controller.QB (info);
			}
		}
		
		public override void JC (NSDictionary info) {
			if (controller != null) {
				controller.RB (info);
			}
		}
		
		public override void LC (NSDictionary info) {
			if (controller != null) {
				controller.TB (info);
			}
		}

		public override void MC (NSDictionary info) {
			if (controller != null) {
				controller.SB (info);
			}
		}

		public override void NC (NSDictionary info) {
			if (controller != null) {
				controller.UB (info);
			}
		}

		public override NSArray OC () {
			if (controller != null) {
				return controller.pc ();
			}
			
			return null;
		}

		public override bool PC () {
			if (controller != null) {
				return controller.pd ();
			}
			
			return false;
		}

		public override void QC () {
			if (controller != null) {
				controller.UB ();
			}
		}

		public override NSString RC () {
			if (controller != null) {
				return controller.pe ();
			}
			
			return null;
		}

		public override NSArray SC () {
			if (controller != null) {
				return controller.pi ();
			}
			
			return null;
		}

		public override NSString TC () {
			string languageName = GJI.I ();			
			if (!string.IsNullOrEmpty (languageName)) {
				return new NSString (languageName);
			}
			
			return null;
		}

		public override int UC () {
			string count = SJI.I.Z.AB;			
			if (!string.IsNullOrEmpty (count)) {
				// int.Parse throws on text that is not a number; only null or empty falls back to
				// 5.
				return int.Parse (count);
			}			

			return 5;
		}

		public override void VC () {
			SJI.I.Z.I = OKI.I;
		}
	}
}
