using System.Collections.Generic;
using System.Windows;
using DorreVan.Common.Interfaces;

namespace DorreVan
{
    /// <summary>
    /// The start of DorreVan: it creates the pillars and the main frame that hosts them.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Properties["viewmode"] = AppViewMode.STANDARD.ToString();

            MainFrame frame = new MainFrame();
            MainWindow = frame;
            frame.Show();
            frame.AddPillars(CreatePillars());
        }

        /// <summary>The pillars, in the order of their dock buttons; the first is shown at start.</summary>
        private static IEnumerable<IPillar> CreatePillars()
        {
            return new IPillar[]
            {
                new DorreVan.PCHealthSecurity.Windows.PCHealthSecurity(),
                new DorreVan.PCAlerts.Windows.PCAlerts()
            };
        }
    }
}
