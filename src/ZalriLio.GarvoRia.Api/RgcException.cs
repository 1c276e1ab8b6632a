/*
 * Exception that carries an error code and both forms of its message.
 */
using ZalriLio.GarvoRia.Api.Error;

namespace ZalriLio.GarvoRia.Api
{
    public class RgcException : Exception
    {
        public RgcException(ErrorCode errorCode, SensitiveString sensitiveMessage)
            : base(sensitiveMessage.SafeValue)
        {
            ErrorCode = errorCode;
            SensitiveMessage = sensitiveMessage;
        }

        public ErrorCode ErrorCode { get; }
        public SensitiveString SensitiveMessage { get; }
    }
}
