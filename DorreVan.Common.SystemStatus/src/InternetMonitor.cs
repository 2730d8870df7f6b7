/*
 * Tracks the machine's primary network interface through one lazily created ConnectionInfo.
 * GetMonitoredPrimaryConnection subscribes to network-availability changes, runs a first check
 * after 200 ms, and starts a one-shot ping timer and a repeating bandwidth timer. Each
 * availability change picks the primary interface again, stops or restarts both timers, sets
 * quality to 0 or 100, and raises ConnectionChanged. The connection's NetworkState names the
 * category GetAssociatedContent picks from InternetStates.xml. SetMode switches the timers, and
 * both timer handlers do nothing while the mode is Off.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using DorreVan.Common.Content;
using System.ComponentModel;
using System.Timers;
using DorreVan.Common.SystemStatus.Properties;
using System.IO;

namespace DorreVan.Common.SystemStatus
{
    public class InternetMonitor : IPerfMonitor
    {
        /// <summary>
        /// Created once by GetMonitoredPrimaryConnection and shared by every handler; null until
        /// then.
        /// </summary>
        private ConnectionInfo m_conn = null;

        /// <summary>
        /// One-shot; PingDueHandler restarts it after each round of pings.
        /// </summary>
        private System.Timers.Timer m_pingTimer = null;

        /// <summary>
        /// Repeating; each tick records one statistics frame.
        /// </summary>
        private System.Timers.Timer m_bandTimer = null;

        /// <summary>
        /// WasConnected in these settings is saved, so a machine that never connected can be told
        /// apart from one that lost its connection.
        /// </summary>
        private InternetMonitorConfig m_cfg;
        private CategoryCollection m_col;

        private MonitoringMode mode;

        public event ConnectionChangedEventHandler ConnectionChanged;

        public InternetMonitor()
        {
            m_cfg = InternetMonitorConfig.Default;
        }


        /// <summary>
        /// Runs on each network-availability change and once from the 200 ms timer.
        /// </summary>
        private void NotifyConnectionChanged(object o, EventArgs e)
        {
            if (m_conn != null)
            {
                // Picks the primary interface again. It is null when no network is available or no
                // interface is up with a gateway.
                m_conn.NetworkInterface = GetPrimaryInterface();
                if (!m_conn.Connected)
                {
                    m_pingTimer.Enabled = false;
                    m_bandTimer.Enabled = false;
                    m_conn.PerformanceMetrics.QualityIndex = 0.0f;
					// NO_CONFIG is set only while the saved flag says this machine has never been
					// connected.
					if (!m_cfg.WasConnected)
					{
                        m_conn.NetworkState = NetworkState.NO_CONFIG;                        
					}
                }
                else
                {
                    m_conn.PerformanceMetrics.QualityIndex = 100.0f;
                    m_pingTimer.Enabled = true;
                    m_bandTimer.Enabled = true;
                    // The first connection is saved once, so later disconnects are no longer
                    // reported as NO_CONFIG.
                    if (!m_cfg.WasConnected)
                    {
                        m_cfg.WasConnected = true;
                        m_cfg.Save();
                    }
                }
                // Marks the connection ready for binding after the first check, whichever branch
                // ran.
                m_conn.ReadyToBind = true;
            }
            if (ConnectionChanged != null)
            {
                ConnectionChanged(this, EventArgs.Empty);
            }
        }

        public ConnectionInfo GetMonitoredPrimaryConnection()
        {
            if (m_conn == null)
            {
                // First call only: wires the availability event and builds the timers. Later calls
                // return the same object.
                NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NotifyConnectionChanged);
                m_conn = new ConnectionInfo(null);
                m_conn.ReadyToBind = false;
                // This local one-shot timer runs a first NotifyConnectionChanged after 200 ms, so
                // the interface and state get set without waiting for a network change.
                System.Timers.Timer t = new System.Timers.Timer();
                t.Elapsed += new ElapsedEventHandler(NotifyConnectionChanged);
                t.AutoReset = false;
                t.Interval = 200;
                m_pingTimer = new System.Timers.Timer();
                m_pingTimer.Elapsed += new ElapsedEventHandler(PingDueHandler);
                m_pingTimer.Interval = m_cfg.PingInterval;
                m_pingTimer.AutoReset = false; // don't loop
                m_bandTimer = new System.Timers.Timer();
                m_bandTimer.Elapsed += new ElapsedEventHandler(CaptureBandwidthHandler);
                m_bandTimer.Interval = m_cfg.BandwidthRefreshInterval;
                m_bandTimer.AutoReset = true; // They can loop
                t.Enabled = true;
                // From now on, a NetworkState change updates the connection's default action.
                m_conn.PropertyChanged += new PropertyChangedEventHandler(OnConnPropertyChanged);
                m_pingTimer.Enabled = true;
                m_bandTimer.Enabled = true;
            }
            return m_conn;
        }

        private void OnConnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("NetworkState"))
            {
                // Called for its side effect of setting the connection's default action; the
                // returned category is dropped.
                GetAssociatedContent();
            }
        }

        protected void PingDueHandler(Object src, ElapsedEventArgs e)
        {
            if (mode == MonitoringMode.Off)
            { return; }
            // With no connection, returns without restarting the timer, so pinging stays stopped
            // until NotifyConnectionChanged or SetMode enables it again.
            if (m_conn == null || (m_conn.PerformanceMetrics == null || !m_conn.Connected))
            {
                return;
            }
            m_conn.PerformanceMetrics.RunPings();
            // Restarted only after RunPings returns, so the next interval counts from that point.
            if (src != null)
            {
                ((Timer)src).Start();
            }
        }

        protected void CaptureBandwidthHandler(Object src, ElapsedEventArgs e)
        {
            if (mode == MonitoringMode.Off)
            { return; }
            // Together with the next check, a frame is recorded only when the connection has both
            // a performance object and an interface.
            if (m_conn == null || (m_conn.PerformanceMetrics == null && m_conn.Connected))
            {
                return;
            }
            if (m_conn.NetworkInterface == null || m_conn.PerformanceMetrics == null)
            {
                return;
            }
            // Any failure while reading or recording statistics is swallowed. That tick is skipped
            // and the repeating timer carries on.
            try
            {
                if (m_conn != null)
                    m_conn.PerformanceMetrics.RecordNewStatsFrame(m_conn.NetworkInterface.GetIPv4Statistics(), m_conn.Type);
            }
            catch (Exception)
            {
            }
        }

        public static ConnectionPerformance MonitorSpeed(ConnectionInfo conn)
        {
            ConnectionPerformance strm = new ConnectionPerformance();
            return MonitorSpeed(strm, conn);
        }

        public static ConnectionPerformance MonitorSpeed(ConnectionPerformance sin, ConnectionInfo conn)
        {
            // The object is attached before setup, so the connection holds it even when not
            // connected; in that case the pings are set up empty.
            conn.PerformanceMetrics = sin;
            if (conn.Connected)
            {
                sin.SetupPings(10000, 16 /*bytes*/, "pingserver.example", conn.NetworkInterface);
            }
            else
            {
                sin.SetupPings(0, 0, "", null);
            }
            return sin;
        }

        public static NetworkInterface GetPrimaryInterface()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return null;
            }
            NetworkInterface[] nis = NetworkInterface.GetAllNetworkInterfaces();
            // Keeps the order GetAllNetworkInterfaces gives, and the first survivor of pruning is
            // the primary. Example: [A down, B up without a gateway, C up with a gateway] leaves
            // only C.
            LinkedList<NetworkInterface> primaries = new LinkedList<NetworkInterface>(nis);
            pruneDummyInterface(primaries);
            if (primaries.Count == 0)
            {
                return null;
            }
            return primaries.First.Value;
        }

        public ContentCategory GetAssociatedContent()
        {
            ContentCategory myDefaultCategory;

            try
            {
                if (null == m_col)
                {
                    // Loaded once and kept; later calls only pick a category.
                    m_col = CategoryCollection.Load("InternetStates.xml");
                }
            }
            catch (IOException)
            {
                // An IOException gives an empty collection, which the next step fills.
                m_col = new CategoryCollection();
            }
            // Load logs a missing or unreadable states file and gives an empty collection
            if (m_col.Categories.Count == 0)
            {
                // A placeholder with no items, so callers still get a category.
                m_col.Categories.Add(new ContentCategory("critical", "missing internet states def", new List<DorreVan.Common.Content.Content>(1)));
            }
            // The category Id is the NetworkState name, such as BROAD_OK. This call also starts
            // monitoring if it has not begun.
            myDefaultCategory = m_col.GetCategory(getCatForState(GetMonitoredPrimaryConnection()));
            if (myDefaultCategory == null)
            {
                // When no category matches the state, the first one is used.
                myDefaultCategory = m_col.GetCategory(0);
            }
            // the category made for a missing states file has no items
            if (myDefaultCategory.Items.Count > 0)
                m_conn.DefaultAction = myDefaultCategory.Items[0].Actions[0];
            return myDefaultCategory;
        }

        private string getCatForState(ConnectionInfo conn)
        {
            return conn.NetworkState.ToString();
        }

        private static void pruneDummyInterface(LinkedList<NetworkInterface> nets)
        {
            if (nets.Count == 0)
            {
                return;
            }
            // Walks with two pointers: now is taken before last may be removed, so a removal never
            // loses the place. Interfaces that are not Up, have no IP properties or have no
            // gateway are removed.
            LinkedListNode<NetworkInterface> last = nets.First;
            LinkedListNode<NetworkInterface> now = nets.First.Next;
            while (last != null)
            {
                NetworkInterface ni = last.Value;
                if (ni.OperationalStatus != OperationalStatus.Up)
                {
                    nets.Remove(last);
                }
                else
                {
                    IPInterfaceProperties ipProps = ni.GetIPProperties();
                    if (ipProps == null)
                    {
                        nets.Remove(last);
                    }
                    else if (ipProps.GatewayAddresses == null || ipProps.GatewayAddresses.Count == 0)
                    {
                        nets.Remove(last);
                    }
                }
                last = now;
                if (last != null)
                {
                    now = now.Next;
                }
            }
        }

        public void SetMode(MonitoringMode _mode)
        {
            mode = _mode;
            // Interactive and Background both run the timers; only Off stops them. Needs the
            // timers that GetMonitoredPrimaryConnection creates.
            switch (mode)
            {
                case MonitoringMode.Off:
                    m_bandTimer.Enabled = false;
                    m_pingTimer.Enabled = false;
                    break;
                case MonitoringMode.Interactive:
                    m_bandTimer.Enabled = true;
                    m_pingTimer.Enabled = true;
                    break;
                case MonitoringMode.Background:
                    m_bandTimer.Enabled = true;
                    m_pingTimer.Enabled = true;
                    break;
            }
        }

        public MonitoringMode GetCurrentMode()
        {
            return mode;
        }
    }
}
