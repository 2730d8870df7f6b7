/*
 * HPApplicationException subtype whose constructors forward unchanged to the base, so catching
 * HPApplicationException also catches it.
 */
using System;

namespace DorreVan.Common.Interfaces
{
    public class HPSecurityException : HPApplicationException
    {
        protected HPSecurityException()
            : base()
        {
        }

        public HPSecurityException(string msg, Exception inner)
            : base(msg, inner)
        {
        }

        public HPSecurityException(string msg, string desc, ExceptionSeverity sev, Exception inner)
            : base(msg, desc, sev, inner)
        {
        }
    }
}
