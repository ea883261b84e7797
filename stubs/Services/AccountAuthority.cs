// Stand-in for the account and payment service behind the native interface's authStatus:,
// authWithDeviceid:, isAuth and memberEmail: no account is signed in and nothing is paid for, so
// every answer is "unpaid".
namespace A
{
	public static class AccountAuthority
	{
		/// <summary>The status code for a device that no paid account covers (the account kit's "none").</summary>
		public const int Unpaid = 0;

		public static bool IsAuthorized => false;

		public static string MemberEmail => string.Empty;

		public static int Status (string deviceId) => Unpaid;
	}
}
