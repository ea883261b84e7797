// Stand-in for the erase service of the device library: a phone (a folder) is erased stage by stage
// through its own stores, so its content is really removed. An iOS phone restarts after the third
// stage: it is unplugged and plugged in again, and the program finishes the erase on reconnect.
// An iOS phone's description may say "findmy = on", "encrypted = yes" or "locked = yes".
using System;
using System.Threading;
using WMM.Device;

namespace A
{
	/// <summary>A step of an erase, reported before the stage runs.</summary>
	public class AQC : EventArgs
	{
		public WipeStep Z { get; internal set; }
	}

	public delegate void ZPC (object sender, AQC e);

	/// <summary>What an iOS phone says about erasing it: Find My iPhone (SFB), encryption (DFB), lock (LFB).</summary>
	public class GYF : IosDeviceInfo
	{
		internal GYF (CBI device, Description description) : base (device, description)
		{
		}

		public bool SFB => Description.Get ("findmy", "off") == "on";
		public bool DFB => Description.Get ("encrypted", "no") == "yes";
		public bool LFB => Description.Get ("locked", "no") == "yes";
	}

	/// <summary>A phone being erased: its description (Z), its connection (AB) and the stage runner (BB).</summary>
	public abstract class UPC
	{
		protected UPC (CBI device)
		{
			Device = device;
			BB = new VPC (this);
		}

		internal CBI Device { get; }

		public DeviceInfo Z => Device.SC;

		public UVD AB => Device.FC;

		public VPC BB { get; }
	}

	/// <summary>An iOS phone being erased.</summary>
	public class FOJ : UPC
	{
		public FOJ (CBI device) : base (device)
		{
		}
	}

	/// <summary>An Android phone being erased.</summary>
	public class WIJ : UPC, IDisposable
	{
		public WIJ (CBI device) : base (device)
		{
		}

		public void Dispose ()
		{
		}
	}

	/// <summary>Runs one category (stage) of an erase.</summary>
	public class VPC
	{
		const int Prepare = 64, First = 2, Second = 4, Third = 8, Restart = 16;

		readonly UPC phone;

		internal VPC (UPC phone)
		{
			this.phone = phone;
		}

		public AGK I (WipeLevel level, WipeCategory category, SyncCompletedHandler completed, ZPC stepChanged, object state)
		{
			CBI device = phone.Device;
			int stage = (int)category;
			return BGK.Run (this, run => {
				// A stage takes a moment on the phone. Its step goes out first: the program picks the
				// next stage from it.
				Thread.Sleep (200);
				int step = stage == First ? 3 : stage == Second ? 4 : stage == Third ? 5 : 0;
				if (step != 0)
					stepChanged?.Invoke (this, new AQC { Z = (WipeStep)step });
				if (stage == Prepare)
					return device.FC.CD ? IHK.OK : IHK.Crashed;
				Store [] stores = stage == First ? new Store [] { device.EC, device.KB, device.QB, device.PB }
					: stage == Second ? new Store [] { device.LB, device.MB, device.NB }
					: stage == Third ? new Store [] { device.IB } : new Store [0];
				for (int i = 0; i < stores.Length; i++) {
					if (!stores [i].YB (OBI.AB, null, null).BE ())
						return IHK.Failed;
					run.Progress ((i + 1) * 100 / stores.Length);
				}
				if (stage == Restart)
					new Thread (() => RestartPhone (run, device)) { IsBackground = true }.Start ();
				Standin.Screen.Print ("phone: " + device.SC.DisplayName + " erase stage " + stage + " done");
				return IHK.OK;
			}, completed, state);
		}

		/// <summary>After the restart stage has finished, the phone goes away and comes back.</summary>
		static void RestartPhone (AGK stage, CBI device)
		{
			stage.BE ();
			XHE.I.Unplug (device.Folder);
			Thread.Sleep (1000);
			XHE.I.Plug (device.Folder);
		}
	}
}
