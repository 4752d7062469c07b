/*
 * xUnit tests for the key-file types, each working in its own temporary directory: they save a key
 * file for a 100-byte upload in 30-byte pieces, read it back record by record, rebuild it from its
 * string form, encode and decode every piece, and corrupt single header fields to check they are
 * rejected.
 */
using Xunit;

namespace lorrevia.com.DTS.Common.Tests
{
    public class KeyFileTests : System.IDisposable
    {
        //*** フィールド ***

        private readonly string m_Dir = System.IO.Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            System.IO.Directory.Delete(this.m_Dir, true);
        }

        private string doSave(long inUploadLength, int inPieceLength)
        {
            string P = System.IO.Path.Combine(this.m_Dir, "upload" + KeyFile.c_KeyFileExtension);
            KeyFile.SaveKeyFile(P, KeyFileTypeCode.DataFile, inUploadLength, inPieceLength);
            return P;
        }

        //*** 保存・読込・文字列・暗号化 ***

        [Fact]
        public void SaveKeyFile_WritesHeaderAndOneRecordPerPiece()
        {
            byte[] B = System.IO.File.ReadAllBytes(this.doSave(100, 30));

            // 100 bytes in 30-byte pieces need ceil(100/30) = 4 records: 30, 30, 30 and 10.
            Assert.Equal(KeyHead.RecLength + 4 * KeyRec.RecLength, B.Length);
            Assert.Equal("Bridge KeyFile010000", System.Text.Encoding.UTF8.GetString(B, 0, 20));
            // After the 20-byte ID text come big-endian fields: type 100 for DataFile at 20,
            // upload length 100 in 8 bytes at 24, piece length 30 at 32 and piece count 4 at 36.
            Assert.Equal(new byte[] { 0, 0, 0, 100, 0, 0, 0, 0, 0, 0, 0, 100, 0, 0, 0, 30, 0, 0, 0, 4 }, B[20..KeyHead.RecLength]);
        }

        [Fact]
        public void KeyFileReader_ReadsEachRecordThenFalse()
        {
            string P = this.doSave(100, 30);
            var r = new KeyFileReader(P);
            using (r)
            {
                Assert.Equal(P, r.FilePath);
                Assert.Equal(KeyHead.RecLength + 4 * KeyRec.RecLength, r.FileLength);
                Assert.Equal(KeyFileTypeCode.DataFile, r.KeyHead.KeyFileType);
                for (int i = 0; i < 4; i++)
                {
                    Assert.True(r.Read());
                    Assert.Equal(i, r.KeyRec.PieceNumber);
                    // Positions step by the piece length: 0, 30, 60, 90.
                    Assert.Equal(i * 30L, r.KeyRec.PiecePosition);
                    Assert.Equal(i < 3 ? 30 : 10, r.KeyRec.PieceLength);
                    Assert.Matches("^[0-9a-f]{32}$", r.KeyRec.AccessKey);
                }
                // After the last record Read reports false rather than throwing.
                Assert.False(r.Read());
            }
            // Disposing the reader closes its stream, so the length can no longer be read.
            Assert.Throws<System.ObjectDisposedException>(() => r.FileLength);

            // A file one byte shorter than the header is refused in the constructor.
            System.IO.File.WriteAllBytes(P, new byte[KeyHead.RecLength - 1]);
            Assert.Throws<InvalidKeyFileException>(() => new KeyFileReader(P));
        }

        [Fact]
        public void KeyFileString_GivesBackSameHeaderAndKeys()
        {
            var kf = new KeyFile(KeyFileTypeCode.KeyFile, 100, 30);
            // Rebuilding from KeyFileString must give back identical bytes, including the random
            // keys.
            var back = new KeyFile(kf.KeyFileString);

            Assert.Equal(kf.Binary, back.Binary);
            Assert.Equal(KeyFileTypeCode.KeyFile, back.KeyHead.KeyFileType);
            Assert.Equal(kf.KeyRecs[3].AccessKey, back.KeyRecs[3].AccessKey);
            Assert.Equal(kf.KeyRecs[3].EncodeKey, back.KeyRecs[3].EncodeKey);
            Assert.Equal(10, back.KeyRecs[3].PieceLength);

            // Dropping one byte of the last record or cutting into the header must both be
            // rejected.
            Assert.Throws<InvalidKeyFileException>(() => new KeyFile(System.Convert.ToBase64String(kf.Binary[..^1])));
            Assert.Throws<InvalidKeyFileException>(() => new KeyFile(System.Convert.ToBase64String(kf.Binary[..(KeyHead.RecLength - 1)])));
        }

        [Theory]
        [InlineData(false, 64)]
        [InlineData(true, 32)]
        public void EncodeDecode_GivesBackEachPieceWithKeyReadBack(bool inServerSideEncode, int inLastEncodedLength)
        {
            var kf = new KeyFile(KeyFileTypeCode.DataFile, 100, 30);
            var back = new KeyFile(kf.KeyFileString);
            // On the rebuilt file, SavePieceLength throws UserException while ServerSideEncode is
            // still unset.
            Assert.Throws<Bridge.Common.UserException>(() => back.KeyRecs[0].SavePieceLength);
            kf.KeyHead.ServerSideEncode = inServerSideEncode;
            back.KeyHead.ServerSideEncode = inServerSideEncode;

            byte[] upload = new byte[100];
            new System.Random(1).NextBytes(upload);
            byte[] E = null;
            foreach (KeyRec rec in kf.KeyRecs)
            {
                byte[] piece = upload[(int)rec.PiecePosition..(int)(rec.PiecePosition + rec.PieceLength)];
                E = rec.Encode(piece);
                // Bytes after the first 16 must differ from the plain piece.
                Assert.NotEqual(piece, E[16..(16 + rec.PieceLength)]);
                // Two encodings of the same piece must differ.
                Assert.NotEqual(E, rec.Encode(piece));
                // The copy rebuilt from the string decodes it, so its keys match the originals.
                Assert.Equal(piece, back.KeyRecs[rec.PieceNumber].Decode(E));
            }
            // E is left from the 10-byte last piece: 32 bytes with ServerSideEncode set, 64
            // without.
            Assert.Equal(inLastEncodedLength, E.Length);
        }

        //*** ヘッダの検査 ***

        [Theory]
        [InlineData(0, new byte[] { 0x58 })]                    // KeyFileID
        [InlineData(14, new byte[] { 0x39 })]                   // KeyFileVersion
        [InlineData(20, new byte[] { 0, 0, 0x01, 0xF4 })]       // KeyFileType 500
        [InlineData(24, new byte[] { 0xFF })]                   // UploadLength < 0
        [InlineData(32, new byte[] { 0, 0, 0, 0 })]             // PieceLength < 1
        [InlineData(36, new byte[] { 0xFF, 0xFF, 0xFF, 0xFF })] // PieceCount < 0
        [InlineData(36, new byte[] { 0, 0, 0, 5 })]             // PieceCount != 100/30
        public void KeyHead_RejectsBadField(int inOffset, byte[] inBytes)
        {
            // Starts from a valid header and overwrites one field at the given offset.
            byte[] B = new KeyHead(KeyFileTypeCode.DataFile, 100, 30).Binay;
            System.Array.Copy(inBytes, 0, B, inOffset, inBytes.Length);

            Assert.Throws<InvalidKeyFileException>(() => new KeyHead(B));
        }
    }
}
