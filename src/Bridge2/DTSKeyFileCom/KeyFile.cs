/*
 * Builds, serializes and parses a key file made of one 40-byte KeyHead followed by one 32-byte
 * KeyRec per piece. SaveKeyFile streams a newly keyed header and its records straight to disk. The
 * constructors build the same structure in memory, either freshly generated or rebuilt from a
 * Base64 string. KeyFileString and Binary are two views of the same bytes: the string setter
 * decodes the Base64 and passes the bytes to the Binary setter, which checks them and splits them
 * into KeyHead and KeyRecs.
 */
using bridge = lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    public class KeyFile
    {
        //*** 定数 ***

        public const string c_KeyFileExtension = ".keyfile";

        //*** 静的メソッド ***

        public static void SaveKeyFile(string inSaveKeyFilePath, KeyFileTypeCode inKeyFileType, long inFileLength, int inPieceLength)
        {
            // FileMode.Create replaces any existing file at the path, and FileShare.None keeps
            // other openers out until the header and all records are written.
            using (var w = new bridge.BinaryWriter(inSaveKeyFilePath, System.IO.FileShare.None, System.IO.FileMode.Create))
            {
                var kh = new KeyHead(inKeyFileType, inFileLength, inPieceLength);
                w.Write(kh.Binay);
                for (int i = 0; i < kh.PieceCount; i++)
                {
                    // Records are written one at a time without building a KeyRec array, and each
                    // one is constructed with newly generated keys.
                    w.Write(new KeyRec(kh, i).Binary);
                }
            }
        }

        //*** プロパティ ***

        public KeyHead KeyHead { get; private set; }
        public KeyRec[] KeyRecs { get; private set; }

        //*** コンストラクタ ***

        public KeyFile(KeyFileTypeCode inKeyFileType, long inFileLength, int inPieceLength)
        {
            this.KeyHead = new KeyHead(inKeyFileType, inFileLength, inPieceLength);
            this.KeyRecs = new KeyRec[this.KeyHead.PieceCount];
            for (int i = 0; i < this.KeyHead.PieceCount; i++)
            {
                this.KeyRecs[i] = new KeyRec(this.KeyHead, i);
            }
        }
        public KeyFile(string inKeyFileString)
        {
            this.KeyFileString = inKeyFileString;
        }

        //*** メソッド ***

        public string KeyFileString
        {
            get
            {
                return bridge.ConvertMethod.Byte2Base64(this.Binary);
            }
            private set
            {
                this.Binary = bridge.ConvertMethod.Base642Byte(value);
            }
        }

        public byte[] Binary
        {
            get
            {
                // Total size is the 40-byte header plus 32 bytes per piece, so 4 pieces give 40 +
                // 4 * 32 = 168 bytes.
                byte[] B = new byte[KeyHead.RecLength + KeyHead.PieceCount * KeyRec.RecLength];
                long P = 0;
                System.Array.Copy(this.KeyHead.Binay, 0, B, P, KeyHead.RecLength); P += KeyHead.RecLength;
                for (int i = 0; i < this.KeyHead.PieceCount; i++)
                {
                    System.Array.Copy(this.KeyRecs[i].Binary, 0, B, P, KeyRec.RecLength); P += KeyRec.RecLength;
                }
                return B;
            }
            private set
            {
                // The header length is checked before slicing, so a short input raises
                // InvalidKeyFileException and not an Array.Copy error.
                if (value.Length < KeyHead.RecLength)
                {
                    throw new InvalidKeyFileException("Invalid Header Length");
                }

                byte[] HB = new byte[KeyHead.RecLength];
                System.Array.Copy(value, 0, HB, 0, KeyHead.RecLength);
                this.KeyHead = new KeyHead(HB);
                // The expected length is built in a long, so PieceCount * 32 cannot overflow int
                // before the comparison.
                long HL = this.KeyHead.PieceCount;
                    HL *= KeyRec.RecLength;
                    HL += KeyHead.RecLength;
                if (value.Length != HL)
                {
                    throw new InvalidKeyFileException("Invalid Rec Length");
                }

                long P = KeyHead.RecLength;
                this.KeyRecs = new KeyRec[this.KeyHead.PieceCount];
                // One buffer is reused for every record. The KeyRec setter copies its bytes out
                // and turns them into hex strings, so overwriting the buffer on the next pass does
                // not change earlier records.
                byte[] RB = new byte[KeyRec.RecLength];
                for (int i = 0; i < this.KeyHead.PieceCount; i++)
                {
                    System.Array.Copy(value, P, RB, 0, KeyRec.RecLength);
                    this.KeyRecs[i] = new KeyRec(this.KeyHead, i, RB);
                    P += KeyRec.RecLength;
                }
            }
        }
    }
}
