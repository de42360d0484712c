// Stand-in for BlowfishLibrary.BlowFish, the device's Blowfish library. It does real Blowfish
// (CBC, PKCS7 padding, a random IV before the cipher text) through BouncyCastle's BlowfishEngine.
// The key is the SHA-256 of the password's UTF-8 bytes, so any password of 1 to 100 characters
// fits Blowfish's key size. The cipher text is Base64, which is safe in XML. 1 means it worked,
// 0 that it did not; it never throws.
using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace BlowfishLibrary
{
	public class BlowFish
	{
		private const int BlockSize = 8;
		private byte[] key;

		public void SetPassword(string password)
		{
			using (SHA256 sha = SHA256.Create())
			{
				key = sha.ComputeHash(Encoding.UTF8.GetBytes(password));
			}
		}

		public int EncryptStr(ref string plain, ref string cipher)
		{
			try
			{
				byte[] iv = new byte[BlockSize];
				using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				{
					rng.GetBytes(iv);
				}
				byte[] body = Run(true, iv, Encoding.UTF8.GetBytes(plain), 0);
				byte[] result = new byte[BlockSize + body.Length];
				Buffer.BlockCopy(iv, 0, result, 0, BlockSize);
				Buffer.BlockCopy(body, 0, result, BlockSize, body.Length);
				cipher = Convert.ToBase64String(result);
				return 1;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		public int DecryptStr(ref string cipher, ref string plain)
		{
			try
			{
				byte[] data = Convert.FromBase64String(cipher);
				if (data.Length < 2 * BlockSize || data.Length % BlockSize != 0)
				{
					return 0;
				}
				byte[] iv = new byte[BlockSize];
				Buffer.BlockCopy(data, 0, iv, 0, BlockSize);
				// A wrong key shows as bad padding or as bytes that are no UTF-8 text.
				plain = new UTF8Encoding(false, true).GetString(Run(false, iv, data, BlockSize));
				return 1;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		private byte[] Run(bool encrypt, byte[] iv, byte[] input, int offset)
		{
			IBufferedCipher bf = new PaddedBufferedBlockCipher(new CbcBlockCipher(new BlowfishEngine()), new Pkcs7Padding());
			bf.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
			return bf.DoFinal(input, offset, input.Length - offset);
		}
	}
}
