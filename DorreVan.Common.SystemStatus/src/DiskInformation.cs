/*
 * Wraps one storage drive's name, label, capacity, free space, drive type, role flags and space
 * status as bindable properties, plus an event-args type that carries such a drive. Each setter
 * raises PropertyChanged only when the value really changes. Setting SpaceAvailability also
 * derives ModifierState, so subscribers get a ModifierState notification before the
 * SpaceAvailability one. ClearMonitor detaches every subscriber at once.
 */
using System;
using System.IO;
using System.ComponentModel;
using DorreVan.Common.ActionHandler;
using DorreVan.Common.Content;
using DorreVan.Common.Utility;

namespace DorreVan.Common.SystemStatus
{
    #region EHCODE

    /// <summary>
    /// Carries the DiskInformation a storage change refers to; only code in this assembly can
    /// create it or swap the device.
    /// </summary>
    public class StorageChangedEventArgs : EventArgs
    {

        private DiskInformation device;

        internal StorageChangedEventArgs(DiskInformation d)
        {
            device = d;
        }

        public DiskInformation Device
        {
            get { return device; }
            // Assigns only when the reference differs; there is no change notification here.
            internal set { if (device != value) device = value; }
        }
    }

    #endregion

    public class DiskInformation : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by NotifyPropertyChanged with the property name. ClearMonitor removes all
        /// handlers.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        #region PROPERTIES

        private string name;
        public String Name
        {
            get { return name; }
            set
            {
                // The comparison means assigning an equal value raises no event, which keeps
                // bindings from refreshing for nothing.
                if (this.name != value)
                {
                    this.name = value;
                    this.NotifyPropertyChanged("Name");
                }
            }
        }

        private string label;
        public String Label
        {
            get { return label; }
            set
            {
                if (this.label != value)
                {
                    this.label = value;
                    this.NotifyPropertyChanged("Label");
                }
            }
        }

        private long capacity;
        public long Capacity
        {
            get { return capacity; }
            set
            {
                if (this.capacity != value)
                {
                    this.capacity = value;
                    this.NotifyPropertyChanged("Capacity");
                }
            }
        }

        private long freeSpace;
        public long FreeSpace
        {
            get { return freeSpace; }
            set
            {
                if (this.freeSpace != value)
                {
                    this.freeSpace = value;
                    this.NotifyPropertyChanged("FreeSpace");
                }
            }
        }
        private DriveType type;
        public DriveType Type
        {
            get { return type; }
            set
            {
                if (this.type != value)
                {
                    this.type = value;
                    this.NotifyPropertyChanged("Type");
                }
            }
        }
        private bool systemDrive;
        public bool SystemDrive
        {
            get { return systemDrive; }
            set
            {
                if (this.systemDrive != value)
                {
                    this.systemDrive = value;
                    this.NotifyPropertyChanged("SystemDrive");
                }
            }
        }
        private bool userDrive;
        public bool UserDrive
        {
            get { return userDrive; }
            set
            {
                if (this.userDrive != value)
                {
                    this.userDrive = value;
                    this.NotifyPropertyChanged("UserDrive");
                }
            }
        }

        private SpaceStatus spaceAvailability;
        public SpaceStatus SpaceAvailability
        {
            get { return spaceAvailability; }
            set
            {
                if (this.spaceAvailability != value)
                {
                    this.spaceAvailability = value;

                    // The status chosen here also sets the ModifierState: CRITICAL gives RED and
                    // LOW gives YELLOW. OK, READ_ONLY, NA and any value not listed give
                    // NotAvailable.
                    switch (spaceAvailability)
                    {
                        case SpaceStatus.OK: ModifierState = ModifierState.NotAvailable; break;
                        case SpaceStatus.CRITICAL: ModifierState = ModifierState.RED; break;
                        case SpaceStatus.LOW: ModifierState = ModifierState.YELLOW; break;
                        case SpaceStatus.READ_ONLY: ModifierState = ModifierState.NotAvailable; break;
                        case SpaceStatus.NA:
                        default: ModifierState = ModifierState.NotAvailable; break;

                    }

                    // This comes after the ModifierState assignment, so a handler that reacts to
                    // SpaceAvailability already sees the matching ModifierState.
                    this.NotifyPropertyChanged("SpaceAvailability");

                }
            }
        }
        #endregion PROPERTIES


        #region CONSTRUCTORS

        /// <summary>
        /// Internal, so only code inside this assembly can create instances and fill in their
        /// properties.
        /// </summary>
        internal DiskInformation()
        {
        }

        #endregion CONSTRUCTORS


        #region METHODS

        protected void NotifyPropertyChanged(String name)
        {
            // The handler is copied to a local so that a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            { handler(this, new PropertyChangedEventArgs(name)); }
        }

        public void ClearMonitor()
        {
            // Setting the event field to null drops every subscriber. Later property changes still
            // update the fields but notify nobody until handlers are added again.
            this.PropertyChanged = null;
        }

        #endregion METHODS


        #region INHERITED OBSERVERINFORMATION

        private ModifierState modifierState;
        public ModifierState ModifierState
        {
            get { return modifierState; }
            set
            {
                // Changed directly by callers, or indirectly through SpaceAvailability. Either way
                // it notifies only on a real change.
                if (this.modifierState != value)
                {
                    this.modifierState = value;
                    this.NotifyPropertyChanged("ModifierState");
                }
            }
        }

        #endregion INOBSERVERINFORMATION
    }
}
