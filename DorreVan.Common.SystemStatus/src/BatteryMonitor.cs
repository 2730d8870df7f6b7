/*
 * Polls the system power status on a one-shot timer and keeps a single BatteryStatus object up to
 * date for data binding. GetBatteryStatus creates that object on first use, arms the timer with
 * the initial delay and subscribes to power mode changes, which force an immediate recheck. Each
 * tick reads presence, charge and AC line state, and runs the slower health check only every
 * HealthRefreshRatio ticks. It then maps health to a ModifierState, picks matching content from
 * BatteryStates.xml and re-arms the timer with the regular delay. SetMode pauses or resumes
 * polling.
 */
using System;
using System.Windows.Forms;
using System.Timers;
using Microsoft.Win32;
using DorreVan.Common.SystemStatus.Properties;
using HP.ActiveSupportLibrary;
using DorreVan.Common.Content;
using DorreVan.Common.ActionHandler;
using Timer = System.Timers.Timer;

namespace DorreVan.Common.SystemStatus
{
    public class BatteryMonitor : IPerfMonitor
    {
        /// <summary>
        /// Created once by GetBatteryStatus and updated in place, so bound UI keeps the same object
        /// for the monitor's lifetime.
        /// </summary>
        private BatteryStatus primaryBatteryStatus = null;
        /// <summary>
        /// One-shot timer (AutoReset false) that BatteryCheckHandler re-arms after each tick. It
        /// exists only after GetBatteryStatus has run, and SetMode uses it.
        /// </summary>
        private Timer timerRefresh;
        /// <summary>
        /// Loaded on the first GetAssociatedContent call and reused after that.
        /// </summary>
        private CategoryCollection contentCategoryColl = null;
        private BatteryMonitorConfig batteryMonitorCfg;
        /// <summary>
        /// Counts ticks that found a battery. Health is checked whenever it is a multiple of
        /// HealthRefreshRatio, including the first tick at 0.
        /// </summary>
        private int batteryChecksCounter;
        private MonitoringMode mode;

        public BatteryMonitor()
        {
            
        }
        /// <summary>
        /// Removes the PowerModeChanged subscription added in GetBatteryStatus.
        /// </summary>
        ~BatteryMonitor()
        {
            SystemEvents.PowerModeChanged -= new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
        }

        /// <summary>
        /// This function checks if a battery is present in the machine.
        /// </summary>
        public static bool BatteryPresent
        {
            get
            {
                try
                {
                    // Any failure reading the power status counts as no battery.
                    return (SystemInformation.PowerStatus.BatteryChargeStatus != BatteryChargeStatus.NoSystemBattery);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Only the first call sets anything up. The first update comes InitialRefreshDelay
        /// milliseconds later, so until then the returned status is still Hidden with ReadyToBind
        /// false.
        /// </summary>
        public BatteryStatus GetBatteryStatus()
        {
            if (primaryBatteryStatus == null)
            {
                this.batteryMonitorCfg = BatteryMonitorConfig.Default;
                this.timerRefresh = new Timer();
                this.timerRefresh.Elapsed += new ElapsedEventHandler(BatteryCheckHandler);
                this.timerRefresh.Interval = this.batteryMonitorCfg.InitialRefreshDelay;
                this.timerRefresh.AutoReset = false;
                this.batteryChecksCounter = 0;

                primaryBatteryStatus = new BatteryStatus();
                this.timerRefresh.Enabled = true;

                SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
            }
            return primaryBatteryStatus;
        }

        /// <summary>
        /// Makes the next tick run after 1 ms whenever the power mode changes; BatteryCheckHandler
        /// then restores the regular delay.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            timerRefresh.Interval = 1;
            timerRefresh.Start();
        }

        /// <summary>
        /// Refresh status of batteries if available.
        /// If data is unavailable or permissions denied, 
        /// clears panel and hides any wizard indicator
        /// </summary>   
        private void UpdateStatus()
        {
            PowerStatus powerStatus = SystemInformation.PowerStatus;

            // Without a battery, the status becomes Hidden with Health UNAVAILABLE, and the method
            // returns before any charge, health or content work. ReadyToBind is still set so the
            // hidden state can be shown.
            primaryBatteryStatus.ModifierState = BatteryPresent ? ModifierState.Good :  ModifierState.Hidden;

            if(primaryBatteryStatus.ModifierState == ModifierState.Hidden || primaryBatteryStatus.ModifierState == ModifierState.Critical)
            {
                primaryBatteryStatus.ReadyToBind = true;
                primaryBatteryStatus.Health = BatteryHealth.UNAVAILABLE;
                return;
            }

            // BatteryLifePercent is a fraction from 0.0 to 1.0, so a three-quarters charge is
            // stored as 0.75, not 75.
            primaryBatteryStatus.PercentCharge = powerStatus.BatteryLifePercent;

            primaryBatteryStatus.PluggedIn = powerStatus.PowerLineStatus == PowerLineStatus.Online;

            // With a ratio of 5, health is checked on ticks 0, 5, 10 and so on, and the last
            // Health value is kept in between. Any exception from the check sets Health to
            // UNAVAILABLE.
            if (batteryChecksCounter % batteryMonitorCfg.HealthRefreshRatio == 0)
            {
                try
                {
                    DetectHealth();
                }
                catch
                {
                    primaryBatteryStatus.Health = BatteryHealth.UNAVAILABLE;
                }
            }
            ++batteryChecksCounter;


            // Health affects the state only on AC power: OK or UNKNOWN map to Good, FAIR or
            // UNAVAILABLE map to Unknown, and REPLACE or anything else maps to Warning. On battery
            // power the state is always Good.
            if (primaryBatteryStatus.PluggedIn)
            {
                switch (primaryBatteryStatus.Health)
                {
                    case BatteryHealth.UNAVAILABLE:
                        primaryBatteryStatus.ModifierState = ModifierState.Unknown;
                        break;
                    case BatteryHealth.UNKNOWN:
                        primaryBatteryStatus.ModifierState = ModifierState.Good;
                        break;
                    case BatteryHealth.OK:
                        primaryBatteryStatus.ModifierState = ModifierState.Good;
                        break;
                    case BatteryHealth.FAIR:
                        primaryBatteryStatus.ModifierState = ModifierState.Unknown;
                        break;
                    case BatteryHealth.REPLACE:
                        primaryBatteryStatus.ModifierState = ModifierState.Warn;
                        break;
                    default:
                        primaryBatteryStatus.ModifierState = ModifierState.Warn;
                        break;
                }
            }
            else
            {
                primaryBatteryStatus.ModifierState = ModifierState.Good;
            }
            // Content is picked before ReadyToBind is set, so DefaultAction is already current
            // when bound UI reacts.
            GetAssociatedContent();
            primaryBatteryStatus.ReadyToBind = true;
        }

        /// <summary>
        /// Runs the library's battery test only when no test date is recorded. It then folds every
        /// result into Health, starting from OK; with no results, Health stays OK.
        /// </summary>
        private void DetectHealth()
        {
            ActiveSupportLibrary asl = new ActiveSupportLibrary();

            if (asl == null)
            {
                return;
            }
            if (String.IsNullOrEmpty(asl.getBCTestDate()))
            {
                asl.runBatteryCheckTest();
            }
            primaryBatteryStatus.Health = BatteryHealth.OK;
            
            BCResults[] bcResultsArray = asl.getBatteryCheckResults();
            if (bcResultsArray == null)
            {
                return;
            }

            // Folding rules: Invalid turns OK into UNKNOWN, Fair raises OK, UNKNOWN or FAIR to
            // FAIR, and Poor sets REPLACE, after which later results are skipped. For example,
            // results Fair, Poor, Fair end as REPLACE.
            for (int i = 0; i < bcResultsArray.Length; ++i)
            {
                switch (primaryBatteryStatus.Health)
                {
                    case BatteryHealth.UNKNOWN:
                        break;
                    case BatteryHealth.OK:
                        if (bcResultsArray[i].HealthStatus == "Invalid")
                        {
                            primaryBatteryStatus.Health = BatteryHealth.UNKNOWN;
                        }
                        break;
                    case BatteryHealth.FAIR:
                        break;
                    default:
                        continue;
                }

                if (bcResultsArray[i].HealthStatus == "Fair")
                {
                    primaryBatteryStatus.Health = BatteryHealth.FAIR;
                }
                if (bcResultsArray[i].HealthStatus == "Poor")
                {
                    primaryBatteryStatus.Health = BatteryHealth.REPLACE;
                }
            }
        }

        /// <summary>
        /// The timer callback runs on a thread-pool thread, so the status raises PropertyChanged
        /// from that thread. In Off mode the callback returns without re-arming. Otherwise it
        /// re-arms with RefreshDelay unless the status is Hidden, so polling stops when no battery
        /// is found until a power mode change or SetMode restarts it.
        /// </summary>
        protected void BatteryCheckHandler(Object src, ElapsedEventArgs e)
        {
            if (mode == MonitoringMode.Off)
            {
                return;
            }
            UpdateStatus();

            if (primaryBatteryStatus.ModifierState != ModifierState.Hidden)
            {
                timerRefresh.Interval = batteryMonitorCfg.RefreshDelay;
                if (src != null)
                {
                    ((Timer)src).Start();
                }
            }

        }

        /// <summary>
        /// Picks the content category named after the current Health value, or "nobattery" when no
        /// battery is present. When Health is not UNAVAILABLE, the first action of the category's
        /// first content becomes DefaultAction, so that category needs at least one content with
        /// one action. Otherwise DefaultAction is cleared.
        /// </summary>
        public ContentCategory GetAssociatedContent()
        {
            if (contentCategoryColl == null)
            {
                contentCategoryColl = CategoryCollection.Load("BatteryStates.xml");
            }

            ContentCategory category = null;
            if (BatteryPresent)
            {
                category = contentCategoryColl.GetCategory(primaryBatteryStatus.Health.ToString());
            }
            else 
            {
                category = contentCategoryColl.GetCategory("nobattery");
            }

            if (primaryBatteryStatus.Health != BatteryHealth.UNAVAILABLE)
            {
                primaryBatteryStatus.DefaultAction = category.Contents[0].Actions[0];
            }
            else
            {
                primaryBatteryStatus.DefaultAction = null;
            }

            return category;
        }

        /// <summary>
        /// Off disables the timer and makes any pending tick return early. Interactive and
        /// Background both enable it, which also restarts a stopped one-shot timer with its current
        /// interval.
        /// </summary>
        public void SetMode(MonitoringMode newMode)
        {
            mode = newMode;
            switch (mode)
            {
                case MonitoringMode.Off:
                    timerRefresh.Enabled = false;
                    break;

                case MonitoringMode.Interactive:
                    timerRefresh.Enabled = true;
                    break;

                case MonitoringMode.Background:
                    timerRefresh.Enabled = true;
                    break;
                default:
                    break;
            }
        }

        public MonitoringMode GetCurrentMode()
        {
            return mode;
        }
    }
}
