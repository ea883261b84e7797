using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.AppKit;

namespace Product.Registration {
	[MonoMac.Foundation.Register("RegisterCtlDelegate", false)]
	[MonoMac.Foundation.Model]
	public partial class RegisterCtlDelegate : global::MonoMac.Foundation.NSObject {
		private static IntPtr selInitHandle = Selector.GetHandle ("init");

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[global::MonoMac.Foundation.Export ("init")]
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

		[global::MonoMac.Foundation.Export ("isRegistered")]
		public virtual bool IsRegistered ()
		{
			throw new global::MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method ();
		}

		[global::MonoMac.Foundation.Export ("regEmail")]
		public virtual string RegEmail ()
		{
			throw new global::MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method ();
		}

		[global::MonoMac.Foundation.Export ("regSN")]
		public virtual string RegSN ()
		{
			throw new global::MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method ();
		}

		[global::MonoMac.Foundation.Export ("remainCount")]
		public virtual int RemainCount ()
		{
			throw new global::MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method ();
		}

		[global::MonoMac.Foundation.Export ("remainDays")]
		public virtual int RemainDays ()
		{
			throw new global::MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method ();
		}

		[global::MonoMac.Foundation.Export ("registerEmail:sn:")]
		public virtual bool Sn (string email, string sn)
		{
			throw new global::MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method ();
		}
	}
}
