/*
 * Encrypts and decrypts data with AES-256 in CBC mode with PKCS7 padding, using a key and IV read
 * once in the constructor through the base class's CreateBinaryFormString. IsDataLoaded, set by
 * LoadKeyAndIV, gates every transform: without both values, encryption returns an empty array and
 * decryption an empty string. Exceptions inside a transform are caught and turned into those same
 * empty results.
 */
using TelmeVo.Core.Models.Services;
using System.Security.Cryptography;
using System.Text;

namespace TelmeVo.android.ServicesProvider
{
    public class AESServiceProvider : AESServiceBase
    {
        /// <summary>
        /// One Aes object holds the key and IV, and each call creates a fresh encryptor or
        /// decryptor from it.
        /// </summary>
        readonly Aes AesCryptoService;
        public AESServiceProvider() 
        {
            AesCryptoService = Aes.Create();
            AesCryptoService.KeySize = 256;
            AesCryptoService.Mode = CipherMode.CBC;
            AesCryptoService.Padding = PaddingMode.PKCS7;
            LoadKeyAndIV();
        }
        void LoadKeyAndIV()
        {
            var key = CreateBinaryFormString("AES_KEY_PLACEHOLDER");
            var iv = CreateBinaryFormString("AES_IV_PLACEHOLDER");
            // Both values must be present; if either is null, nothing is assigned and IsDataLoaded
            // stays false, so every transform returns an empty result.
            IsDataLoaded = (key != null && iv != null);
            if (IsDataLoaded)
            {
                AesCryptoService.Key = key;
                AesCryptoService.IV = iv;
            }
        }
        public override string DecryptToStringWithAES(byte[] source)
        {
            var res = DecryptToByteWithAES(source);
            // Null covers three cases: no key loaded, null or empty input, or a failed transform
            // such as bad padding from a wrong key. Each of them becomes an empty string.
            if (res == null)
                return string.Empty;
            return Encoding.UTF8.GetString(res);
        }

        byte[]? DecryptToByteWithAES(byte[] source)
        {
            if (!IsDataLoaded || (source is null or { Length: 0 }))
                return null;
            try
            {
                using (var encryptorTransform = AesCryptoService.CreateDecryptor())
                {
                    var res = encryptorTransform.TransformFinalBlock(source, 0, source.Length);
                    return res;
                }
            }
            catch 
            {
                return null;
            }
        }

        public override byte[] EncryptStringWithAES(string source)
        {
            // source must not be null, because GetBytes throws before the guarded code runs. An
            // empty string still yields one 16-byte block, since PKCS7 always adds padding.
            return EncryptByteWithAES(Encoding.UTF8.GetBytes(source));
        }
        public byte[] EncryptByteWithAES(byte[] source)
        {
            if (!IsDataLoaded)
                return new byte[0];
            try
            {
                using (var encryptorTransform = AesCryptoService.CreateEncryptor())
                {
                    var res = encryptorTransform.TransformFinalBlock(source, 0, source.Length);
                    encryptorTransform.Dispose();
                    return res;
                }
            }
            catch 
            {
                return new byte[0];
            }
        }
    }
}
