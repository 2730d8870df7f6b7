/*
 * Shows a dashboard of status tiles for storage, printers, warranty, backup, tune-up, security and
 * updates, each bound to a gadget object taken from PCHSFactory.Gadgets. The constructor creates
 * and registers the content object, and OnInitialized adapts the layout to whether a battery is
 * present, then starts an idle-priority timer whose single tick wires the navigation handler and
 * runs the Load methods. A Load method binds its tile at once when its gadget is ready; otherwise
 * it waits for a "ReadyToBind" property change and binds then, usually followed by a fade from the
 * tile's init panel to its content panel. Per-tile bound flags track which DataContexts are set.
 * The Hibernation setter tears these bindings down and switches monitoring off, and returning to
 * NullHibernateMode rebuilds them on the dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Windows.Threading;

using DorreVan.Common.SystemStatus;
using DorreVan.Common.Utility;
using DorreVan.Common.Interfaces;
using DorreVan.PCHealthSecurity.Lib;



namespace DorreVan.PCHealthSecurity.Windows
{
    /* This is the base PC Health and Security Pillar class.  It is responsible for the following:
     * 
     * 1. Creates a base PillarContent object that is passed to all elements of the PCHS Pillar
     * 2. Controls the 'hibernation, or nonbinding, state of UI elements and data objects.
     * 3. Page navigation
     * 4. PCH layout interface
     */
    public partial class PCHealthSecurity : Page, IPillar, IHibernate
    {
        #region fields

        /// <summary>
        /// Gadget handlers compare PropertyChangedEventArgs.PropertyName against this name, so it
        /// must match the property name the gadgets raise. LoadBackup also passes it in a synthetic
        /// event.
        /// </summary>
        private const string READY_TO_BIND = "ReadyToBind";
        /// <summary>
        /// Property name on the backup status whose change makes the last-backup label re-read its
        /// binding.
        /// </summary>
        private const string LAST_BACKUP_DATE = "LastBackupDate";

        /// <summary>
        /// Created by InitPillarContent in the constructor before any other member runs. It
        /// supplies the icon path, the title and the backup "not available" text.
        /// </summary>
        private IPillarContent _pillarContent = null;
        /// <summary>
        /// Assigned by the host through IPillar.MainFrame. NavigatePage and the
        /// backup-misconfigured handler dereference it, so it must be set before a button click or
        /// a misconfiguration event arrives.
        /// </summary>
        private IMainFrame _mainFrame = null;
        private bool _batteryChecked = false;

        /// <summary>
        /// Number of drives requested from MonitorTopDevices. When MonitorStorage reports more
        /// drives than this, the "more drives" label is shown.
        /// </summary>
        private int _driveDisplayCount = 3;

        // Gadget Data Objects
        private WarrantyInformation _warranty = null;
        /// <summary>
        /// The gadget fields are filled by the Load methods on the first timer tick.
        /// HibernateBindingMode dereferences most of them, so a binding hibernation must not be
        /// requested before that tick has run.
        /// </summary>
        private BackupManager _backupManager = null;
        /// <summary>
        /// Returned by MonitorBackupSystem. Its ReadyToBind and CanBackup values decide the backup
        /// tile's state, and it becomes the backup button's DataContext.
        /// </summary>
        private BackupStatus _backupStatus = null;
        private HealthCheckSummary _healthCheckSummary = null;
        private SecurityManager _securityManager = null;
        /// <summary>
        /// Besides supplying the top drives, this object's MonitorStorage().Count is read
        /// repeatedly as the total drive count for the label and the init animation.
        /// </summary>
        private StorageMonitor _systemStorage = null;
        private HPPrinters _printers = null;
        private PCUpdates _pcUpdates = null;
        
        /// <summary>
        /// A bound flag becomes true when the matching Bind method sets the tile's DataContext and
        /// false when HibernateBindingMode clears it. The Load methods use these flags to play the
        /// init animation only on a first bind, and backup_PropertyChanged uses its flag to bind
        /// only once.
        /// </summary>
        private bool _warrantyBound = false;
        private bool _backupBound = false;
        private bool _securityBound = false;
        private bool _healthBound = false;
        private bool _storageBound = false;
        private bool _printersBound = false;
        private bool _updatesBound = false;

        // Page Navigation table of contents
        private Hashtable pageTable;

        /// <summary>
        /// One-shot timer. It is stopped, unsubscribed and set to null on its first tick.
        /// </summary>
        private DispatcherTimer objTimerInstantiate = null;

        // Hibernation State Field
        private HibernateMode hmHibernate = HibernateMode.NullHibernateMode;  //Emulate State behavior

        #endregion fields

        #region constructor

        /// <summary>
        /// Caches pages in pageTable, keyed by button name, so later clicks reuse the same page
        /// instance.
        /// </summary>
        public PCHealthSecurity()
        {
            // Runs first so that Utilities holds the shared content object before any other member
            // of the page executes.
            this.InitPillarContent();
            this.pageTable = new Hashtable();
        }

        /// <summary>
        /// The named XAML elements exist at this point, so the layout can be adjusted. Gadget
        /// loading is deferred to a SystemIdle timer, which ticks only once 500 ms have passed and
        /// the dispatcher has no higher-priority work.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            this.SetInterfaceToLaptopOrPC();
            this.RunInitTimer(500);
        }

        // Page Navigation
        private void NavigatePage(object sender, RoutedEventArgs e)
        {
            // Registered on buttonGrid for the bubbling ButtonBase.ClickEvent, so OriginalSource
            // is whichever button inside the grid was clicked; any other source is ignored.
            Button navButton = e.OriginalSource as Button;
            if (navButton == null)
                return;

            //  If the CommandParameter is not valid, the button wont do anything.
            string commandParam = navButton.CommandParameter.ToString();
            // The comparison ignores case, so "PCUpdates" matches too. Instead of navigating, this
            // hands control to the pillar whose UID is "PC_ACTION_CENTER".
            if (commandParam.ToLower() == "pcupdates")
            {
                _mainFrame.ActivatePillarByParam("PC_ACTION_CENTER", null);
                return;
            }

            // A page already created for this button name is navigated to again, keeping its
            // state.
            if (this.pageTable[navButton.Name] != null)
                this.NavigationService.Navigate(this.pageTable[navButton.Name]);
            else
            {
                // Type.GetType returns null for a name it cannot resolve, such as the "void" the
                // backup tile sets when backup is unavailable. CreateInstance then throws, the
                // catch swallows the exception, the click does nothing and nothing is cached.
                try
                {
                    Object assignedPage = Activator.CreateInstance(Type.GetType(commandParam));
                    // Added only after CreateInstance succeeds. The lookup above keeps the same
                    // name from being added twice, which would make Hashtable.Add throw.
                    this.pageTable.Add(navButton.Name, assignedPage);
                    this.NavigationService.Navigate(assignedPage);
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion constructor

        #region page_navigation

        /// <summary>
        /// Runs once, from the timer tick, so clicks before then do not navigate. The Load calls do
        /// not depend on one another; each fetches its gadget and either binds now or subscribes
        /// for ReadyToBind.
        /// </summary>
        private void InitGadgetsBinding()
        {
            this.buttonGrid.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.NavigatePage));
            LoadPCUpdates();
            LoadWarranty();
            LoadPrinter();
            LoadSystemStorage();
            LoadBackup();
            LoadTuneUp();
            LoadSecurity();
        }

        private void RunInitTimer(double millisecValue)
        {
            // SystemIdle is the lowest dispatcher priority, so the first tick waits behind
            // rendering and input.
            objTimerInstantiate = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.SystemIdle);
            objTimerInstantiate.Interval = TimeSpan.FromMilliseconds(millisecValue);
            objTimerInstantiate.Tick += new EventHandler(this.RoutineDispatcherTimer);
            objTimerInstantiate.Start();
        }


        /// <summary>
        /// Stopping and unsubscribing make the timer fire once. The Tick removal works because
        /// delegates with the same target and method compare equal. The null check lets a stray
        /// tick skip the teardown and still run the binding.
        /// </summary>
        private void RoutineDispatcherTimer(Object sender, EventArgs e)
        {
            if (objTimerInstantiate != null)
            {
                objTimerInstantiate.Stop();
                objTimerInstantiate.Tick -= new EventHandler(this.RoutineDispatcherTimer);
                objTimerInstantiate = null;
            }
            InitGadgetsBinding();
        }

        #endregion page_navigation

        #region IPillar

        //   -------------------------------  //   -------------------------------  //   
        //   overrides for the IPillar Interface

        void IPillar.Init()
        {}

        /// <summary>
        /// InitializeComponent runs here rather than in the constructor, so the named elements used
        /// throughout this class exist only after the host calls Load.
        /// </summary>
        void IPillar.Load()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Concatenates PillarRoot and the "Pillar.Icon.Image.Source" node value; for example, a
        /// root "root/" and a node "img.png" give "root/img.png".
        /// </summary>
        string IPillar.PathImageBttn
        {
            get
            {
                return String.Format("{0}{1}", _pillarContent.PillarRoot, _pillarContent.GetNodeValue("Pillar.Icon.Image.Source"));
            }
        }

        string IPillar.TextImageBttn
        {
            get
            {
                return this._pillarContent.GetNodeValue("Pillar.Title");
            }
        }

        void IPillar.ActivateByParam(Object param)
        {
        }

        /// <summary>
        /// Fixed identifier for this pillar. NavigatePage hands off to another pillar by its own
        /// UID in the same way.
        /// </summary>
        string IPillar.UID
        {
            get { return "PC_HEALTH_SECURITY"; }
        }

        public IList<PillarPreferences> Preferences
        {
            // A new empty list is built on each get, so changes made to a returned list are not
            // kept.
            get { return new List<PillarPreferences>(); }
        }

        IMainFrame IPillar.MainFrame
        {
            get { return this._mainFrame; }
            set { this._mainFrame = value; }
        }

        //  -------------------------------  //   -------------------------------  //  

        #endregion IPillar

        #region hibernation

        public HibernateMode Hibernation
        {
            get { return this.hmHibernate; }

            // Modes are bit flags. Leaving for NullHibernateMode undoes every flag set in the
            // current value, while a change between two non-null values only applies the hibernate
            // steps for the new flags and undoes nothing. For example, moving from BindingMode to
            // ServicesMode calls only HibernateServicesMode, so the bindings stay broken.
            set
            {
                //Implement dehydration putting UI to sleep!
                if (this.hmHibernate == value) //nothing to change
                    return;

                // Un-hibernation runs UIElement, then Services, then Binding, the reverse of the
                // hibernate order below.
                if (value == HibernateMode.NullHibernateMode)
                {
                    if ((this.hmHibernate & HibernateMode.UIElementMode) == HibernateMode.UIElementMode)
                    {
                        this.UnHibernateUIElementMode();
                    }

                    if ((this.hmHibernate & HibernateMode.ServicesMode) == HibernateMode.ServicesMode)
                    {
                        this.UnHibernateServicesMode();
                    }

                    if ((this.hmHibernate & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                    {
                        this.UnHibernateBindingMode();
                    }

                }
                else
                {
                    // Hibernation order: bindings first, then services, then UI elements.
                    if ((value & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                    {
                        this.HibernateBindingMode();
                    }

                    if ((value & HibernateMode.ServicesMode) == HibernateMode.ServicesMode)
                    {
                        this.HibernateServicesMode();
                    }

                    if ((value & HibernateMode.UIElementMode) == HibernateMode.UIElementMode)
                    {
                        this.HibernateUIElementMode();
                    }
                }

                // Stored only after the steps above have run, so an exception in a step leaves the
                // previous mode in place.
                this.hmHibernate = value;
            }
        }

        /// <summary>
        /// Clears each tile's DataContext and bound flag and switches the gadgets' monitoring off,
        /// so nothing updates the UI while the page is hibernated.
        /// </summary>
        private void HibernateBindingMode()
        {
            //Break all bindings
            this.backupButton.DataContext = null;
            this._backupBound = false;

            this.warrantyButton.DataContext = null;
            this._warrantyBound = false;
            this._warranty.SetMode(MonitoringMode.Off);

            this.securityButton.DataContext = null;
            this._securityBound = false;
            this._securityManager.SetMode(MonitoringMode.Off);

            this.pcTuneUpButton.DataContext = null;
            this._healthBound = false;
            this._healthCheckSummary.SetMode(MonitoringMode.Off);

            //StorageSize Changed
            ObservableCollection<DiskInformation> dinfo = _systemStorage.MonitorTopDevices(_driveDisplayCount);
            // Detaching ItemsSource stops the list box from tracking the drive collection.
            this.driveListBox.ItemsSource = null;
            // The handler is removed from the collection that MonitorTopDevices returns on this
            // call.
            try
            {
                dinfo.CollectionChanged -= StorageDevs_Changed;
            }
            catch
            {}

            try
            {
                // Without this, every later layout pass could queue fill animations while storage
                // is unbound.
                this.driveListBox.LayoutUpdated -= driveListBox_LayoutUpdated;
            }
            catch
            {}

            // Mirrors the test in BindSystemStorage: the label is collapsed in exactly the case
            // where binding made it visible.
            if (this._driveDisplayCount < _systemStorage.MonitorStorage().Count)
            {
                this.moreDrivesLabel.Visibility = Visibility.Collapsed;
            }

            // Removes the per-drive AnimateDriveFills handlers from the top devices.
            UnBindStorageSizeChanged();
            this._storageBound = false;
            this._systemStorage.SetMode(MonitoringMode.Off);

            this.printerStatusButton.DataContext = null;
            this._printersBound = false;
            this._printers.SetMode(MonitoringMode.Off);

            this.pcUpdatesButton.DataContext = null;
            this._updatesBound = false;
            
            // The child monitor controls receive all three flags, so they hibernate together with
            // the page.
            this.inetMonitorControl.Hibernation = HibernateMode.BindingMode | HibernateMode.ServicesMode | HibernateMode.UIElementMode;
            this.BatteryHealthControl.Hibernation = HibernateMode.BindingMode | HibernateMode.ServicesMode | HibernateMode.UIElementMode;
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

        /// <summary>
        /// The rebinding is queued at Normal priority, so the Hibernation setter returns and stores
        /// NullHibernateMode before the bindings come back. Each tile is bound before its
        /// monitoring returns to Interactive.
        /// </summary>
        private void UnHibernateBindingMode()  // Rebuild Bindings
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (DispatcherOperationCallback)delegate(object arg)
            {
                BindBackup();
                _backupManager.SetMode(MonitoringMode.Interactive);

                BindWarranty();
                _warranty.SetMode(MonitoringMode.Interactive);

                BindSecurity();
                _securityManager.SetMode(MonitoringMode.Interactive);

                BindPCHealth();
                _healthCheckSummary.SetMode(MonitoringMode.Interactive);

                // Unlike the other Bind calls, this one also replays the storage init animation.
                BindSystemStorage(null);
                _systemStorage.SetMode(MonitoringMode.Interactive);

                BindPrinters();
                _printers.SetMode(MonitoringMode.Interactive);

                BindPCUpdates();

                // Restores the child controls, matching the flags they were given in
                // HibernateBindingMode.
                this.inetMonitorControl.Hibernation = HibernateMode.NullHibernateMode;
                this.BatteryHealthControl.Hibernation = HibernateMode.NullHibernateMode;
                
                // DispatcherOperationCallback requires a return value; the result is unused.
                return null;
            }, null);
        }

        #endregion hibernation

        #region passthrough_methods

        private void InitPillarContent()
        {
            this._pillarContent = new PillarContent();
            // Create a general-purpose PillarContent object for use in the PCHS Pillar and all of it's components
            // capture PillarContent in general-purpose class reference 

            Utilities.SetPillarContentObject(_pillarContent);
        }

        #endregion passthrough_methods

        /// <summary>
        /// When no battery is present, switches to the desktop arrangement: it hides the battery
        /// tile and moves the updates tile and its icon into the main grid.
        /// </summary>
        private void SetInterfaceToLaptopOrPC()
        {
            this._batteryChecked = true;
            // Change the Battery gadget visibility to Hidden if the device has no battery
            if (!BatteryMonitor.BatteryPresent)
            {
                // Opacity 0 hides the tile but keeps its layout slot, unlike Collapsed.
                this.batteryHealthButton.Opacity = 0;
                this.SecurityUpdateDivider.Opacity = 0;

                // An element can have only one parent panel, so it must be removed from
                // centerButtonGrid before it is added to buttonGrid; adding it first would throw.
                this.centerButtonGrid.Children.Remove(this.pcUpdatesButton);
                this.buttonGrid.Children.Add(this.pcUpdatesButton);
                this.pcUpdatesButton.SetValue(Grid.ColumnProperty, 2);
                this.pcUpdatesButton.Margin = new Thickness(0, 5, 0, -6);

                // Security widens across two columns to fill the space the battery tile used.
                this.securityButton.SetValue(Grid.ColumnSpanProperty, 2);
                this.white_line.Visibility= this.black_line.Visibility = Visibility.Collapsed;

                // The icon moves from the message stack panel into column 0 of the content grid,
                // which is narrowed to 0.22 star. The same remove-before-add rule applies.
                this.pcUpdatesButtonMessageStackPanel.Children.Remove(this.pcUpdatesModifierIconControl);
                this.pcUpdatesButtonGrid.Margin = new Thickness(0, 0, 0, 0);
                this.pcUpdatesButtonContentGrid.ColumnDefinitions[0].Width = new GridLength(.22, GridUnitType.Star);
                Grid.SetColumn(this.pcUpdatesModifierIconControl, 0);
                this.pcUpdatesButtonContentGrid.Children.Add(this.pcUpdatesModifierIconControl);

                // In the desktop layout the update images are fixed at 90 and the security images
                // at 150.
                this.pcUpdatesInitImage.Height =90;
                this.pcUpdatesInitImage.Width = 90;
                this.pcUpdatesInitImage.Margin = new Thickness(0, 0, 0, 0);
                this.pcUpdatesImage.Height =90;
                this.pcUpdatesImage.Width =90;
                this.pcUpdatesImage.Margin = new Thickness(0, 0, 0, 0);

                this.pcSecurityInitImage.Height = 150;
                this.pcSecurityInitImage.Width = 150;
                this.pcSecurityImage.Height = 150;
                this.pcSecurityImage.Width = 150;

                this.GridLaptop.Visibility = Visibility.Collapsed;
                this.GridDesktop.Visibility = Visibility.Visible;
            }
        }

        #region system storage

        /// <summary>
        /// The handler is attached before MonitorStorage is called, so a ReadyToBind raised during
        /// that call is not missed. When storage is already ready, both branches bind, and
        /// BindSystemStorage starts the init animation itself.
        /// </summary>
        private void LoadSystemStorage()
        {
            this._systemStorage = PCHSFactory.Gadgets.SystemStorage;

            if (!this._systemStorage.ReadyToBind)
            {
                this._systemStorage.PropertyChanged += new PropertyChangedEventHandler(this.OnStoragePropertyChanged);
                this._systemStorage.MonitorStorage();
            }
            else
            {
                if (!this._storageBound)
                {
                    BindSystemStorage(null);
                    this.BeginSystemStorageInitAnimation(null);
                }
                else
                {
                    BindSystemStorage(null);
                }
            }
        }

        /// <summary>
        /// Binding touches UI elements, so it is queued on the application dispatcher at DataBind
        /// priority. Without an Application it runs on the calling thread. BindSystemStorage takes
        /// and returns object so that it fits DispatcherOperationCallback.
        /// </summary>
        private void OnStoragePropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(PCHealthSecurity.READY_TO_BIND))
                if (this._systemStorage.ReadyToBind)
                {
                    Application app = Application.Current;

                    if (app != null)
                    {
                        app.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, (DispatcherOperationCallback)BindSystemStorage, null);
                    }
                    else
                    {
                        BindSystemStorage(null);
                    }
                }
        }

        private object BindSystemStorage(object o)
        {
            this.BeginSystemStorageInitAnimation(null);

            // At most _driveDisplayCount drives are shown in the list.
            ObservableCollection<DiskInformation> dinfo = this._systemStorage.MonitorTopDevices(_driveDisplayCount);
            this.driveListBox.ItemsSource = dinfo;
            // Removing before adding keeps repeated binds from stacking duplicate handlers on the
            // same collection and list box. Removing a handler that was never added does nothing.
            try
            {
                dinfo.CollectionChanged -= this.StorageDevs_Changed;
                this.driveListBox.LayoutUpdated -= driveListBox_LayoutUpdated;
            }
            catch
            {}

            dinfo.CollectionChanged += this.StorageDevs_Changed;
            this.driveListBox.LayoutUpdated += driveListBox_LayoutUpdated;
            // Compares with the total drive count: with 5 drives and a display count of 3 the
            // label is shown; with 3 drives its visibility is left unchanged.
            if (this._driveDisplayCount < _systemStorage.MonitorStorage().Count)
            {
                this.moreDrivesLabel.Visibility = Visibility.Visible;
            }
            this._storageBound = true;

            return null;
        }

        /// <summary>
        /// LayoutUpdated fires after every layout pass. This flag, set by a collection change and
        /// cleared in AnimateDriveFills, limits fill animation to the layouts that follow a change.
        /// animationLock guards it between the two handlers.
        /// </summary>
        bool okayToAnimate = false;
        Object animationLock = new Object();
        /// <summary>
        /// Queues AnimateDriveFills at DataBind priority on the main window's dispatcher. The flag
        /// is cleared only when that call runs, so several layout passes before then can queue more
        /// than one call.
        /// </summary>
        private void driveListBox_LayoutUpdated(object sender, EventArgs e)
        {
            lock (animationLock)
            {
                if (okayToAnimate)
                {
                    // When the UI element is updated, animate the fill
                    Application.Current.MainWindow.Dispatcher.BeginInvoke(DispatcherPriority.DataBind,
                        (DispatcherOperationCallback)delegate(object arg)
                        {
                            AnimateDriveFills(null, null);
                            return null;
                        }, null);
                }
            }
        }

        /// <summary>
        /// Only arms the flag. The animation itself waits for the next layout pass, when the
        /// changed rows have visuals.
        /// </summary>
        void StorageDevs_Changed(Object sender, NotifyCollectionChangedEventArgs e)
        {
            lock (animationLock)
            {
                okayToAnimate = true;
            }
        }

        /// <summary>
        /// Binds a PropertyChanged event to all of the items inside of storage device collection
        /// </summary>
        private void BindStorageSizeChanged()
        {
            // Remove-then-add leaves each drive with at most one AnimateDriveFills subscription,
            // however often this runs.
            ObservableCollection<DiskInformation> dinfo = _systemStorage.MonitorTopDevices(_driveDisplayCount);
            foreach (DiskInformation d in dinfo) 
            {
                try
                {
                    d.PropertyChanged -= AnimateDriveFills;
                }
                catch
                {}
                d.PropertyChanged += AnimateDriveFills;
            }
        }

        /// <summary>
        /// Unbinds a PropertyChanged event to all of the items inside of storage device collection
        /// </summary>
        private void UnBindStorageSizeChanged()
        {
            ObservableCollection<DiskInformation> dinfo = _systemStorage.MonitorTopDevices(_driveDisplayCount);
            foreach (DiskInformation d in dinfo)
            {
                try
                {
                    d.PropertyChanged -= AnimateDriveFills;
                }
                catch { }
            }
        }

        /// <summary>
        /// Cross-fades the storage tile over 3 s. The content stays at 0 until 1.8 s and reaches 1
        /// at 3 s, while the init panel holds 1 until 1.2 s and reaches 0 at 3 s. The parameter is
        /// unused and only gives the method a callback-shaped signature.
        /// </summary>
        private object BeginSystemStorageInitAnimation(Object o)
        {
            DoubleAnimationUsingKeyFrames animateStgStatusPanelOpacity = new DoubleAnimationUsingKeyFrames();
            animateStgStatusPanelOpacity.Duration = new Duration(TimeSpan.FromSeconds(3));

            animateStgStatusPanelOpacity.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromPercent(0.0)));
            animateStgStatusPanelOpacity.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromPercent(0.6)));
            animateStgStatusPanelOpacity.KeyFrames.Add(new LinearDoubleKeyFrame(1, KeyTime.FromPercent(1.0)));
            SystemStorageContentPanel.BeginAnimation(OpacityProperty, animateStgStatusPanelOpacity);


            DoubleAnimationUsingKeyFrames animateDriveListOpacity = new DoubleAnimationUsingKeyFrames();

            // When the init panel has faded out, AnimateDriveFills runs, since the drive rows have
            // rendered by then; its (object, EventArgs) signature fits EventHandler.
            animateDriveListOpacity.Completed += AnimateDriveFills;

            animateDriveListOpacity.Duration = new Duration(TimeSpan.FromSeconds(3));

            animateDriveListOpacity.KeyFrames.Add(new LinearDoubleKeyFrame(1, KeyTime.FromPercent(0.0)));
            animateDriveListOpacity.KeyFrames.Add(new LinearDoubleKeyFrame(1, KeyTime.FromPercent(0.4)));
            animateDriveListOpacity.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromPercent(1.0)));
            SystemStorageInitPanel.BeginAnimation(Grid.OpacityProperty, animateDriveListOpacity);


            // The init text uses a shorter 1 s timeline: it holds until 0.4 s and is gone at 1 s.
            DoubleAnimationUsingKeyFrames animateSystemStgText = new DoubleAnimationUsingKeyFrames();
            animateSystemStgText.Duration = new Duration(TimeSpan.FromSeconds(1));

            animateSystemStgText.KeyFrames.Add(new LinearDoubleKeyFrame(1, KeyTime.FromPercent(0.0)));
            animateSystemStgText.KeyFrames.Add(new LinearDoubleKeyFrame(1, KeyTime.FromPercent(0.4)));
            animateSystemStgText.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromPercent(1.0)));
            SystemStorageInitText.BeginAnimation(TextBlock.OpacityProperty, animateSystemStgText);

            // For exactly 2 drives, between 0.6 s and 1.2 s the back rectangle moves up 58 and
            // shrinks from 90 to 40. With more than 2 it moves 74 and shrinks to 24. With 0 or 1
            // drive it is not animated.
            if (_systemStorage.MonitorStorage().Count == 2)
            {
                ThicknessAnimationUsingKeyFrames animateStorageBackInit = new ThicknessAnimationUsingKeyFrames();
                animateStorageBackInit.Duration = new Duration(TimeSpan.FromSeconds(3));

                animateStorageBackInit.KeyFrames.Add(new LinearThicknessKeyFrame(new Thickness(0, 0, 0, 0), KeyTime.FromPercent(0.0)));
                animateStorageBackInit.KeyFrames.Add(new LinearThicknessKeyFrame(new Thickness(0, 0, 0, 0), KeyTime.FromPercent(0.2)));
                animateStorageBackInit.KeyFrames.Add(new LinearThicknessKeyFrame(new Thickness(0, -58, 0, 0), KeyTime.FromPercent(0.4)));
                back_init.BeginAnimation(Rectangle.MarginProperty, animateStorageBackInit);

                DoubleAnimationUsingKeyFrames animateStorageBackExtend = new DoubleAnimationUsingKeyFrames();
                animateStorageBackExtend.Duration = new Duration(TimeSpan.FromSeconds(3));

                animateStorageBackExtend.KeyFrames.Add(new LinearDoubleKeyFrame(90, KeyTime.FromPercent(0.0)));
                animateStorageBackExtend.KeyFrames.Add(new LinearDoubleKeyFrame(90, KeyTime.FromPercent(0.2)));
                animateStorageBackExtend.KeyFrames.Add(new LinearDoubleKeyFrame(40, KeyTime.FromPercent(0.4)));
                back_init.BeginAnimation(Rectangle.HeightProperty, animateStorageBackExtend);
            }
            else if (_systemStorage.MonitorStorage().Count > 2)
            {
                ThicknessAnimationUsingKeyFrames animateStorageBackInit = new ThicknessAnimationUsingKeyFrames();
                animateStorageBackInit.Duration = new Duration(TimeSpan.FromSeconds(3));

                animateStorageBackInit.KeyFrames.Add(new LinearThicknessKeyFrame(new Thickness(0, 0, 0, 0), KeyTime.FromPercent(0.0)));
                animateStorageBackInit.KeyFrames.Add(new LinearThicknessKeyFrame(new Thickness(0, 0, 0, 0), KeyTime.FromPercent(0.2)));
                animateStorageBackInit.KeyFrames.Add(new LinearThicknessKeyFrame(new Thickness(0, -74, 0, 0), KeyTime.FromPercent(0.4)));
                back_init.BeginAnimation(Rectangle.MarginProperty, animateStorageBackInit);

                DoubleAnimationUsingKeyFrames animateStorageBackExtend = new DoubleAnimationUsingKeyFrames();
                animateStorageBackExtend.Duration = new Duration(TimeSpan.FromSeconds(3));

                animateStorageBackExtend.KeyFrames.Add(new LinearDoubleKeyFrame(90, KeyTime.FromPercent(0.0)));
                animateStorageBackExtend.KeyFrames.Add(new LinearDoubleKeyFrame(90, KeyTime.FromPercent(0.2)));
                animateStorageBackExtend.KeyFrames.Add(new LinearDoubleKeyFrame(24, KeyTime.FromPercent(0.4)));
                back_init.BeginAnimation(Rectangle.HeightProperty, animateStorageBackExtend);
            }

            return null;
        }

        /// <summary>
        /// Gets called by an event so provide default EventArgs and object types
        /// </summary>
        private void AnimateDriveFills(Object sender, EventArgs e)
        {
            // Cleared first, so a LayoutUpdated arriving while this runs can arm the flag again.
            okayToAnimate = false;

            // The visual tree is walked by index: list box, child 0, then a row, then child 0,
            // then child 1, whose children 0, 1 and 2 are the reference, fill and colour
            // rectangles. GetChild throws ArgumentOutOfRangeException until those levels exist, so
            // a partly rendered list is left alone and handled on a later call.
            try
            {
                // verify the ListBox has rendered something
                if (VisualTreeHelper.GetChildrenCount(driveListBox) <= 0)
                    return;

                // verify that the itemList part of the ListBox has rendered something
                if (VisualTreeHelper.GetChildrenCount(VisualTreeHelper.GetChild(driveListBox, 0)) <= 0)
                    return;

                // verify that the itemListGridPanel of the ListBox has rendered something
                if (VisualTreeHelper.GetChildrenCount(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(driveListBox, 0), 0)) <= 0)
                    return;

                // Verify that the item description (the first child of the itemListGridPanel) has rendered something more than a label
                if (VisualTreeHelper.GetChildrenCount(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(driveListBox, 0), 0), 0)) <= 1)
                    return;

                //Verify that the itemProgressBar has rendered something
                if (VisualTreeHelper.GetChildrenCount(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(driveListBox, 0), 0), 0), 1)) <= 1)
                    return;

                // Make sure that the progress bar wasnt bound to some weird data that would cause index out of bounds
                VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(driveListBox, 0), 0), 0), 1), 1);

            }
            catch (ArgumentOutOfRangeException)
            {
                return;
            }


            // Fallback width, used until a reference rectangle supplies the real width.
            double rect_width = 170;
            // Each visual child of the list box's first child is treated as the row for
            // driveListBox.Items at the same index.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(VisualTreeHelper.GetChild(driveListBox, 0)); i++)
            {
                // Calculate the fill of the progress bar
                Rectangle rect = (Rectangle)VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(driveListBox, 0), i), 0), 1), 0);
                if(rect != null)
                {
                    rect_width = rect.Width;
                }

                DoubleAnimation animPanelFill = new DoubleAnimation();
                animPanelFill.Duration = new Duration(TimeSpan.FromSeconds(2));
                animPanelFill.DecelerationRatio = 0.9;          //My transition effect

                try
                {
                    if (((DiskInformation)driveListBox.Items[i]).Capacity > 0)
                    {
                        // Fills the used share of the bar: width 170, capacity 500 and free space
                        // 125 give 170 - 170 × 0.25 = 127.5. Converting FreeSpace to double makes
                        // the division floating point. Zero capacity, or any failure reading the
                        // item, gives 0.
                        animPanelFill.To = rect_width - rect_width * (Convert.ToDouble(((DiskInformation)driveListBox.Items[i]).FreeSpace) / ((DiskInformation)driveListBox.Items[i]).Capacity);
                    }
                    else
                    {
                        animPanelFill.To = 0;
                    }
                }
                catch
                {
                    animPanelFill.To = 0;
                }

                // Caps the animation at 20 frames per second to limit rendering work.
                Timeline.SetDesiredFrameRate(animPanelFill, 20);


                // Animate the fill if a) we didnt animate it before b) we need to animate to a specific location (different than animation flow).
                if (animPanelFill.To != animPanelFill.From)
                {
                    try
                    {
                        Rectangle panelFill = (Rectangle)VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(driveListBox, 0), i), 0), 1), 1);

                        // The difference is measured as a share of the bar width. A bar at 126
                        // with a target of 127.5 on width 170 differs by about 0.0088, which is
                        // under 0.01, so its width is set directly with no animation.
                        double diff = Math.Abs(panelFill.Width - (double)animPanelFill.To) / rect_width;

                        if (diff > 0.01)
                        {
                            panelFill.BeginAnimation(Rectangle.WidthProperty, animPanelFill);
                        }
                        else
                            panelFill.Width = (double)animPanelFill.To;
                    }
                    catch { }
                }


                // The colour rectangle, child 2, copies the fill's duration, deceleration and
                // target, so both bars move together.
                DoubleAnimation animPanelColor = new DoubleAnimation();

                // My modified animation - these need to be same.
                animPanelColor.DecelerationRatio = animPanelFill.DecelerationRatio;
                animPanelColor.Duration = animPanelFill.Duration;
                animPanelColor.To = animPanelFill.To;

                Timeline.SetDesiredFrameRate(animPanelColor, 20);


                if (animPanelColor.From != animPanelColor.To)
                {
                    try
                    {
                        Rectangle panelColor = (Rectangle)VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(driveListBox, 0), i), 0), 1), 2);

                        if (animPanelColor.To != null)
                        {
                            double diff = Math.Abs(panelColor.Width - (double)animPanelColor.To) / rect_width;
                            if (diff > 0.01)
                            {
                                panelColor.BeginAnimation(Rectangle.WidthProperty, animPanelColor);
                            }
                            else
                                panelColor.Width = (double)animPanelColor.To;
                        }
                    }
                    catch { }
                }
            }
        }

        #endregion system storage

        #region printer

        /// <summary>
        /// When already bound, the printer tile is rebound only if at least one printer exists.
        /// When not ready yet, the handler below waits for ReadyToBind.
        /// </summary>
        private void LoadPrinter()
        {
            _printers = PCHSFactory.Gadgets.Printers;

            if (!_printers.ReadyToBind)
            {
                _printers.PropertyChanged += new PropertyChangedEventHandler(this.OnPrintersPropertyChanged);
            }
            else
            {
                if (!_printersBound)
                {
                    BindPrinters();
                    BeginPrintersInitAnimation();
                }
                else
                {
                    if (_printers.Count > 0)
                    {
                        BindPrinters();
                    }
                }
            }
        }

        /// <summary>
        /// The DefaultPrinter test is separate from the ReadyToBind test, so later default-printer
        /// changes keep updating the button for as long as this subscription lasts.
        /// </summary>
        private void OnPrintersPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(PCHealthSecurity.READY_TO_BIND))
                if (_printers.ReadyToBind)
                {
                    BindPrinters();
                    BeginPrintersInitAnimation();
                }

            // Bind the default printer if it becomes available.
            if (e.PropertyName.Equals("DefaultPrinter"))
            {
                this.printerStatusButton.DataContext = _printers.DefaultPrinter;
            }
        }

        private void BindPrinters()
        {
            this.printerStatusButton.DataContext = _printers.DefaultPrinter;
            this._printersBound = true;
        }

        /// <summary>
        /// With no default printer, the tile is disabled, its image fades from its current opacity
        /// to 0.4 over 3 s, and the model and info text are collapsed.
        /// </summary>
        private void BeginPrintersInitAnimation()
        {
            BeginUIAnimation(this.PrinterStatusContentPanel, this.PrinterInitPanel);
            
            if (this._printers.DefaultPrinter != null)
            {
                printerStatusButton.DataContext = _printers.DefaultPrinter;
            }
            else
            {
                this.printerStatusButton.IsEnabled = false;
                DoubleAnimation myAnimation = new DoubleAnimation(0.4, new Duration(TimeSpan.FromSeconds(3)));
                this.printerImage.BeginAnimation(Control.OpacityProperty, myAnimation);

                this.printerInfoStackPanel.Visibility = Visibility.Collapsed;
                this.printerModelLabel.Visibility = Visibility.Collapsed;
            }
        }

        #endregion printer

        #region warranty

        /// <summary>
        /// The warranty tile follows the same ready-or-wait pattern as the other tiles, playing the
        /// init animation only on its first bind.
        /// </summary>
        private void LoadWarranty()
        {
            this._warranty = PCHSFactory.Gadgets.Warranty;

            if (!this._warranty.ReadyToBind)
            {
                this._warranty.PropertyChanged += new PropertyChangedEventHandler(warranty_PropertyChanged);
            }
            else
            {
                if (!this._warrantyBound)
                {
                    BindWarranty();
                    BeginWarrantyInitAnimation();
                }
                else
                {
                    BindWarranty();
                }
            }
        }

        void warranty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(PCHealthSecurity.READY_TO_BIND))
                if (this._warranty.ReadyToBind)
                {
                    BindWarranty();
                    BeginWarrantyInitAnimation();
                }
        }

        private void BindWarranty()
        {
            this.warrantyButton.DataContext = this._warranty;
            this._warrantyBound = true;
        }

        private void BeginWarrantyInitAnimation()
        {
            BeginUIAnimation(this.WarrantyContentPanel, this.WarrantyInitPanel);
        }

        #endregion warranty

        #region backup

        /// <summary>
        /// When the backup status is already ready, the handler is called with a synthetic
        /// ReadyToBind event, so both paths share the same binding logic. The misconfiguration
        /// subscription is added each time this runs.
        /// </summary>
        private void LoadBackup()
        {
            this._backupManager = PCHSFactory.Gadgets.Backup;
            this._backupStatus = this._backupManager.MonitorBackupSystem();
            BackupLauncher.BackupMisconfigured += new BackupMisconfiguredEventHandler(BackupLauncher_BackupMisconfigured);

            if (!this._backupStatus.ReadyToBind)
            {
                this._backupStatus.PropertyChanged += new PropertyChangedEventHandler(backup_PropertyChanged);
            }
            else
            {
                this.backup_PropertyChanged(null, new PropertyChangedEventArgs(READY_TO_BIND));
            }
        }

        /// <summary>
        /// Shows an OK/Cancel warning through the main frame's message panel. The title and message
        /// come from resource keys through the converters, with e.Detail formatted into the
        /// message.
        /// </summary>
        private void BackupLauncher_BackupMisconfigured(object sender, BackupMisconfiguredEventArgs e)
        {
            Converters converter = new Converters();
            MessageBoxPanel box = _mainFrame.AdvisorMessageBox;
                        
            box.AdvisorMessageBoxCallback = new AdvisorMessageBoxCallback (OnBadBackupConfMessageBoxClosed);
            box.AdvisorMessageBoxButton = AdvisorMessageBoxButton.OKCancel;
            box.AdvisorMessageBoxImage = AdvisorMessageBoxImage.Warning;

            box.Title = converter.ContentConverter.Convert(null, null, "Backup.BadConf.Title", null).ToString();
            box.MessageText = converter.StringFormatConverter.Convert(e.Detail, null, "Backup.BadConf.Message", null).ToString();

            box.ShowPanel(null);
        }

        /// <summary>
        /// Both results only close the panel; no action follows.
        /// </summary>
        private void OnBadBackupConfMessageBoxClosed(AdvisorMessageBoxResult result)
        { 
        }

        /// <summary>
        /// The _backupBound guard lets ReadyToBind bind the tile only once. When backup is possible
        /// the tile binds and fades in. Otherwise the init text reads "not available" and the
        /// command parameter becomes "void", a type name NavigatePage cannot resolve, so the click
        /// is ignored and the init panel stays visible.
        /// </summary>
        private void backup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            if (e.PropertyName.Equals(READY_TO_BIND) && !this._backupBound)
            {
                if (this._backupStatus.ReadyToBind)
                {
                    if (this._backupStatus.CanBackup)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (DispatcherOperationCallback)delegate(object arg)
                        {
                            this.BindBackup();
                            this.BeginBackupInitAnimation();
                            // Clears the init image's SourceUri once the content fade has started.
                            this.BackupInitImg.SourceUri = null;
                            return null;
                        }, null);
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (DispatcherOperationCallback)delegate(object arg)
                        {
                            this.BackupInitText.Text = _pillarContent.ContentFormatter("PCHealthAndSecurity.NotAvailable");
                            this.backupButton.CommandParameter = "void";
                            return null;
                        }, null);
                    }
                }
            }
            else if (e.PropertyName.Equals(LAST_BACKUP_DATE))
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (DispatcherOperationCallback)delegate(object arg)
                {
                    // Re-applies the label's current Text binding to itself, which creates a fresh
                    // binding expression that reads the last-backup value again.
                    this.lastBackupLabel.SetBinding(TextBlock.TextProperty, System.Windows.Data.BindingOperations.GetBindingBase(this.lastBackupLabel, TextBlock.TextProperty));
                    return null;
                }, null);
            }
        }

        private void BindBackup()
        {
            this.backupButton.DataContext = this._backupStatus;
            this._backupBound = true;
        }

        private void BeginBackupInitAnimation()
        {
            BeginUIAnimation(this.BackupContentPanel, this.BackupInitPanel);
        }

        #endregion backup

        #region pc-tuneup

        /// <summary>
        /// The health check summary follows the same ready-or-wait pattern; its handler moves the
        /// binding onto the page's dispatcher.
        /// </summary>
        private void LoadTuneUp()
        {
            this._healthCheckSummary = PCHSFactory.Gadgets.PCHealthCheck;

            if (!this._healthCheckSummary.ReadyToBind)
            {
                this._healthCheckSummary.PropertyChanged += new PropertyChangedEventHandler(_healthCheckSummary_PropertyChanged);
            }
            else
            {
                if (!this._healthBound)
                {
                    BindPCHealth();
                    BeginPCHealthInitAnimation();
                }
                else
                {
                    BindPCHealth();
                }
            }
        }

        private void _healthCheckSummary_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(PCHealthSecurity.READY_TO_BIND))
                if (this._healthCheckSummary.ReadyToBind)
                {
                    // Queued at Normal priority on the page's dispatcher, so the DataContext and
                    // animations are set there and not on the thread that raised the event.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (DispatcherOperationCallback)delegate(object arg)
                    {
                        this.BindPCHealth();
                        this.BeginPCHealthInitAnimation();
                        return null;
                    }, null);
                }
        }

        private void BindPCHealth()
        {
            this.pcTuneUpButton.DataContext = this._healthCheckSummary;
            this._healthBound = true;
        }

        private void BeginPCHealthInitAnimation()
        {
            BeginUIAnimation(this.PCTuneUpContentPanel, this.PCTuneUpInitPanel);
        }

        #endregion pc-tuneup

        #region security

        /// <summary>
        /// The security tile uses the same pattern, binding and animating only the first time its
        /// gadget is ready.
        /// </summary>
        private void LoadSecurity()
        {
            this._securityManager = PCHSFactory.Gadgets.Security;
            if (!this._securityManager.ReadyToBind)
            {
                this._securityManager.PropertyChanged += new PropertyChangedEventHandler(security_PropertyChanged);
            }
            else
            {
                if (!this._securityBound)
                {
                    BindSecurity();
                    BeginSecurityInitAnimation();
                }
                else
                {
                    BindSecurity();
                }
            }
        }

        void security_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(PCHealthSecurity.READY_TO_BIND))
                if (this._securityManager.ReadyToBind)
                {
                    BindSecurity();
                    BeginSecurityInitAnimation();
                }
        }

        private void BindSecurity()
        {
            {
                this.securityButton.DataContext = this._securityManager;
                this._securityBound = true;
            }
        }

        private void BeginSecurityInitAnimation()
        {
            BeginUIAnimation(this.SecurityContentPanel, this.SecurityInitPanel);
        }
        #endregion security

        #region pc-updates

        /// <summary>
        /// Loaded first in InitGadgetsBinding. Once ready it binds the updates tile, and it plays
        /// the init animation only on a first bind.
        /// </summary>
        private void LoadPCUpdates()
        {
            this._pcUpdates = PCHSFactory.Gadgets.PCUpdates;

            if (!this._pcUpdates.ReadyToBind)
            {
                this._pcUpdates.PropertyChanged += new PropertyChangedEventHandler(_pcu_PropertyChanged);
            }
            else
            {
                if (!this._updatesBound)
                {
                    BindPCUpdates();
                    BeginPCUpdatesInitAnimation();
                }
                else
                {
                    BindPCUpdates();
                }
            }
        }

        private void _pcu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(PCHealthSecurity.READY_TO_BIND))
                if (this._pcUpdates.ReadyToBind)
                {
                    BindPCUpdates();
                    BeginPCUpdatesInitAnimation();
                }
        }

        private void BindPCUpdates()
        {
            this.pcUpdatesButton.DataContext = this._pcUpdates;
            this._updatesBound = true;
        }

        private void BeginPCUpdatesInitAnimation()
        {
            BeginUIAnimation(this.PCUpdateContentPanel, this.PCUpdatesInitPanel);
        }

        #endregion pc-updates

        #region animation

        /// <summary>
        /// Shared cross-fade for every tile except storage. The content element stays at 0 until
        /// 1.8 s and reaches 1 at 3 s; the init element holds 1 until 1.2 s and reaches 0 at 3 s,
        /// so both are partly visible between 1.8 s and 3 s. Grid.OpacityProperty is the Opacity
        /// property inherited from UIElement, so any UIElement can be passed.
        /// </summary>
        private void BeginUIAnimation(UIElement _ui_content_element, UIElement _ui_panel_element)
        {
            DoubleAnimationUsingKeyFrames animateLastBackupText = new DoubleAnimationUsingKeyFrames();
            animateLastBackupText.Duration = new Duration(TimeSpan.FromSeconds(3));

            animateLastBackupText.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromPercent(0.0)));
            animateLastBackupText.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromPercent(0.6)));
            animateLastBackupText.KeyFrames.Add(new LinearDoubleKeyFrame(1, KeyTime.FromPercent(1.0)));
            _ui_content_element.BeginAnimation(Grid.OpacityProperty, animateLastBackupText);


            DoubleAnimationUsingKeyFrames animateInitImg = new DoubleAnimationUsingKeyFrames();
            animateInitImg.Duration = new Duration(TimeSpan.FromSeconds(3));

            animateInitImg.KeyFrames.Add(new LinearDoubleKeyFrame(1, KeyTime.FromPercent(0.0)));
            animateInitImg.KeyFrames.Add(new LinearDoubleKeyFrame(1, KeyTime.FromPercent(0.4)));
            animateInitImg.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromPercent(1.0)));
            _ui_panel_element.BeginAnimation(Grid.OpacityProperty, animateInitImg);
        }

        #endregion animation
    }

}
