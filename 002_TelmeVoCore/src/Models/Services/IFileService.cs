namespace TelmeVo.Core.Models.Services;

/// <summary>
/// ファイル操作サービスの定義
/// </summary>
public interface IFileService
{
    /// <summary>
    /// The flags choose whether content is decrypted on read or encrypted on write; by default it
    /// is plain.
    /// </summary>
    string ReadAllText(string path, bool isDecrypt = false);
    byte[] ReadAllByte(string path, bool isDecrypt = false);
    bool WriteAllText(string path, string content, bool isEncrypt = false);
    /// <summary>
    /// Like WriteAllText, this write reports success as a bool.
    /// </summary>
    bool WriteAllByte(string path, byte[] data, bool isEncrypt = false);
    bool CreateDirectory(string path);
    void DeleteDirectory(string path);
    string[] GetFiles(string path);
    string[] GetDirectorys(string path);
}
