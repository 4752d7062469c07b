/*
 * Command-line demo that returns 2 with a usage message unless given a path and an integer piece
 * length, and 0 after walking every record; the key file is written first, then read back while
 * the source file stays open for seeking.
 */
namespace lorrevia.com.DTS.Sample
{
    public static class Program
    {
        //*** 静的メソッド ***

        // <file> の鍵ファイルを <file>.keyfile に書き、各ピースを鍵レコードで暗号化・復号して一行ずつ表示する
        public static int Main(string[] inArgs)
        {
            int PieceLength;
            if (inArgs.Length != 2 || !int.TryParse(inArgs[1], out PieceLength))
            {
                System.Console.Error.WriteLine("usage: dotnet run --project src/Bridge2/DTSKeyFileSample -- <file> <pieceLength>");
                return 2;
            }

            string FilePath = inArgs[0];
            string KeyFilePath = FilePath + Common.KeyFile.c_KeyFileExtension;
            // The upload length is the file's current size, so a 100-byte file with piece length
            // 30 yields four records.
            Common.KeyFile.SaveKeyFile(KeyFilePath, Common.KeyFileTypeCode.DataFile, new System.IO.FileInfo(FilePath).Length, PieceLength);

            using (var r = new Common.KeyFileReader(KeyFilePath))
            using (var f = System.IO.File.OpenRead(FilePath))
            {
                Common.KeyHead kh = r.KeyHead;
                // The test shows this header flag changes what records encode to, so it is set
                // before the loop.
                kh.ServerSideEncode = false;
                System.Console.WriteLine("type=" + kh.KeyFileType + " upload=" + kh.UploadLength + " piece=" + kh.PieceLength + " count=" + kh.PieceCount);
                while (r.Read())
                {
                    Common.KeyRec rec = r.KeyRec;
                    byte[] piece = new byte[rec.PieceLength];
                    f.Position = rec.PiecePosition;
                    // ReadExactly throws if the file has become shorter than the record's range.
                    f.ReadExactly(piece);
                    byte[] E = rec.Encode(piece);
                    bool match = System.Linq.Enumerable.SequenceEqual(rec.Decode(E), piece);
                    System.Console.WriteLine("piece=" + rec.PieceNumber + " position=" + rec.PiecePosition + " length=" + rec.PieceLength
                        + " save=" + rec.SavePieceLength + " encoded=" + E.Length + " decode=" + (match ? "match" : "MISMATCH"));
                }
            }
            return 0;
        }
    }
}
