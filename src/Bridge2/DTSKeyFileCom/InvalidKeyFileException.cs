/*
 * Exception type for key-file data that fails format or consistency checks.
 */
namespace lorrevia.com.DTS.Common
{
    public class InvalidKeyFileException : Bridge.Common.UserException
    {
        public InvalidKeyFileException(string inMessage)
            : base(inMessage)
        {
        }
    }
}
