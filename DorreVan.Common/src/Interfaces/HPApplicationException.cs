/*
 * Application exception that carries a Description and an ExceptionSeverity beside the base
 * message and inner exception. Both extra values can be changed only from within this assembly.
 */
using System;

namespace DorreVan.Common.Interfaces
{
    public enum ExceptionSeverity
    {
        Fatal,
        Error,
        Warn,
        Information
    }

    public class HPApplicationException : Exception
    {
        string desc;
        ExceptionSeverity severity;

        protected HPApplicationException()
            : base()
        {
        }

        /// <summary>
        /// Leaves Description null and Severity at Fatal, the enum's zero value.
        /// </summary>
        public HPApplicationException(string msg, Exception inner)
            : base(msg, inner)
        {
        }

        public HPApplicationException(string msg, string desc, ExceptionSeverity sev, Exception inner)
            : base(msg, inner)
        {
            this.desc = desc;
            this.severity = sev;
        }

        public string Description
        {
            get { return desc; }
            internal set { desc = value; }
        }

        public ExceptionSeverity Severity
        {
            get { return severity; }
            internal set { severity = value; }
        }
    }
}
