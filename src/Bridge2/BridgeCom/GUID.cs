/*
 * Produces a new random identifier string on each call, without hyphens.
 */
namespace lorrevia.com.Bridge.Common
{
    public static class GUID
    {
        //*** 静的メソッド ***

        // 32桁の16進(小文字): ConvertMethod.Byte2HexString と同じ書式
        public static string GetGUID()
        {
            return System.Guid.NewGuid().ToString("N");
        }
    }
}
