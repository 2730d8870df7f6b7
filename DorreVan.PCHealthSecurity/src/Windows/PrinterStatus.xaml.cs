/*
 * Lists printers from the printer collection in PCHSFactory.Gadgets and shows the content category
 * of the selected printer, binding only once the collection reports ReadyToBind. Bind sets the
 * list source, selects the first printer and watches collection changes. Each selection fills
 * CategoriesItemsControl and records its index, so the selection can be restored when a collection
 * change clears it. BindingMode hibernation detaches all of this, and NullHibernateMode rebinds
 * through ReadyBinding.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DorreVan.PCHealthSecurity.Lib;
using DorreVan.Common.SystemStatus;
using System.Collections.ObjectModel;
using DorreVan.Common.Content;
using DorreVan.Common.Interfaces;

namespace DorreVan.PCHealthSecurity.Windows
{
    /// <summary>
    /// Interaction logic for PrinterStatus.xaml
    /// </summary>
    public partial class PrinterStatus : Page, IHibernate
    {
        private HPPrinters _printers;
        /// <summary>
        /// Last non-negative selected index, -1 until something is selected; the selection handler
        /// ignores -1, so clearing the list keeps this value.
        /// </summary>
        private int currentIndex = -1;

        public PrinterStatus()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            _printers = PCHSFactory.Gadgets.Printers;
            ReadyBinding();
        }

        private void printerListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An index of -1, as when the list source is cleared, leaves both currentIndex and the
            // details list unchanged.
            if (printerListBox.SelectedIndex != -1)
            {
                currentIndex = printerListBox.SelectedIndex;
                ContentCategory content = _printers.GetAssociatedContent((HPPrinter)printerListBox.SelectedItem);
                // A printer without associated content empties the details list instead of keeping
                // the previous printer's items.
                CategoriesItemsControl.ItemsSource = content != null ? content.Items : null;
            }
        }

        private void ReadyBinding()
        {
            // Removing before adding keeps a single OnReadyToBind subscription when this runs
            // again after unhibernating.
            if (!_printers.ReadyToBind)
            {
                _printers.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);
                _printers.PropertyChanged += new PropertyChangedEventHandler(OnReadyToBind);
            }
            else
            {
                Bind();
            }
        }

        private void Bind()
        {
            printerListBox.ItemsSource = _printers;
            // When the list has items, selecting index 0 raises SelectionChanged, which records
            // index 0 and loads that printer's content; the lines below load it again directly.
            // The cast below throws InvalidCastException unless _printers is an
            // ObservableCollection<HPPrinter>.
            printerListBox.SelectedIndex = 0;
            ((ObservableCollection<HPPrinter>)_printers).CollectionChanged +=
                new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Printers_CollectionChanged);
            if(_printers.GetAssociatedContent((((HPPrinter)printerListBox.SelectedItem))) != null)
                CategoriesItemsControl.ItemsSource = _printers.GetAssociatedContent((((HPPrinter)printerListBox.SelectedItem))).Items;
        }

        private void Printers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // If an add, remove or reset left nothing selected, the remembered index is selected
            // again. Example: with index 2 selected and the list reset, index 2 is reselected. If
            // currentIndex is still -1, nothing changes.
            if (printerListBox.SelectedIndex == -1)
                printerListBox.SelectedIndex = currentIndex;
            
        }
        private void OnReadyToBind(object sender, PropertyChangedEventArgs e)
        {
            // Ignores other properties, and unsubscribes before Bind so the binding happens once
            // per ReadyBinding call.
            if (e.PropertyName.Equals("ReadyToBind") && _printers.ReadyToBind)
            {
                _printers.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);
                Bind();
            }
        }

        HibernateMode hmHibernate = HibernateMode.NullHibernateMode;

        #region IHibernate Members

        public HibernateMode Hibernation
        {
            get
            {
                return hmHibernate;
            }
            set
            {
                // Same flag handling as the other hibernating pages: undo the old flags only when
                // returning to NullHibernateMode, otherwise apply the new value's flags.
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
                    hmHibernate = value;
                }
            }
        }

        private void HibernateBindingMode()
        {
            // Undoes everything Bind attached: the pending ready handler, the list source, the
            // collection-change handler and the category items. After this the collection no
            // longer calls into this page.
            _printers.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);
            printerListBox.ItemsSource = null;
            ((ObservableCollection<HPPrinter>)_printers).CollectionChanged -=
                new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Printers_CollectionChanged);
            CategoriesItemsControl.ItemsSource = null;
        }

        private void HibernateServicesMode()
        {
        }

        private void HibernateUIElementMode()
        {
        }

        private void UnHibernateUIElementMode()
        {
        }

        private void UnHibernateServicesMode()
        {
        }

        private void UnHibernateBindingMode()
        {
            // Rebinding selects index 0 again, so the remembered index is not reapplied here.
            ReadyBinding();
        }
        #endregion
    }
}
