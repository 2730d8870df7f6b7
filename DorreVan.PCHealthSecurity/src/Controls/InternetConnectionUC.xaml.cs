/*
 * Shows the monitor's primary connection and the content the monitor gives for it, binding only
 * once the connection reports ReadyToBind. The constructor takes the connection from the gadget's
 * InternetMonitor, gives it metrics if it has none, builds the XAML, then subscribes to the
 * connection's PropertyChanged through ReadyBinding. Bind sets ConnectionView's DataContext and
 * replaces the content property, whose setter raises PropertyChanged so the view reloads the list.
 * Hibernation flags decide when the subscription, the bindings and the monitor's mode are torn
 * down or restored.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Threading;
using DorreVan.Common.Content;
using DorreVan.Common.Interfaces;
using DorreVan.Common.SystemStatus;
using DorreVan.PCHealthSecurity.Lib;

namespace DorreVan.PCHealthSecurity.Controls
{
    /// <summary>
    /// The primary internet connection (InternetMonitor) as its kind and its state, and the
    /// monitor's content for that state. Hibernating its bindings lets go of the connection and
    /// stops the monitor; waking binds again.
    /// </summary>
    public partial class InternetConnectionUC : UserControl, IHibernate, INotifyPropertyChanged
    {
        private readonly InternetMonitor _internetMonitor;
        private readonly ConnectionInfo _connection;
        private ReadOnlyCollection<Content> _contentCategoryItems;
        /// <summary>
        /// Starts at NullHibernateMode, so a control that is never hibernated stays bound and the
        /// setter's wake branch only runs after a binding-mode hibernation.
        /// </summary>
        private HibernateMode hmHibernate = HibernateMode.NullHibernateMode;

        public event PropertyChangedEventHandler PropertyChanged;

        public InternetConnectionUC()
        {
            _internetMonitor = PCHSFactory.Gadgets.InternetMonitor;
            _connection = _internetMonitor.GetMonitoredPrimaryConnection();
            // Metrics are filled only when null, so a connection shared with other users keeps any
            // metrics it already has.
            if (_connection.PerformanceMetrics == null)
            {
                // the monitor reports the connection through its metrics
                _connection.PerformanceMetrics = InternetMonitor.MonitorSpeed(_connection);
            }
            InitializeComponent();
            // Runs after InitializeComponent because Bind needs ConnectionView to exist.
            ReadyBinding();
        }

        /// <summary>The monitor's content for the connection's state.</summary>
        public ReadOnlyCollection<Content> ContentCategoryItemsAPIProperty
        {
            get { return _contentCategoryItems; }
            private set
            {
                _contentCategoryItems = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("ContentCategoryItemsAPIProperty"));
                }
            }
        }

        public HibernateMode Hibernation
        {
            get { return hmHibernate; }
            set
            {
                // Setting the current mode again does nothing, so the monitor's mode is not
                // switched twice.
                if (hmHibernate == value) return;

                if (value == HibernateMode.NullHibernateMode)
                {
                    // Modes are flags; the bindings are restored only when the previous mode
                    // included BindingMode, since only that mode tore them down.
                    if ((hmHibernate & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                    {
                        ReadyBinding();
                        _internetMonitor.SetMode(MonitoringMode.Interactive);
                    }
                }
                else if ((value & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                {
                    // Unsubscribing comes first, so a ReadyToBind or NetworkState change no longer
                    // queues a Bind that would fill the cleared view again.
                    _connection.PropertyChanged -= OnConnectionChanged;
                    ConnectionView.DataContext = null;
                    ContentCategoryItemsAPIProperty = null;
                    _internetMonitor.SetMode(MonitoringMode.Off);
                }

                hmHibernate = value;
            }
        }

        private void ReadyBinding()
        {
            // Removing before adding leaves exactly one subscription however often this runs;
            // removing a handler that is not attached does nothing.
            _connection.PropertyChanged -= OnConnectionChanged;
            _connection.PropertyChanged += OnConnectionChanged;
            // When the connection is not ready yet, binding waits for OnConnectionChanged.
            if (_connection.ReadyToBind)
            {
                Bind();
            }
        }

        private void OnConnectionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two properties lead to a rebind, and only while ReadyToBind is true;
            // other property changes are ignored.
            if ((e.PropertyName == "ReadyToBind" || e.PropertyName == "NetworkState") && _connection.ReadyToBind)
            {
                // The rebind is queued on the control's Dispatcher at Normal priority instead of
                // running inside the event; the callback type requires an object result, hence the
                // null.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate
                {
                    Bind();
                    return null;
                }, null);
            }
        }

        private void Bind()
        {
            ConnectionView.DataContext = _connection;
            ContentCategoryItemsAPIProperty = _internetMonitor.GetAssociatedContent().Items;
        }
    }
}
