/*
 * Lazily created singleton that shows windows against DocWindow. I(NSObject) starts a sheet
 * without waiting, and qk runs a window modally. Z attaches a sheet and then runs a modal loop on
 * DocWindow. The sheetDidEnd callback stores the return code in sheetResult, hides the sheet and
 * stops that loop with the same code, so Z returns it.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace A
{
	public class IJI : NSObject
	{
		private IJI ()
		{
		}

        private static volatile IJI _Instance = null;
        private static readonly object lockObj = new Object();

        /// <summary>
        /// Double-checked locking on a volatile field, so concurrent first calls create one
        /// instance.
        /// </summary>
        public static IJI I()
        {
            if (_Instance == null)
            {
                lock (lockObj)
                {
                    if (_Instance == null)
                        _Instance = new IJI();
                }
            }
            return _Instance;
        }

		public NSWindow DocWindow
        {
			get;
			set;
		}

		/// <summary>
		/// Runs Z on the main thread, but only when there is no modal window or the modal window
		/// has no attached sheet. res is read after InvokeOnMainThread returns, and a skipped call
		/// gives 0.
		/// </summary>
		public int I(NSWindow window)
        {
            int res = 0;
            lock (this)
            {
                InvokeOnMainThread (delegate() {
				    NSWindow modalwindow = NSApplication.SharedApplication.ModalWindow;
                    if (null == modalwindow || null == modalwindow.AttachedSheet)
                        res = this.Z(window);
			    });
            }
            return res;
		}

		/// <summary>
		/// Does nothing when DocWindow is null. Otherwise the window from NMI.I is begun as a sheet
		/// on DocWindow, and the call returns right away.
		/// </summary>
		[Export ("ShowWindowSelector:")]
		public void I(NSObject sender)
        {
			if (DocWindow == null)
				return;

			NSWindow window = NMI.I(sender);

			NSApplication.SharedApplication.BeginSheet (window, DocWindow);
		}
		
		public int qk (NSObject sender)
		{
			NSWindow window = NMI.I(sender);

			return NSApplication.SharedApplication.RunModalForWindow (window);
		}

		private int sheetResult;

		/// <summary>
		/// Returns 0 without showing anything when DocWindow is null. Otherwise it blocks in
		/// RunModalForWindow until the callback selector MKI.I(19645) stops the loop, then returns
		/// the stored sheetResult.
		/// </summary>
		[Export ("ShowWindowSheetForrespond:")]
		public int Z(NSObject sender)
        {
			if (DocWindow == null)
				return 0;

			sheetResult = 0;
			NSWindow window = NMI.I(sender);
			NSApplication.SharedApplication.BeginSheet (window, DocWindow, this, new Selector (MKI.I(19645)), IntPtr.Zero);
			
			int modalResult = NSApplication.SharedApplication.RunModalForWindow (DocWindow);
			return sheetResult;
		}

		/// <summary>
		/// Stores the return code before stopping the modal loop, so Z reads this code once
		/// RunModalForWindow returns.
		/// </summary>
		[Export ("sheetDidEnd:returnCode:contextInfo:")]
		public void I(NSWindow sheet, int returnCode, IntPtr contextInfo)
        {
			sheetResult = returnCode;
			sheet.OrderOut (this);

			NSApplication.SharedApplication.StopModalWithCode (returnCode);
		}
	}
}
