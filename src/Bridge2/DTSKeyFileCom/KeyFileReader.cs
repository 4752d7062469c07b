/*
 * Reads a key file from disk in order. The constructor opens the file, then reads and checks the
 * 40-byte header into KeyHead. Each Read call then loads the next 32-byte record into KeyRec,
 * numbering pieces from zero. The file is opened with read, write and delete sharing, so others
 * can still use it while it is being read.
 */
using bridge = lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    public class KeyFileReader : bridge.DisposeBase
    {
        //*** フィールド ***

        private bridge.BinaryReader m_BinaryReader;
        private int m_PieceNumber;

        //*** プロパティ ***

        public string FilePath
        {
            get { return this.m_BinaryReader.FilePath; }
        }

        public long FileLength
        {
            get { return this.m_BinaryReader.FileLength; }
        }

        public KeyHead KeyHead { get; private set;}
        public KeyRec KeyRec { get; private set; }

        //*** コンストラクタ ***

        public KeyFileReader(string inKeyFilePath)
        {
            // doRelease is registered with the base class before the file is opened, and it
            // disposes the reader only if one was created.
            this.AddRelease(doRelease);

            this.m_BinaryReader = new bridge.BinaryReader(inKeyFilePath, System.IO.FileShare.Read | System.IO.FileShare.Write | System.IO.FileShare.Delete);
            if (!this.m_BinaryReader.Read(KeyHead.RecLength))
            {
                throw new InvalidKeyFileException("Header Record Not Found:" + inKeyFilePath);
            }
            KeyHead = new KeyHead(this.m_BinaryReader.Binary);
            this.m_PieceNumber = 0;
        }
        private void doRelease()
        {
            if (this.m_BinaryReader != null)
            {
                this.m_BinaryReader.Dispose();
            }
        }

        //*** メソッド ***

        public bool Read()
        {
            // Returns false when the underlying reader reports no further record, and leaves
            // KeyRec and the piece counter unchanged. The header's PieceCount is not consulted
            // here.
            if (!this.m_BinaryReader.Read(KeyRec.RecLength))
            {
                return false;
            }
            this.KeyRec = new KeyRec(this.KeyHead, this.m_PieceNumber, this.m_BinaryReader.Binary);
            this.m_PieceNumber++;

            return true;
        }
    }
}
