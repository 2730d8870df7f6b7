using DorreVan.Common.SystemStatus;

namespace DorreVan.PCAlerts.Lib
{
    /// <summary>What the alerts pillar works with: the program's alert manager.</summary>
    public class PCAlertsFactory
    {
        public static readonly PCAlertsFactory Cache = new PCAlertsFactory();

        public PCAlertManager PCAlertManager
        {
            get { return PCAlertManager.GetInstance(); }
        }
    }
}
