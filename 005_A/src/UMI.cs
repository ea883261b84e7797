/*
 * Assembly-wide DeviceToDeviceMediator slot that holds its default value until some code assigns
 * it.
 */
namespace A
{
	internal 	sealed 	class 	UMI 
	{ 
		internal static 	MobileTrans.DeviceToDeviceMediator 	I;
	}
}
