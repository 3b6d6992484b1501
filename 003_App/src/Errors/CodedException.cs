/*
 * Exception that keeps an ErrorCode beside its text, raised by CheckAndThrow for any nonzero code.
 */
using System;

namespace Errors
{
    class CodedException : Exception
    {
        private ErrorCode type;
        private object objMsg;

        public CodedException(ErrorCode errorCode, string message)
            : base(CreateMessage(errorCode, message))
        {
            type = errorCode;
            objMsg = message;
        }

        private static string CreateMessage(ErrorCode errorCode, object message)
        {
            // The text holds only the message after a fixed prefix; read the code from Code.
            return String.Format("格式转换失败！错误：{1}", errorCode, message);
        }

        internal static void CheckAndThrow(ErrorCode errorCode, object message)
        {
            // Zero counts as success; a non-string message fails the string cast.
            if (errorCode != 0)
                throw new CodedException(errorCode, (string)message);
        }

        public ErrorCode Code
        {
            get { return type; }
        }
    }
}
