/*
 * AES-CBC encryption of byte arrays under a key derived once in the constructor; Encode and Decode
 * each build a short-lived Aes instance, so only the readonly key and padding mode are shared
 * between calls.
 */
namespace lorrevia.com.Bridge.Common
{
    public class CryptoP2
    {
        //*** 列挙 ***

        public enum PaddingCode : int
        {
            /// <summary>
            /// Its value is PKCS7's, so casting back in the constructor yields PKCS7.
            /// </summary>
            Padding = (int)System.Security.Cryptography.PaddingMode.PKCS7
        }

        //*** フィールド ***

        private readonly byte[] m_Key;
        private readonly System.Security.Cryptography.PaddingMode m_PaddingMode;

        //*** コンストラクタ ***

        // 鍵は鍵文字列のみから求める(同じ鍵文字列を持つ側で復号できる)。IVは暗号化ごとの乱数で、暗号文の先頭16バイトに置く
        public CryptoP2(string inKey, PaddingCode inPaddingCode)
        {
            byte[] H = System.Security.Cryptography.SHA384.HashData(ConvertMethod.String2UTF8Byte(inKey));
            this.m_Key = new byte[32];
            // SHA-384 gives 48 bytes; the first 32 make an AES-256 key.
            System.Array.Copy(H, 0, this.m_Key, 0, 32);
            this.m_PaddingMode = (System.Security.Cryptography.PaddingMode)inPaddingCode;
        }

        //*** メソッド ***

        public byte[] Encode(byte[] inBytes)
        {
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = this.m_Key;
                byte[] IV = System.Security.Cryptography.RandomNumberGenerator.GetBytes(16);
                // PKCS7 always pads: 10 input bytes give 16 of ciphertext, 32 in all with the IV;
                // 16 input bytes give 48 in all.
                byte[] E = aes.EncryptCbc(inBytes, IV, this.m_PaddingMode);
                byte[] B = new byte[16 + E.Length];
                System.Array.Copy(IV, 0, B, 0, 16);
                System.Array.Copy(E, 0, B, 16, E.Length);
                return B;
            }
        }
        public byte[] Decode(byte[] inBytes)
        {
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = this.m_Key;
                // Input under 16 bytes throws; a wrong key or damaged data can throw
                // CryptographicException on the padding check.
                return aes.DecryptCbc(inBytes[16..], inBytes[..16], this.m_PaddingMode);
            }
        }
    }
}
