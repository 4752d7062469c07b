/*
 * Numeric file-type codes stored big-endian in bytes 20 to 23 of the header.
 */
namespace lorrevia.com.DTS.Common
{
    public enum KeyFileTypeCode : int
    {
        DataFile = 100,
        KeyFile = 900
    }
}
