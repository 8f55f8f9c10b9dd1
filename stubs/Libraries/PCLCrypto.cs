// Stand-in for PCLCrypto: the members the app calls, handed on to System.Security.Cryptography
// (random bytes, PBKDF2 with SHA1 as PCLCrypto's DeriveBytes, AES-CBC with PKCS7 padding).
using System;
using System.Security.Cryptography;

namespace PCLCrypto
{
    public enum SymmetricAlgorithm
    {
        AesCbcPkcs7
    }

    public interface ICryptographicKey : IDisposable
    {
        int KeySize { get; }
    }

    public static class WinRTCrypto
    {
        public static CryptographicBuffer CryptographicBuffer { get; } = new CryptographicBuffer();
        public static SymmetricKeyAlgorithmProviderFactory SymmetricKeyAlgorithmProvider { get; } = new SymmetricKeyAlgorithmProviderFactory();
        public static CryptographicEngine CryptographicEngine { get; } = new CryptographicEngine();
    }

    public static class NetFxCrypto
    {
        public static DeriveBytes DeriveBytes { get; } = new DeriveBytes();
    }

    public class CryptographicBuffer
    {
        public byte[] GenerateRandom(int length) => RandomNumberGenerator.GetBytes(length);
    }

    public class DeriveBytes
    {
        public byte[] GetBytes(string password, byte[] salt, int iterations, int countBytes)
            => Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, HashAlgorithmName.SHA1, countBytes);
    }

    public class SymmetricKeyAlgorithmProviderFactory
    {
        /// <summary>
        /// The algorithm argument is ignored, so every provider makes AES-CBC keys with PKCS7
        /// padding; PCLCrypto itself offers many algorithms and gives a provider for the one asked
        /// for.
        /// </summary>
        public SymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm) => new SymmetricKeyAlgorithmProvider();
    }

    public class SymmetricKeyAlgorithmProvider
    {
        public ICryptographicKey CreateSymmetricKey(byte[] keyMaterial) => new AesKey(keyMaterial);
    }

    public class CryptographicEngine
    {
        public byte[] Encrypt(ICryptographicKey key, byte[] data, byte[] iv = null)
        {
            using (var aes = ((AesKey)key).Create())
                return aes.EncryptCbc(data, iv ?? new byte[aes.BlockSize / 8], PaddingMode.PKCS7);
        }

        public byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv = null)
        {
            using (var aes = ((AesKey)key).Create())
                return aes.DecryptCbc(data, iv ?? new byte[aes.BlockSize / 8], PaddingMode.PKCS7);
        }
    }

    class AesKey : ICryptographicKey
    {
        readonly byte[] key;

        public AesKey(byte[] key)
        {
            this.key = (byte[])key.Clone();
        }

        public int KeySize => key.Length * 8;

        public Aes Create()
        {
            var aes = Aes.Create();
            aes.Key = key;
            return aes;
        }

        public void Dispose()
        {
        }
    }
}
