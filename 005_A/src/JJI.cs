/*
 * Binds runCrashReporter and stopCrashReporter, two native functions in checkuplib.dylib that take
 * no arguments, found beside the running executable and called with Cdecl.
 */
namespace A
{
	public 	static 	class 	JJI 
	{ 
		/// <summary>
		/// ExactSpelling makes the runtime look up only this exact entry name.
		/// </summary>
		[ System . Runtime . InteropServices . DllImport ( "@executable_path/checkuplib.dylib" , EntryPoint = "runCrashReporter" , ExactSpelling = true , CallingConvention = System . Runtime . InteropServices . CallingConvention . Cdecl )]
		public static extern void  I();
		[ System . Runtime . InteropServices . DllImport ( "@executable_path/checkuplib.dylib" , EntryPoint = "stopCrashReporter" , ExactSpelling = true , CallingConvention = System . Runtime . InteropServices . CallingConvention . Cdecl )]
		public static extern void  Z();
	}
}
