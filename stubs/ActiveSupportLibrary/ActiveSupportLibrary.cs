// Stand-in for the vendor's support library (HP.ActiveSupportLibrary), the client of a Windows
// service that runs the battery check and the health check. That service is not started here:
// isASLServiceStarted answers false, and every other request fails as the library's do when its
// service does not answer.
using System;

namespace HP.ActiveSupportLibrary
{
    public class BCResults
    {
        public string HealthStatus { get; set; }
    }

    public class HCResults
    {
        public string HealthCheckCategory { get; set; }
        public string Symptom { get; set; }
        public string Severity { get; set; }
        public string Guid { get; set; }
    }

    public class ActiveSupportLibrary
    {
        public bool isASLServiceStarted() { return false; }

        public string getBCTestDate() { throw NotStarted(); }

        public void runBatteryCheckTest() { throw NotStarted(); }

        public BCResults[] getBatteryCheckResults() { throw NotStarted(); }

        public string getHCScanDate() { throw NotStarted(); }

        public string getHCStatus() { throw NotStarted(); }

        public bool isHCRunning() { throw NotStarted(); }

        public void runHealthCheckScan(string culture) { throw NotStarted(); }

        public HCResults[] getHealthCheckResults() { throw NotStarted(); }

        private static Exception NotStarted()
        {
            return new InvalidOperationException("The support service is not started.");
        }
    }
}
