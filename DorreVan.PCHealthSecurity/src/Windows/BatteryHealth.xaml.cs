/*
 * Page that hosts the battery user control; its only code-behind logic forwards hibernation
 * changes to that control, which decides what to suspend or restore.
 */
using System.Windows;
using System.Windows.Controls;
using DorreVan.Common.SystemStatus;
using DorreVan.PCHealthSecurity.Lib;
using DorreVan.PCHealthSecurity.Controls;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using DorreVan.Common.Interfaces;

namespace DorreVan.PCHealthSecurity.Windows
{
    /// <summary>
    /// Interaction logic for BatteryHealth.xaml
    /// </summary>
    public partial class BatteryHealth : Page, IHibernate
    {
        public BatteryHealth()
        {
            InitializeComponent();
        }

        #region IHibernate

        private HibernateMode hmHibernate = HibernateMode.NullHibernateMode;
        public HibernateMode Hibernation
        {
            get { return hmHibernate; }
            set
            {
                // Same as before
                if (hmHibernate == value)
                    return;

                // The new mode is passed unchanged to BatteryUC, and because equal values return
                // early above, the control only sees actual changes, before the page records the
                // value.
                BatteryUC.Hibernation = value;

                // Store state
                hmHibernate = value;
            }
        }

        #endregion
    }
}
