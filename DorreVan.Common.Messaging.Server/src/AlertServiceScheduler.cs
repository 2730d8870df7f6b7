/*
 * Run is the loop on the scheduler's thread. It sleeps on the sync monitor until the current
 * deadline passes, Stop is called, or Notify reports a change. Then, holding the service's lock,
 * it purges expired messages and updates alerts, but only if the deadline has really passed. After
 * that it sets the next deadline to whichever comes first, the earliest expiry or the earliest
 * alert. Stop pulses the monitor and waits for the thread to finish.
 */
using System;
using System.Threading;
using DorreVan.Common.Messaging.Interface;

namespace DorreVan.Common.Messaging.Server
{
    /// <summary>
    /// Keeps the store's schedule on its own thread: when the earliest message expires it deletes
    /// the expired messages, and when the earliest alert is due it raises the due alerts. It first
    /// looks 40 seconds after it starts, and again whenever Notify says the store has changed.
    /// </summary>
    public class AlertServiceScheduler
    {
        private static readonly TimeSpan FirstPoll = new TimeSpan(0, 0, 40);

        private readonly ISchedulingService service;
        private readonly ServiceErrorHandler errorHandler;
        private readonly object sync = new object();
        private Thread thread;
        private bool stopping;
        private bool changed;

        public AlertServiceScheduler(ISchedulingService service, ServiceErrorHandler errorHandler)
        {
            this.service = service;
            this.errorHandler = errorHandler;
        }

        public void Start()
        {
            lock (sync)
            {
                // Clearing the flag lets a scheduler that was stopped be started again.
                stopping = false;
                thread = new Thread(Run);
                thread.IsBackground = true;
                thread.Name = "AlertServiceScheduler";
                thread.Start();
            }
        }

        public void Stop()
        {
            Thread running;
            lock (sync)
            {
                stopping = true;
                running = thread;
                Monitor.PulseAll(sync);
            }
            if (running != null)
            {
                // Join happens outside the lock, because Run has to take the lock to see that
                // stopping is set.
                running.Join();
            }
        }

        /// <summary>The store has changed: the next expiry or alert may be earlier.</summary>
        public void Notify()
        {
            lock (sync)
            {
                changed = true;
                Monitor.PulseAll(sync);
            }
        }

        private void Run()
        {
            DateTime next = DateTime.Now + FirstPoll;
            while (true)
            {
                lock (sync)
                {
                    // The loop also covers spurious wakeups. A Notify wakes it early, before the
                    // deadline.
                    while (!stopping && !changed && DateTime.Now < next)
                    {
                        Monitor.Wait(sync, Wait(next));
                    }
                    if (stopping)
                    {
                        return;
                    }
                    // The flag is cleared while the lock is still held. A Notify that arrives
                    // during the store work sets it again, so the next pass runs without waiting.
                    changed = false;
                }

                try
                {
                    service.Lock();
                    try
                    {
                        // A wakeup from Notify only recomputes the deadline. Example: next is
                        // 10:05 and Notify comes at 10:01; nothing is deleted, and if a new
                        // message expires at 10:02, next becomes 10:02.
                        if (DateTime.Now >= next)
                        {
                            service.DeleteExpiredMessages();
                            service.UpdateAlertProperties();
                        }
                        DateTime expiry = service.GetMinExpireOnDate();
                        DateTime alert = service.GetMinNextAlertDate();
                        next = expiry < alert ? expiry : alert;
                    }
                    finally
                    {
                        service.UnLock();
                    }
                }
                catch (Exception ex)
                {
                    // After a failure the loop retries 40 seconds later instead of spinning on the
                    // error.
                    next = DateTime.Now + FirstPoll;
                    if (errorHandler != null)
                    {
                        errorHandler(this, ex);
                    }
                }
            }
        }

        private static TimeSpan Wait(DateTime until)
        {
            TimeSpan wait = until - DateTime.Now;
            // Monitor.Wait rejects timeouts above int.MaxValue milliseconds (about 24.8 days). A
            // later deadline is clamped to that, and the loop checks again when it wakes.
            TimeSpan longest = TimeSpan.FromMilliseconds(int.MaxValue);
            return wait < TimeSpan.Zero ? TimeSpan.Zero : (wait > longest ? longest : wait);
        }
    }
}
