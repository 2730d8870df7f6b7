/*
 * Holds the battery state that BatteryMonitor fills in and UI binds to. Every setter stores the
 * new value and raises PropertyChanged with the property's name only when the value differs, so
 * repeated polls with unchanged readings fire no events. A new instance starts Hidden with
 * ReadyToBind false and stays that way until the monitor's first update.
 */
using System;
using System.ComponentModel;
using DorreVan.Common.ActionHandler;
using DorreVan.Common.Content;

namespace DorreVan.Common.SystemStatus
{
    public class BatteryStatus : INotifyPropertyChanged
    {
        private BatteryHealth health;
        private DateTime healthCheckDate;
        private bool pluggedIn;
        private ulong remainingTime;
        private float percentCharge;
        private IActionHandler checkBattery;
        private IActionHandler healthDetailUI;
        private ModifierState modifierState;
        private bool readyToBind;
        private ActionBundle defaultAction;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public BatteryStatus()
        {
            readyToBind = false;
            modifierState = ModifierState.Hidden;
        }
        /// <summary>
        /// Raises PropertyChanged with the given property name when anyone is subscribed; with no
        /// subscribers it does nothing.
        /// </summary>
        private void NotifyPropertyChanged(string name)
        {
            PropertyChangedEventHandler p = PropertyChanged;
            if (p != null)
                p(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The monitor sets this to UNAVAILABLE when no battery is present or the health check
        /// fails. Its text form selects the content category.
        /// </summary>
        public BatteryHealth Health
        {
            get { return health; }
            set
            {
                if (health != value)
                {
                    health = value;
                    NotifyPropertyChanged("Health");
                }
            }
        }

        public DateTime HealthCheckDate
        {
            get { return healthCheckDate; }
            set
            {
                if (healthCheckDate != value)
                {
                    healthCheckDate = value;
                    NotifyPropertyChanged("HealthCheckDate");
                }
            }
        }

        public bool PluggedIn
        {
            get { return pluggedIn; }
            set
            {
                if (pluggedIn != value)
                {
                    pluggedIn = value;
                    NotifyPropertyChanged("PluggedIn");
                }
            }
        }

        public ulong RemainingTime
        {
            get { return remainingTime; }
            set
            {
                if (remainingTime != value)
                {
                    remainingTime = value;
                    NotifyPropertyChanged("RemainingTime");
                }
            }
        }

        /// <summary>
        /// The monitor stores a fraction from 0.0 to 1.0 here. Exact float comparison means any
        /// change in the reading raises an event.
        /// </summary>
        public float PercentCharge
        {
            get { return percentCharge; }
            set
            {
                if (percentCharge != value)
                {
                    percentCharge = value;
                    NotifyPropertyChanged("PercentCharge");
                }
            }
        }

        public IActionHandler CheckBattery
        {
            get { return checkBattery; }
            set
            {
                if (checkBattery != value)
                {
                    checkBattery = value;
                    NotifyPropertyChanged("CheckBattery");
                }
            }
        }

        public IActionHandler HealthDetailUI
        {
            get { return healthDetailUI; }
            set
            {
                if (healthDetailUI != value)
                {
                    healthDetailUI = value;
                    NotifyPropertyChanged("HealthDetailUI");
                }
            }
        }

        public ModifierState ModifierState
        {
            get
            {
                return modifierState;
            }
            set
            {
                if (modifierState != value)
                {
                    modifierState = value;
                    NotifyPropertyChanged("ModifierState");
                }
            }
        }

        /// <summary>
        /// Compared by reference, so any == overload on ActionBundle is not used. Assigning a
        /// different instance with equal contents still raises the event.
        /// </summary>
        public ActionBundle DefaultAction
        {
            get
            {
                return defaultAction;
            }
            set
            {
                if ((object)defaultAction != (object)value)
                {
                    defaultAction = value;
                    NotifyPropertyChanged("DefaultAction");
                }
            }
        }

        /// <summary>
        /// Only ever set to true by the monitor, after each update; it is false only before the
        /// first one.
        /// </summary>
        public bool ReadyToBind
        {
            get
            {
                return readyToBind;
            }
            set
            {
                if (readyToBind != value)
                {
                    readyToBind = value;
                    NotifyPropertyChanged("ReadyToBind");
                }
            }
        }
    }
}
