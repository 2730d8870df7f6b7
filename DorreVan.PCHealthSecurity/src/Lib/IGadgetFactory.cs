using DorreVan.Common.SystemStatus;

namespace DorreVan.PCHealthSecurity.Lib {
    
    public interface IGadgetFactory {
        BackupManager Backup { get; }

        BatteryMonitor Battery { get; }

        InternetMonitor InternetMonitor { get; }

        HealthCheckSummary PCHealthCheck { get; }

        PCUpdates PCUpdates { get; }

        HPPrinters Printers { get; }

        SecurityManager Security { get; }

        StorageMonitor SystemStorage { get; }

        WarrantyInformation Warranty { get; }
    }
}
