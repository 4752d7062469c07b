/*
 * A message-only exception; the key-file tests expect it from SavePieceLength.
 */
namespace lorrevia.com.Bridge.Common
{
    public class UserException : System.Exception
    {
        public UserException(string inMessage)
            : base(inMessage)
        {
        }
    }
}
