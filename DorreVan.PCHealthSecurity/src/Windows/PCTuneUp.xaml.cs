/*
 * Shows the PC health-check summary on this page once the summary reports that it is ready, and
 * drops and restores that binding through the IHibernate flags. OnInitialized fetches the summary
 * from PCHSFactory.Gadgets and calls ReadyBinding. ReadyBinding either binds at once or waits on
 * PropertyChanged until OnReadyToBind sees ReadyToBind turn true, detaches itself and calls Bind.
 * Setting Hibernation with BindingMode clears the bindings, and returning to NullHibernateMode
 * goes through ReadyBinding again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DorreVan.PCHealthSecurity.Lib;
using DorreVan.Common.Content;
using DorreVan.Common.SystemStatus;
using DorreVan.Common.Interfaces;

namespace DorreVan.PCHealthSecurity.Windows
{
    /// <summary>
    /// Interaction logic for PCTuneUp.xaml
    /// </summary>
    public partial class PCTuneUp : Page, IHibernate
    {
        #region Private Fields
        /// <summary>
        /// Summary taken from PCHSFactory.Gadgets in OnInitialized, so it is null before then; it
        /// is both the grid's data context and the source of the category items.
        /// </summary>
        HealthCheckSummary _healthCheckSummary;
        #endregion Private Fields

        #region Hibernate Configuration
        /// <summary>
        /// Current Hibernate-ness configuration.
        /// </summary>
        HibernateMode hmHibernate = HibernateMode.NullHibernateMode;
        #endregion Hibernate Configuration

        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="PCTuneUp"/> class.
        /// </summary>
        public PCTuneUp()
        {
            InitializeComponent();
        }        
        
        /// <summary>
        /// OnInitialized method
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            _healthCheckSummary = PCHSFactory.Gadgets.PCHealthCheck;
            ReadyBinding();
        }

        /// <summary>
        /// ReadyBinding method
        /// </summary>
        private void ReadyBinding()
        {
            // Removing the handler before adding it keeps at most one OnReadyToBind subscription,
            // even when ReadyBinding runs again after each unhibernate. Removing a handler that
            // was never added has no effect, because delegates with the same target and method
            // compare equal.
            if (!_healthCheckSummary.ReadyToBind)
            {
                _healthCheckSummary.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);
                _healthCheckSummary.PropertyChanged += new PropertyChangedEventHandler(OnReadyToBind);
            }
            else
            {
                Bind();
            }
        }

        /// <summary>
        /// Bind method
        /// </summary>
        private void Bind()
        {
            // Only elements inside pcTuneUpGrid see the summary as their data context. When there
            // is no associated content, the category list keeps whatever ItemsSource it already
            // had.
            this.pcTuneUpGrid.DataContext = _healthCheckSummary;
            if (_healthCheckSummary.GetAssociatedContent() != null)
                this.CategoriesItemsControl.ItemsSource = _healthCheckSummary.GetAssociatedContent().Items;
        }

        /// <summary>
        /// OnReadyToBind method
        /// </summary>
        private void OnReadyToBind(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored, and a ReadyToBind notification whose value is
            // still false keeps the subscription waiting.
            if (e.PropertyName.Equals("ReadyToBind") && _healthCheckSummary.ReadyToBind)
            {
                // Detaching before Bind means each ReadyBinding call binds at most once, and later
                // ReadyToBind changes do not rebind.
                _healthCheckSummary.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);
                Bind();
            }
        }
        #endregion ctor

        #region IHibernate Implementation
        /// <summary>
        /// Gets or sets the hibernate.
        /// </summary>
        public HibernateMode Hibernation
        {
            get { return hmHibernate; }
            set
            {
                // Setting the current value again does nothing. A return to NullHibernateMode
                // undoes each flag held in the old value, in the order UIElement, Services,
                // Binding. Any other value applies each flag it holds, in the order Binding,
                // Services, UIElement. Example: going from BindingMode to NullHibernateMode runs
                // UnHibernateBindingMode and so ReadyBinding. Going from BindingMode to
                // ServicesMode runs only HibernateServicesMode and undoes nothing.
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
                    // A later return to NullHibernateMode reads this stored value to decide which
                    // flags to undo.
                    hmHibernate = value;
                }
            }
        }

        /// <summary>
        /// Hibernates the binding mode.
        /// </summary>
        private void HibernateBindingMode()
        {
            // Dropping a pending ready subscription keeps a ReadyToBind notification that arrives
            // during hibernation from rebinding the page.
            _healthCheckSummary.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);
            pcTuneUpGrid.DataContext = null;
            CategoriesItemsControl.ItemsSource = null;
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
            // Takes the same wait-or-bind path as OnInitialized, so if the summary is not ready
            // the page stays unbound until it is.
            ReadyBinding();
        }
        #endregion IHibernate Implementation
    }
}
