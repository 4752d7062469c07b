/*
 * Opens an existing file read-only and reads it forward in fixed-size blocks, each successful Read
 * leaving its block in Binary; Dispose closes the stream through the DisposeBase release list.
 */
namespace lorrevia.com.Bridge.Common
{
    public class BinaryReader : DisposeBase
    {
        //*** フィールド ***

        private readonly System.IO.FileStream m_FileStream;

        //*** プロパティ ***

        public string FilePath { get; private set; }
        public byte[] Binary { get; private set; }

        public long FileLength
        {
            get { return this.m_FileStream.Length; }
        }

        //*** コンストラクタ ***

        public BinaryReader(string inFilePath, System.IO.FileShare inFileShare)
        {
            this.FilePath = inFilePath;
            this.m_FileStream = new System.IO.FileStream(inFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, inFileShare);
            this.AddRelease(this.m_FileStream.Dispose);
        }

        //*** メソッド ***

        public bool Read(int inLength)
        {
            byte[] B = new byte[inLength];
            // A short read at end of file returns false and leaves Binary holding the previous
            // block.
            if (this.m_FileStream.ReadAtLeast(B, inLength, false) < inLength)
            {
                return false;
            }
            this.Binary = B;
            return true;
        }
    }
}
