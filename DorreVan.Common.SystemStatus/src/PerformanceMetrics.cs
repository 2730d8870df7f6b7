/*
 * Measures one network interface's health and turns it into a coarse state. ConnectionPerformance
 * sends asynchronous pings to the interface's first gateway and first DNS server, and their
 * completion handlers store round-trip latencies. Each call to RecordNewStatsFrame turns the
 * interface byte counters into smoothed traffic figures, then combines them with those latencies
 * into a quality index. Thresholds are copied from the shared InternetMonitorConfig.Default
 * instance whenever it raises PropertyChanged. ConnectionInfo listens for QualityIndex changes on
 * the ConnectionPerformance assigned to it and maps the value and the interface kind to a
 * NetworkState, whose setter in turn picks a ModifierState. SetupPings must run before RunPings,
 * and the index is only computed on frames after the baseline frame.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net;
using DorreVan.Common.Content;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DorreVan.Common.SystemStatus.Properties;

namespace DorreVan.Common.SystemStatus 
{
    // The ConnectionPerformance class represents an instantaneous
    //  snapshot of the performance of the network monitored by an 
    //  an instance of the InternetConnectionMonitor class.
    public class ConnectionPerformance: INotifyPropertyChanged
    {
        #region Network Performance Properties

        // Properties
        private long m_getewayLatency = 0;
        /// <summary>
        /// Latency fields hold the last round-trip time in milliseconds, or -1 when the ping threw,
        /// was cancelled, faulted or got a non-success reply.
        /// </summary>
        private long m_dnsLatency = 0;
        /// <summary>
        /// Traffic fields are filled by RecordNewStatsFrame; the max fields are raised by the
        /// UploadBPS and DownloadBPS setters whenever the current value exceeds them, and serve as
        /// divisors of the load ratio.
        /// </summary>
        private long m_uploadBPS = 0;
        private long m_downloadBPS = 0;
        private long m_maxUploadBPS = 0;
        private long m_maxDownloadBPS = 0;

        /// <summary>
        /// ConnectionInfo reports OK only while QualityIndex is strictly above this value.
        /// </summary>
        private Single warnAtQuality;
        private Single qualityIndex = 0.0F;

        // The payload that is used for ping packets
        private Byte[] m_pingBuffer = null;

        // Options for the ping packets
        private PingOptions m_pingOpts = null;

        // Limit on timeout for pings
        private int m_pingTimeOut = 500;

        // A PingLibrary for each interface to ping the gateway and dns
        private Ping m_pingGW = null;
        private Ping m_pingDNS = null;

        // IPAddress of the gateway and the DNS
        private IPAddress m_ipGW = null;
        private IPAddress m_ipDNS = null;

        // Measurements of bandwidth needed to account for network protocol overhead
        private long m_oldBytesDown = 0;
        private long m_oldBytesUp = 0;
        /// <summary>
        /// Copies of InternetMonitorConfig values refreshed by ConfigChanged; the
        /// BandwidthMonitorWindow and BandwidthRefreshInterval getters read these copies, not the
        /// config.
        /// </summary>
        long c_BandwidthMonitorWindow;
        long c_BandwidthRefreshInterval;
        long c_CriticalBroadLat;
        long c_CriticalNarrowLat;
        long c_MaxCapasityModifier;
        long c_WarnBroadLat;
        long c_WarnNarrowLat;

        /// <summary>
        /// Shared config instance; the bandwidth setters below write through to it rather than to
        /// the cached copies.
        /// </summary>
        InternetMonitorConfig m_cfg;

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Constructors and Loader Methods

        /**
         * Creates a new ConnectionPerformance object.
         **/
        public ConnectionPerformance()
        {
            m_pingTimeOut = 500;
            qualityIndex = 0;

            m_cfg = InternetMonitorConfig.Default;
            // Subscribing first means later edits to the shared config reach the cached copies;
            // the call with null arguments then loads the current values once, which works because
            // ConfigChanged never reads sender or e.
            m_cfg.PropertyChanged += new PropertyChangedEventHandler(ConfigChanged);
            ConfigChanged(null,null);
        }

        /// <summary>
        /// Copies every threshold regardless of which config property changed, so it also
        /// overwrites warnAtQuality; a value set through WarnAtQuality lasts only until the next
        /// config change.
        /// </summary>
        private void ConfigChanged(object sender, PropertyChangedEventArgs e)
        {
            c_BandwidthMonitorWindow = m_cfg.BandwidthMonitorWindow;
            c_BandwidthRefreshInterval = m_cfg.BandwidthRefreshInterval;
            c_CriticalBroadLat = m_cfg.CriticalBroadLat;
            c_CriticalNarrowLat = m_cfg.CriticalNarrowLat;
            c_MaxCapasityModifier = m_cfg.MaxCapasityModifier;
            warnAtQuality = m_cfg.WarnAtQuality;
            c_WarnBroadLat = m_cfg.WarnBroadLat;
            c_WarnNarrowLat = m_cfg.WarnNarrowLat;
        }

        #endregion

        #region Ping Methods

        /**
         * Setup the pings for the gateway, and dns of a connected interface.
         * 
         * Post: On return the network performance monitor will be setup to begin 
         *      monitoring as soon as RunPings() is called.
         *      
         * @param timeout The maximum amount of time a ping can live.
         * @param dataseg The amount of bytes in the ping payload (decrease if
         * this becomes to bandwidth heavy).
         * @param server A ping server (@deprecated)
         * @param nif The interface to setup the pings on.
         * 
         */
        public void SetupPings(int timeout, long dataseg, String server, NetworkInterface nif)
        {
            // Without an interface both pings are dropped so RunPings sends nothing; the stored
            // addresses and timeout keep their earlier values.
            if (nif == null)
            {
                m_pingGW = null;
                m_pingDNS = null;
                return;
            }

            m_pingTimeOut = timeout;
            IPInterfaceProperties ipProps = nif.GetIPProperties();

            // Payload of dataseg bytes, every one set to the same fixed value; a dataseg of 0
            // gives an empty payload.
            m_pingBuffer = new Byte[dataseg];
            for (int i = 0; i < m_pingBuffer.Length; i++)
            {
                m_pingBuffer[i] = 0xCC; 
            }
            // TTL of 64 with don't-fragment set, so a payload too large for the path fails with a
            // non-success status and is recorded as -1 instead of being split.
            m_pingOpts = new PingOptions(64, true);
            // Two Ping objects are needed because one Ping can run only one asynchronous request
            // at a time; each completion handler writes only its own latency.
            m_pingGW = new Ping();
            m_pingDNS = new Ping();
            m_pingGW.PingCompleted += new PingCompletedEventHandler(GWPingCompleteHandler);
            m_pingDNS.PingCompleted += new PingCompletedEventHandler(DNSPingCompleteHandler);

            GatewayIPAddressInformationCollection gateway = ipProps.GatewayAddresses;
            // Only the first gateway is used; if the interface reports none, m_ipGW keeps whatever
            // address an earlier call stored, or null.
            foreach(GatewayIPAddressInformation i in gateway) 
            {
                m_ipGW = i.Address;
                break;
               
            }
            // Likewise only the first DNS server is taken, with the same carry-over when the list
            // is empty.
            IPAddressCollection dns = ipProps.DnsAddresses;
            foreach (IPAddress i in dns)
            {
                m_ipDNS = i;
                break;                  
            }
        }

        /**
         * Send pings the interface set by SetupPings.
         **/
        public void RunPings()
        {
            // Both sends are asynchronous, so this returns at once and latencies arrive later
            // through the handlers. Each send has its own try so a gateway failure still lets the
            // DNS ping go out. Ping raises InvalidOperationException when the previous request on
            // the same object has not completed, which happens if RunPings is called again within
            // the timeout.
            try
            {
                if (m_pingGW != null)
                {
                    if (m_ipGW != null)
                    {
                        m_pingGW.SendAsync(m_ipGW, m_pingTimeOut, m_pingBuffer, m_pingOpts, null);
                    }
                }
            }
            catch (PingException)
            {
                // A send that throws never reaches the completion handler, so its failure is
                // recorded here instead.
                GatewayLatency = -1;
            }
            catch (InvalidOperationException)
            {
                GatewayLatency = -1;
            }
            try
            {
                if (m_pingDNS != null)
                {
                    if (m_ipDNS != null)
                    {
                        m_pingDNS.SendAsync(m_ipDNS, m_pingTimeOut, m_pingBuffer, m_pingOpts, null);
                    }
                }
            }
            catch (PingException)
            {
                DNSLatency = -1;
            }
            catch (InvalidOperationException)
            {
                DNSLatency = -1;
            }
        }

        /**
         * Handles packet responses from the gateway
         **/
        private void GWPingCompleteHandler(object o, PingCompletedEventArgs e)
        {
            // The conditions are evaluated left to right, so e.Reply is only read when the request
            // was neither cancelled nor faulted; a timeout arrives as a non-success status and
            // also gives -1.
            GatewayLatency = (e.Cancelled || e.Error != null || e.Reply.Status != IPStatus.Success) ? -1
                : e.Reply.RoundtripTime;
        }

        /**
         * Hanldes packet responses from the dns
         **/
        private void DNSPingCompleteHandler(object o, PingCompletedEventArgs e)
        {
            // Same rule as the gateway handler, writing DNSLatency instead.
            DNSLatency = (e.Cancelled || e.Error != null || e.Reply.Status != IPStatus.Success) ? -1
                : e.Reply.RoundtripTime;
        }

        #endregion

        #region Statistics and Property Handlers

        /// <summary>
        /// Raises PropertyChanged synchronously on whatever thread called the setter; for latencies
        /// that is the thread running the ping completion.
        /// </summary>
        private void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Like every setter in this class, this raises PropertyChanged only when the value
        /// actually changes, so repeated identical readings produce no events.
        /// </summary>
        public long GatewayLatency
        {
            get
            {
                return m_getewayLatency;
            }
            set
            {
                if (m_getewayLatency != value)
                {
                    m_getewayLatency = value;
                    NotifyPropertyChanged("GatewayLatency");
                }
            }
        }

        public long DNSLatency
        {
            get
            {
                return m_dnsLatency;
            }
            set
            {
                if (m_dnsLatency != value)
                {
                    m_dnsLatency = value;
                    NotifyPropertyChanged("DNSLatency");
                }
            }
        }

        public long UploadBPS
        {
            get
            {
                return m_uploadBPS;
            }
            set
            {
                if (m_uploadBPS != value)
                {
                    m_uploadBPS = value;
                    
                    // The peak is raised before UploadBPS is announced, so listeners already see
                    // the new MaxUploadBPS; a negative value never raises it.
                    if (m_maxUploadBPS < m_uploadBPS)
                    {
                        MaxUploadBPS = m_uploadBPS;
                    }
                    NotifyPropertyChanged("UploadBPS");
                }
            }
        }

        public long DownloadBPS
        {
            get
            {
                return m_downloadBPS;
            }
            set
            {
                if (m_downloadBPS != value)
                {
                    m_downloadBPS = value;
                    // Same ordering as UploadBPS: the peak is updated and announced first.
                    if (m_maxDownloadBPS < m_downloadBPS)
                    {
                        MaxDownloadBPS = m_downloadBPS;
                    }
                    NotifyPropertyChanged("DownloadBPS");
                }
            }
        }

        // Sample window for the network safe bandwidth monitor.  Needs to 
        //  capture all network activity, but we only need to compute the
        //  current capacity, so this is not a functional requirement
        public long BandwidthMonitorWindow
        {
            get
            {
                return c_BandwidthMonitorWindow;
            }
            set
            {
                // Compares against the config rather than the cached copy; the getter keeps
                // returning the old value until ConfigChanged runs.
                if (m_cfg.BandwidthMonitorWindow != value)
                {
                    m_cfg.BandwidthMonitorWindow = value;
                    NotifyPropertyChanged("BandwidthMonitorInterval");
                }
            }
        }

        // Set SampleRate to be as high as you want but keep in mind this was
        //  designed for tolerance of late sample detection
        public long BandwidthRefreshInterval
        {
            get
            {
                return c_BandwidthRefreshInterval;
            }
            set
            {
                // Same write-through as BandwidthMonitorWindow; the cached interval, used by
                // RecordNewStatsFrame, changes only via ConfigChanged.
                if (m_cfg.BandwidthRefreshInterval != value)
                {
                    m_cfg.BandwidthRefreshInterval = value;
                    NotifyPropertyChanged("BandwidthRefreshInterval");
                }
            }
        }

        public long MaxUploadBPS
        {
            get
            {
                return m_maxUploadBPS;
            }
            set
            {
                if (m_maxUploadBPS != value)
                {
                    m_maxUploadBPS = value;
                    NotifyPropertyChanged("MaxUploadBPS");
                }
            }
        }

        public long MaxDownloadBPS
        {
            get
            {
                return m_maxDownloadBPS;
            }
            set
            {
                if (m_maxDownloadBPS != value)
                {
                    m_maxDownloadBPS = value;
                    NotifyPropertyChanged("MaxDownloadBPS");
                }
            }
        }

        public float WarnAtQuality
        {
            get
            {
                return warnAtQuality;
            }
            set
            {
                if (warnAtQuality != value)
                {
                    warnAtQuality = value;
                    NotifyPropertyChanged("WarnAtQuality");
                }
            }
        }

        public float QualityIndex
        {
            get
            {
                return qualityIndex;
            }
            set
            {
                // ConnectionInfo listens for this property name, so raising it is what drives
                // NetworkState.
                if (qualityIndex != value)
                {
                    qualityIndex = value;
                    NotifyPropertyChanged("QualityIndex");
                }
            }
        }

        #endregion

        /// <summary>
        /// Called once per refresh with the interface counters. A call with a zero baseline only
        /// stores the counters; later calls smooth the byte deltas into DownloadBPS and UploadBPS,
        /// then derive QualityIndex from the current latencies. A null stats object is ignored.
        /// </summary>
        internal void RecordNewStatsFrame(IPv4InterfaceStatistics stats, ConnectionInfo.ConnectionType type)
        {
            if (stats == null)
            {
                return;
            }
            // m_oldBytesDown doubles as the started flag: while the received counter reads 0,
            // every call stays in the baseline branch.
            if (m_oldBytesDown > 0)
            {
                // samples is the refresh intervals per window plus one; a window of 10000 and
                // interval of 1000 give 11 and a weight of 1 - 2/11 ≈ 0.818. Both are cast to
                // double, so a zero interval with a positive window gives an infinite count and a
                // weight of 1 instead of an exception.
                double samples = ((double)c_BandwidthMonitorWindow / (double)c_BandwidthRefreshInterval) + 1;
                if (samples > 0)
                {
                    double sampleWeight = 1.0 - (2.0 / samples);
                    // With samples at 2 or fewer the weight is not positive, nothing is updated
                    // and the baseline is kept, so the next accepted delta spans several frames.
                    if (sampleWeight > 0)
                    {
                        // Weighted average of this frame's byte delta and the previous value, plus
                        // 1, in bytes per refresh interval with no division by elapsed time.
                        // Example with weight 0.818, previous 3000 and delta 5000: (5000 + 2454.5)
                        // / 1.818 = 4100, stored as 4101. A frame with no traffic and a zero
                        // previous value yields 1, not 0.
                        DownloadBPS = (long)((double)(stats.BytesReceived - m_oldBytesDown + (sampleWeight * DownloadBPS)) / (1.0 + sampleWeight)) + 1;
                        UploadBPS = (long)((double)(stats.BytesSent - m_oldBytesUp + (sampleWeight * UploadBPS)) / (1.0 + sampleWeight)) + 1;
                        // the next frame's traffic is counted from here
                        m_oldBytesDown = stats.BytesReceived;
                        m_oldBytesUp = stats.BytesSent;
                        // Guards the ratios below: a zero current rate skips the frame, and a zero
                        // download peak would otherwise be a divisor.
                        if (m_downloadBPS == 0 ||
                            m_uploadBPS == 0 ||
                            m_maxDownloadBPS == 0)
                        {
                            return;
                        }

                        // Wireless, broadband and unknown interfaces all use the broadband
                        // critical latency; only narrowband uses its own.
                        long criticalLatency = (type == ConnectionInfo.ConnectionType.NARROWBAND) ? c_CriticalNarrowLat : c_CriticalBroadLat;
                        // The worse of the two latencies counts, so a -1 from one failed ping is
                        // outweighed when the other succeeded.
                        long latency = Math.Max(m_getewayLatency, m_dnsLatency);
                        // Latency is divided by the link load: each ratio is current over peak,
                        // summed and scaled by the modifier, with the divisor floored at 1 so a
                        // quiet link never inflates it. Example: modifier 2, upload at half its
                        // peak and download at its peak give 2 × 1.5 = 3, so 90 ms counts as 30.
                        // The cast truncates.
                        latency = (long)(latency / Math.Max(c_MaxCapasityModifier * ( ((double)m_uploadBPS / m_maxUploadBPS) + ((double)m_downloadBPS / m_maxDownloadBPS)), 1));
                        // Avoids dividing by zero in the next step; scaled latencies under 1 count
                        // as 1.
                        if (latency == 0)
                        {
                            latency = 1;
                        }
                        // Log scale where latency equal to the critical value gives 0, shorter
                        // gives a positive index and longer a negative one, approaching about -30.
                        // Example: critical 500, latency 50 gives 100 × (log10(11) − log10(2)) ≈
                        // 74.0. The 100 cap is reached once latency is at or below critical/19.
                        QualityIndex = Math.Min(100.0F, (Single)(100.0 * (Math.Log10(((double)criticalLatency / (double)latency) + 1.0) - Math.Log10(2.0))));
                    }
                }
            }
            else
            {
                // Baseline branch: nothing is reported until a later frame has counters to
                // subtract from.
                m_oldBytesDown = stats.BytesReceived;
                m_oldBytesUp = stats.BytesSent;
            }
        }

    }

    /// <summary>
    /// Exposes one interface slot's state for binding; NetworkState is driven by the attached
    /// ConnectionPerformance's QualityIndex and in turn sets ModifierState.
    /// </summary>
    public class ConnectionInfo : INotifyPropertyChanged
    {
        public enum ConnectionType
        {
            UNKNOWN = 0,
            NARROWBAND = 1,
            BROADBAND = 2,
            WIRELESS = 3,
        }

        /// <summary>
        /// Bands of QualityIndex; NOT_SET is the starting value, so the first QualityIndex event
        /// always counts as a change of band.
        /// </summary>
        private enum QualityType
        {
            NOT_SET = 0,
            OK = 1,
            YELLOW = 2,
            RED = 3,
        }

        private NetworkInterface m_net;
        private ConnectionPerformance m_metrics;
        private ModifierState modifierState;
        private ActionBundle defaultAction;
        private bool readyToBind;
        private NetworkState networkState;
        private QualityType qualityType;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starting state is no config with the modifier absent; the public constructor chains here
        /// and may receive null, which Connected then reports as false.
        /// </summary>
        private ConnectionInfo()
        {
            modifierState = ModifierState.Absent;
            readyToBind = false;
            networkState = NetworkState.NO_CONFIG;
            defaultAction = null;
        }

        public ConnectionInfo(NetworkInterface net)
            : this()
        {
            m_net = net;
        }

        private void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public NetworkInterface NetworkInterface
        {
            get
            {
                return m_net;
            }
            // A null assignment sets NOT_CONNECTED even when the interface was already null, which
            // pushes ModifierState to Critical. Assigning the same interface again raises nothing
            // more; a new one raises every property that depends on it.
            internal set
            {
                if (value == null)
                {
                    NetworkState = NetworkState.NOT_CONNECTED;
                }
                if (m_net == value)
                {
                    return;
                }
                m_net = value;
                NotifyPropertyChanged("NetworkInterface");
                NotifyPropertyChanged("Type");
                NotifyPropertyChanged("Speed");
                NotifyPropertyChanged("PerformanceMetrics");
                NotifyPropertyChanged("Connected");
                NotifyPropertyChanged("NetworkState");
            }
        }

        public ConnectionType Type
        {
            get
            {
                if (m_net == null)
                {
                    return ConnectionType.UNKNOWN;
                }
                // Classification by adapter type only: DSL, Ethernet-family and other LAN types
                // count as broadband, 802.11 as wireless, ISDN, PPP, SLIP and modems as
                // narrowband; anything else, such as loopback or tunnels, is UNKNOWN.
                switch(m_net.NetworkInterfaceType)
                {
                    case NetworkInterfaceType.AsymmetricDsl:
                    case NetworkInterfaceType.RateAdaptDsl:
                    case NetworkInterfaceType.SymmetricDsl:
                    case NetworkInterfaceType.VeryHighSpeedDsl:
                    case NetworkInterfaceType.Ethernet:
                    case NetworkInterfaceType.TokenRing:
                    case NetworkInterfaceType.Fddi:
                    case NetworkInterfaceType.FastEthernetT:
                    case NetworkInterfaceType.FastEthernetFx:
                    case NetworkInterfaceType.GigabitEthernet:
                    case NetworkInterfaceType.Ethernet3Megabit:
                    case NetworkInterfaceType.MultiRateSymmetricDsl:
                        return ConnectionType.BROADBAND;
                    case NetworkInterfaceType.Wireless80211:
                        return ConnectionType.WIRELESS;
                    case NetworkInterfaceType.BasicIsdn:
                    case NetworkInterfaceType.PrimaryIsdn:
                    case NetworkInterfaceType.Ppp:
                    case NetworkInterfaceType.Slip:
                    case NetworkInterfaceType.Isdn:
                    case NetworkInterfaceType.GenericModem:
                        return ConnectionType.NARROWBAND;
                    default:
                        return ConnectionType.UNKNOWN;
                }
            }
        }

        public long Speed
        {
            get
            {
                // NetworkInterface.Speed is in bits per second; 0 here means no interface is
                // assigned.
                return m_net == null ? 0 : m_net.Speed;
            }
        }

        public ConnectionPerformance PerformanceMetrics
        {
            get
            {
                return m_metrics;
            }
            set
            {
                // Reassigning the same object returns early so the handler is never subscribed
                // twice.
                if (m_metrics == value)
                {
                    return;
                }
                // only the metrics in place drive the state
                if (m_metrics != null)
                    m_metrics.PropertyChanged -= MetricsPropChanged;
                m_metrics = value;
                if (m_metrics != null)
                    m_metrics.PropertyChanged += new PropertyChangedEventHandler(MetricsPropChanged);
            }
        }

        private void MetricsPropChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Only QualityIndex matters; sender is cast directly because ConnectionPerformance
            // raises the event with itself as sender.
            if ("QualityIndex" == e.PropertyName)
            {
                ConnectionPerformance val = (ConnectionPerformance)sender;
                QualityType newValue = QualityType.NOT_SET;
                // Above WarnAtQuality is OK, above 0 up to the warning level is YELLOW, and 0 or
                // below, meaning latency at or past the critical value, is RED. With WarnAtQuality
                // 50: 74 is OK, 20 is YELLOW, -5 is RED.
                if (val.QualityIndex > val.WarnAtQuality)
                {
                    newValue = QualityType.OK;
                }
                else if (val.QualityIndex > 0)
                {
                    newValue = QualityType.YELLOW;
                }
                else
                {
                    newValue = QualityType.RED;
                }
                // NetworkState is only reassigned when the band changes, so moves within one band
                // cause no events.
                if (qualityType != newValue)
                {
                    qualityType = newValue;
                    // Type is read at event time, so the interface currently assigned picks the
                    // narrow, wireless or broad family; UNKNOWN falls into the broad family.
                    switch (Type)
                    {
                        case ConnectionType.NARROWBAND:
                            if (qualityType == QualityType.OK)
                            { NetworkState = NetworkState.NARROW_OK; }
                            else if (qualityType == QualityType.YELLOW)
                            { NetworkState = NetworkState.NARROW_FAIR; }
                            else
                            { NetworkState = NetworkState.NARROW_BAD; }
                            break;
                        case ConnectionType.WIRELESS:
                            if (qualityType == QualityType.OK)
                            { NetworkState = NetworkState.WIRELESS_OK; }
                            else if (qualityType == QualityType.YELLOW)
                            { NetworkState = NetworkState.WIRELESS_FAIR; }
                            else
                            { NetworkState = NetworkState.WIRELESS_BAD; }
                            break;
                        default:
                            if (qualityType == QualityType.OK)
                            { NetworkState = NetworkState.BROAD_OK; }
                            else if (qualityType == QualityType.YELLOW)
                            { NetworkState = NetworkState.BROAD_FAIR; }
                            else
                            { NetworkState = NetworkState.BROAD_BAD; }
                            break;
                    }
                }
            }
        }

        public bool Connected
        {
            get
            {
                // Means only that an interface object is assigned, not that its link is up.
                return !(m_net == null);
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
        public ActionBundle DefaultAction
        {
            get
            {
                return defaultAction;
            }
            set
            {
                if (defaultAction != value)
                {
                    defaultAction = value;
                    NotifyPropertyChanged("DefaultAction");
                }
            }
        }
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
        public NetworkState NetworkState
        {
            get
            {
                return networkState;
            }
            set
            {
                if (networkState != value)
                {
                    networkState = value;
                    NotifyPropertyChanged("NetworkState");
                    NotifyPropertyChanged("Type");
                    // Each NetworkState maps to one ModifierState: no config, not connected and
                    // every BAD state are Critical, OK states are OK, FAIR states are Elevated,
                    // and any other value is Absent.
                    switch (networkState)
                    {
                        case NetworkState.NO_CONFIG:
                        case NetworkState.NOT_CONNECTED:
                        case NetworkState.NARROW_BAD:
                        case NetworkState.BROAD_BAD:
                        case NetworkState.WIRELESS_BAD:
                            ModifierState = ModifierState.Critical;
                            break;
                        case NetworkState.NARROW_OK:
                        case NetworkState.BROAD_OK:
                        case NetworkState.WIRELESS_OK:
                            ModifierState = ModifierState.OK;
                            break;
                        case NetworkState.NARROW_FAIR:
                        case NetworkState.BROAD_FAIR:
                        case NetworkState.WIRELESS_FAIR:
                            ModifierState = ModifierState.Elevated;
                            break;
                        default:
                            ModifierState = ModifierState.Absent;
                            break;
                    }
                }
            }
        }
    }
}
