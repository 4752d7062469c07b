/*
 * Holds the keys for one piece of the upload and encodes or decodes that piece's bytes. Position
 * and length come from the piece number and the KeyHead. AccessKey and EncodeKey are either new
 * GUID strings or are read back as hex from a 32-byte record. Encode pads a piece to
 * SavePieceLength and passes it to bridge.CryptoP2 keyed by EncodeKey; Decode runs CryptoP2 and
 * then trims the result back to PieceLength.
 */
using bridge = lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    public class KeyRec
    {
        //*** フィールド ***

        private readonly byte[] c_PaddingData = new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18, 0x19, 0x20, 0x21, 0x22, 0x23, 0x24, 0x25, 0x26, 0x27, 0x28, 0x29, 0x30, 0x31 };
        private int? m_SavePieceLength;

        //*** プロパティ ***

        public static int RecLength
        {
            get
            {
                return 16 + 16;         // 32
            }
        }

        //*** プロパティ(PieceNumber,KeyHeadから算出) ***

        public KeyHead KeyHead { get;  private set; }
        public int PieceNumber { get;  private set;}
        public long PiecePosition { get; private set; }
        public int PieceLength { get; private set; }
        public int SavePieceLength 
        {
            get
            {
                // When ServerSideEncode is true, no rounding is applied and the piece is saved at
                // its own length.
                if (this.KeyHead.ServerSideEncode)
                {
                    return PieceLength;
                }

                if (m_SavePieceLength != null)
                {
                    return (int)m_SavePieceLength;
                }

                // Rounds up to a multiple of 32 and caches the result: a PieceLength of 4 gives Q
                // = 0 and so 32, while 64 stays 64.
                int Q = PieceLength / 32 * 32;
                if (PieceLength == Q)
                {
                    m_SavePieceLength = PieceLength;
                }
                else
                {
                    m_SavePieceLength = Q + 32;
                }
                return (int)m_SavePieceLength;
            }
        }

        //*** プロパティ(KeyRec.Binaryに格納) ***

        public string AccessKey { get;  private set; }
        public string EncodeKey { get;  private set; }

        //*** コンストラクタ ***

        public KeyRec(KeyHead inKeyHead, int inPieceNumber)
        {
            this.KeyHead = inKeyHead;
            this.PieceNumber = inPieceNumber;
            doSetPiecePositionLength();
            this.AccessKey = bridge.GUID.GetGUID();
            this.EncodeKey = bridge.GUID.GetGUID();
        }

        private void doSetPiecePositionLength()
        {
            // Position is stored in a long before the multiply, so piece number times piece length
            // does not overflow int.
            this.PiecePosition = this.PieceNumber;
            this.PiecePosition *= this.KeyHead.PieceLength;

            // Only the last piece can be shorter: with an upload of 100 and a piece length of 32,
            // piece 3 starts at 96 and gets 100 - 96 = 4 bytes.
            long R = this.KeyHead.UploadLength - this.PiecePosition;
            if (R < this.KeyHead.PieceLength)
            {
                this.PieceLength = (int)R;
            }
            else
            {
                this.PieceLength = this.KeyHead.PieceLength;
            }
        }

        public KeyRec(KeyHead inKeyHead, int inPieceNumber, byte[] inBinary)
        {
            this.KeyHead = inKeyHead;
            this.PieceNumber = inPieceNumber;
            doSetPiecePositionLength();
            this.Binary = inBinary;
        }

        //*** メソッド ***

        public byte[] Binary
        {
            get
            {
                byte[] B = new byte[RecLength];
                // Each key string is converted from hex and its first 16 bytes are stored, the
                // access key in bytes 0-15 and the encode key in bytes 16-31.
                byte[] A = bridge.ConvertMethod.HexString2Byte(this.AccessKey);
                byte[] E = bridge.ConvertMethod.HexString2Byte(this.EncodeKey);
                System.Array.Copy(A, 0, B, 0, 16);
                System.Array.Copy(E, 0, B, 16, 16);
                return B;
            }
            private set
            {
                byte[] A = new byte[16];
                byte[] E = new byte[16];
                System.Array.Copy(value, 0, A, 0, 16);
                System.Array.Copy(value, 16, E, 0, 16);
                this.AccessKey = bridge.ConvertMethod.Byte2HexString(A);
                this.EncodeKey = bridge.ConvertMethod.Byte2HexString(E);
            }
        }

        public byte[] Encode(byte[] inBytes)
        {
            byte[] B;
            // When no padding is needed, the caller's array is passed through unchanged; otherwise
            // inBytes must hold at least PieceLength bytes.
            if (this.SavePieceLength == this.PieceLength)
            {
                B = inBytes;
            }
            else
            {
                B = new byte[this.SavePieceLength];
                System.Array.Copy(inBytes, 0, B, 0, this.PieceLength);
                System.Array.Copy(this.c_PaddingData, 0, B, this.PieceLength, this.SavePieceLength - this.PieceLength);
            }
            return (new bridge.CryptoP2(this.EncodeKey, bridge.CryptoP2.PaddingCode.Padding)).Encode(B);
        }
        public byte[] Decode(byte[] inBytes)
        {
            byte[] D = (new bridge.CryptoP2(this.EncodeKey, bridge.CryptoP2.PaddingCode.Padding)).Decode(inBytes);
            // Trimming relies on ServerSideEncode having the same value as when the piece was
            // encoded; any decoded bytes past PieceLength are the padding.
            if (this.SavePieceLength == this.PieceLength)
            {
                return D;
            }
            else
            {
                byte[] B = new byte[this.PieceLength];
                System.Array.Copy(D, 0, B, 0, this.PieceLength);
                return B;
            }
        }
    }
}
