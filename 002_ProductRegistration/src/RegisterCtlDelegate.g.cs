using System;
using System.ComponentModel;
using Foundation;
using ObjCRuntime;
using AppKit;
using CoreGraphics;
using CoreMedia;
using CoreAnimation;
using AVFoundation;
using MediaPlayer;

namespace Product.Registration {
	[Foundation.Register("RegisterCtlDelegate", false)]
	[Foundation.Model]
	public partial class RegisterCtlDelegate : global::Foundation.NSObject {
		private static IntPtr selInitHandle = Selector.GetHandle ("init");

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[global::Foundation.Export ("init")]
		public RegisterCtlDelegate () : base (NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType ().Assembly == global::Registration_new_x64.Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (global::Registration_new_x64.Messaging.IntPtr_objc_msgSend (this.Handle, selInitHandle), "init");
			} else {
				InitializeHandle (global::Registration_new_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selInitHandle), "init");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected RegisterCtlDelegate (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == global::Registration_new_x64.Messaging.this_assembly;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected internal RegisterCtlDelegate (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == global::Registration_new_x64.Messaging.this_assembly;
		}

		[global::Foundation.Export ("isRegistered")]
		public virtual bool IsRegistered ()
		{
			throw new global::Foundation.You_Should_Not_Call_base_In_This_Method ();
		}

		[global::Foundation.Export ("regEmail")]
		public virtual string RegEmail ()
		{
			throw new global::Foundation.You_Should_Not_Call_base_In_This_Method ();
		}

		[global::Foundation.Export ("regSN")]
		public virtual string RegSN ()
		{
			throw new global::Foundation.You_Should_Not_Call_base_In_This_Method ();
		}

		[global::Foundation.Export ("remainCount")]
		public virtual int RemainCount ()
		{
			throw new global::Foundation.You_Should_Not_Call_base_In_This_Method ();
		}

		[global::Foundation.Export ("remainDays")]
		public virtual int RemainDays ()
		{
			throw new global::Foundation.You_Should_Not_Call_base_In_This_Method ();
		}

		[global::Foundation.Export ("registerEmail:sn:")]
		public virtual bool Sn (string email, string sn)
		{
			throw new global::Foundation.You_Should_Not_Call_base_In_This_Method ();
		}
	}
}
