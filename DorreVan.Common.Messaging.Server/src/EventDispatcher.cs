/*
 * Callers enqueue changes with addEventInfo, which pulses the queue. The single Dispatch thread
 * dequeues them one at a time and offers each change to a snapshot of the registered sessions.
 * Every session is offered every change, including the session whose ClientID the event carries;
 * the choosing is done by each session's own filters. When one session's Notify throws, the error
 * goes to errorHandler and the remaining sessions are still served.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace DorreVan.Common.Messaging.Server
{
    /// <summary>An error met by one of the server's own threads.</summary>
    public delegate void ServiceErrorHandler(object sender, Exception e);

    /// <summary>
    /// Hands each change to the store to the sessions whose filters choose it, on its own thread,
    /// in the order the changes were made.
    /// </summary>
    public class EventDispatcher
    {
        private readonly ServiceErrorHandler errorHandler;
        private readonly Queue<EventInfo> events = new Queue<EventInfo>();
        private readonly Dictionary<string, ClientSession> sessions = new Dictionary<string, ClientSession>();
        private Thread thread;
        private bool stopping;

        public EventDispatcher(ServiceErrorHandler errorHandler)
        {
            this.errorHandler = errorHandler;
        }

        public void start()
        {
            lock (events)
            {
                stopping = false;
                thread = new Thread(Dispatch);
                thread.IsBackground = true;
                thread.Name = "EventDispatcher";
                thread.Start();
            }
        }

        /// <summary>Stops once the changes already queued are handed on.</summary>
        public void stop()
        {
            Thread running;
            lock (events)
            {
                stopping = true;
                running = thread;
                Monitor.PulseAll(events);
            }
            if (running != null)
            {
                // Join happens outside the lock, because Dispatch needs the queue lock to notice
                // stopping.
                running.Join();
            }
        }

        public void registerClientSession(ClientSession session)
        {
            lock (sessions)
            {
                // Registering a session whose id is already present replaces the earlier session.
                sessions[session.ClientID] = session;
            }
        }

        public void unregisterClientSession(string clientID)
        {
            lock (sessions)
            {
                // An unknown id is a no-op. A session removed after a snapshot has been taken
                // still receives that one change.
                sessions.Remove(clientID);
            }
        }

        public void addEventInfo(EventInfo eventInfo)
        {
            lock (events)
            {
                events.Enqueue(eventInfo);
                Monitor.PulseAll(events);
            }
        }

        private void Dispatch()
        {
            while (true)
            {
                EventInfo eventInfo;
                lock (events)
                {
                    while (events.Count == 0 && !stopping)
                    {
                        Monitor.Wait(events);
                    }
                    // The queue can only be empty here once stopping is set. While items remain,
                    // the loop keeps handing them on, so stop drains the queue first.
                    if (events.Count == 0)
                    {
                        return;
                    }
                    eventInfo = events.Dequeue();
                }

                List<ClientSession> current;
                lock (sessions)
                {
                    // The snapshot lets sessions register or leave while a change is being handed
                    // out.
                    current = new List<ClientSession>(sessions.Values);
                }
                foreach (ClientSession session in current)
                {
                    try
                    {
                        session.Notify(eventInfo);
                    }
                    catch (Exception ex)
                    {
                        if (errorHandler != null)
                        {
                            errorHandler(this, ex);
                        }
                    }
                }
            }
        }
    }
}
