// Stand-in for the small shared types of the outside backup library that the restore screen's engine names.
using System;

namespace MobileDevice
{
	public enum AlertReply
	{
		AR_OK
	}

	public enum DeviceType
	{
		DT_Undefined
	}

	/// <summary>AE: only in the cloud; BE: a complete copy is on this computer; CE: a copy was begun and not finished.</summary>
	public enum AJE
	{
		AE,
		BE,
		CE
	}

	public class BackfileChangedEventArgs : EventArgs
	{
	}
}
