/*
 * Starts the two client wrappers against one messaging server and keeps only those whose start
 * succeeded, in a locked list. It later stops them in reverse order and lets callers look one up
 * by its type's full name. A wrapper that throws in start or stop is logged and skipped; the
 * exception is never rethrown.
 */
using System;
using System.Collections.Generic;
using DorreVan.Common.Messaging.Clients;
using DorreVan.Common.Messaging.Interface;
using DorreVan.Common.Utility.Logging;

namespace DorreVan.Common.Messaging.Server
{
    /// <summary>
    /// Starts and stops the clients that run with the server: the remoting wrapper, which
    /// publishes it to other processes, and the software update wrapper, which feeds it.
    /// </summary>
    public class WrapperManager
    {
        private readonly IMessagingServer server;
        /// <summary>
        /// Holds only wrappers that started; start, stop and the lookup lock it, so they can be
        /// called from different threads.
        /// </summary>
        private readonly List<IMessagingClient> wrappers = new List<IMessagingClient>();

        public WrapperManager(IMessagingServer server)
        {
            this.server = server;
        }

        public void start()
        {
            // Each call builds fresh instances. One that throws in start is never added, so
            // neither stop nor the lookup will ever see it.
            foreach (IMessagingClient wrapper in new IMessagingClient[] { new RemotingWrapper(), new HPSUWrapper() })
            {
                try
                {
                    wrapper.start(server);
                    lock (wrappers)
                    {
                        wrappers.Add(wrapper);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("The wrapper " + wrapper.GetType().FullName + " did not start: " + ex);
                }
            }
        }

        public void stop()
        {
            lock (wrappers)
            {
                // Walks backwards, so the wrapper started last is stopped first. A failing stop is
                // logged and the loop goes on, and the list is emptied afterwards either way.
                for (int i = wrappers.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        wrappers[i].stop();
                    }
                    catch (Exception ex)
                    {
                        Log.Error("The wrapper " + wrappers[i].GetType().FullName + " did not stop: " + ex);
                    }
                }
                wrappers.Clear();
            }
        }

        public object GetWrapperByFullName(string name)
        {
            lock (wrappers)
            {
                // Matches the runtime type's full name exactly and returns null when no started
                // wrapper has that name.
                return wrappers.Find(wrapper => wrapper.GetType().FullName == name);
            }
        }
    }
}
