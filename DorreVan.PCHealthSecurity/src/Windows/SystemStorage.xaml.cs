/*
 * Shows drives on a WPF page, sorted by drive type into seven list boxes that all read one
 * observable collection of DiskInformation supplied by a storage monitor. Each list box gets its
 * own collection view with a type filter. A selection in any list clears the other six and shows
 * only the matching content control. The list name and index of that selection are kept in two
 * fields so it can be restored when drives are removed or the page is rebound. Binding waits until
 * the monitor reports ReadyToBind, and the Hibernation property tears the bindings down and
 * rebuilds them on request.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows.Automation;

using DorreVan.Common.Interfaces;
using DorreVan.Common.SystemStatus;
using DorreVan.PCHealthSecurity.Lib;

namespace DorreVan.PCHealthSecurity.Windows
{
    /// <summary>
    /// Interaction logic for SystemStorage.xaml
    /// </summary>

    public partial class SystemStorage : System.Windows.Controls.Page, IHibernate
    {
        /// <summary>
        /// Source of the drive collection and of the ReadyToBind flag; it is taken from the factory
        /// in OnInitialized, so it is null until then.
        /// </summary>
        StorageMonitor _storageMonitor;
        /// <summary>
        /// The collection returned by MonitorStorage; all seven views wrap it, and its
        /// CollectionChanged event drives reselection. It is null before Bind and after binding
        /// hibernation.
        /// </summary>
        ObservableCollection<DiskInformation> _diskInfo;
        /// <summary>
        /// Supplies the seven per-type filter predicates that are handed to the list boxes in Bind.
        /// </summary>
        DriveTypeFilter _dtf;

        ListCollectionView _lcv1; // For FixedDriveListBox
        /// <summary>
        /// The remaining views serve, in order, the removable, CD-ROM, network, RAM, unknown and
        /// no-root-directory list boxes, as assigned in Bind.
        /// </summary>
        ListCollectionView _lcv2;
        ListCollectionView _lcv3;
        ListCollectionView _lcv4;
        ListCollectionView _lcv5;
        ListCollectionView _lcv6;
        ListCollectionView _lcv7;

        String _currentListBoxName = null; // If this is not null, this is the ListBox we need to select after databinding finishes.
        /// <summary>
        /// Position within the tracked list; it is -1 until a drive is selected and is reapplied
        /// unchanged when the selection is restored.
        /// </summary>
        int _currentItemIndex = -1;

        /// <summary>
        /// NullHibernateMode means fully awake; otherwise this holds the flag combination last
        /// applied through Hibernation.
        /// </summary>
        HibernateMode hmHibernate = HibernateMode.NullHibernateMode;

        public SystemStorage()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        /// <summary>
        /// Starts the binding setup as soon as the markup is initialized rather than waiting for
        /// Loaded, so the lists may already be filled before the page appears.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Must be assigned before ReadyBinding runs, because ReadyBinding reads its
            // ReadyToBind flag and Bind calls MonitorStorage on it.
            _storageMonitor = PCHSFactory.Gadgets.SystemStorage;
            _dtf = new DriveTypeFilter();

            ReadyBinding();
        }

        /// <summary>
        /// When the fixed-drive list already holds items at load, it is made visible; otherwise its
        /// visibility is left unchanged.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Try to show the details of the first drive.
            if (FixedDriveListBox.Items.Count > 0)
            {
                FixedDriveListBox.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The event handler for handling the _stroageMonitor.ReadyToBind event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnReadyToBind(object sender, PropertyChangedEventArgs e)
        {
            // The monitor raises PropertyChanged for other properties too, and ReadyToBind may be
            // reported while still false; only a true ReadyToBind leads to Bind. The handler stays
            // attached after Bind until HibernateBindingMode removes it.
            if (e.PropertyName.Equals("ReadyToBind") && _storageMonitor.ReadyToBind)
            {
                Bind();
            }
        }

        /// <summary>
        /// Attached to DriveListStackPanel, so SelectionChanged bubbling up from any of the seven
        /// list boxes arrives here; OriginalSource identifies which list raised it.
        /// </summary>
        private void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            ListBox lb = e.OriginalSource as ListBox;

            // Clearing the other lists below raises SelectionChanged again for each list that had
            // a selection, now with SelectedIndex -1. This guard ignores those events, so only a
            // real selection updates the tracked state and the panels.
            if (lb != null && lb.SelectedIndex > -1)
            {
                // Stored before the switch, so the index is updated even for a list name the
                // switch does not handle.
                _currentItemIndex = lb.SelectedIndex;
                // Each case follows one pattern: record the list's name, clear the selection in
                // the other six lists and show only the matching content control. Hidden keeps the
                // other panels' layout space, unlike the Collapsed used in
                // SelectFirstAvailableDrive.
                switch (lb.Name)
                {
                    // Example: picking the second fixed drive sets _currentItemIndex to 1 and
                    // _currentListBoxName to this list. It then hides the removable, CD-ROM,
                    // network, RAM, unknown and no-root-directory panels.
                    case "FixedDriveListBox":
                        _currentListBoxName = "FixedDriveListBox";
                        RemovableDriveListBox.SelectedIndex
                            = CDRomDriveListBox.SelectedIndex
                            = NetworkDriveListBox.SelectedIndex
                            = RamDriveListBox.SelectedIndex
                            = UnknownDriveListBox.SelectedIndex
                            = NoRootDirectoryDriveListBox.SelectedIndex = -1;
                        FixedContentControl.Visibility = Visibility.Visible;
                        RemovableContentControl.Visibility
                            = CDRomContentControl.Visibility
                            = NetworkContentControl.Visibility
                            = RamContentControl.Visibility
                            = UnknownContentControl.Visibility
                            = NoRootDirectoryContentControl.Visibility = Visibility.Hidden;
                        break;
                    case "RemovableDriveListBox":
                        _currentListBoxName = "RemovableDriveListBox";
                        FixedDriveListBox.SelectedIndex
                            = CDRomDriveListBox.SelectedIndex
                            = NetworkDriveListBox.SelectedIndex
                            = RamDriveListBox.SelectedIndex
                            = UnknownDriveListBox.SelectedIndex
                            = NoRootDirectoryDriveListBox.SelectedIndex = -1;
                        RemovableContentControl.Visibility = Visibility.Visible;
                        FixedContentControl.Visibility
                            = CDRomContentControl.Visibility
                            = NetworkContentControl.Visibility
                            = RamContentControl.Visibility
                            = UnknownContentControl.Visibility
                            = NoRootDirectoryContentControl.Visibility = Visibility.Hidden;

                        break;
                    case "CDRomDriveListBox":
                        _currentListBoxName = "CDRomDriveListBox";
                        RemovableDriveListBox.SelectedIndex
                            = FixedDriveListBox.SelectedIndex
                            = NetworkDriveListBox.SelectedIndex
                            = RamDriveListBox.SelectedIndex
                            = UnknownDriveListBox.SelectedIndex
                            = NoRootDirectoryDriveListBox.SelectedIndex = -1;
                        CDRomContentControl.Visibility = Visibility.Visible;
                        RemovableContentControl.Visibility
                            = FixedContentControl.Visibility
                            = NetworkContentControl.Visibility
                            = RamContentControl.Visibility
                            = UnknownContentControl.Visibility
                            = NoRootDirectoryContentControl.Visibility = Visibility.Hidden;
                        break;
                    case "NetworkDriveListBox":
                        _currentListBoxName = "NetworkDriveListBox";
                        RemovableDriveListBox.SelectedIndex
                            = CDRomDriveListBox.SelectedIndex
                            = FixedDriveListBox.SelectedIndex
                            = RamDriveListBox.SelectedIndex
                            = UnknownDriveListBox.SelectedIndex
                            = NoRootDirectoryDriveListBox.SelectedIndex = -1;
                        NetworkContentControl.Visibility = Visibility.Visible;
                        RemovableContentControl.Visibility
                            = CDRomContentControl.Visibility
                            = FixedContentControl.Visibility
                            = RamContentControl.Visibility
                            = UnknownContentControl.Visibility
                            = NoRootDirectoryContentControl.Visibility = Visibility.Hidden;
                        break;
                    case "RamDriveListBox":
                        _currentListBoxName = "RamDriveListBox";
                        RemovableDriveListBox.SelectedIndex
                            = CDRomDriveListBox.SelectedIndex
                            = NetworkDriveListBox.SelectedIndex
                            = FixedDriveListBox.SelectedIndex
                            = UnknownDriveListBox.SelectedIndex
                            = NoRootDirectoryDriveListBox.SelectedIndex = -1;
                        RamContentControl.Visibility = Visibility.Visible;
                        RemovableContentControl.Visibility
                            = CDRomContentControl.Visibility
                            = NetworkContentControl.Visibility
                            = FixedContentControl.Visibility
                            = UnknownContentControl.Visibility
                            = NoRootDirectoryContentControl.Visibility = Visibility.Hidden;
                        break;
                    case "UnknownDriveListBox":
                        _currentListBoxName = "UnknownDriveListBox";
                        RemovableDriveListBox.SelectedIndex
                            = CDRomDriveListBox.SelectedIndex
                            = NetworkDriveListBox.SelectedIndex
                            = RamDriveListBox.SelectedIndex
                            = FixedDriveListBox.SelectedIndex
                            = NoRootDirectoryDriveListBox.SelectedIndex = -1;
                        UnknownContentControl.Visibility = Visibility.Visible;
                        RemovableContentControl.Visibility
                            = CDRomContentControl.Visibility
                            = NetworkContentControl.Visibility
                            = RamContentControl.Visibility
                            = FixedContentControl.Visibility
                            = NoRootDirectoryContentControl.Visibility = Visibility.Hidden;
                        break;
                    case "NoRootDirectoryDriveListBox":
                        _currentListBoxName = "NoRootDirectoryDriveListBox";
                        RemovableDriveListBox.SelectedIndex
                            = CDRomDriveListBox.SelectedIndex
                            = NetworkDriveListBox.SelectedIndex
                            = RamDriveListBox.SelectedIndex
                            = UnknownDriveListBox.SelectedIndex
                            = FixedDriveListBox.SelectedIndex = -1;
                        NoRootDirectoryContentControl.Visibility = Visibility.Visible;
                        RemovableContentControl.Visibility
                            = CDRomContentControl.Visibility
                            = NetworkContentControl.Visibility
                            = RamContentControl.Visibility
                            = UnknownContentControl.Visibility
                            = FixedContentControl.Visibility = Visibility.Hidden;
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps a sensible selection when the monitored drives change. For a removal, if the
        /// tracked list has no selection or its selected drive has the same Name as the first
        /// removed item, the tracked selection is dropped so the first drive by type order gets
        /// chosen. Any other change, including removal of a different drive, reapplies the stored
        /// list and index.
        /// </summary>
        private void _diskInfo_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Only OldItems[0] is compared, and drives match by Name. Example: with D:
                // selected in the fixed list, removing D: makes the names match, so the first
                // fixed drive, or the first drive of the first non-empty list, is selected next.
                if (((ListBox)FindName(_currentListBoxName)).SelectedItem == null || ((DiskInformation)((ListBox)FindName(_currentListBoxName)).SelectedItem).Name.Equals(((DiskInformation)e.OldItems[0]).Name))
                {
                    _currentListBoxName = null;
                    // This 0 is overwritten when SelectFirstAvailableDrive picks a list; if every
                    // list is empty, it stays 0 with no list tracked.
                    _currentItemIndex = 0;
                }
            }
            // When the removed drive was not the selected one, the stored index is reapplied
            // without adjustment, so it selects whichever drive now sits at that position.
            SelectFirstAvailableDrive();
        }

        #region IHibernate implementation
        /// <summary>
        /// Binds at once if the monitor is ready, otherwise waits for its ReadyToBind notification;
        /// it is called at initialization and again when binding hibernation ends.
        /// </summary>
        private void ReadyBinding()
        {
            if (_storageMonitor.ReadyToBind == false)
            {
                // Only add the handler if we don't have to. If we add the same handler multiple times,
                // it will crash pretty badly.
                _storageMonitor.PropertyChanged -= OnReadyToBind;
                // Removing first makes the subscription idempotent: removing a handler that is not
                // attached does nothing, so repeated calls leave exactly one OnReadyToBind
                // attached.
                _storageMonitor.PropertyChanged += OnReadyToBind;
            }
            else
            {
                Bind();
            }
        }

        /// <summary>
        /// Fetches the drive collection, wraps it in one collection view per list box, applies each
        /// type filter, selects an initial drive and then hooks the selection and collection
        /// events. On a first bind the initial selection runs before the SelectionChanged handler
        /// is attached, so it does not pass through OnSelectionChanged and sets no content control
        /// to Visible.
        /// </summary>
        private void Bind()
        {
            // Init objects and bind.
            _diskInfo = _storageMonitor.MonitorStorage();

            //Create the ListCollectionViews for the drive ListBoxes
            _lcv1 = new ListCollectionView(_diskInfo);
            // Separate views are needed because a list box's Items.Filter is set on the view it is
            // bound to. With one shared view, each assignment would replace the previous filter,
            // and all seven lists would show the same drives.
            _lcv2 = new ListCollectionView(_diskInfo);
            _lcv3 = new ListCollectionView(_diskInfo);
            _lcv4 = new ListCollectionView(_diskInfo);
            _lcv5 = new ListCollectionView(_diskInfo);
            _lcv6 = new ListCollectionView(_diskInfo);
            _lcv7 = new ListCollectionView(_diskInfo);

            //Populate ListCollectionView
            FixedDriveListBox.ItemsSource = _lcv1;
            // ItemsSource must be set first so that Filter lands on this list's own view; the
            // predicate is then called for each item of that view.
            FixedDriveListBox.Items.Filter = new Predicate<object>(_dtf.IsTypeFixed);

            RemovableDriveListBox.ItemsSource = _lcv2;
            RemovableDriveListBox.Items.Filter = new Predicate<object>(_dtf.IsTypeRemovable);

            CDRomDriveListBox.ItemsSource = _lcv3;
            CDRomDriveListBox.Items.Filter = new Predicate<object>(_dtf.IsTypeCDRom);

            NetworkDriveListBox.ItemsSource = _lcv4;
            NetworkDriveListBox.Items.Filter = new Predicate<object>(_dtf.IsTypeNetwork);

            RamDriveListBox.ItemsSource = _lcv5;
            RamDriveListBox.Items.Filter = new Predicate<object>(_dtf.IsTypeRam);

            UnknownDriveListBox.ItemsSource = _lcv6;
            UnknownDriveListBox.Items.Filter = new Predicate<object>(_dtf.IsTypeUnknown);

            NoRootDirectoryDriveListBox.ItemsSource = _lcv7;
            NoRootDirectoryDriveListBox.Items.Filter = new Predicate<object>(_dtf.IsTypeNoRootDirectory);

            //Make sure things are kosher		
            SelectFirstAvailableDrive();

            //Add the event handler for Selection Changed event
            DriveListStackPanel.AddHandler(ListBox.SelectionChangedEvent, new SelectionChangedEventHandler(OnSelectionChanged));

            // Subscribed last, after the lists are populated, filtered and given an initial
            // selection, so a collection change only triggers reselection once that state exists.
            _diskInfo.CollectionChanged += _diskInfo_CollectionChanged;
        }

        /// <summary>
        /// Puts the selection into a known state. It clears all seven lists, then either restores
        /// the tracked list and index or, when nothing is tracked, selects the first item of the
        /// first non-empty list in the order fixed, removable, CD-ROM, network, RAM, unknown, no
        /// root directory. If every list is empty, no drive is selected and nothing is tracked.
        /// </summary>
        private void SelectFirstAvailableDrive()
        {
            // Clearing first ensures no selection survives in a list other than the one chosen
            // below; while the selection handler is attached, these -1 changes are ignored by
            // OnSelectionChanged.
            FixedDriveListBox.SelectedIndex
                = RemovableDriveListBox.SelectedIndex
                = CDRomDriveListBox.SelectedIndex
                = NetworkDriveListBox.SelectedIndex
                = RamDriveListBox.SelectedIndex
                = UnknownDriveListBox.SelectedIndex
                = NoRootDirectoryDriveListBox.SelectedIndex = -1;
            
            // Example: with no fixed drives and two removable drives, the removable list gets
            // index 0, its name is tracked and the six other content controls collapse.
            if (_currentListBoxName == null)
            {
                if (FixedDriveListBox.Items.Count > 0)
                {
                    // The name and index are written here directly as well, because on the first
                    // call from Bind the selection handler is not yet attached to record them.
                    _currentListBoxName = "FixedDriveListBox";
                    FixedDriveListBox.SelectedIndex = _currentItemIndex = 0;
                    RemovableDriveListBox.SelectedIndex
                        = CDRomDriveListBox.SelectedIndex
                        = NetworkDriveListBox.SelectedIndex
                        = RamDriveListBox.SelectedIndex
                        = UnknownDriveListBox.SelectedIndex
                        = NoRootDirectoryDriveListBox.SelectedIndex = -1;
                    // Collapsed removes the other panels from layout; the chosen list's own panel
                    // is not set here, so it keeps whatever visibility it already had.
                    RemovableContentControl.Visibility
                        = CDRomContentControl.Visibility
                        = NetworkContentControl.Visibility
                        = RamContentControl.Visibility
                        = UnknownContentControl.Visibility
                        = NoRootDirectoryContentControl.Visibility = Visibility.Collapsed;
                }
                else if (RemovableDriveListBox.Items.Count > 0)
                {
                    _currentListBoxName = "RemovableDriveListBox";
                    RemovableDriveListBox.SelectedIndex = _currentItemIndex = 0;
                    FixedDriveListBox.SelectedIndex
                        = CDRomDriveListBox.SelectedIndex
                        = NetworkDriveListBox.SelectedIndex
                        = RamDriveListBox.SelectedIndex
                        = UnknownDriveListBox.SelectedIndex
                        = NoRootDirectoryDriveListBox.SelectedIndex = -1;
                    FixedContentControl.Visibility
                        = CDRomContentControl.Visibility
                        = NetworkContentControl.Visibility
                        = RamContentControl.Visibility
                        = UnknownContentControl.Visibility
                        = NoRootDirectoryContentControl.Visibility = Visibility.Collapsed;
                }
                else if (CDRomDriveListBox.Items.Count > 0)
                {
                    _currentListBoxName = "CDRomDriveListBox";
                    CDRomDriveListBox.SelectedIndex = _currentItemIndex = 0;
                    RemovableDriveListBox.SelectedIndex
                        = FixedDriveListBox.SelectedIndex
                        = NetworkDriveListBox.SelectedIndex
                        = RamDriveListBox.SelectedIndex
                        = UnknownDriveListBox.SelectedIndex
                        = NoRootDirectoryDriveListBox.SelectedIndex = -1;
                    RemovableContentControl.Visibility
                        = FixedContentControl.Visibility
                        = NetworkContentControl.Visibility
                        = RamContentControl.Visibility
                        = UnknownContentControl.Visibility
                        = NoRootDirectoryContentControl.Visibility = Visibility.Collapsed;
                }
                else if (NetworkDriveListBox.Items.Count > 0)
                {
                    _currentListBoxName = "NetworkDriveListBox";
                    NetworkDriveListBox.SelectedIndex = _currentItemIndex = 0;
                    RemovableDriveListBox.SelectedIndex
                        = CDRomDriveListBox.SelectedIndex
                        = FixedDriveListBox.SelectedIndex
                        = RamDriveListBox.SelectedIndex
                        = UnknownDriveListBox.SelectedIndex
                        = NoRootDirectoryDriveListBox.SelectedIndex = -1;
                    RemovableContentControl.Visibility
                        = CDRomContentControl.Visibility
                        = FixedContentControl.Visibility
                        = RamContentControl.Visibility
                        = UnknownContentControl.Visibility
                        = NoRootDirectoryContentControl.Visibility = Visibility.Collapsed;
                }
                else if (RamDriveListBox.Items.Count > 0)
                {
                    _currentListBoxName = "RamDriveListBox";
                    RamDriveListBox.SelectedIndex = _currentItemIndex = 0;
                    RemovableDriveListBox.SelectedIndex
                        = CDRomDriveListBox.SelectedIndex
                        = NetworkDriveListBox.SelectedIndex
                        = FixedDriveListBox.SelectedIndex
                        = UnknownDriveListBox.SelectedIndex
                        = NoRootDirectoryDriveListBox.SelectedIndex = -1;
                    RemovableContentControl.Visibility
                        = CDRomContentControl.Visibility
                        = NetworkContentControl.Visibility
                        = FixedContentControl.Visibility
                        = UnknownContentControl.Visibility
                        = NoRootDirectoryContentControl.Visibility = Visibility.Collapsed;
                }
                else if (UnknownDriveListBox.Items.Count > 0)
                {
                    _currentListBoxName = "UnknownDriveListBox";
                    UnknownDriveListBox.SelectedIndex = _currentItemIndex = 0;
                    RemovableDriveListBox.SelectedIndex
                        = CDRomDriveListBox.SelectedIndex
                        = NetworkDriveListBox.SelectedIndex
                        = RamDriveListBox.SelectedIndex
                        = FixedDriveListBox.SelectedIndex
                        = NoRootDirectoryDriveListBox.SelectedIndex = -1;
                    RemovableContentControl.Visibility
                        = CDRomContentControl.Visibility
                        = NetworkContentControl.Visibility
                        = RamContentControl.Visibility
                        = FixedContentControl.Visibility
                        = NoRootDirectoryContentControl.Visibility = Visibility.Collapsed;
                }
                else if (NoRootDirectoryDriveListBox.Items.Count > 0)
                {
                    _currentListBoxName = "NoRootDirectoryDriveListBox";
                    NoRootDirectoryDriveListBox.SelectedIndex = _currentItemIndex = 0;
                    RemovableDriveListBox.SelectedIndex
                        = CDRomDriveListBox.SelectedIndex
                        = NetworkDriveListBox.SelectedIndex
                        = RamDriveListBox.SelectedIndex
                        = UnknownDriveListBox.SelectedIndex
                        = FixedDriveListBox.SelectedIndex = -1;
                    RemovableContentControl.Visibility
                        = CDRomContentControl.Visibility
                        = NetworkContentControl.Visibility
                        = RamContentControl.Visibility
                        = UnknownContentControl.Visibility
                        = FixedContentControl.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                ((ListBox)FindName(_currentListBoxName)).SelectedIndex = _currentItemIndex;
            }
        }

        #region IHibernate Members

        /// <summary>
        /// Setting a non-null mode hibernates each part whose flag is in the new value, in the
        /// order binding, services, UI element. Setting NullHibernateMode undoes each part flagged
        /// in the current mode, in the reverse order. Moving directly between two non-null modes
        /// applies the new flags without undoing the old ones.
        /// </summary>
        public HibernateMode Hibernation
        {
            get
            {
                return hmHibernate;
            }
            set
            {
                // Repeating the current mode is a no-op. The check compares the whole value, so a
                // different mode that shares flags still reruns their steps.
                if (hmHibernate == value)
                {
                    return;
                }

                if (value == HibernateMode.NullHibernateMode)
                {
                    // Un-hibernate
                    if ((hmHibernate & HibernateMode.UIElementMode) == HibernateMode.UIElementMode)
                    {
                        // Example: waking from BindingMode skips the UI element and services steps
                        // and calls UnHibernateBindingMode, which rebinds through ReadyBinding.
                        UnHibernateUIElementMode();
                    }
                    if ((hmHibernate & HibernateMode.ServicesMode) == HibernateMode.ServicesMode)
                    {
                        UnHibernateServicesMode();
                    }
                    if ((hmHibernate & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                    {
                        UnHibernateBindingMode();
                    }
                }
                else
                {
                    // Hibernate
                    if ((value & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                    {
                        HibernateBindingMode();
                    }
                    if ((value & HibernateMode.ServicesMode) == HibernateMode.ServicesMode)
                    {
                        HibernateServicesMode();
                    }
                    if ((value & HibernateMode.UIElementMode) == HibernateMode.UIElementMode)
                    {
                        HibernateUIElementMode();
                    }
                }
                // Recorded after the steps run, so the next wake knows which parts to undo.
                hmHibernate = value;
            }
        }

        /// <summary>
        /// Unhooks the page from the monitor and its collection. It stops waiting for ReadyToBind,
        /// unbinds all seven lists, removes the selection handler and drops the collection. The
        /// tracked list name and index are kept, so a later Bind restores the same selection
        /// through SelectFirstAvailableDrive.
        /// </summary>
        private void HibernateBindingMode()
        {
            _storageMonitor.PropertyChanged -= OnReadyToBind;
            _lcv1 = null;
            _lcv2 = null;
            _lcv3 = null;
            _lcv4 = null;
            _lcv5 = null;
            _lcv6 = null;
            _lcv7 = null;
            // Setting a null source releases the view. Assigning Filter afterwards applies it to
            // the list's own item collection, which now has no source.
            FixedDriveListBox.ItemsSource = _lcv1;
            FixedDriveListBox.Items.Filter = new Predicate<object>(_dtf.IsTypeFixed);
            RemovableDriveListBox.ItemsSource = _lcv2;
            RemovableDriveListBox.Items.Filter = new Predicate<object>(_dtf.IsTypeRemovable);
            CDRomDriveListBox.ItemsSource = _lcv3;
            CDRomDriveListBox.Items.Filter = new Predicate<object>(_dtf.IsTypeCDRom);
            NetworkDriveListBox.ItemsSource = _lcv4;
            NetworkDriveListBox.Items.Filter = new Predicate<object>(_dtf.IsTypeNetwork);
            RamDriveListBox.ItemsSource = _lcv5;
            RamDriveListBox.Items.Filter = new Predicate<object>(_dtf.IsTypeRam);
            UnknownDriveListBox.ItemsSource = _lcv6;
            UnknownDriveListBox.Items.Filter = new Predicate<object>(_dtf.IsTypeUnknown);
            NoRootDirectoryDriveListBox.ItemsSource = _lcv7;
            NoRootDirectoryDriveListBox.Items.Filter = new Predicate<object>(_dtf.IsTypeNoRootDirectory);

            // RemoveHandler matches by target and method, so this new delegate instance still
            // removes the one added in Bind.
            DriveListStackPanel.RemoveHandler(ListBox.SelectionChangedEvent, new SelectionChangedEventHandler(OnSelectionChanged));
            // Nothing is bound yet when the monitor was not ready.
            if (_diskInfo != null)
                _diskInfo.CollectionChanged -= _diskInfo_CollectionChanged;
            // Bind fetches the collection again from MonitorStorage when binding resumes.
            _diskInfo = null;
        }

        /// <summary>
        /// The services and UI element parts have no work on this page; the setter still stores
        /// their flags in hmHibernate.
        /// </summary>
        private void HibernateServicesMode()
        { }

        private void HibernateUIElementMode()
        { }

        private void UnHibernateUIElementMode()
        { }

        private void UnHibernateServicesMode()
        { }

        private void UnHibernateBindingMode()
        {
            // Either rebinds at once or subscribes again to the monitor's ReadyToBind
            // notification, which HibernateBindingMode removed.
            ReadyBinding();
        }

        #endregion
        #endregion
    }
}
