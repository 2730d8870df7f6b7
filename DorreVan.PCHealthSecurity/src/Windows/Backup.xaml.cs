/*
 * Shows backup status from the shared BackupManager and manages its bindings around hibernation.
 * On initialization it asks the manager to start monitoring, keeps the returned BackupStatus, and
 * binds at once if the status reports ReadyToBind. Otherwise it waits for a PropertyChanged
 * notification for ReadyToBind and then binds through the dispatcher. Setting Hibernation to a
 * mode that includes BindingMode detaches the handler and clears the bindings, and returning to
 * NullHibernateMode rebinds through the same ready check.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DorreVan.Common.Interfaces;
using DorreVan.Common.SystemStatus;
using DorreVan.PCHealthSecurity.Lib;

namespace DorreVan.PCHealthSecurity.Windows
{
    /// <summary>
    /// Interaction logic for Backup.xaml
    /// </summary>
    public partial class Backup : Page, IHibernate
    {
        BackupManager _backupManager;

        /// <summary>
        /// Status object returned by MonitorBackupSystem; it becomes the page's DataContext once
        /// bound and is the source of ReadyToBind notifications.
        /// </summary>
        BackupStatus _backupStatus;

        public Backup()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Taken from the factory's cached instance, so this page shares the manager with every
            // other reader of PCHSFactory.Gadgets.Backup.
            _backupManager = PCHSFactory.Gadgets.Backup;

            _backupStatus = _backupManager.MonitorBackupSystem();
            
            ReadyBinding();
        }

        private void ReadyBinding()
        {
            if (_backupStatus.ReadyToBind)
            {
                Bind();
            }
            else
            {
                // Removing before adding keeps at most one OnReadyToBind subscription even when
                // this runs repeatedly, for example after each return from hibernation.
                _backupStatus.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);
                _backupStatus.PropertyChanged += new PropertyChangedEventHandler(OnReadyToBind);
            }
        }

        private void Bind()
        {
            // Clear the existing data context in order to enforce an update.
            this.DataContext = null;
            this.DataContext = _backupStatus;

            // The content list is optional; when GetAssociatedContent returns null, the items
            // control keeps whatever source it had before.
            if (_backupManager.GetAssociatedContent() != null)
            {
                CategoriesItemsControl.ItemsSource = _backupManager.GetAssociatedContent().Items;
            }

            // Resubscribing after binding lets a later change of ReadyToBind from false back to
            // true trigger another Bind.
            _backupStatus.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);
            _backupStatus.PropertyChanged += new PropertyChangedEventHandler(OnReadyToBind);
        }

        private void OnReadyToBind(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored, and a change of ReadyToBind to false leaves the
            // handler attached so the next change to true still binds.
            if (e.PropertyName.Equals("ReadyToBind"))
            {
                if (_backupStatus.ReadyToBind)
                {
                    // Detaching first stops repeated notifications from queuing extra binds before
                    // the queued one runs; Bind itself reattaches the handler.
                    _backupStatus.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);

                    // Bind is queued asynchronously at Normal priority on the page's dispatcher
                    // instead of running inside the event handler.
                    Dispatcher.BeginInvoke(
                        DispatcherPriority.Normal,
                        new DispatcherOperationCallback(delegate
                    {
                        Bind();

                        return null;

                    }), null);
                }
            }
        }

        #region IHibernate

        private HibernateMode hmHibernate = HibernateMode.NullHibernateMode;
        public HibernateMode Hibernation
        {
            get { return hmHibernate; }
            set
            {
                // Same as before
                if (hmHibernate == value)
                    return;

                // Process changes
                if (value == HibernateMode.NullHibernateMode)
                {
                    // Leaving hibernation undoes the modes held in the previous value, in the
                    // reverse of the entering order: UI elements, services, then bindings.
                    if ((hmHibernate & HibernateMode.UIElementMode) == HibernateMode.UIElementMode)
                    {
                        UnHibernateUIElementMode();
                    }

                    if ((hmHibernate & HibernateMode.ServicesMode) == HibernateMode.ServicesMode)
                    {
                        UnHibernateServicesMode();
                    }

                    if ((hmHibernate & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                    {
                        UnHibernateBindingMode();
                    }  
                }
                else
                {
                    // Entering applies each flag set in value, bindings first; for example
                    // BindingMode | ServicesMode runs HibernateBindingMode then
                    // HibernateServicesMode. A change between two non-null values applies the new
                    // value's flags and undoes none of the old ones.
                    if ((value & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                    {
                        HibernateBindingMode();
                    }
 
                    if ((value & HibernateMode.ServicesMode) == HibernateMode.ServicesMode)
                    {
                        HibernateServicesMode();
                    }

                    if ((value & HibernateMode.UIElementMode) == HibernateMode.UIElementMode)
                    {
                        HibernateUIElementMode();
                    }
                }

                // Store state
                hmHibernate = value;
            }
        }


        /// <summary>
        /// Drops the ready handler and both binding sources, so the page shows no data and reacts
        /// to no status changes while hibernated.
        /// </summary>
        private void HibernateBindingMode()
        {
            _backupStatus.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);
            this.DataContext = null;
            CategoriesItemsControl.ItemsSource = null;
        }

        private void HibernateServicesMode()
        {

        }

        private void HibernateUIElementMode()
        {
        }

        private void UnHibernateUIElementMode()
        {
        }

        private void UnHibernateServicesMode()
        {
        }

        private void UnHibernateBindingMode()
        {
            // Rebinds at once if the status is still ready, otherwise waits for the next
            // ReadyToBind notification.
            ReadyBinding();
        }

        #endregion

    }
}
