/*
 * Provides one shared gadget factory for the pillar and builds each gadget object lazily on first
 * request. The static Gadgets property looks up the factory in the application-wide
 * Application.Current.Properties dictionary under the key "GadgetFactory", creating and storing a
 * GadgetFactory there the first time. Every page that reads Gadgets therefore gets the same
 * factory, and through it the same gadget instances. Each GadgetFactory property builds its object
 * on first read and returns that cached object afterwards.
 */
using System;
using System.Windows;
using DorreVan.Common.Interfaces;
using DorreVan.Common.SystemStatus;
using DorreVan.PCHealthSecurity.Windows;

namespace DorreVan.PCHealthSecurity.Lib
{
    /// <summary>
    /// Static holder whose only property keeps the factory in application state rather than in a
    /// static field, so the instance lives as long as Application.Current.
    /// </summary>
    internal static class PCHSFactory
    {
        #region properties

        #region IGadgetFactory
        /// <summary>
        /// The factory instance of GadgetFactory 
        /// that provides the gadget objects for PCHealthSecurityPillar
        /// </summary>
        public static IGadgetFactory Gadgets
        {
            get
            {
                IGadgetFactory gageFactory = null;
                // When the key exists, the stored object is cast with as, so an entry that is not
                // an IGadgetFactory yields null rather than an exception, and that entry is not
                // replaced.
                if (Application.Current.Properties.Contains("GadgetFactory"))
                {
                    gageFactory = Application.Current.Properties["GadgetFactory"] as IGadgetFactory;
                }
                else
                {
                    // Only the first read finds the key absent; after this, later reads take the
                    // branch above and return this same object.
                    gageFactory = new GadgetFactory();
                    
                    //save it for future use
                    Application.Current.Properties["GadgetFactory"] = gageFactory;
                }

                return gageFactory;
            }
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Every property here follows one pattern: its backing field starts null, the first read
    /// constructs the gadget, and later reads return that one instance, so all callers of this
    /// factory share each gadget.
    /// </summary>
    internal class GadgetFactory : IGadgetFactory
    {
        /// <summary>
        /// These fields are only assigned inside their getters and are never reset, so each gadget
        /// is created at most once per factory.
        /// </summary>
        BackupManager _backup = null;
        BatteryMonitor _battery = null;
        InternetMonitor _internet = null;
        HealthCheckSummary _tuneup = null;
        PCUpdates _updates = null;
        HPPrinters _printers = null;
        SecurityManager _security = null;
        StorageMonitor _storage = null;
        WarrantyInformation _warranty = null;

        public GadgetFactory()
        {
        }

        public BackupManager Backup
        {
            get { if (_backup == null)
            {
                _backup = new BackupManager();
            }
            return _backup;
            }
        }
        
        public BatteryMonitor Battery
        {
            get {if (_battery == null) 
        {
            _battery = new BatteryMonitor();
        }
                return _battery;
            }
        }

        public InternetMonitor InternetMonitor
        { 
            get { if (_internet == null)
                { 
                    _internet = new InternetMonitor(); 
                } 
                return _internet; } 
        
        }

        public HealthCheckSummary PCHealthCheck
        {
            get { if (_tuneup == null)
            {
                _tuneup = new HealthCheckSummary();
            } 
                return _tuneup; }
        }

        public PCUpdates PCUpdates
        {
            get { if (_updates == null)
            {
                _updates = new PCUpdates();
            }
            return _updates;
            }
        }

        public HPPrinters Printers
        {
            get
            {
                if (_printers == null)
                {
                    _printers = new HPPrinters();
                }
                return _printers;
            }
        }

        public SecurityManager Security
        {
            get { if (_security == null)
            {
                _security = new SecurityManager();
            }
            return _security;
            }
        }

        public StorageMonitor SystemStorage
        {
            get { if (_storage == null)
            {
                _storage = new StorageMonitor();
            }
                return _storage; }
        }

        public WarrantyInformation Warranty
        {
            
            get { if (_warranty == null)
            {
                _warranty = new WarrantyInformation();
            }
                return _warranty; }
        }
    }
}
