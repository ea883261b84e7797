/*
 * Reads a stream whose complemented first byte selects DES decryption and Deflate decompression,
 * runs the chosen stages in that order, and returns the bytes. Both stages write into static
 * memory streams shared across calls, so LKI.I serializes them with a lock before Z does the work.
 * JGI separately carries two CBI values as event data.
 */
namespace A
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.IO.Compression;
	using System.Reflection;
	using System.Security;
	using System.Security.Cryptography;

	public class JGI : EventArgs
	{
		private CBI first;

		private CBI second;

		public JGI(CBI first, CBI second)
		{
			this.first = first;
			this.second = second;
		}

		public CBI I
		{
			get
			{
				return this.first;
			}
		}

		public CBI Z
		{
			get
			{
				return this.second;
			}
		}
	}

	internal class LKI
	{
		private static readonly object syncRoot;

		private static readonly int decryptedCacheSizeLimit;

		private static readonly int compressedCacheSizeLimit;

		private static readonly MemoryStream decryptedCache;

		private static readonly MemoryStream compressedCache;

		static LKI()
		{
			LKI.decryptedCacheSizeLimit = 2147483647;
			LKI.compressedCacheSizeLimit = -2147483648;
			LKI.decryptedCache = new MemoryStream(0);
			LKI.compressedCache = new MemoryStream(0);
			LKI.syncRoot = new object();
		}

		public LKI()
		{
		}

		/// <summary>
		/// Parses the 16 hex digits after PublicKeyToken= in the assembly's full name into 8 bytes;
		/// a token of null yields LQI.I, and any parse or index failure yields null.
		/// </summary>
		private static byte[] GetPublicKeyToken(Assembly assembly)
		{
			try
			{
				string fullName = assembly.FullName;
				int index = fullName.IndexOf("PublicKeyToken=");
				if (index < 0)
				{
					index = fullName.IndexOf("publickeytoken=");
				}
				if (index < 0)
				{
					return LQI.I;
				}
				index = index + 15;
				if (fullName[index] == 'n' || fullName[index] == 'N')
				{
					return LQI.I;
				}
				string token = fullName.Substring(index, 16);
				long tokenValue = long.Parse(token, NumberStyles.HexNumber);
				byte[] bytes = BitConverter.GetBytes(tokenValue);
				// BitConverter emits machine byte order, so on a little-endian machine reversing
				// restores the order the hex text shows.
				Array.Reverse(bytes);
				return bytes;
			}
			catch
			{
			}
			return null;
		}

		internal static byte[] I(Stream input)
		{
			byte[] data;
			lock (LKI.syncRoot)
			{
				data = LKI.Z(97, input);
			}
			return data;
		}

		internal static byte[] I(long key, Stream input)
		{
			try
			{
				return LKI.I(input);
			}
			catch (HostProtectionException)
			{
				// When the locked path throws HostProtectionException, Z is retried without taking
				// the lock.
				return LKI.Z(97L, input);
			}
		}

		internal static byte[] Z(long key, Stream input)
		{
			Stream stream = input;
			MemoryStream result = null;
			// The first of four header bytes holds the stage flags inverted: for example, 0xF5
			// complements to 0x0A in its low byte, setting both bit 2 (decrypt) and bit 8
			// (decompress).
			ushort flags = (ushort)input.ReadByte();
			flags = (ushort)(~flags);
			for (int i = 1; i < 4; i++)
			{
				input.ReadByte();
			}

			if ((flags & (ushort)2) != 0)
			{
				DESCryptoServiceProvider dESCryptoServiceProvider = new DESCryptoServiceProvider();
				byte[] iV = KQI.I(8);
				input.Read(iV, 0, 8);
				dESCryptoServiceProvider.IV = iV;
				byte[] keyBytes = KQI.I(8);
				input.Read(keyBytes, 0, 8);

				var ok = true;
				byte[] keyCopy = keyBytes;

				for (int j = 0; j < (int)YKI.I(keyCopy); j++)
				{
					byte keyByte = keyCopy[j];

					if (keyByte != 0)
					{
						ok = false;
						break;
					}
				}

				// An all-zero key read from the stream means the executing assembly's public key
				// token is used as the key instead.
				if (ok)
				{
					keyBytes = LKI.GetPublicKeyToken(Assembly.GetExecutingAssembly());
				}

				dESCryptoServiceProvider.Key = keyBytes;

				if (LKI.decryptedCache == null)
				{
					if (LKI.decryptedCacheSizeLimit == 2147483647)
					{
						LKI.decryptedCache.Capacity = (int)input.Length;
					}
					else
					{
						LKI.decryptedCache.Capacity = LKI.decryptedCacheSizeLimit;
					}
				}

				// The cache is reused between calls, so it is emptied before writing.
				LKI.decryptedCache.SetLength(0L);

				ICryptoTransform transform = dESCryptoServiceProvider.CreateDecryptor();

				var inputBlockSizeCaptured = transform.InputBlockSize;
				int outputBlockSize = transform.OutputBlockSize;
				byte[] outputBlock = KQI.I(transform.OutputBlockSize);
				byte[] inputBlock = KQI.I(transform.InputBlockSize);
				int position = (int)input.Position;

				// The loop stops while a block remains, so the last block always goes to
				// TransformFinalBlock, which removes padding: with length 44 and ciphertext at 20,
				// blocks at 20 and 28 are transformed and the 8 bytes at 36 are finalized.
				while ((long)position + (long)inputBlockSizeCaptured < input.Length)
				{
					input.Read(inputBlock, 0, inputBlockSizeCaptured);
					int written = transform.TransformBlock(inputBlock, 0, inputBlockSizeCaptured, outputBlock, 0);
					LKI.decryptedCache.Write(outputBlock, 0, written);
					position = position + inputBlockSizeCaptured;
				}
				input.Read(inputBlock, 0, (int)(input.Length - (long)position));
				byte[] finalBlock = transform.TransformFinalBlock(inputBlock, 0, (int)(input.Length - (long)position));
				LKI.decryptedCache.Write(finalBlock, 0, (int)YKI.I(finalBlock));

				stream = LKI.decryptedCache;
				stream.Position = 0L;
				result = LKI.decryptedCache;
			}
			if ((flags & 8) != 0)
			{
				// Any failure while inflating leaves result as the decrypted cache, or null if
				// nothing was decrypted.
				try
				{
					if (LKI.compressedCache == null)
					{
						if (LKI.compressedCacheSizeLimit == -2147483648)
						{
							LKI.compressedCache.Capacity = (int)stream.Length * 2;
						}
						else
						{
							LKI.compressedCache.Capacity = LKI.compressedCacheSizeLimit;
						}
					}
					LKI.compressedCache.SetLength(0L);
					DeflateStream deflateStream = new DeflateStream(stream, CompressionMode.Decompress);
					int bufferSize = 1000;
					byte[] buffer = KQI.I(bufferSize);
					int read;
					// Reading stops at the first chunk shorter than the 1000-byte buffer.
					do
					{
						read = deflateStream.Read(buffer, 0, bufferSize);
						if (read > 0)
						{
							LKI.compressedCache.Write(buffer, 0, read);
						}
					}
					while (read >= bufferSize);
					result = LKI.compressedCache;
				}
				catch (Exception)
				{
				}
			}
			// ToArray copies the cache, so the returned array stays valid after the next call
			// clears it.
			if (result != null)
			{
				return result.ToArray();
			}
			// With neither stage flagged, the bytes after the 4-byte header are returned
			// unchanged.
			byte[] remaining = KQI.I((int)checked(input.Length - input.Position));
			input.Read(remaining, 0, (int)YKI.I(remaining));
			return remaining;
		}
	}
}
