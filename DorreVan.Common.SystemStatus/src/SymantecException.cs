/*
 * Exception that carries an IS_ERROR_CODES value from the status server alongside its message.
 */
using System;
using SecurityStatusServer;

namespace DorreVan.Common.SystemStatus
{
    /// <summary>
    /// This just gives us a more object-oriented way to handle error codes.
    /// </summary>
    public class SymantecException : Exception
    {
        IS_ERROR_CODES eCode;

        /// <summary>
        /// The actual error-code returned by the Symantec software.
        /// </summary>
        public IS_ERROR_CODES ErrorCode
        {
            // The code can also be replaced after construction through this setter.
            get { return eCode; }
            set { eCode = value; }
        }

        /// <summary>
        /// The base constructor...
        /// </summary>
        public SymantecException()
        {
            // The constructors that take no code default to SYM_INVALID_ARG; only the two-argument
            // form records a specific code.
            eCode = IS_ERROR_CODES.SYM_INVALID_ARG;
        }

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        /// <param name="msg"></param>
        public SymantecException(string msg)
            : base(msg)
        {
            eCode = IS_ERROR_CODES.SYM_INVALID_ARG;
        }

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="ec"></param>
        public SymantecException(string msg, IS_ERROR_CODES ec)
            : base(msg)
        {
            eCode = ec;
        }
    }
}
