/*
 * Derives password hashes with PBKDF2 through Rfc2898DeriveBytes, using 100,000 iterations and a
 * 64-byte output. The first HashPassword overload also makes a fresh random salt, which the caller
 * must store so CheckHashPassword can rebuild the hash later.
 */
namespace SmartWorks_MFP6
{
	using System;
	using System.Linq;
	using System.Security.Cryptography;
	using System.Text;

	public class Hash
	{
		private const int keySize = 64;
		private const int iterations = 100000;
		private HashAlgorithmName hashAlgorithm = HashAlgorithmName.SHA512;

		public byte[] HashPassword(string password, out byte[] salt)
		{
			// The salt is as long as the derived key: 64 random bytes.
			salt = new byte[keySize];

			using (var rng = new RNGCryptoServiceProvider())
			{
				rng.GetBytes(salt);
			}

			return new Rfc2898DeriveBytes(password, salt, iterations).GetBytes(keySize);
		}

		/// <summary>
		/// With the same password and salt, this gives the same bytes as the first overload.
		/// </summary>
		public byte[] HashPassword(string password, byte[] salt) => new Rfc2898DeriveBytes(password, salt, iterations).GetBytes(keySize);

		public bool CheckHashPassword(string password, byte[] salt, byte[] hash)
		{
			byte[] hashvalue = HashPassword(password, salt);

			bool res = true;
			// Every byte is compared with no early exit, and differing lengths give false.
			if (hashvalue.Length == hash.Length)
			{
				for (int i = 0; i < hashvalue.Length; i++)
				{
					if (hashvalue[i] != hash[i])
					{
						res = false;
					}
				}
			}
			else
			{
				res = false;
			}

			if (hashvalue.SequenceEqual(hash)) return true;

			return res;
		}
	}
}
