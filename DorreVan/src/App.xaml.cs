using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using DorreVan.Common.Ceement.CeeWriter;
using DorreVan.Common.Interfaces;
using DorreVan.Common.Utility.Logging;

namespace DorreVan
{
    /// <summary>
    /// The start of DorreVan: it creates the pillars and the main frame that hosts them, and takes
    /// the pillars' usage records to the usage log.
    /// </summary>
    public partial class App : Application, ICeementTracker
    {
        private AdvisorCeeWriter ceeWriter;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            DispatcherUnhandledException += OnUnhandledException;
            Properties["viewmode"] = AppViewMode.STANDARD.ToString();
            ceeWriter = new AdvisorCeeWriter();

            MainFrame frame = new MainFrame();
            MainWindow = frame;
            frame.Show();
            frame.AddPillars(CreatePillars());
        }

        /// <summary>What a page's event handler lets out is logged; the program goes on unless the policy rethrows it.</summary>
        private void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = !Log.HandleException(e.Exception, GetType());
        }

        /// <summary>The pillars, in the order of their dock buttons; the first is shown at start.</summary>
        private static IEnumerable<IPillar> CreatePillars()
        {
            return new IPillar[]
            {
                new DorreVan.ECenter.ECenter(),
                new DorreVan.PCHealthSecurity.Windows.PCHealthSecurity(),
                new DorreVan.PCAlerts.Windows.PCAlerts()
            };
        }

        /// <summary>Writes a usage record as an element of the usage log, with what was done as its "action".</summary>
        public void TrackCeement(object trigger, CTrackElementInfo trackInfo, bool isAppending)
        {
            Hashtable attributes = new Hashtable(trackInfo.KeyValuePairs);
            attributes["action"] = trackInfo.Action.ToString();
            ceeWriter.writeElement(trackInfo.ElementName, trackInfo.ElementType ?? trackInfo.Action.ToString(), attributes);
        }
    }
}
