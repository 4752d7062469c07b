/*
 * Opens a file write-only with a caller-chosen mode and sharing, and writes whole byte arrays at
 * the current position; Dispose closes it.
 */
namespace lorrevia.com.Bridge.Common
{
    public class BinaryWriter : DisposeBase
    {
        //*** フィールド ***

        private readonly System.IO.FileStream m_FileStream;

        //*** コンストラクタ ***

        public BinaryWriter(string inFilePath, System.IO.FileShare inFileShare, System.IO.FileMode inFileMode)
        {
            // The mode decides create, truncate or append behaviour.
            this.m_FileStream = new System.IO.FileStream(inFilePath, inFileMode, System.IO.FileAccess.Write, inFileShare);
            this.AddRelease(this.m_FileStream.Dispose);
        }

        //*** メソッド ***

        public void Write(byte[] inBytes)
        {
            this.m_FileStream.Write(inBytes, 0, inBytes.Length);
        }
    }
}
