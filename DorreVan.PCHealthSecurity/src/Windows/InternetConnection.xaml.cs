/*
 * Page that hosts the internet connection user control; its only code-behind logic forwards
 * hibernation changes down to that control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DorreVan.PCHealthSecurity.Lib;
using DorreVan.Common.Interfaces;

namespace DorreVan.PCHealthSecurity.Windows
{
    /// <summary>
    /// Interaction logic for InternetConnection.xaml
    /// </summary>
    public partial class InternetConnection : Page, IHibernate
    {
        public InternetConnection()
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

                // Passes the mode straight to InternetConnectionUC; the early return above means
                // the control is only called on a real change, and the page's stored value is
                // updated afterwards.
                InternetConnectionUC.Hibernation = value;

                // Store state
                hmHibernate = value;
            }
        }

        #endregion
    }
}
