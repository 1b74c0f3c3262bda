// Stand-in: the encrypted connection string is the code hiding its own string from a reader, and this
// project writes no decoder for it. Decrypt decodes nothing and always throws, so Connection.ConString
// falls back to the configured value through its own catch.
using System;

namespace Utils
{
	/// <summary>
	/// Decryption of the encrypted connection string (not provided).
	/// </summary>
	public class DESEncrypt
	{
		/// <summary>
		/// Always throws: no decoder is written for the encrypted connection string.
		/// </summary>
		public static string Decrypt(string text)
		{
			throw new NotSupportedException("DESEncrypt.Decrypt is not provided");
		}
	}
}
