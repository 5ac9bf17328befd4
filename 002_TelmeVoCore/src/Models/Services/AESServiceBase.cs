/*
 * Base for implementations of the IAESService contract, which FileServiceBase resolves for
 * encrypted reads and writes. Subclasses supply string-to-bytes encryption and bytes-to-string
 * decryption. This class fixes AES-256 with 128-bit blocks and turns dash-separated hex strings
 * into byte arrays for the key and IV. IsDataLoaded is left for subclasses to set once their key
 * material is ready.
 */
using System.Security.Cryptography;

using Newtonsoft.Json;

namespace TelmeVo.Core.Models.Services
{
    public abstract class AESServiceBase:IAESService
    {
        //AES-256だよ！
        protected const int KeySize = 256;
        /// <summary>
        /// Block size is in bits. AES always uses 128-bit blocks, so the IV must be 16 bytes.
        /// </summary>
        protected const int BlockSize = 128;
        protected const int ProcessByte = 1024;

        //key作成用のstring
        protected const string KeyString = "00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00";
        //iv作成用のstring
        protected const string IVString = "00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00";

        //正常に暗号化情報のロードが完了しているかどうか
        //trueならロード完了、falseなら未完了
        protected bool IsDataLoaded = false;

        //復号処理
        public abstract string DecryptToStringWithAES(byte[] source);
        //暗号化処理
        //暗号化した情報をencodeしてjsonに突っ込む
        public abstract byte[] EncryptStringWithAES(string source);
        //持ってた"-"区切りの文字列をArray.Byteに変換する
        //Xorかけて持っておきたいのでスペース区切りを取る関数ではなく
        //ここでArray.Byteに変換するようにしてみた
        protected virtual byte[] CreateBinaryFormString(string data)
        {
            // Null or empty input yields null, not an empty array.
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            var dataSpl = data.Split(new char[] { '-' });
            // Each dash-separated piece is parsed as hexadecimal, so "0A-FF" gives {0x0A, 0xFF}. A
            // piece that is not hex, or is larger than FF, makes Convert.ToByte throw, and the
            // exception reaches the caller.
            return  dataSpl.Select(b =>
              {
                  return Convert.ToByte(b, 16);
              })
            .ToArray();
        }

        public static readonly int AesKeyVersion = 1;
    }
}
