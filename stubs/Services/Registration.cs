// Stand-in for the registration manager and the registration checker bundles (RegisterMgr,
// Registration): the answers behind RegisterCtlDelegate, the registration check and its result
// kinds. There is no licence here: every key is refused and nothing is ever registered.
using System;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using Standin;

namespace A
{
	/// <summary>Result of a registration check.</summary>
	public enum XIE
	{
		Refused,
		PID1,
		Succeded
	}

	/// <summary>The window a registration check is made for.</summary>
	public enum YIE
	{
		RegSucceeded
	}

	/// <summary>The registration state behind RegisterCtlDelegate: never registered, every key refused.</summary>
	public class AIJ : NSObject
	{
		/// <summary>Reads the registration saved for this version: there is none.</summary>
		public bool DB (string bundleVersion, string email) => false;

		public bool AB () => IsRegistered ();

		public string EB () => RegSN ();

		public string GB () => RegEmail ();

		[Export ("isRegistered")]
		public bool IsRegistered () => false;

		[Export ("regEmail")]
		public string RegEmail () => null;

		[Export ("regSN")]
		public string RegSN () => null;

		[Export ("registerEmail:sn:")]
		public bool Sn (string email, string sn)
		{
			Screen.Print ("registration: the key for " + email + " is refused");
			return false;
		}
	}

	/// <summary>Receives the result of a registration check.</summary>
	public class VIE : NSObject
	{
		public virtual void I (XIE task, string location)
		{
		}
	}

	/// <summary>
	/// The registration checker and data collector: checks are refused, statistics go to the
	/// statistics log (see StatisticsLog).
	/// </summary>
	public class WIE : NSObject
	{
		public string DataCollectPID { get; set; }

		public VIE RegCheckDelegate { get; set; }

		public WIE Retain () => this;

		public void Release ()
		{
		}

		/// <summary>Starts the collection session.</summary>
		public void EB ()
		{
			StatisticsLog.Write ("session", "PID", DataCollectPID);
		}

		/// <summary>Checks the registration of a product: no key is valid, so the check is refused.</summary>
		public void DB (string productId, string trim, string panelId, string extra, YIE window)
		{
			RegCheckDelegate?.I (XIE.Refused, productId);
		}

		/// <summary>Clears the collected registration data.</summary>
		public void CB (string value)
		{
			StatisticsLog.Write ("reset", "registration", value);
		}

		public void I (string category, string message) => StatisticsLog.Write ("auto-created", category, message);

		public void Z (string category, string message) => StatisticsLog.Write ("common", category, message);

		public void AB (string category, string message) => StatisticsLog.Write ("custom", category, message);
	}
}
