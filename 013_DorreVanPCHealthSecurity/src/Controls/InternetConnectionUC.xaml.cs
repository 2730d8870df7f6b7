using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Threading;
using DorreVan.Common.Interfaces;
using DorreVan.Common.SystemStatus;
using DorreVan.PCHealthSecurity.Lib;

namespace DorreVan.PCHealthSecurity.Controls
{
    /// <summary>
    /// The primary internet connection (InternetMonitor) as its kind and its state. Hibernating
    /// its bindings lets go of the connection and stops the monitor; waking binds again.
    /// </summary>
    public partial class InternetConnectionUC : UserControl, IHibernate
    {
        private readonly InternetMonitor _internetMonitor;
        private readonly ConnectionInfo _connection;
        private HibernateMode hmHibernate = HibernateMode.NullHibernateMode;

        public InternetConnectionUC()
        {
            _internetMonitor = PCHSFactory.Gadgets.InternetMonitor;
            _connection = _internetMonitor.GetMonitoredPrimaryConnection();
            InitializeComponent();
            ReadyBinding();
        }

        public HibernateMode Hibernation
        {
            get { return hmHibernate; }
            set
            {
                if (hmHibernate == value) return;

                if (value == HibernateMode.NullHibernateMode)
                {
                    if ((hmHibernate & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                    {
                        ReadyBinding();
                        _internetMonitor.SetMode(MonitoringMode.Interactive);
                    }
                }
                else if ((value & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                {
                    _connection.PropertyChanged -= OnReadyToBind;
                    ConnectionView.DataContext = null;
                    _internetMonitor.SetMode(MonitoringMode.Off);
                }

                hmHibernate = value;
            }
        }

        private void ReadyBinding()
        {
            if (_connection.ReadyToBind)
            {
                ConnectionView.DataContext = _connection;
                return;
            }
            _connection.PropertyChanged -= OnReadyToBind;
            _connection.PropertyChanged += OnReadyToBind;
        }

        private void OnReadyToBind(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ReadyToBind" && _connection.ReadyToBind)
            {
                _connection.PropertyChanged -= OnReadyToBind;
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate
                {
                    ConnectionView.DataContext = _connection;
                    return null;
                }, null);
            }
        }
    }
}
