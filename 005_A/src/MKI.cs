/*
 * Loads an embedded resource once, passes it through LKI.I to get a byte table, and serves
 * length-prefixed UTF-16 strings from it by offset, interning each result.
 */
namespace A
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Text;

	internal class MKI
	{
		internal static readonly byte[] aq;

		static MKI()
		{
			string resourceName;
			if (MKI.aq == null)
			{
				resourceName = "TW9iaWxlVHJhbnMk";
				byte[] nameBytes = Convert.FromBase64String(resourceName);
				resourceName = Encoding.UTF8.GetString(nameBytes, 0, (int)nameBytes.Length);
				Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
				MKI.aq = LKI.I(97, manifestResourceStream);
			}
		}

		public MKI()
		{
		}

		/// <summary>
		/// Prefix top bits 0, 10 and 11 give a 1, 2 or 4 byte length; bytes 0x81 0x04 mean 260
		/// bytes, decoded as 130 characters starting two bytes later.
		/// </summary>
		internal static string I(int offset)
		{
			int length = 0;
			if ((MKI.aq[offset] & 128) == 0)
			{
				length = MKI.aq[offset];
				offset++;
			}
			else if ((MKI.aq[offset] & 64) == 0)
			{
				length = (MKI.aq[offset] & -129) << 8;
				length = length | MKI.aq[offset + 1];
				offset = offset + 2;
			}
			else
			{
				length = (MKI.aq[offset] & -193) << 24;
				length = length | MKI.aq[offset + 1] << 16;
				length = length | MKI.aq[offset + 2] << 8;
				length = length | MKI.aq[offset + 3];
				offset = offset + 4;
			}
			if (length < 1)
			{
				return string.Empty;
			}
			string str = Encoding.Unicode.GetString(MKI.aq, offset, length);
			return string.Intern(str);
		}
	}
}
