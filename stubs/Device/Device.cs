// Stand-in for the device library's phone object (CBI), its description, storage and connection:
// a phone is a folder (see PhoneFolder.cs); connecting it runs the prompts its description asks for.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using WMM.Device;

namespace A
{
	/// <summary>Kind of phone: AQ iOS, CQ Android, IQ BlackBerry; the other names are the ones the program uses.</summary>
	public enum TUD
	{
		DQ = 0, CQ = 1, AQ = 2, BQ = 4, EQ = 8, IQ = 16,
		Android = CQ, iOS = AQ, IOS = AQ, Ios = AQ, BlackBerry = IQ, WindowsPhone = 32,
		All = CQ | AQ | BQ | EQ | IQ, MobileTrans = 64,
	}

	/// <summary>Kind of connection: a phone (SN iOS, Unsupported other), a backup being written (IQ) or read (JQ).</summary>
	public enum XVD { Unsupported = 0, IQ = 1, JQ = 2, SN = 3 }

	public enum YVD { I = 0, IQ = 1 }

	public enum ZVD { I = 0, IQ = 1 }

	public enum FWD { I = 0, Z = 1 }

	/// <summary>The kinds of content a phone offers.</summary>
	[Flags]
	public enum IBI { None = 0, Contacts = 1, Messages = 2, Calendars = 4, Bookmarks = 8, Photos = 16, Music = 32, Videos = 64, Voicemail = 128 }

	public delegate void DWD (object sender, EWD e);

	/// <summary>A phone asks for a permission or setting (State flags) before it can be read.</summary>
	public class DeviceStateEventArgs : EventArgs
	{
		public CBI Device { get; internal set; }
		public int State { get; internal set; }
		public bool Enabled { get; internal set; }
	}

	/// <summary>A change of the sync state (I) of a phone's content.</summary>
	public class EWD : CancelEventArgs
	{
		public FWD I { get; internal set; }
	}

	/// <summary>A phone (a folder) and its content.</summary>
	public class CBI
	{
		internal readonly string Folder;
		readonly object unlock = new object ();
		bool? unlocked;

		/// <summary>
		/// A phone whose backups are encrypted (phone.txt: backup-password) asks once, when its
		/// content is first read, for that password (the operation's step "ContinueOrStop").
		/// </summary>
		/// <summary>Its content cannot be read: the backup password is not given yet, or was wrong.</summary>
		internal bool Locked => unlocked != true && SC.Description.Get ("backup-password", null) != null;

		internal bool Unlock (AGK op)
		{
			string password = SC.Description.Get ("backup-password", null);
			if (password == null)
				return true;
			lock (unlock) {
				if (unlocked == null) {
					MHK e = op.Step ("ContinueOrStop", FGK.Waiting, true);
					// Nobody asked the user: the phone stays locked and asks again at the next read.
					if (!e.Handled)
						return false;
					unlocked = !e.Cancel && e.UserValue == password;
				}
				return unlocked.Value;
			}
		}

		internal CBI (string folder, XVD kind, Description description = null)
		{
			Folder = Path.GetFullPath (folder);
			SC = PhoneFolder.Platform (description ?? PhoneFolder.Read (Folder)) == TUD.AQ ? new GYF (this, description) : new DeviceInfo (this, description);
			FC = new UVD (this, kind);
			CC = new VEI (this);
			RC = new DevicePaths ();
			EC = new FZH (this);
			PB = new MYH (this);
			QB = new CallLogSource (this);
			KB = new WDI (this);
			IB = new AppSource (this);
			LB = new LDI (this);
			MB = new FDI (this);
			NB = new ADI (this);
		}

		public DeviceInfo SC { get; }
		public UVD FC { get; }
		public VEI CC { get; }
		public DevicePaths RC { get; }
		public FZH EC { get; }
		public MYH PB { get; }
		public CallLogSource QB { get; }
		public WDI KB { get; }
		public AppSource IB { get; }
		public LDI LB { get; }
		public FDI MB { get; }
		public ADI NB { get; }

		public MediaLibrary MediaLibrary => new MediaLibrary (MB);

		public IBI DB => IBI.Contacts | IBI.Messages | IBI.Calendars | IBI.Bookmarks | IBI.Photos | IBI.Music | IBI.Videos | IBI.Voicemail;

		/// <summary>A helper app installed by the program (none on a folder phone).</summary>
		public HYH ZB => null;

		internal Store [] Stores => new Store [] { SC, CC, EC, PB, QB, KB, IB, LB, MB, NB };

		/// <summary>Forgets what was read, so the next use reads the folder again.</summary>
		internal void Reload ()
		{
			foreach (Store s in Stores)
				s.Unload ();
		}

		public override string ToString () => SC.DisplayName;
	}

	/// <summary>The phone's description (phone.txt).</summary>
	public class DeviceInfo : Store
	{
		readonly Description given;
		Description d;

		/// <summary>A phone described by its folder, or (a backup not written yet) by the description given.</summary>
		internal DeviceInfo (CBI device, Description description) : base (device)
		{
			given = description;
		}

		Description D => d ?? (d = given != null && !Folders.IsPhone (Folder) ? given : PhoneFolder.Read (Folder));

		public TUD KU => PhoneFolder.Platform (D);
		public string DisplayName => D.Get ("name", Path.GetFileName (Folder));
		public string Manufacturer => D.Get ("manufacturer", "");
		public string Model => D.Get ("model", "");
		public string SerialNumber => D.Get ("serial", "");
		public string IMEI => D.Get ("imei", "");
		public string OSVersion => D.Get ("os", KU == TUD.AQ ? "12.0" : "9.0");
		public Version IU => Version.TryParse (OSVersion.Contains (".") ? OSVersion : OSVersion + ".0", out var v) ? v : new Version (1, 0);
		public string Carrier => D.Get ("carrier", "");
		public bool HasRoot => D.Get ("root", "no") == "yes";
		public System.Drawing.Size ScreenSize => new System.Drawing.Size (0, 0);
		internal long Capacity => long.TryParse (D.Get ("capacity", ""), out var c) ? c : 0;
		internal string Prompt => D.Get ("prompt", "");

		internal Description Description => D;

		protected override void Read ()
		{
			d = null;
		}

		protected override void Write ()
		{
			D.Write (Folder);
		}

		protected override void Erase ()
		{
		}
	}

	/// <summary>A phone that takes part in a transfer with another (SetPeer); a folder phone is not one.</summary>
	public interface ITransferPeer
	{
		void SetPeer (DeviceInfo peer);
	}

	/// <summary>A phone that is made ready before a transfer writes to it.</summary>
	public interface IPreparable
	{
		AGK BeginPrepare (SyncCompletedHandler completed, object state);
	}

	/// <summary>An iOS phone whose sync services a transfer pauses (a folder phone is not one).</summary>
	public class IosTransferDevice : CBI
	{
		IosTransferDevice (string folder) : base (folder, XVD.Unsupported)
		{
		}
	}

	/// <summary>Pauses and resumes the sync services of an iOS phone.</summary>
	public static class SyncServices
	{
		public static void Pause (IosTransferDevice device)
		{
		}

		public static AGK Resume (IosTransferDevice device, bool wait, SyncCompletedHandler completed, object state) => BGK.Done (device, completed, state);
	}

	public class IosDeviceInfo : DeviceInfo
	{
		internal IosDeviceInfo (CBI device, Description description) : base (device, description)
		{
		}

		public string WebName => Model;
	}

	/// <summary>A storage space: its size (I) and its root folder (CB).</summary>
	public class StorageSpace
	{
		public long I { get; internal set; }
		public string CB { get; internal set; }
	}

	/// <summary>The phone's storage: internal (UQ), external card (VQ, none on a folder phone) and system space.</summary>
	public class VEI : Store
	{
		internal VEI (CBI device) : base (device)
		{
		}

		public StorageSpace UQ => new StorageSpace { I = Device.SC.Capacity, CB = Folder + Path.DirectorySeparatorChar };
		public StorageSpace VQ => new StorageSpace { I = 0, CB = "" };
		public StorageSpace SystemSpace => new StorageSpace { I = 0, CB = "" };

		/// <summary>Bytes left: the capacity less what the content takes.</summary>
		public long FreeSpace => Math.Max (0, Device.SC.Capacity - Used);

		/// <summary>Bytes the phone's content takes.</summary>
		internal long Used => Directory.Exists (Folder) ? new DirectoryInfo (Folder).GetFiles ("*", SearchOption.AllDirectories).Sum (f => f.Length) : 0;

		protected override void Read ()
		{
		}

		protected override void Write ()
		{
		}

		protected override void Erase ()
		{
		}
	}

	/// <summary>Maps a folder name onto the phone's storage.</summary>
	public class DevicePaths
	{
		public DevicePaths LB => this;

		public string I (string root, string name)
		{
			return string.IsNullOrEmpty (root) ? name : Path.Combine (root, name ?? "");
		}
	}

	public static class XTB
	{
		/// <summary>The root folder of the phone's storage.</summary>
		public static string I (VEI storage) => storage.UQ.CB;
	}

	/// <summary>Identity of a connected thing: kind (KU), address (TB), unique id (XX) and name (XC).</summary>
	public abstract class SUD
	{
		public abstract TUD KU { get; }
		public abstract string TB { get; }
		public abstract string XX { get; }
		public abstract string XC { get; }
	}

	/// <summary>The connection record of a plugged phone.</summary>
	public class LVD : SUD
	{
		readonly CBI device;

		internal LVD (CBI device)
		{
			this.device = device;
		}

		internal CBI Device => device;

		public override TUD KU => device.SC.KU;

		/// <summary>The folder of a phone; for a backup being written, its description file (removed when the backup fails).</summary>
		public override string TB => device.FC.JD == XVD.IQ ? Path.Combine (device.Folder, PhoneFolder.DescriptionFile) : device.Folder;

		public override string XX => device.SC.SerialNumber;

		public override string XC => device.SC.DisplayName;

		/// <summary>Pairing record state; -1 would be a refused pairing.</summary>
		public int RY => 0;

		public string UniqueId => XX;

		public ConnectionType ConnectionType => ConnectionType.Usb;

		public event EventHandler NameChanged;
	}
}

namespace WMM.Device
{
	public enum ConnectionState { Disconnected, Connecting, Connected, Authorized, DriverMissing, Occupied }

	public enum ConnectionStep
	{
		WaitingForUsbDebugging, PairingRejected, WaitingForAuthorization, WaitingForUnlock, WaitingForReconnect,
		AuthorizationAccepted, ConnectorBlocked, InstallingConnector, UpdatingConnector, ConnectorRejected,
	}

	public enum PromptKind { None, UsbDebugging, Authorization, Unlock, Reconnect, ConnectorBlocked, ConnectorRejected, Driver }

	public enum ConnectPurpose { Transfer }

	public enum ConnectFlags { None }

	public enum ConnectionType { Usb, Network }

	[Flags]
	public enum LockFlags { None = 0, All = 1 }

	public enum ReconnectMode { Auto }

	public enum ReconnectOption { None }

	public enum DeviceDriverInstallState { Normal, Suspended }

	public class DriverStatus
	{
		public DeviceDriverInstallState InstallState { get; set; }
	}

	public class ConnectionStepEventArgs : EventArgs
	{
		public ConnectionStep Step { get; internal set; }
	}

	/// <summary>Options of a phone's content conversion (a folder phone sets none).</summary>
	[Flags]
	public enum ConvertOptions { None = 0, XACopySkippedApps = 256 }

	public enum WipeLevel { TotalWipe = 2 }

	public enum WipeStep { }

	[Flags]
	public enum WipeCategory { }
}

namespace A
{
	/// <summary>
	/// The connection of a phone. Connecting raises the step its description asks for (prompt=trust,
	/// unlock, usb-debugging, reconnect, rejected, connector-blocked, connector-rejected, installing,
	/// driver-missing); the phone answers it after two seconds unless the program stops connecting,
	/// and does not ask again while it stays plugged in.
	/// </summary>
	public class UVD
	{
		readonly CBI device;
		readonly XVD kind;
		volatile ConnectionState state;
		volatile bool answered;
		AGK connecting;
		readonly SemaphoreSlim exclusive = new SemaphoreSlim (1);

		internal UVD (CBI device, XVD kind)
		{
			this.device = device;
			this.kind = kind;
			DE = new LVD (device);
		}

		public LVD DE { get; }
		public XVD JD => kind == XVD.Unsupported && device.SC.KU == TUD.AQ ? XVD.SN : kind;
		public bool CD => state == ConnectionState.Connected;
		public YVD FD => CD ? YVD.IQ : YVD.I;
		public ZVD GD => ZVD.IQ;
		public ConnectionState State => state;
		public PromptKind PromptState { get; set; }

		/// <summary>Connected.</summary>
		public event EventHandler HasInitialized;
		/// <summary>Connecting stopped without a connection.</summary>
		public event EventHandler InitializeFail;
		/// <summary>Disconnected.</summary>
		public event EventHandler QD;
		/// <summary>The content was written or read again.</summary>
		public event DWD RD;
		public event EventHandler Connecting;
		public event EventHandler<ConnectionStepEventArgs> StepChanged;

		public AGK BeginConnect (ConnectPurpose purpose, IntPtr window, ConnectFlags flags, SyncCompletedHandler completed, object state)
		{
			lock (this) {
				if (this.state == ConnectionState.Connected)
					return BGK.Done (this, completed, state);
				if (this.state == ConnectionState.Connecting && connecting != null)
					return connecting;
				this.state = ConnectionState.Connecting;
				connecting = BGK.Run (this, Connect, completed, state);
				return connecting;
			}
		}

		IHK Connect (AGK op)
		{
			Connecting?.Invoke (this, EventArgs.Empty);
			op.Progress (30);
			string prompt = kind == XVD.Unsupported && !answered ? device.SC.Prompt : "";
			if (prompt == "driver-missing") {
				Stop (ConnectionState.DriverMissing);
				return IHK.Z;
			}
			ConnectionStep? step = Step (prompt);
			if (step != null) {
				RaiseStep (step.Value);
				for (int i = 0; i < 20 && !op.Canceled; i++)
					Thread.Sleep (100);
				if (op.Canceled || state != ConnectionState.Connecting) {
					Stop (ConnectionState.Disconnected);
					return IHK.AB;
				}
				if (step == ConnectionStep.PairingRejected || step == ConnectionStep.ConnectorRejected) {
					Stop (ConnectionState.Disconnected);
					return IHK.Z;
				}
				if (step == ConnectionStep.WaitingForAuthorization)
					state = ConnectionState.Authorized;
				answered = true;
				RaiseStep (ConnectionStep.AuthorizationAccepted);
				// The connection goes on a moment after the answer, while the program closes its prompt.
				for (int i = 0; i < 20 && PromptState != PromptKind.None; i++)
					Thread.Sleep (100);
			}
			op.Progress (70);
			device.SC.EnsureLoaded ();
			state = ConnectionState.Connected;
			op.Progress (100);
			Standin.Screen.Print ("phone: " + device.SC.DisplayName + " connected");
			HasInitialized?.Invoke (this, EventArgs.Empty);
			return IHK.I;
		}

		static ConnectionStep? Step (string prompt)
		{
			switch (prompt) {
			case "trust": return ConnectionStep.WaitingForAuthorization;
			case "unlock": return ConnectionStep.WaitingForUnlock;
			case "usb-debugging": return ConnectionStep.WaitingForUsbDebugging;
			case "reconnect": return ConnectionStep.WaitingForReconnect;
			case "rejected": return ConnectionStep.PairingRejected;
			case "connector-blocked": return ConnectionStep.ConnectorBlocked;
			case "connector-rejected": return ConnectionStep.ConnectorRejected;
			case "installing": return ConnectionStep.InstallingConnector;
			default: return null;
			}
		}

		void RaiseStep (ConnectionStep step)
		{
			Standin.Screen.Print ("phone: " + device.SC.DisplayName + " asks: " + step);
			StepChanged?.Invoke (this, new ConnectionStepEventArgs { Step = step });
		}

		void Stop (ConnectionState to)
		{
			state = to;
			InitializeFail?.Invoke (this, EventArgs.Empty);
		}

		public void StopConnecting ()
		{
			AGK op = connecting;
			if (state == ConnectionState.Connecting || state == ConnectionState.Authorized)
				state = ConnectionState.Disconnected;
			op?.AB ();
		}

		public AGK Disconnect (SyncCompletedHandler completed, object state)
		{
			return BGK.Run (this, op => { Unplugged (); return IHK.I; }, completed, state);
		}

		internal void Unplugged ()
		{
			bool was = state == ConnectionState.Connected;
			StopConnecting ();
			state = ConnectionState.Disconnected;
			if (was)
				QD?.Invoke (this, EventArgs.Empty);
		}

		/// <summary>Reads the phone's content again.</summary>
		public AGK AC (FWD mode, SyncCompletedHandler completed, object state)
		{
			return BGK.Run (this, op => {
				device.Reload ();
				RD?.Invoke (device, new EWD { I = mode });
				return IHK.I;
			}, completed, state);
		}

		/// <summary>Finishes the phone's writing at once: a backup gets its description.</summary>
		public AGK YB (SyncCompletedHandler completed, object state)
		{
			if (Directory.Exists (device.Folder))
				device.SC.Description.Write (device.Folder);
			return BGK.Done (this, completed, state);
		}

		/// <summary>The driver of the connection (a folder phone needs none).</summary>
		public DriverStatus DriverInfo => null;

		/// <summary>Keeps other work off the phone until EndExclusive.</summary>
		public void BeginExclusive (LockFlags flags)
		{
			exclusive.Wait ();
		}

		public void EndExclusive (bool notify)
		{
			if (exclusive.CurrentCount == 0)
				exclusive.Release ();
		}

		/// <summary>Waits (up to a minute) until the phone is plugged in and connected again.</summary>
		public AGK WaitForReconnect (ReconnectMode mode, ReconnectOption option, SyncCompletedHandler completed, object state)
		{
			return BGK.Run (this, op => {
				for (int i = 0; i < 600 && !op.Canceled; i++) {
					CBI back = XHE.I.BB ().FirstOrDefault (d => d.Folder == device.Folder);
					if (back != null && back.FC.CD)
						return IHK.I;
					if (back != null && back.FC.State == ConnectionState.Disconnected)
						back.FC.BeginConnect (ConnectPurpose.Transfer, IntPtr.Zero, ConnectFlags.None, null, null);
					Thread.Sleep (100);
				}
				return IHK.Z;
			}, completed, state);
		}

		internal void Changed ()
		{
			RD?.Invoke (device, new EWD { I = FWD.Z });
		}
	}

	/// <summary>Helpers of the connection: PNB.I starts it; KTB.I connects and waits, KTB.Z lets it go.</summary>
	public static class PNB
	{
		public static bool I (UVD connection)
		{
			connection.BeginConnect (ConnectPurpose.Transfer, IntPtr.Zero, ConnectFlags.None, null, null);
			return true;
		}
	}

	public static class KTB
	{
		public static void I (CBI device)
		{
			device.FC.BeginConnect (ConnectPurpose.Transfer, IntPtr.Zero, ConnectFlags.None, null, null).BE ();
		}

		public static bool Z (CBI device)
		{
			device.FC.StopConnecting ();
			return true;
		}
	}
}

namespace WMM.Device.Android
{
	/// <summary>Why an app did not install on an Android phone.</summary>
	public enum AndroidAppInstallErrorCode
	{
		Error_Insufficient_Space = 1, Error_File_Not_Exist, Error_App_Internal_Error, Error_Device_Not_Connected, Error_File_In_Blacklist,
		Error_File_In_Whitelist, Error_Device_Disconnected, Error_File_Open, Error_Apk_Not_Valid, Error_Install_Cancel, Error_Go_Back_Cancel,
		Error_Install_Exception, Error_Insufficient_Battery, Error_App_Was_Removed, Error_Insufficient_Host_Space,
	}
}
