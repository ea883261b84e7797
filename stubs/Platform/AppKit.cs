// Stand-in for MonoMac.AppKit (macOS does not exist here): the application with its main loop and
// main menu, windows, sheets, alerts and the workspace. Each visible change prints one line on the
// console screen; an alert reads the user's answer from the typed lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using Standin;

namespace MonoMac.AppKit
{
	public class NSResponder : NSObject
	{
		public NSResponder () { }
		protected NSResponder (NSObjectFlag x) : base (x) { }
		protected internal NSResponder (IntPtr handle) : base (handle) { }
	}

	public class NSApplicationDelegate : NSObject
	{
		public virtual void WillFinishLaunching (NSNotification notification) { }
		public virtual void FinishedLaunching (NSObject notification) { }
		public virtual bool ApplicationShouldTerminateAfterLastWindowClosed (NSApplication sender) => false;
	}

	public class NSWindowDelegate : NSObject
	{
	}

	public class NSApplication : NSResponder
	{
		static NSApplication shared;
		readonly Stack<ModalSession> modal = new Stack<ModalSession> ();
		readonly Dictionary<NSWindow, Action<int>> sheetEnds = new Dictionary<NSWindow, Action<int>> ();

		/// <summary>A modal window or alert that runs until it is answered or stopped.</summary>
		internal sealed class ModalSession
		{
			public NSWindow Window;
			public volatile bool Stopped;
			public int Code;
		}

		public static NSApplication SharedApplication => shared ?? (shared = new NSApplication ());

		public NSApplicationDelegate Delegate { get; set; }

		public NSMenu MainMenu { get; set; }

		public NSWindow ModalWindow {
			get { lock (modal) return modal.Count > 0 ? modal.Peek ().Window : null; }
		}

		internal ModalSession BeginModal (NSWindow window)
		{
			var session = new ModalSession { Window = window };
			lock (modal)
				modal.Push (session);
			return session;
		}

		internal void EndModal ()
		{
			lock (modal)
				modal.Pop ();
		}

		public static void Init ()
		{
			var app = SharedApplication;
		}

		/// <summary>
		/// Loads the main menu (Resources/MainMenu.xml: the delegate class to create and the menu
		/// items with their actions), starts the delegate, then runs the main loop on this thread.
		/// The typed line "menu Title" picks a menu item; the end of input quits.
		/// </summary>
		public static void Main (string [] args)
		{
			var app = SharedApplication;
			MainLoop.Claim ();
			app.LoadMainMenu (Path.Combine (NSBundle.MainBundle.ResourcePath, "MainMenu.xml"));
			Screen.Command ("menu", "<item title>: pick a menu item", title => app.PickMenuItem (title));
			Screen.Command ("quit", "quit the program", _ => app.Terminate (app));
			MainLoop.Post (() => {
				var n = new NSNotification ("NSApplicationWillFinishLaunchingNotification", app);
				app.Delegate?.WillFinishLaunching (n);
				app.Delegate?.FinishedLaunching (new NSNotification ("NSApplicationDidFinishLaunchingNotification", app));
				Screen.StartInput (() => app.Terminate (app));
			});
			MainLoop.Run ();
			Console.Out.Flush ();
			Environment.Exit (0);
		}

		/// <summary>Loads a main menu resource and creates its application delegate (what Main does before its loop).</summary>
		public void LoadMainMenu (string file)
		{
			if (!File.Exists (file))
				return;
			var root = XDocument.Load (file).Root;
			var delegateName = (string) root.Attribute ("delegate");
			var type = delegateName == null ? null : Runtime.FindRegisteredClass (delegateName);
			if (type != null)
				Delegate = (NSApplicationDelegate) Activator.CreateInstance (type);
			MainMenu = BuildMenu (root);
		}

		static NSMenu BuildMenu (XElement e)
		{
			var menu = new NSMenu ((string) e.Attribute ("title") ?? "");
			foreach (var child in e.Elements ()) {
				var item = new NSMenuItem ((string) child.Attribute ("title") ?? "");
				var action = (string) child.Attribute ("action");
				if (action != null)
					item.Action = new Selector (action);
				// target="application" or "delegate"; without one the item goes to the first responder.
				var target = (string) child.Attribute ("target");
				if (target == "application")
					item.Target = SharedApplication;
				else if (target == "delegate")
					item.Target = SharedApplication.Delegate;
				if (child.Name.LocalName == "menu")
					item.Submenu = BuildMenu (child);
				menu.AddItem (item);
			}
			return menu;
		}

		/// <summary>Sends a menu item's action to its target, or to the application delegate.</summary>
		public void PickMenuItem (string title)
		{
			var item = MainMenu?.Find (title);
			if (item == null || item.Hidden) {
				Screen.Print ("menu: no item '" + title + "'");
				return;
			}
			if (item.Action == null)
				return;
			var target = item.Target ?? Delegate;
			if (target == null)
				return;
			Runtime.Send (target.Handle, item.Action.Handle, item);
		}

		public int RunModalForWindow (NSWindow theWindow)
		{
			var session = BeginModal (theWindow);
			theWindow.Show ("runs modal");
			MainLoop.RunNested (line => { Screen.Dispatch (line); return false; }, () => session.Stopped);
			EndModal ();
			return session.Code;
		}

		/// <summary>
		/// In this stub the plain stop gives RunModalForWindow code 0. AppKit's stopModal makes
		/// runModalForWindow return NSModalResponseStop (-1000).
		/// </summary>
		public void StopModal () => StopModalWithCode (0);

		/// <summary>Stops the innermost modal window or alert.</summary>
		public void StopModalWithCode (int returnCode)
		{
			lock (modal) {
				if (modal.Count == 0)
					return;
				var session = modal.Peek ();
				session.Code = returnCode;
				session.Stopped = true;
			}
		}

		public void BeginSheet (NSWindow sheet, NSWindow docWindow) => BeginSheet (sheet, docWindow, (Action<int>) null);

		public void BeginSheet (NSWindow sheet, NSWindow docWindow, NSAction onEnded) => BeginSheet (sheet, docWindow, _ => onEnded?.Invoke ());

		public void BeginSheet (NSWindow sheet, NSWindow docWindow, NSObject modalDelegate, Selector didEndSelector, IntPtr contextInfo)
		{
			BeginSheet (sheet, docWindow, code => {
				if (modalDelegate != null && didEndSelector != null)
					Runtime.Send (modalDelegate.Handle, didEndSelector.Handle, sheet, code, contextInfo);
			});
		}

		void BeginSheet (NSWindow sheet, NSWindow docWindow, Action<int> ended)
		{
			if (docWindow != null)
				docWindow.AttachedSheet = sheet;
			sheetEnds [sheet] = ended;
			sheet.Show ("opens as a sheet" + (docWindow != null ? " on '" + docWindow.Title + "'" : ""));
		}

		public void EndSheet (NSWindow sheet) => EndSheet (sheet, 0);

		public void EndSheet (NSWindow sheet, int returnCode)
		{
			if (sheet == null)
				return;
			foreach (var w in NSWindow.All.Where (w => w.AttachedSheet == sheet))
				w.AttachedSheet = null;
			Screen.Print ("sheet '" + sheet.Title + "' ends");
			if (sheetEnds.TryGetValue (sheet, out var ended)) {
				sheetEnds.Remove (sheet);
				ended?.Invoke (returnCode);
			}
		}

		bool terminating;

		/// <summary>Ends the main loop; NSApplication.Main then ends the process.</summary>
		public void Terminate (NSObject sender)
		{
			if (terminating)
				return;
			terminating = true;
			Screen.Print ("the program quits");
			MainLoop.Stop ();
		}
	}

	public class NSWindow : NSResponder
	{
		static readonly List<NSWindow> all = new List<NSWindow> ();
		string title = "";

		public NSWindow () { }

		/// <summary>A window of the native interface, known by its title.</summary>
		public NSWindow (string title) { this.title = title ?? ""; }

		protected internal NSWindow (IntPtr handle) : base (handle) { }

		internal static IEnumerable<NSWindow> All {
			get { lock (all) return all.ToList (); }
		}

		public event EventHandler WillClose;

		public string Title {
			get => title;
			set {
				title = value ?? "";
				if (IsVisible)
					Screen.Print ("window title: " + title);
			}
		}

		public bool IsVisible { get; private set; }

		public NSWindow AttachedSheet { get; internal set; }

		internal void Show (string how)
		{
			IsVisible = true;
			lock (all)
				if (!all.Contains (this))
					all.Add (this);
			Screen.Print ("window '" + title + "' " + how);
		}

		/// <summary>
		/// This stub does nothing here. AppKit moves the window to the center of the screen.
		/// </summary>
		public void Center () { }

		public void MakeKeyAndOrderFront (NSObject sender) => Show ("opens");

		public void OrderOut (NSObject sender)
		{
			if (!IsVisible)
				return;
			IsVisible = false;
			Screen.Print ("window '" + title + "' is hidden");
		}

		public void Close ()
		{
			WillClose?.Invoke (new NSNotification ("NSWindowWillCloseNotification", this), EventArgs.Empty);
			IsVisible = false;
			lock (all)
				all.Remove (this);
			Screen.Print ("window '" + title + "' closes");
			var app = NSApplication.SharedApplication;
			if (!All.Any (w => w.IsVisible) && app.Delegate != null && app.Delegate.ApplicationShouldTerminateAfterLastWindowClosed (app))
				app.Terminate (this);
		}
	}

	/// <summary>An alert: prints its text and buttons, then reads the answer (a button's number or title).</summary>
	public class NSAlert : NSObject
	{
		readonly List<string> buttons = new List<string> ();
		readonly Dictionary<int, int> tags = new Dictionary<int, int> ();
		NSWindow window;

		public string MessageText { get; set; } = "";

		public string InformativeText { get; set; } = "";

		public NSWindow Window => window ?? (window = new NSWindow (MessageText));

		public void AddButton (string title) => buttons.Add (title);

		/// <summary>A button whose answer is the given tag (the native interface's alerts answer 1 or 0).</summary>
		public void AddButton (string title, int tag)
		{
			tags [buttons.Count] = tag;
			buttons.Add (title);
		}

		int Answer (int index) => tags.TryGetValue (index, out var tag) ? tag : 1000 + index;

		/// <summary>Runs until a typed answer, or until the program stops it (StopModal); at the end of input the first button.</summary>
		public int RunModal ()
		{
			var names = buttons.Count > 0 ? buttons : new List<string> { "OK" };
			Screen.Print ("alert: " + MessageText + (string.IsNullOrEmpty (InformativeText) ? "" : " - " + InformativeText)
				+ " [" + string.Join (", ", names.Select ((b, i) => (i + 1) + ") " + b)) + "]");
			var app = NSApplication.SharedApplication;
			var session = app.BeginModal (Window);
			int? result = null;
			MainLoop.RunNested (line => {
				var answer = line.Trim ();
				int i = int.TryParse (answer, out var n) && n >= 1 && n <= names.Count ? n - 1
					: names.FindIndex (b => string.Equals (b, answer, StringComparison.OrdinalIgnoreCase));
				if (i >= 0)
					result = Answer (i);
				else
					Screen.Print ("alert: answer with a button's number (1-" + names.Count + ")");
				return result != null;
			}, () => session.Stopped);
			app.EndModal ();
			if (result == null && session.Stopped)
				Screen.Print ("alert closed: " + MessageText);
			return result ?? (session.Stopped ? session.Code : Answer (0));
		}

		/// <summary>
		/// This stub ignores the window and runs the alert as an ordinary modal alert. In MonoMac
		/// the alert opens as a sheet attached to that window.
		/// </summary>
		public int RunSheetModal (NSWindow window) => RunModal ();
	}

	public class NSMenu : NSObject
	{
		readonly List<NSMenuItem> items = new List<NSMenuItem> ();

		public NSMenu (string title) { Title = title; }

		public string Title { get; set; }

		public int Count => items.Count;

		public NSMenuItem ItemAt (int index) => index >= 0 && index < items.Count ? items [index] : null;

		public NSMenuItem [] ItemArray () => items.ToArray ();

		public void AddItem (NSMenuItem item) => items.Add (item);

		internal NSMenuItem Find (string title)
		{
			foreach (var i in items) {
				if (string.Equals (i.Title, title, StringComparison.OrdinalIgnoreCase) && !i.HasSubmenu)
					return i;
				var sub = i.Submenu?.Find (title);
				if (sub != null)
					return sub;
			}
			return null;
		}
	}

	public class NSMenuItem : NSObject
	{
		public NSMenuItem (string title) { Title = title; }

		public string Title { get; set; }

		public NSMenu Submenu { get; set; }

		public bool HasSubmenu => Submenu != null;

		public NSObject Target { get; set; }

		public Selector Action { get; set; }

		public bool Hidden { get; set; }
	}

	public class NSWorkspace : NSObject
	{
		public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace ();

		public bool LaunchApplication (string appName)
		{
			Screen.Print ("open application: " + appName);
			// This stub always gives true because nothing is launched. AppKit's launchApplication:
			// returns false when the application cannot be found or started.
			return true;
		}

		public bool OpenUrl (NSUrl url)
		{
			Screen.Print ("open link: " + url?.AbsoluteString);
			// This stub always gives true, even for a null or unusable link. AppKit's openURL:
			// returns false when no application can open the URL.
			return true;
		}
	}

	public class NSImage : NSObject
	{
		public NSImage (string fileName) { Name = fileName; }

		/// <summary>
		/// This stub gives a new image for any name, with only the name set. AppKit's imageNamed:
		/// returns null when no image of that name can be found.
		/// </summary>
		public static NSImage ImageNamed (string name) => new NSImage (name);

		public string Name { get; }
	}
}
