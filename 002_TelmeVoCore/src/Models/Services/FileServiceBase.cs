/*
 * Wraps System.IO file and directory calls and adds optional encryption. An encrypted write turns
 * the bytes into Base64 text, encrypts that text with the IAESService resolved through ICM, and
 * stores the result. An encrypted read reverses each step, so isDecrypt only round-trips files
 * written with isEncrypt. The read and write methods catch every exception and report failure as
 * null or false. The listing methods let exceptions through to the caller.
 */
using TelmeVo.Core.Models.Common;

using System.Text;

namespace TelmeVo.Core.Models.Services
{
    public class FileServiceBase : IFileService
    {
        public string ReadAllText(string path, bool isDecrypt = false)
        {
            try
            {
                if (isDecrypt)
                {
                    // Decrypted bytes are decoded with Encoding.Default, which is UTF-8 on .NET
                    // Core. That matches the UTF-8 encoding WriteAllText uses when encrypting.
                    return Encoding.Default.GetString(ReadAllByte(path, true));
                }
                else
                {
                    return System.IO.File.ReadAllText(path);
                }
            }
            catch
            {
                return null;
            }
        }

        public byte[] ReadAllByte(string path, bool isDecrypt = false)
        {
            try
            {
                //raw data
                var bytes = System.IO.File.ReadAllBytes(path);
                // Decryption yields the Base64 text that WriteAllByte produced, and decoding it
                // restores the original bytes. Malformed Base64, or any failure in decryption,
                // ends in the catch and returns null.
                if (isDecrypt)
                {
                    //一回encode=DataWriteで
                    //テキストですよって書いていたものを
                    //bytes→decryptするのではなく、
                    //ただしくbase64に戻してやることで
                    return Convert.FromBase64String(ICM.Resolve<IAESService>().DecryptToStringWithAES(bytes));
                }
                return bytes;
            }
            catch
            {
                return null;
            }
        }

        public bool WriteAllText(string path, string content, bool isEncrypt = false)
        {
            try
            {
                if (isEncrypt)
                {
                    // The encrypted path delegates to WriteAllByte, so its true or false result is
                    // returned as is.
                    return WriteAllByte(path, Encoding.UTF8.GetBytes(content), true);
                }
                else
                {
                    System.IO.File.WriteAllText(path, content);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool WriteAllByte(string path, byte[] data, bool isEncrypt = false)
        {
            try
            {
                var binData = data;
                if (isEncrypt)
                {
                    //一旦binData化したものをb64化して
                    var str = Convert.ToBase64String(data);
                    //そこから暗号化かける
                    binData = ICM.Resolve<IAESService>().EncryptStringWithAES(str);
                }
                // The parent folder is created first. For a bare file name, GetDirectoryName gives
                // an empty string and CreateDirectory returns false. The write still goes ahead,
                // relative to the current directory.
                var directoryPath = Path.GetDirectoryName(path);
                CreateDirectory(directoryPath);
                System.IO.File.WriteAllBytes(path, binData);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool CreateDirectory(string path)
        {
            // An existing directory counts as success, so repeated calls are harmless.
            if (System.IO.Directory.Exists(path))
            {
                return true;
            }
            else
            {
                try
                {
                    System.IO.Directory.CreateDirectory(path);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        public void DeleteDirectory(string path)
        {
            try
            {
                // Deletes recursively, including all contents. A missing folder or any other error
                // is ignored.
                System.IO.Directory.Delete(path, true);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Returns files directly inside path, each prefixed with path, without descending into
        /// subfolders. A missing folder throws DirectoryNotFoundException to the caller.
        /// </summary>
        public string[] GetFiles(string path)
        {
            // 取得
            return System.IO.Directory.GetFiles(path);
        }

        public string[] GetDirectorys(string path)
        {
            return System.IO.Directory.GetDirectories(path);
        }
    }
}
