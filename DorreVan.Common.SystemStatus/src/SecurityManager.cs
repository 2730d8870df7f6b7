/*
 * Tracks four protection components, each exposed as a bindable property, and rolls their statuses
 * into one ModifierState for the screen. The constructor makes sure default action handlers exist,
 * then starts a worker thread that creates the component objects and the status COM server, loads
 * the state and offer content files, and hands the objects to the UI dispatcher. Once they are
 * set, a one-minute timer reinitializes every component and recomputes the overall state whenever
 * the monitoring mode is not Off. GetAssociatedContent later pairs each component's current status
 * with a matching content block and appends the offers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.Timers;

using DorreVan.Common.Content;
using DorreVan.Common.ActionHandler;
using DorreVan.Common.Interfaces;
using SecurityStatusServer;

namespace DorreVan.Common.SystemStatus {

    /// <summary>
    /// Manages Security status by delegating to objects that represent individual aspects of security.
    /// </summary>
    public class SecurityManager : INotifyPropertyChanged, IPerfMonitor {

        /// <summary>
        /// Create a SecurityManager instance and kick off a monitor thread.
        /// </summary>
        public SecurityManager() {

            // Stays false until the worker thread's results have been applied on the dispatcher.
            // Until then the component properties and the state content are null, so binders
            // should not read them or call GetAssociatedContent before this turns true.
            this.ReadyToBind = false;

            // Default out the ActionHandler for "symantec" type in case one is not defined in the 
            // app.config
            try
            {
                // GetActionHandler throws ActionHandlerNotRegistered for a missing type, and the
                // catch registers the default; a handler already configured is left in place.
                if (null == ActionManager.GetActionHandler(SymantecActionHandler.ACTION_TYPE))
                {
                    ActionManager.RegisterActionHandler(SymantecActionHandler.ACTION_TYPE, new SymantecActionHandler());
                }
            }
            catch (ActionHandlerNotRegistered)
            {
                ActionManager.RegisterActionHandler(SymantecActionHandler.ACTION_TYPE, new SymantecActionHandler());
            }

            // Default out the ActionHandler for "windowsautoupdate" in case one is not defined in the 
            // app.config
            try
            {
                if (null == ActionManager.GetActionHandler(WindowsAutoUpdateActionHandler.ACTION_TYPE))
                {
                    ActionManager.RegisterActionHandler(WindowsAutoUpdateActionHandler.ACTION_TYPE, new WindowsAutoUpdateActionHandler());
                }
            }
            catch (ActionHandlerNotRegistered)
            {
                ActionManager.RegisterActionHandler(WindowsAutoUpdateActionHandler.ACTION_TYPE, new WindowsAutoUpdateActionHandler());
            }

            // Set to Off first so that the SetMode call at the end sees a real change. With the
            // timer still null, that call only records Interactive, and SetSecurityObjects later
            // creates the timer already enabled.
            this.mode = MonitoringMode.Off;

            // The worker runs alongside the rest of the constructor; its results reach this object
            // only through the dispatcher callback.
            System.Threading.Thread t = new System.Threading.Thread(this.Initialize);
            t.Start();

            // The list and the category are created once here and reused by every
            // GetAssociatedContent call.
            this.contentItems = new List<Content.Content>();
            this.securityContentCategory = new ContentCategory("Security", "System Security", this.contentItems);

            // Start monitoring now
            SetMode(MonitoringMode.Interactive);
        }

        /// <summary>
        /// SecurityManager Initialize thread procedure.  We do this in a thread so that that we do comm with the 
        /// Symantec COM object in a Single Thread Apartment thread.
        /// </summary>
        private void Initialize() {
                
            // Without a running WPF application there is no dispatcher to hand results to, so
            // nothing is created and ReadyToBind never becomes true.
            Application a = Application.Current;
            if (a != null) {
                AntiVirus antiVirus = new AntiVirus();
                InternetSecurity internetSecurity = new InternetSecurity();
                Firewall firewall = new Firewall();
                this.windowsAutoUpdate = new WindowsAutoUpdate();

                // SMB file share creation fails without a webserver deployement on the specified server
                // this is because it tries to create the SecurityStatusServer sercice which somehow initializes 
                // a webserver object.
                // if we encounter this error, then we do not initialize the symantec server
                try {
                    // When a COMException leaves the server field null, each component's
                    // Initialize below receives null.
                    symantecServer = new HPInternetSecurityStatusClass();
                } catch (System.Runtime.InteropServices.COMException) {
                    symantecServer = null;
                } catch (Exception) {
                }

                antiVirus.Initialize(symantecServer);
                internetSecurity.Initialize(symantecServer);
                firewall.Initialize(symantecServer);
                this.windowsAutoUpdate.Initialize();

                // Load the Content for Security states
                this.securityContentCollection = CategoryCollection.Load("SecurityStates.xml");

                // Load the Content for Security offers
                this.securityOfferContentCollection = CategoryCollection.Load("SecurityOffers.xml");

                // Where Security app objects are define on this thread, the rest of what follows below 
                // needs to happen on the main thread so that they can be returned to their default states
                // when appropriate.

                ActionBundle defaultActionBundle = null;
                // DataBind priority queues SetSecurityObjects on the UI thread.
                // defaultActionBundle is always null here, so DefaultAction stays null and its
                // setter raises no notification.
                a.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new SetSecurityObjectsDelegate(SetSecurityObjects), defaultActionBundle,
                        antiVirus,
                        internetSecurity, 
                        firewall, 
                        this.windowsAutoUpdate
                        );
            }
        }

        /// <summary>
        /// Setting up the security objects needs to happen on the main thread so that any bindings to them 
        /// will be handled on that thread.
        /// </summary>
        /// <param name="antiVirus"></param>
        /// <param name="internetSecurity"></param>
        /// <param name="firewall"></param>
        /// <param name="windowsAutoUpdate"></param>
        delegate void SetSecurityObjectsDelegate(ActionBundle defaultActionBundle, 
            AntiVirus antiVirus,
            InternetSecurity internetSecurity, 
            Firewall firewall, 
            WindowsAutoUpdate windowsAutoUpdate);

        /// <summary>
        /// Runs on the UI thread. Each property assignment raises PropertyChanged because the
        /// fields were still null. The overall state is computed before ReadyToBind flips, so the
        /// first bind already sees it, and only then is the timer created.
        /// </summary>
        private void SetSecurityObjects(ActionBundle defaultActionBundle,
                AntiVirus antiVirus,
                InternetSecurity internetSecurity,
                Firewall firewall,
                WindowsAutoUpdate windowsAutoUpdate) 
        {
            this.DefaultAction = defaultActionBundle;
            this.WindowsAutoUpdate = windowsAutoUpdate;
            this.AntiVirus = antiVirus;
            this.Firewall = firewall;
            this.InternetSecurity = internetSecurity;

            AggregateOverallState();
            this.ReadyToBind = true;

            // Monitor security state
            securityTimer = new System.Timers.Timer();
            securityTimer.Elapsed += new ElapsedEventHandler(SecurityTimerEventHandler);
            // 60000 ms is one minute; AutoReset makes the timer fire repeatedly until it is
            // stopped or disabled.
            securityTimer.Interval = 60000;
            securityTimer.AutoReset = true;
            securityTimer.Enabled = true;

        }

        /// <summary>
        /// Monitor security state
        /// </summary>
        /// <param name="src"></param>
        /// <param name="e"></param>
        void SecurityTimerEventHandler(object src, ElapsedEventArgs e) {

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the rechecks and any
            // PropertyChanged they cause happen off the UI thread.
            if (mode == MonitoringMode.Off) {
                return;
            }

            // Pause the timer while initializing.  Note In case of AntiVirus, this will pause
            // monitoring of resources until the initialization is complete
            securityTimer.Stop();

            // Each component is reinitialized against the server object created once at startup; a
            // server that failed to be created stays null on every pass.
            this.WindowsAutoUpdate.Initialize();
            this.AntiVirus.Initialize(symantecServer);
            this.Firewall.Initialize(symantecServer);
            this.InternetSecurity.Initialize(symantecServer);

            // Start below counts a fresh minute from the end of this pass, so checks are spaced a
            // minute apart rather than tied to fixed clock ticks.
            AggregateOverallState();

            // Resume monitoring
            securityTimer.Start();
        }

        /// <summary>
        /// Starts at Neutral and becomes Happy only when all four components report ENABLED. It
        /// becomes Warning when any component is DISABLED, or when any of the three other than
        /// auto-update is OFF or NOT_INSTALLED; any other mix stays Neutral. For example, three
        /// ENABLED with Firewall OFF gives Warning, while auto-update OFF with the rest ENABLED
        /// gives Neutral, because OFF is not checked for auto-update.
        /// </summary>
        private void AggregateOverallState() {
            ModifierState state = ModifierState.Neutral;
            if (WindowsAutoUpdate.Status == AppStatus.ENABLED &&
                AntiVirus.Status == AppStatus.ENABLED &&
                Firewall.Status == AppStatus.ENABLED &&
                InternetSecurity.Status == AppStatus.ENABLED) {
                state = ModifierState.Happy;
            }
            if (WindowsAutoUpdate.Status == AppStatus.DISABLED || 
                AntiVirus.Status == AppStatus.DISABLED || 
                AntiVirus.Status == AppStatus.OFF || 
                AntiVirus.Status == AppStatus.NOT_INSTALLED || 
                Firewall.Status == AppStatus.DISABLED ||
                Firewall.Status == AppStatus.OFF ||
                Firewall.Status == AppStatus.NOT_INSTALLED ||
                InternetSecurity.Status == AppStatus.DISABLED ||
                InternetSecurity.Status == AppStatus.OFF ||
                InternetSecurity.Status == AppStatus.NOT_INSTALLED) {
                state = ModifierState.Warn;
            }
            if (ModifierState != state) {
                ModifierState = state;
            }
        }

        /// <summary>
        /// Get the content block for an individual security application 
        /// </summary>
        /// <param name="securityApp"></param>
        /// <returns></returns>
        private Content.Content GetContentItem(SecurityApplication securityApp) {
            Content.Content contentItem = null;

            AppStatus status = securityApp.Status;
            // The category key is the short class name. A runtime type of
            // DorreVan.Common.SystemStatus.Firewall gives Firewall, and a name without a dot is
            // used whole, because LastIndexOf returns -1.
            string securityAppTypeName = securityApp.GetType().ToString();

            // The block key is the enum member name, such as NOT_INSTALLED; Enum.GetName returns
            // null for an undefined status value.
            string statusName = Enum.GetName(typeof(AppStatus), status);
            string securityAppTypeID = securityAppTypeName.Substring(securityAppTypeName.LastIndexOf('.') + 1);

            // Returns null when either the category or the block for the status is missing from
            // the state content, and GetAssociatedContent then leaves that component out.
            ContentCategory contentCategory = securityContentCollection.GetCategory(securityAppTypeID);
            if (contentCategory != null) {
                contentItem = contentCategory.GetContentBlock(statusName);

                if (contentItem != null && !securityAppTypeID.Equals("Antivirus", StringComparison.OrdinalIgnoreCase)) {
                    if (securityApp.Status != AppStatus.NOT_INSTALLED) {
                        // This writes into the block held by the loaded collection, so the launch
                        // action persists across calls. For NOT_INSTALLED the block keeps whatever
                        // first action it was loaded with. The block needs at least one action, or
                        // the indexer throws.
                        contentItem.Actions[0].Action = securityApp.LaunchApp;
                        contentItem.Actions[0].Param = securityApp.LaunchAppParam;
                    }
                }
            }
            return contentItem;
        }

        /// <summary>
        /// Sets MonitoringMode
        /// </summary>
        /// <param name="newMode"></param>
        public void SetMode(MonitoringMode newMode) {
            // Repeating the current mode does nothing. Interactive and Background both just enable
            // the timer and Off disables it; before the timer exists, only the mode is recorded.
            if (mode == newMode) {
                return;
            }
            this.mode = newMode;
            switch (mode)
            {
                case MonitoringMode.Interactive:
                    if (securityTimer != null)
                    {
                        securityTimer.Enabled = true;
                    }
                    break;
                case MonitoringMode.Background:
                    if (securityTimer != null)
                    {
                        securityTimer.Enabled = true;
                    }
                    break;
                case MonitoringMode.Off:
                    if (securityTimer != null)
                    {
                        securityTimer.Enabled = false;
                    }
                    break;            
            }
        }

        public MonitoringMode GetCurrentMode() {
            return this.mode;
        }

        //notify property changed
        private void NotifyPropertyChanged(string name) {
            if (PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        //notify property changed event handler
        public event PropertyChangedEventHandler PropertyChanged;

        // ----------------------------------------------------------------------
        // Bind-able accessors
        // ----------------------------------------------------------------------

        public WindowsAutoUpdate WindowsAutoUpdate {
            get { return this.windowsAutoUpdate; }
            set {
                // This setter and the ones below raise PropertyChanged with their own name only
                // when the value changes, comparing objects by reference.
                if (this.windowsAutoUpdate != value) {
                    this.windowsAutoUpdate = value;
                    NotifyPropertyChanged("WindowsAutoUpdate");
                }
            }
        }

        public AntiVirus AntiVirus {
            get { return this.avStatus; }
            set {
                if (this.avStatus != value) {
                    this.avStatus = value;
                    NotifyPropertyChanged("AntiVirus");
                }
            }
        }

        public Firewall Firewall {
            get { return this.fwStatus; }
            set {
                if (this.fwStatus != value) {
                    this.fwStatus = value;
                    NotifyPropertyChanged("Firewall");
                }
            }
        }

        public InternetSecurity InternetSecurity {
            get { return this.inetStatus; }
            set {
                if (this.inetStatus != value) {
                    this.inetStatus = value;
                    NotifyPropertyChanged("InternetSecurity");
                }
            }
        }

        public int SubscriptionDays {
            get { return subscriptionDays; }
            set {
                if (this.subscriptionDays != value) {
                    subscriptionDays = value;
                    NotifyPropertyChanged("SubscriptionDays");
                }
            }
        }

        public IActionHandler LaunchSubscription {
            get { return this.launchSubscription; }
            set {
                if (this.launchSubscription != value) {
                    this.launchSubscription = value;
                    this.NotifyPropertyChanged("LaunchSubscription");
                }
            }
        }

        public object LaunchSubscriptionParam {
            get { return this.launchSubscriptionParam; }
            set {
                if (this.launchSubscriptionParam != value) {
                    this.launchSubscriptionParam = value;
                    this.NotifyPropertyChanged("LaunchSubscriptionParam");
                }
            }
        }

        public bool EngineCurrent {
            get { return this.engineCurrent; }
            set {
                if (this.engineCurrent != value) {
                    this.engineCurrent = value;
                    this.NotifyPropertyChanged("EngineCurrent");
                }
            }
        }

        public bool AutoUpdateOn {
            get { return this.autoUpdateOn; }
            set {
                if (this.autoUpdateOn != value) {
                    this.autoUpdateOn = value;
                    this.NotifyPropertyChanged("AutoUpdateOn");
                }
            }
        }

        public ModifierState ModifierState {
            get { return this.modifierState; }
            set {
                // AggregateOverallState also runs on the timer thread, so this notification can be
                // raised from a thread-pool thread.
                if (modifierState != value) {
                    this.modifierState = value;
                    this.NotifyPropertyChanged("ModifierState");
                }
            }
        }

        public ActionBundle DefaultAction {
            get { return this.defaultAction; }
            set {
                if (this.defaultAction != value) {
                    this.defaultAction = value;
                    NotifyPropertyChanged("DefaultAction");
                }
            }
        }

        public bool ReadyToBind {
            get { return this.readyToBind; }
            set {
                if (this.readyToBind != value) {
                    this.readyToBind = value;
                    NotifyPropertyChanged("ReadyToBind");
                }
            }
        }

        /// <summary>
        /// Returns Security Content 
        /// 
        /// The current status of each system security has specific content associated with it.
        /// This content is selectible from the Security Content panel, and will display the
        /// relevent information about best way to address the status.
        /// 
        /// </summary>
        /// <returns></returns>
        public ContentCategory GetAssociatedContent() {
            // The same list instance is cleared and refilled, so a category returned by an earlier
            // call changes too. The order is antivirus, internet security, firewall, auto-update,
            // then the offers.
            this.contentItems.Clear();

            Content.Content content = GetContentItem(AntiVirus);
            if (content != null) {
                this.contentItems.Add(content);
            }
            content = GetContentItem(InternetSecurity);
            if (content != null) {
                this.contentItems.Add(content);
            }
            content = GetContentItem(Firewall);
            if (content != null) {
                this.contentItems.Add(content);
            }
            // The Action handler must be assigned content-by-content basis.
            content = GetContentItem(WindowsAutoUpdate);
            if (content != null) {
                this.contentItems.Add(content);
            }

            // Add purchase subscription options
            List<Content.Content> securityOffers = this.securityOfferContentCollection.Categories[0].Contents;
            // Only the first category of the offers file is used, and all of its blocks are
            // appended whatever the component statuses; the file must define at least one
            // category.
            foreach (Content.Content contentItem in securityOffers) {
                contentItems.Add(contentItem);
            }

            // Points the category at the refreshed list; every call returns this same category
            // instance.
            this.securityContentCategory.Contents = this.contentItems;

            return this.securityContentCategory;
        }

        /** 
         * Private Variables
         * 
         */
        private AntiVirus avStatus;
        private Firewall fwStatus;
        private InternetSecurity inetStatus;
        private WindowsAutoUpdate windowsAutoUpdate;

        private int subscriptionDays;
        private IActionHandler launchSubscription;
        private object launchSubscriptionParam;
        private bool engineCurrent;
        private bool autoUpdateOn;
        /// <summary>
        /// Loaded once on the worker thread; GetContentItem looks up blocks here by short class
        /// name and status name.
        /// </summary>
        private CategoryCollection securityContentCollection;
        private CategoryCollection securityOfferContentCollection;
        private ContentCategory securityContentCategory;
        private ActionBundle defaultAction;
        private ModifierState modifierState;
        private bool readyToBind;

        // Some OEMs will not install Norton.  We need to run without this connection 
        private HPInternetSecurityStatus symantecServer;

        // Keep the same content block instances around when getting associated content
        private List<Content.Content> contentItems;

        // Monitoring
        private System.Timers.Timer securityTimer;
        /// <summary>
        /// Read by the timer handler and changed by SetMode; starts Off and becomes Interactive at
        /// the end of the constructor.
        /// </summary>
        private MonitoringMode mode;
    }
}
