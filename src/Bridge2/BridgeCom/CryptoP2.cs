namespace lorrevia.com.Bridge.Common
{
    public class CryptoP2
    {
        //*** 列挙 ***

        public enum PaddingCode : int
        {
            Padding = (int)System.Security.Cryptography.PaddingMode.PKCS7
        }

        //*** フィールド ***

        private readonly byte[] m_Key;
        private readonly byte[] m_IV;
        private readonly System.Security.Cryptography.PaddingMode m_PaddingMode;

        //*** コンストラクタ ***

        // 鍵とIVは鍵文字列のみから求める(同じ鍵文字列を持つ側で復号できる)
        public CryptoP2(string inKey, PaddingCode inPaddingCode)
        {
            byte[] H = System.Security.Cryptography.SHA384.HashData(ConvertMethod.String2UTF8Byte(inKey));
            this.m_Key = new byte[32];
            this.m_IV = new byte[16];
            System.Array.Copy(H, 0, this.m_Key, 0, 32);
            System.Array.Copy(H, 32, this.m_IV, 0, 16);
            this.m_PaddingMode = (System.Security.Cryptography.PaddingMode)inPaddingCode;
        }

        //*** メソッド ***

        public byte[] Encode(byte[] inBytes)
        {
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = this.m_Key;
                return aes.EncryptCbc(inBytes, this.m_IV, this.m_PaddingMode);
            }
        }
        public byte[] Decode(byte[] inBytes)
        {
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = this.m_Key;
                return aes.DecryptCbc(inBytes, this.m_IV, this.m_PaddingMode);
            }
        }
    }
}
