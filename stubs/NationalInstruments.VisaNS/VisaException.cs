// Stand-in for the VISA library's exception: a failed VISA call with its status code.
using System;

namespace NationalInstruments.VisaNS
{
    public class VisaException : Exception
    {
        public VisaStatusCode ErrorCode { get; private set; }

        public VisaException(VisaStatusCode errorCode, string message, Exception inner = null)
            : base(message, inner)
        {
            ErrorCode = errorCode;
        }
    }
}
