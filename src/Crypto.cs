/*
 * Wraps PCLCrypto for random bytes, password-based key derivation and AES encryption of text.
 * EncryptAes and DecryptAes both derive their key through CreateDerivedKey with its defaults, so
 * data decrypts only with the same password and salt.
 */
using System.Runtime;
using System.Text;
using PCLCrypto;

namespace rentazo
{
	public static class Crypto
	{
		public static byte[] CreateSalt(uint lengthInBytes)
		{
			return WinRTCrypto.CryptographicBuffer.GenerateRandom((int)lengthInBytes);
		}

		/// <summary>
		/// The defaults give a 32-byte key, the size both AES calls use, with 1000 iterations.
		/// </summary>
		public static byte[] CreateDerivedKey(string password, byte[] salt, int keyLengthInBytes = 32, int iterations = 1000)
		{
			return NetFxCrypto.DeriveBytes.GetBytes(password, salt, iterations, keyLengthInBytes);
		}

		public static byte[] EncryptAes(string data, string password, byte[] salt)
		{
			var symmetricKey = CreateDerivedKey(password, salt);
			var key = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7).CreateSymmetricKey(symmetricKey);
			// Text is UTF-8 encoded before encryption and decoded the same way in DecryptAes.
			return WinRTCrypto.CryptographicEngine.Encrypt(key, Encoding.UTF8.GetBytes(data));
		}
		public static string DecryptAes(byte[] data, string password, byte[] salt)
		{
			var symmetricKey = CreateDerivedKey(password, salt);
			var key = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7).CreateSymmetricKey(symmetricKey);
			var plainText = WinRTCrypto.CryptographicEngine.Decrypt(key, data);
			return Encoding.UTF8.GetString(plainText,0, plainText.Length);
		}

	}
}
