/*
 * Registry exceptions. ActionHandlerNotRegistered comes from ActionManager.GetActionHandler when
 * no handler exists for a type. ActionHandlerRegistrationFailed comes from RegisterActionHandler
 * when the type already has one. Catching ActionHandlerException catches both.
 */
using System;

namespace DorreVan.Common.Interfaces
{
    public class ActionHandlerException : Exception
    {
        public ActionHandlerException()
            : base()
        {
        }

        public ActionHandlerException(string msg)
            : base(msg)
        {
        }
    }

    public class ActionHandlerNotRegistered : ActionHandlerException
    {
        public ActionHandlerNotRegistered()
            : base()
        {
        }

        public ActionHandlerNotRegistered(string msg)
            : base(msg)
        {
        }
    }

    public class ActionHandlerRegistrationFailed : ActionHandlerException
    {
        public ActionHandlerRegistrationFailed()
            : base()
        {
        }

        public ActionHandlerRegistrationFailed(string msg)
            : base(msg)
        {
        }
    }
}
