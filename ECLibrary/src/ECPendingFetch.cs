using System.Collections.Generic;

namespace DorreVan.ECenter.ECLibrary
{
    /// <summary>
    /// Images to fetch: each one is queued with what to do with its address, and the update fetches
    /// them one by one once the feeds are read.
    /// </summary>
    public class ECPendingFetch
    {
        public delegate void Callback(string url);

        private static readonly Queue<ECPendingFetch> pending = new Queue<ECPendingFetch>();

        private readonly string url;
        private readonly Callback callback;

        public ECPendingFetch(string url, Callback callback)
        {
            this.url = url;
            this.callback = callback;
            if (!string.IsNullOrEmpty(url))
            {
                lock (pending)
                {
                    pending.Enqueue(this);
                }
            }
        }

        public static int Remaining()
        {
            lock (pending)
            {
                return pending.Count;
            }
        }

        public static void DoOne()
        {
            ECPendingFetch fetch;
            lock (pending)
            {
                if (pending.Count == 0)
                {
                    return;
                }
                fetch = pending.Dequeue();
            }
            try
            {
                fetch.callback(fetch.url);
            }
            catch (System.Exception ex)
            {
                ECLogger.Log(ECLogger.Pri.ERROR, "ECPendingFetch", "Unable to fetch " + fetch.url, ex);
            }
        }
    }
}
