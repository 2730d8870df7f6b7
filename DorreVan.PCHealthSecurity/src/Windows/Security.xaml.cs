/*
 * Shows the security manager and its content categories on this page, binding once the manager
 * reports ReadyToBind. Bind makes the manager the page's DataContext. When associated content
 * exists, it also loads the category items and subscribes to the anti-virus, internet-security,
 * firewall and automatic-update applications. A Status change on any of those four queues
 * SetContentsItemsSource on the application dispatcher, which reloads the category items.
 * BindingMode hibernation removes these bindings and subscriptions, and NullHibernateMode restores
 * them through ReadyBinding.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DorreVan.PCHealthSecurity.Lib;
using DorreVan.Common.SystemStatus;
using DorreVan.Common.Interfaces;

namespace DorreVan.PCHealthSecurity.Windows
{
    /// <summary>
    /// Interaction logic for Security.xaml
    /// </summary>
    public partial class Security : Page, IHibernate
    {
        #region private fields
        /// <summary>
        /// Manager from PCHSFactory.Gadgets, set in OnInitialized; it supplies the DataContext, the
        /// category items and the four watched applications.
        /// </summary>
        SecurityManager _securityManager;
        /// <summary>
        /// Cached application, used only to reach its Dispatcher.
        /// </summary>
        private Application app;
        #endregion private fields

        #region ctor
        public Security()
        {
            InitializeComponent();
            // Left null so that the first Status change looks up Application.Current.
            this.app = null;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            _securityManager = PCHSFactory.Gadgets.Security;
            ReadyBinding();
        }

        private void ReadyBinding()
        {
            // Removing before adding keeps a single OnReadyToBind subscription across repeated
            // calls.
            if (!_securityManager.ReadyToBind)
            {
                _securityManager.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);
                _securityManager.PropertyChanged += new PropertyChangedEventHandler(OnReadyToBind);
            }
            else
            {
                Bind();
            }
        }

        private void Bind()
        {
            // The whole page, not an inner grid, gets the manager as DataContext. The four Status
            // subscriptions are made only when associated content exists, so without content no
            // Status change refreshes the list.
            this.DataContext = this._securityManager;
            if (_securityManager.GetAssociatedContent() != null)
            {
                this.CategoriesItemsControl.ItemsSource = _securityManager.GetAssociatedContent().Items;
                ((SecurityApplication)_securityManager.AntiVirus).PropertyChanged += new PropertyChangedEventHandler(SecurityManager_PropertyChanged);
                ((SecurityApplication)_securityManager.InternetSecurity).PropertyChanged += new PropertyChangedEventHandler(SecurityManager_PropertyChanged);
                ((SecurityApplication)_securityManager.Firewall).PropertyChanged += new PropertyChangedEventHandler(SecurityManager_PropertyChanged);
                ((SecurityApplication)_securityManager.WindowsAutoUpdate).PropertyChanged += new PropertyChangedEventHandler(SecurityManager_PropertyChanged);
            }
        }

        private void SecurityManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Status changes cause a refresh. The sender is not examined, so a change on any
            // of the four applications reloads the whole list.
            if (e.PropertyName.Equals("Status"))
            {
                // If Application.Current is null, nothing is cached, no refresh is queued, and the
                // lookup is repeated on the next Status change.
                if (null == this.app)
                {
                    this.app = Application.Current;
                }
                if (this.app != null)
                {
                    // BeginInvoke returns at once and later runs SetContentsItemsSource on the
                    // application dispatcher's thread at DataBind priority. The items control is
                    // therefore only touched on that thread, whichever thread raised Status. Two
                    // quick Status changes queue two reloads.
                    this.app.Dispatcher.BeginInvoke(DispatcherPriority.DataBind,
                                                  new DispatcherOperationCallback(
                                                                          SetContentsItemsSource),
                                                  null);
                }
            }
        }

        private object SetContentsItemsSource(object defaultActionBundle)
        {
            // Calls GetAssociatedContent again, so the list reflects the content at the time the
            // queued call runs. The argument is the null passed to BeginInvoke, and the null
            // result only satisfies DispatcherOperationCallback.
            this.CategoriesItemsControl.ItemsSource = _securityManager.GetAssociatedContent().Items;
            return null;
        }

        private void OnReadyToBind(object sender, PropertyChangedEventArgs e)
        {
            // Ignores other properties, and detaches before Bind so a later ReadyToBind change
            // does not bind again.
            if (e.PropertyName.Equals("ReadyToBind") && _securityManager.ReadyToBind)
            {
                _securityManager.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);
                Bind();
            }
        }
        #endregion ctor

        #region IHibernate Implementation

        /// <summary>
        /// Current Hibernate-ness configuration.
        /// </summary>
        HibernateMode hmHibernate = HibernateMode.NullHibernateMode;

        /// <summary>
        /// Gets or sets the hibernate.
        /// </summary>
        public HibernateMode Hibernation
        {
            get { return hmHibernate; }
            set
            {
                // Same flag handling as the other hibernating pages: only a return to
                // NullHibernateMode undoes flags, and only BindingMode changes any state here.
                if (hmHibernate != value)
                {
                    // Man up
                    if (value == HibernateMode.NullHibernateMode)
                    {
                        if ((hmHibernate & HibernateMode.UIElementMode) == HibernateMode.UIElementMode)
                            UnHibernateUIElementMode();
                        if ((hmHibernate & HibernateMode.ServicesMode) == HibernateMode.ServicesMode)
                            UnHibernateServicesMode();
                        if ((hmHibernate & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                            UnHibernateBindingMode();
                    }
                    else
                    {// Hibernate to a "higher degree"
                        if ((value & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                            HibernateBindingMode();
                        if ((value & HibernateMode.ServicesMode) == HibernateMode.ServicesMode)
                            HibernateServicesMode();
                        if ((value & HibernateMode.UIElementMode) == HibernateMode.UIElementMode)
                            HibernateUIElementMode();
                    }
                    hmHibernate = value;
                }
            }
        }

        /// <summary>
        /// Hibernates the binding mode.
        /// </summary>
        private void HibernateBindingMode()
        {
            // Together with the lines below, this removes the ready handler and all four Status
            // subscriptions Bind made. Removing a subscription that was never added, as when Bind
            // found no content, has no effect.
            _securityManager.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);
            this.DataContext = null;
            this.CategoriesItemsControl.ItemsSource = null;
            ((SecurityApplication)_securityManager.AntiVirus).PropertyChanged -= new PropertyChangedEventHandler(SecurityManager_PropertyChanged);
            ((SecurityApplication)_securityManager.InternetSecurity).PropertyChanged -= new PropertyChangedEventHandler(SecurityManager_PropertyChanged);
            ((SecurityApplication)_securityManager.Firewall).PropertyChanged -= new PropertyChangedEventHandler(SecurityManager_PropertyChanged);
            ((SecurityApplication)_securityManager.WindowsAutoUpdate).PropertyChanged -= new PropertyChangedEventHandler(SecurityManager_PropertyChanged);
        }

        /// <summary>
        /// Hibernates the services mode.
        /// </summary>
        private void HibernateServicesMode()
        {
        }

        /// <summary>
        /// Hibernates the UI element mode.
        /// </summary>
        private void HibernateUIElementMode()
        {
        }

        /// <summary>
        /// "Unhibernates" the UI element mode.
        /// </summary>
        private void UnHibernateUIElementMode()
        {
        }

        /// <summary>
        /// "Unhibernates" the services mode.
        /// </summary>
        private void UnHibernateServicesMode()
        {
        }

        /// <summary>
        /// "Unhibernates" the binding mode.
        /// </summary>
        private void UnHibernateBindingMode()
        {
            // If the manager is ready, Bind runs at once and subscribes the four applications
            // again.
            ReadyBinding();
        }
        #endregion IHibernate Implementation
    }
}
