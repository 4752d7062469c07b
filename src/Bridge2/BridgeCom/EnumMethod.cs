/*
 * Turns an int into an enum value only when that exact value is a declared member, else yields
 * default and false.
 */
namespace lorrevia.com.Bridge.Common
{
    public static class EnumMethod
    {
        //*** 静的メソッド ***

        public static bool TryParse_Number<T>(int inNumber, out T outValue) where T : struct, System.Enum
        {
            if (!System.Enum.IsDefined(typeof(T), inNumber))
            {
                outValue = default(T);
                return false;
            }
            outValue = (T)System.Enum.ToObject(typeof(T), inNumber);
            return true;
        }
    }
}
