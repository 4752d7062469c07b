/*
 * Represents the fixed 40-byte key-file header and converts it to and from bytes. The value
 * constructor takes the ID and version from the constants and derives PieceCount from the upload
 * and piece lengths. The byte-array constructor goes through the Binay setter, which checks every
 * field before accepting it. ServerSideEncode lives outside the serialized bytes, and neither
 * constructor assigns it, so callers must set it before anything reads it.
 */
using bridge = lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    public class KeyHead
    {
        //*** 定数 ***
        public const string c_KeyFileID = "Bridge KeyFile";
        public const string c_KeyFileVersion_010000 = "010000";

        //*** フィールド ***
        private bool? m_ServerSideEncode;

        //*** プロパティ ***

        public static int RecLength
        {
            get
            {
                // Byte layout: ID 0-13, version 14-19, type 20-23, upload length 24-31, piece
                // length 32-35, piece count 36-39, with the numbers in big-endian order.
                return 14 + 6 + 4 + 8 + 4 + 4;      // 40
            }
        }

        public static string CurrentKeyFileVersion
        {
            get
            {
                return c_KeyFileVersion_010000;
            }
        }

        //*** プロパティ(KeyHead.Binayに格納)***

        public string KeyFileID { get; private set; }
        public string KeyFileVersion { get; private set; }
        public KeyFileTypeCode KeyFileType { get; private set; }
        public long UploadLength { get; private set; }
        public int PieceLength { get; private set; }
        public int PieceCount { get; private set; }                 // UploadLength, PieceLength から計算できるが合わせて格納しておく

        //*** プロパティ(KeyHead.Binayに格納しない)***

        public bool ServerSideEncode
        {
            get
            {
                // Throws until a value has been assigned. KeyRec.SavePieceLength reads this first,
                // so KeyRec.Encode and Decode also need it set.
                if (!m_ServerSideEncode.HasValue)
                {
                    throw new bridge.UserException("ServerSideEncode Not Available");
                }
                return ((bool)m_ServerSideEncode);
            }
            set
            {
                m_ServerSideEncode = value;
            }
        }

        //*** コンストラクタ ***

        public KeyHead(KeyFileTypeCode inKeyFileType, long inUploadLength, int inPieceLength)
        {
            this.KeyFileID = c_KeyFileID;
            this.KeyFileVersion = CurrentKeyFileVersion;
            this.KeyFileType = inKeyFileType;
            this.UploadLength = inUploadLength;
            this.PieceLength = inPieceLength;
            this.PieceCount = GetPieceCount(this.UploadLength, this.PieceLength);
        }

        /// <summary>
        /// Ceiling division. For 100 bytes in 32-byte pieces the quotient is 3; since 3 * 32 = 96
        /// differs from 100, the count becomes 4. A length of 0 gives 0 pieces. A piece length of 0
        /// throws DivideByZeroException.
        /// </summary>
        public static int GetPieceCount(long inFileLength, int inPieceLength)
        {
            long Quotient = inFileLength / inPieceLength;
            if (Quotient * inPieceLength != inFileLength)
            {
                Quotient++;
            }

            return ((int)Quotient);
        }

        public KeyHead(byte[] inBinary)
        {
            this.Binay = inBinary;
        }

        //*** メソッド ***

        public byte[] Binay
        {
            get
            {
                byte[] B = new byte[RecLength];
                // The fixed copy lengths of 14 and 6 match the UTF-8 length of the ID and version
                // constants, so each one fills its slot exactly.
                System.Array.Copy(bridge.ConvertMethod.String2UTF8Byte(this.KeyFileID), 0, B, 0, 14);
                System.Array.Copy(bridge.ConvertMethod.String2UTF8Byte(this.KeyFileVersion), 0, B, 14, 6);
                System.Array.Copy(bridge.ConvertMethod.Int2BigEndianBytes((int)this.KeyFileType), 0, B, 20, 4);
                System.Array.Copy(bridge.ConvertMethod.Long2BigEndianBytes(this.UploadLength), 0, B, 24, 8);
                System.Array.Copy(bridge.ConvertMethod.Int2BigEndianBytes(this.PieceLength), 0, B, 32, 4);
                System.Array.Copy(bridge.ConvertMethod.Int2BigEndianBytes(this.PieceCount), 0, B, 36, 4);
                return B;
            }
            private set
            {
                // The checks run in field order and stop at the first failure, so the message
                // names the earliest bad field.
                if (value.Length != RecLength)
                {
                    throw new InvalidKeyFileException("Invalid KeyFile RecLength:" + value.Length.ToString("#,##0"));
                }

                // FileIDとFileVersion
                byte[] B1 = new byte[14];
                byte[] B2 = new byte[6];
                byte[] B3 = new byte[4];
                byte[] B4 = new byte[8];
                byte[] B5 = new byte[4];
                byte[] B6 = new byte[4];
                System.Array.Copy(value, 0, B1, 0, 14);
                System.Array.Copy(value, 14, B2, 0, 6);
                System.Array.Copy(value, 20, B3, 0, 4);
                System.Array.Copy(value, 24, B4, 0, 8);
                System.Array.Copy(value, 32, B5, 0, 4);
                System.Array.Copy(value, 36, B6, 0, 4);

                this.KeyFileID = bridge.ConvertMethod.UTF8Byte2String(B1);
                if (this.KeyFileID != c_KeyFileID)
                {
                    throw new InvalidKeyFileException("Invalid KeyFile FileID:" + this.KeyFileID);
                }

                this.KeyFileVersion = bridge.ConvertMethod.UTF8Byte2String(B2);
                if (this.KeyFileVersion != c_KeyFileVersion_010000)
                {
                    throw new InvalidKeyFileException("Unknown KeyFile FileVersion:" + this.KeyFileVersion);
                }

                int ft = bridge.ConvertMethod.BigEndianBytes2Int(B3);
                KeyFileTypeCode fttc;
                // Rejects any number that bridge.EnumMethod.TryParse_Number cannot map to a
                // KeyFileTypeCode.
                if (!bridge.EnumMethod.TryParse_Number<KeyFileTypeCode>(ft, out fttc))
                {
                    throw new InvalidKeyFileException("Unknown KeyFile FileType:" + ft.ToString());
                }
                this.KeyFileType = fttc;

                this.UploadLength = bridge.ConvertMethod.BigEndianBytes2Long(B4);
                if (this.UploadLength < 0)
                {
                    throw new InvalidKeyFileException("Invalid Upload Length:" + this.UploadLength.ToString("#,##0"));
                }

                this.PieceLength = bridge.ConvertMethod.BigEndianBytes2Int(B5);
                // Piece length is checked before the count comparison below, so GetPieceCount is
                // never called here with a zero divisor.
                if (this.PieceLength < 1)
                {
                    throw new InvalidKeyFileException("Invalid Piece Length:" + this.PieceLength.ToString("#,##0"));
                }
                this.PieceCount = bridge.ConvertMethod.BigEndianBytes2Int(B6);
                if (this.PieceCount < 0)
                {
                    throw new InvalidKeyFileException("Invalid Piece Count:" + this.PieceCount.ToString("#,##0"));
                }
                // The stored count must equal the one recomputed from the lengths; for example, an
                // upload of 100 with a piece length of 32 must store 4.
                if (this.PieceCount != GetPieceCount(this.UploadLength, this.PieceLength))
                {
                    throw new InvalidKeyFileException("Unmatch Piece Count:" + this.PieceCount.ToString("#,##0") + "="
                        + this.UploadLength.ToString("#,##0") + "/" + this.PieceLength.ToString("#,##0"));

                }
            }
        }
    }
}
