/*
 * Process-wide registry that maps action type strings to one shared handler each. GetActionHandler
 * returns a cached handler, or builds a built-in one on first request and caches it.
 * RegisterActionHandler can add a handler before that happens. Lookups are case-sensitive, and all
 * callers share one static Hashtable.
 */
using System;
using System.Collections;
using DorreVan.Common.Interfaces;

namespace DorreVan.Common.ActionHandler
{
    public class ActionManager
    {
        private static Hashtable handlers = new Hashtable();
        
        /// <summary>
        /// On a miss the handler is built from the trimmed key but cached under the key as given,
        /// so "url" and " url" get separate instances. An unknown type throws
        /// ActionHandlerNotRegistered and caches nothing.
        /// </summary>
        public static IActionHandler GetActionHandler(string actionType)
        {
            IActionHandler handler = (IActionHandler)  handlers[actionType];
            if(handler == null)
            {
                handler = CreateHandler(actionType);
				if (handler == null)
				{
					throw new ActionHandlerNotRegistered("No handler for action type, " + actionType);
				}
				handlers.Add(actionType, handler);
            }
            return handler;
        }

        /// <summary>
        /// Succeeds only for a key not yet in the table, and that includes handlers
        /// GetActionHandler has already built. Because lookups check the table first, registering
        /// before the first lookup overrides a built-in type.
        /// </summary>
        public static void RegisterActionHandler(string actionType, IActionHandler handler)
        {
            if (!handlers.ContainsKey(actionType))
            {
                handlers.Add(actionType, handler);
                return;
            }

            throw new ActionHandlerRegistrationFailed("Handler for action type, " + actionType + ", already exists");
        }

        private static IActionHandler CreateHandler(string actionType)
        {
            IActionHandler handler = null;
            actionType = actionType.Trim();

            switch (actionType)
            {
                case CExeActionHandler.ACTION_TYPE:
                    handler = new CExeActionHandler();
                    break;

                case CHlpActionHandler.ACTION_TYPE:
                    handler = new CHlpActionHandler();
                    break;

                case CUrlActionHandler.ACTION_TYPE:
                    handler = new CUrlActionHandler();
                    break;

                case CHlpSearchActionHandler.ACTION_TYPE:
                    handler = new CHlpSearchActionHandler();
                    break;

                case WebSearchAction.ACTION_TYPE:
                    handler = new WebSearchAction(WebSearchAction.ACTION_TYPE);
                    break;
            }
            return handler;
        }

        /// <summary>
        /// Wraps strings in the string[] form that handlers test for. For example,
        /// CreateParamArray(url, body) gives a two-element array.
        /// </summary>
        public static object CreateParamArray(params string[] param)
        {
            return param;
        }
    }
}
