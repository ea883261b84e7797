using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using Registration_new_x64;

namespace Product.Registration
{
	[Register("RegisterCtl", true)]
	public class RegisterCtl : NSObject
	{
		private const string selClickBuyURL_ = "clickBuyURL:";
		private const string selClickCustomerServiceURL_ = "clickCustomerServiceURL:";
		private const string selClickHelpOnlineURL_ = "clickHelpOnlineURL:";
		private const string selClickHomePageURL_ = "clickHomePageURL:";
		private const string selClickProductPageURL_ = "clickProductPageURL:";
		private const string selClickSupportURL_ = "clickSupportURL:";
		private const string selClickSurveyURL_ = "clickSurveyURL:";
		private const string selDelegate = "delegate";
		private const string selFirstWindow = "firstWindow";
		private const string selHelpOnlineURL = "helpOnlineURL";
		private const string selIsForLaunch = "isForLaunch";
		private const string selIsRegisting = "isRegisting";
		private const string selIsTrialClicked = "isTrialClicked";
		private const string selJumpCBS = "jumpCBS";
		private const string selLaunchWnd = "launchWnd";
		private const string selOpenCustom1URL_ = "openCustom1URL:";
		private const string selOpenCustom2URL_ = "openCustom2URL:";
		private const string selOpenCustom3URL_ = "openCustom3URL:";
		private const string selOpenCustom4URL_ = "openCustom4URL:";
		private const string selOpenCustom5URL_ = "openCustom5URL:";
		private const string selRegWnd = "regWnd";
		private const string selRunModalWindow = "runModalWindow";
		private const string selSetDelegate_ = "setDelegate:";
		private const string selSetDesplayLetfTimes_ = "setDesplayLetfTimes:";
		private const string selSetDesplayleftDays_ = "setDesplayleftDays:";
		private const string selSetFirstWindow_ = "setFirstWindow:";
		private const string selSetIsForLaunch_ = "setIsForLaunch:";
		private const string selShowAbout_ = "showAbout:";
		private const string selShowRegister_ = "showRegister:";
		private const string selShowRegisterSheet_ = "showRegisterSheet:";
		private const string selSupportURL = "supportURL";
		private const string selUpdateState = "updateState";

		static readonly IntPtr selClickBuyURL_Handle = Selector.GetHandle ("clickBuyURL:");
		static readonly IntPtr selClickCustomerServiceURL_Handle = Selector.GetHandle ("clickCustomerServiceURL:");
		static readonly IntPtr selClickHelpOnlineURL_Handle = Selector.GetHandle ("clickHelpOnlineURL:");
		static readonly IntPtr selClickHomePageURL_Handle = Selector.GetHandle ("clickHomePageURL:");
		static readonly IntPtr selClickProductPageURL_Handle = Selector.GetHandle ("clickProductPageURL:");
		static readonly IntPtr selClickSupportURL_Handle = Selector.GetHandle ("clickSupportURL:");
		static readonly IntPtr selClickSurveyURL_Handle = Selector.GetHandle ("clickSurveyURL:");
		static readonly IntPtr selDelegateHandle = Selector.GetHandle ("delegate");
		static readonly IntPtr selFirstWindowHandle = Selector.GetHandle ("firstWindow");
		static readonly IntPtr selHelpOnlineURLHandle = Selector.GetHandle ("helpOnlineURL");
		static readonly IntPtr selIsForLaunchHandle = Selector.GetHandle ("isForLaunch");
		static readonly IntPtr selIsRegistingHandle = Selector.GetHandle ("isRegisting");
		static readonly IntPtr selIsTrialClickedHandle = Selector.GetHandle ("isTrialClicked");
		static readonly IntPtr selJumpCBSHandle = Selector.GetHandle ("jumpCBS");
		static readonly IntPtr selLaunchWndHandle = Selector.GetHandle ("launchWnd");
		static readonly IntPtr selOpenCustom1URL_Handle = Selector.GetHandle ("openCustom1URL:");
		static readonly IntPtr selOpenCustom2URL_Handle = Selector.GetHandle ("openCustom2URL:");
		static readonly IntPtr selOpenCustom3URL_Handle = Selector.GetHandle ("openCustom3URL:");
		static readonly IntPtr selOpenCustom4URL_Handle = Selector.GetHandle ("openCustom4URL:");
		static readonly IntPtr selOpenCustom5URL_Handle = Selector.GetHandle ("openCustom5URL:");
		static readonly IntPtr selRegWndHandle = Selector.GetHandle ("regWnd");
		static readonly IntPtr selRunModalWindowHandle = Selector.GetHandle ("runModalWindow");
		static readonly IntPtr selSetDelegate_Handle = Selector.GetHandle ("setDelegate:");
		static readonly IntPtr selSetDesplayLetfTimes_Handle = Selector.GetHandle ("setDesplayLetfTimes:");
		static readonly IntPtr selSetDesplayleftDays_Handle = Selector.GetHandle ("setDesplayleftDays:");
		static readonly IntPtr selSetFirstWindow_Handle = Selector.GetHandle ("setFirstWindow:");
		static readonly IntPtr selSetIsForLaunch_Handle = Selector.GetHandle ("setIsForLaunch:");
		static readonly IntPtr selShowAbout_Handle = Selector.GetHandle ("showAbout:");
		static readonly IntPtr selShowRegister_Handle = Selector.GetHandle ("showRegister:");
		static readonly IntPtr selShowRegisterSheet_Handle = Selector.GetHandle ("showRegisterSheet:");
		static readonly IntPtr selSupportURLHandle = Selector.GetHandle ("supportURL");
		static readonly IntPtr selUpdateStateHandle = Selector.GetHandle ("updateState");

		static readonly IntPtr class_ptr = Class.GetHandle ("RegisterCtl");

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public RegisterCtl () : base (NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected RegisterCtl (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected internal RegisterCtl (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		public override IntPtr ClassHandle { get { return class_ptr; } }

		[Export("clickBuyURL:")]
		public virtual void ClickBuyURL (NSObject sender) {
			if (sender == null)
				throw new ArgumentNullException ("sender");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selClickBuyURL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selClickBuyURL_Handle, sender.Handle);
			}

		}

		[Export("clickCustomerServiceURL:")]
		public virtual void ClickCustomerServiceURL (NSObject sender) {
			if (sender == null)
				throw new ArgumentNullException ("sender");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selClickCustomerServiceURL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selClickCustomerServiceURL_Handle, sender.Handle);
			}

		}

		[Export("clickHelpOnlineURL:")]
		public virtual void ClickHelpOnlineURL (NSObject sender) {
			if (sender == null)
				throw new ArgumentNullException ("sender");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selClickHelpOnlineURL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selClickHelpOnlineURL_Handle, sender.Handle);
			}

		}

		[Export("clickHomePageURL:")]
		public virtual void ClickHomePageURL (NSObject sender) {
			if (sender == null)
				throw new ArgumentNullException ("sender");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selClickHomePageURL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selClickHomePageURL_Handle, sender.Handle);
			}

		}

		[Export("clickProductPageURL:")]
		public virtual void ClickProductPageURL (NSObject sender) {
			if (sender == null)
				throw new ArgumentNullException ("sender");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selClickProductPageURL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selClickProductPageURL_Handle, sender.Handle);
			}

		}

		[Export("clickSupportURL:")]
		public virtual void ClickSupportURL (NSObject sender) {
			if (sender == null)
				throw new ArgumentNullException ("sender");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selClickSupportURL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selClickSupportURL_Handle, sender.Handle);
			}

		}

		[Export("clickSurveyURL:")]
		public virtual void ClickSurveyURL (NSObject sender) {
			if (sender == null)
				throw new ArgumentNullException ("sender");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selClickSurveyURL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selClickSurveyURL_Handle, sender.Handle);
			}

		}

		[Export("jumpCBS")]
		public virtual void JumpCBS () {
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend (this.Handle, selJumpCBSHandle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selJumpCBSHandle);
			}

		}

		[Export("openCustom1URL:")]
		public virtual void OpenCustom1URL (NSObject sender) {
			if (sender == null)
				throw new ArgumentNullException ("sender");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selOpenCustom1URL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selOpenCustom1URL_Handle, sender.Handle);
			}

		}

		[Export("openCustom2URL:")]
		public virtual void OpenCustom2URL (NSObject sender) {
			if (sender == null)
				throw new ArgumentNullException ("sender");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selOpenCustom2URL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selOpenCustom2URL_Handle, sender.Handle);
			}

		}

		[Export("openCustom3URL:")]
		public virtual void OpenCustom3URL (NSObject sender) {
			if (sender == null)
				throw new ArgumentNullException ("sender");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selOpenCustom3URL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selOpenCustom3URL_Handle, sender.Handle);
			}

		}

		[Export("openCustom4URL:")]
		public virtual void OpenCustom4URL (NSObject sender) {
			if (sender == null)
				throw new ArgumentNullException ("sender");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selOpenCustom4URL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selOpenCustom4URL_Handle, sender.Handle);
			}

		}

		[Export("openCustom5URL:")]
		public virtual void OpenCustom5URL (NSObject sender) {
			if (sender == null)
				throw new ArgumentNullException ("sender");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selOpenCustom5URL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selOpenCustom5URL_Handle, sender.Handle);
			}

		}

		[Export("runModalWindow")]
		public virtual void RunModalWindow () {
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend (this.Handle, selRunModalWindowHandle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selRunModalWindowHandle);
			}

		}

		[Export("showAbout:")]
		public virtual void ShowAbout (NSObject sender) {
			if (sender == null)
				throw new ArgumentNullException ("sender");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selShowAbout_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selShowAbout_Handle, sender.Handle);
			}

		}

		[Export("showRegister:")]
		public virtual void ShowRegister (NSObject sender) {
			if (sender == null)
				throw new ArgumentNullException ("sender");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selShowRegister_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selShowRegister_Handle, sender.Handle);
			}

		}

		[Export("showRegisterSheet:")]
		public virtual void ShowRegisterSheet (NSObject sender) {
			if (sender == null)
				throw new ArgumentNullException ("sender");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selShowRegisterSheet_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selShowRegisterSheet_Handle, sender.Handle);
			}

		}

		[Export("updateState")]
		public virtual void UpdateState () {
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend (this.Handle, selUpdateStateHandle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selUpdateStateHandle);
			}

		}

		public virtual NSObject Delegate {
			[Export("delegate")]
			get {
				NSObject ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject (Messaging.IntPtr_objc_msgSend (this.Handle, selDelegateHandle));
				} else {
					ret = Runtime.GetNSObject (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selDelegateHandle));
				}
				return ret;
			}
			[Export("setDelegate:")]
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetDelegate_Handle, value.Handle);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetDelegate_Handle, value.Handle);
				}

			}
		}

		public virtual bool DesplayLetfTimes {
			[Export("setDesplayLetfTimes:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetDesplayLetfTimes_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetDesplayLetfTimes_Handle, value);
				}

			}
		}

		public virtual bool DesplayleftDays {
			[Export("setDesplayleftDays:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetDesplayleftDays_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetDesplayleftDays_Handle, value);
				}

			}
		}

		public virtual NSWindow FirstWindow {
			[Export("firstWindow")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selFirstWindowHandle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selFirstWindowHandle));
				}
				return ret;
			}
			[Export("setFirstWindow:")]
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetFirstWindow_Handle, value.Handle);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetFirstWindow_Handle, value.Handle);
				}

			}
		}

		public virtual string HelpOnlineURL {
			[Export("helpOnlineURL")]
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selHelpOnlineURLHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selHelpOnlineURLHandle));
				}
			}
		}

		public virtual bool IsForlaunch {
			[Export("isForLaunch")]
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selIsForLaunchHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsForLaunchHandle);
				}
			}
			[Export("setIsForLaunch:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetIsForLaunch_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetIsForLaunch_Handle, value);
				}
			}
		}

		public virtual bool IsRegisting {
			[Export("isRegisting")]
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selIsRegistingHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsRegistingHandle);
				}
			}
		}

		public virtual NSWindow LaunchWnd {
			[Export("launchWnd")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selLaunchWndHandle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selLaunchWndHandle));
				}
				return ret;
			}
		}

		public virtual NSWindow RegWnd {
			[Export("regWnd")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selRegWndHandle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selRegWndHandle));
				}
				return ret;
			}
		}

		public virtual string SupportURL {
			[Export("supportURL")]
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selSupportURLHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selSupportURLHandle));
				}
			}
		}

		public virtual bool isTrialClicked {
			[Export("isTrialClicked")]
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selIsTrialClickedHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsTrialClickedHandle);
				}
			}
		}
	}
}
