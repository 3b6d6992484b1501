using System;
using App.Errors;

namespace App.Engine
{
    /// <summary>
    /// EngineException 的摘要说明。
    /// </summary>
    internal class EngineException : Exception
    {
        ErrorCode errorCode;
        /// <summary>
        /// 适配器异常信息错误编码。
        /// </summary>
        public ErrorCode Payload
        {
            get { return this.errorCode; }
            set
            {
                errorCode = value;
                // Setting Payload also stores the code in Data under "ChFilterErrorCode", so
                // handlers that read only Exception.Data still see it. No constructor sets the
                // code.
                Data["ChFilterErrorCode"] = errorCode;
            }
        }

        /// <summary>
        /// 获取异常信息对应的错误码的描述。
        /// </summary>
        /// <param name="errCode">异常信息错误编码。</param>
        /// <returns>描述。</returns>
        public static string GetPayloadName(ErrorCode errCode)
        {
            // Returns the enum member name. A value with no named member gives null.
            return Enum.GetName(typeof(ErrorCode), errCode);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public EngineException() : base() { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message">异常信息。</param>
        public EngineException(string message) : base(message) { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message">异常信息。</param>
        /// <param name="ex">内部异常。</param>
        public EngineException(string message, Exception ex) : base(message, ex) { }
    }
}
