using DorreVan.Common.Messaging.Interface;

namespace DorreVan.Common.Messaging.Server
{
    /// <summary>
    /// Gives the program's one message store service, created on first use.
    /// </summary>
    public static class AlertServiceManager
    {
        private static readonly object sync = new object();
        private static IMessagingServer alertService;

        public static IMessagingServer GetAlertService()
        {
            lock (sync)
            {
                if (alertService == null)
                {
                    alertService = new AlertServiceImpl();
                }
                return alertService;
            }
        }
    }
}
