/*
 * Thin wrappers over the runtime's converters for Base64, UTF-8, big-endian integers and lowercase
 * hex, used to turn values into bytes and back.
 */
namespace lorrevia.com.Bridge.Common
{
    public static class ConvertMethod
    {
        //*** 静的メソッド(Base64) ***

        public static string Byte2Base64(byte[] inBytes)
        {
            return System.Convert.ToBase64String(inBytes);
        }
        public static byte[] Base642Byte(string inBase64)
        {
            return System.Convert.FromBase64String(inBase64);
        }

        //*** 静的メソッド(UTF8) ***

        public static byte[] String2UTF8Byte(string inString)
        {
            return System.Text.Encoding.UTF8.GetBytes(inString);
        }
        public static string UTF8Byte2String(byte[] inBytes)
        {
            // Invalid UTF-8 sequences decode to replacement characters rather than throwing.
            return System.Text.Encoding.UTF8.GetString(inBytes);
        }

        //*** 静的メソッド(BigEndian) ***

        public static byte[] Int2BigEndianBytes(int inValue)
        {
            byte[] B = new byte[4];
            // Most significant byte first: 100 becomes {0, 0, 0, 100} and -1 becomes four 0xFF
            // bytes.
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(B, inValue);
            return B;
        }
        public static byte[] Long2BigEndianBytes(long inValue)
        {
            byte[] B = new byte[8];
            System.Buffers.Binary.BinaryPrimitives.WriteInt64BigEndian(B, inValue);
            return B;
        }
        public static int BigEndianBytes2Int(byte[] inBytes)
        {
            // Reads only the first four bytes; a shorter array throws ArgumentOutOfRangeException.
            return System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(inBytes);
        }
        public static long BigEndianBytes2Long(byte[] inBytes)
        {
            return System.Buffers.Binary.BinaryPrimitives.ReadInt64BigEndian(inBytes);
        }

        //*** 静的メソッド(HexString) ***

        public static string Byte2HexString(byte[] inBytes)
        {
            // Two lowercase digits per byte, so {0xAB, 0x01} gives "ab01".
            return System.Convert.ToHexStringLower(inBytes);
        }
        public static byte[] HexString2Byte(string inHexString)
        {
            // Accepts either case; an odd-length or non-hex string throws FormatException.
            return System.Convert.FromHexString(inHexString);
        }
    }
}
