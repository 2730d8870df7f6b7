/*
 * Hosts a page with three alert lists, bound to the critical, recommended and cool-offer views of
 * a shared alert manager, plus a detail area that shows the selected message. Selecting an item in
 * one list clears the other two, shows that message in its content control, marks it read and
 * makes that section the focused one. SetAlertSectionHeights then shares the grid height so that
 * the focused section gets most of it. Collection changes and window resizes recompute each
 * section's height and lay the sections out again. Delete, run, batch-update and read-state
 * actions go to the manager, with confirmations shown through the host's message box.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Input;
using DorreVan.Common.Interfaces;
using DorreVan.Common.Utility;
using DorreVan.PCAlerts.Lib;
using DorreVan.Common.SystemStatus;
using DorreVan.Common.Messaging.Messages;

namespace DorreVan.PCAlerts.Windows
{
    public partial class PCAlerts : Page, IPillar, IHibernate
    {
        /// <summary>
        /// Values equal the defaults given to _sectionHeaderHeight and _listBoxItemHeight below,
        /// and the layout code reads those fields rather than this enum.
        /// </summary>
        public enum SlinkyHeights
        {
            HeaderHeight = 31,
            ListItemHeight = 35
        }

        private IPillarContent _pillarContent = null;
        private IMainFrame _mainFrame = null;
        /// <summary>
        /// Shared manager taken from PCAlertsFactory.Cache; it supplies the three message views and
        /// carries out delete, run and batch actions.
        /// </summary>
        private PCAlertManager _alertsManager = null;
        /// <summary>
        /// Message waiting for delete confirmation: set in OnDeleteMessageClick, read by
        /// OnDeleteMessageBoxClosed and cleared by SetSelectedAfterDelete.
        /// </summary>
        private Message _currentMessage = null;


        /// <summary>
        /// Layout units: each section is a header of this height plus one row of _listBoxItemHeight
        /// for every item in its list.
        /// </summary>
        private double _sectionHeaderHeight = 31;
        private double _listBoxItemHeight = 35;

        /// <summary>
        /// Height each section would need to show all its items, computed as header + count × row;
        /// for example, 4 items give 31 + 4 × 35 = 171.
        /// </summary>
        private double _section1ActualHeight;
        private double _section2ActualHeight;
        private double _section3ActualHeight;

        /// <summary>
        /// Target height of the focused section, which is whatever the grid has left after two
        /// non-focused sections; for example, 500 − 2 × 101 = 298.
        /// </summary>
        private double _preferredFocusedSectionHeight;
        /// <summary>
        /// Target height for each non-focused section: a header plus two rows, which is 31 + 2 × 35
        /// = 101 with the defaults.
        /// </summary>
        private double _preferredNonFocusedSectionHeight;
        private double _totalAvailableHeight;

        /// <summary>
        /// Which section counts as focused. The layout code tests flag 2, then flag 3, and
        /// otherwise treats section 1 as focused; OnSelectionChanged sets one flag and clears the
        /// other two.
        /// </summary>
        private bool _hcc1Focused;
        private bool _hcc2Focused;
        private bool _hcc3Focused;

        /// <summary>
        /// Pillar content has to exist before OnInitialized, which reads the welcome-message text
        /// from it.
        /// </summary>
        public PCAlerts()
        {
            InitPillarContent();
        }

        #region Overriden Methods

        /// <summary>
        /// BindMessages here touches the named XAML elements, so this has to run after
        /// InitializeComponent, which IPillar.Load calls.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

          
            _alertsManager = PCAlertsFactory.Cache.PCAlertManager;
            // The callback is queued at ContextIdle, so the welcome message is built only after
            // this method, including BindMessages, has returned and the dispatcher has no
            // higher-priority work pending.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new DispatcherOperationCallback((arg) =>
            {
                #region Welcome message
                // Cool severity puts the welcome message in the cool-offers list; its title,
                // description and link all come from pillar content nodes.
                Message welcomeMsg = createMessage(eSeverity.Cool, _pillarContent.GetNodeValue("WelcomeMsg.Discovery.Title"), DateTime.Now);
                welcomeMsg.BatchUpdateble = eBatchUpdateble.Non_Batchable;
                welcomeMsg.Description = _pillarContent.GetNodeValue("WelcomeMsg.Discovery");
                // The action is stored as a type plus a parameter list; here the parameter is the
                // link text read from pillar content.
                welcomeMsg.ActionType = "url";
                welcomeMsg.ActionParameterList = _pillarContent.GetNodeValue("WelcomeMsg.Discovery.Link");
                welcomeMsg.Alert = false;
                welcomeMsg.AppID = "HPA";
                welcomeMsg.AppMsgID = "welcome";
                // The Id joins AppID and AppMsgID with a hyphen, so every welcome message built
                // here carries the same Id each time EnsureMessagePresent receives it.
                welcomeMsg.Id = welcomeMsg.AppID + "-" + welcomeMsg.AppMsgID;
                _alertsManager.EnsureMessagePresent(welcomeMsg);

                #endregion
                // A DispatcherOperationCallback has to return a value; nothing reads this one.
                return null;
            }), null);

            BindMessages();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Subscribes to the main window's resize, makes section 1 the focused one and lays out all
        /// three sections in critical, recommended, cool order. SetCurrentActualHeight has to run
        /// first, because the layout reads the heights it computes, and SlinkyGrid reports a real
        /// ActualHeight only once the page is loaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.SizeChanged += new SizeChangedEventHandler(OnMainFrameSizeChanged);
            _hcc1Focused = true;
            SetCurrentActualHeight();
            SetAlertSectionHeights(criticalAlertsHCC,recommendedAlertsHCC,coolOffersHCC,slinkyCriticalAlertsListBox,slinkyRecommendedAlertsListBox,slinkyCoolOffersListBox,_section1ActualHeight,_section2ActualHeight,_section3ActualHeight);
          
        
        }

        /// <summary>
        /// Builds an unread, non-batchable message with zero remaining alerts and an alert
        /// frequency of 1. Alert is assigned twice and the later assignment wins, so only Critical
        /// messages come back with Alert true.
        /// </summary>
        private Message createMessage(eSeverity severity, string title,DateTime receive)
        {
            Message message = new Message();
            message.Title = title;
            message.State = eState.Unread;
            message.Alert = false;
            message.Severity = severity;
            message.ReceivedOn = receive;
            message.BatchUpdateble = eBatchUpdateble.Non_Batchable;
            message.RemaingAlerts = 0;
            message.AlertFrequency = 1;
            message.Alert = (message.Severity == eSeverity.Critical);
            return message;
          }

        /// <summary>
        /// Recomputes every height field from the current item counts and SlinkyGrid.ActualHeight.
        /// Example with a 500-unit grid: the non-focused target is 101, the focused target is 500 −
        /// 202 = 298, and a list of 3 items needs 31 + 105 = 136. A grid under 202 units makes the
        /// focused target negative, which SetAlertSectionHeights clamps to zero.
        /// </summary>
        private void SetCurrentActualHeight()
        {
             _section1ActualHeight = _sectionHeaderHeight + (slinkyCriticalAlertsListBox.Items.Count) * _listBoxItemHeight;
             _section2ActualHeight = _sectionHeaderHeight + (slinkyRecommendedAlertsListBox.Items.Count )   * _listBoxItemHeight;
             _section3ActualHeight = _sectionHeaderHeight + (slinkyCoolOffersListBox.Items.Count) * _listBoxItemHeight;

          
             // Grid height available to all three sections together.
             _totalAvailableHeight = SlinkyGrid.ActualHeight ;
             _preferredNonFocusedSectionHeight = _sectionHeaderHeight + (_listBoxItemHeight * 2);
             _preferredFocusedSectionHeight = _totalAvailableHeight - (_preferredNonFocusedSectionHeight * 2);
        }
        /// <summary>
        /// A resize changes the grid total, so the heights are recomputed and the section flagged
        /// as focused is passed first; the other two keep their top-to-bottom order.
        /// </summary>
        private void OnMainFrameSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetCurrentActualHeight();

            if (_hcc2Focused == true)
            {
                SetAlertSectionHeights(recommendedAlertsHCC,criticalAlertsHCC,coolOffersHCC,slinkyRecommendedAlertsListBox,slinkyCriticalAlertsListBox,slinkyCoolOffersListBox,_section2ActualHeight,_section1ActualHeight,_section3ActualHeight);
            }
            else if (_hcc3Focused == true)
            {
                SetAlertSectionHeights(coolOffersHCC,criticalAlertsHCC,recommendedAlertsHCC,slinkyCoolOffersListBox,slinkyCriticalAlertsListBox,slinkyRecommendedAlertsListBox,_section3ActualHeight,_section1ActualHeight,_section2ActualHeight);
            }
            else
            {
                SetAlertSectionHeights(criticalAlertsHCC,recommendedAlertsHCC,coolOffersHCC,slinkyCriticalAlertsListBox,slinkyRecommendedAlertsListBox,slinkyCoolOffersListBox,_section1ActualHeight,_section2ActualHeight,_section3ActualHeight);
            }
            

        }

        /// <summary>
        /// Handles SelectionChanged bubbling up from any of the three list boxes through
        /// slinkyAlertListStackPanel. It also handles direct calls from DetermineVisibility, which
        /// pass a null e and the list box as sender.
        /// </summary>
        private void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            // When this runs as a routed event, OriginalSource is the list box whose selection
            // changed; the stack-panel sender would not tell which list box it was.
            ListBox listbox = (e != null) ? e.OriginalSource as ListBox : sender as ListBox;
            // SelectedIndex -1 means the selection was cleared. Clearing the other lists below
            // raises this handler again for them, and this guard makes those calls do nothing.
            if (listbox != null && listbox.SelectedIndex > -1)
            {
                // The selected message is marked read before its details are shown.
                MarkAsRead(listbox);
                // All detail controls and the no-alerts text are hidden first; each case then
                // shows only its own control.
                noAlertsTextBlock.Visibility = Visibility.Collapsed;
                criticalAlertsContentControl.Visibility = Visibility.Collapsed;
                recommendedAlertsContentControl.Visibility = Visibility.Collapsed;
                coolOffersContentControl.Visibility = Visibility.Collapsed;
                Frame frame = null;
                Message currentMessage = null;
          

                // Dispatches on the XAML names of the list boxes; a list box with any other name
                // gets its item marked read and the details hidden, and nothing else changes.
                switch (listbox.Name)
                {
                    case "slinkyCriticalAlertsListBox":
                        {
                            criticalAlertsContentControl.Visibility = Visibility.Visible;
                            // The frame is looked up before Content changes, so it comes from the
                            // control's current visual tree. Clearing its Source keeps a non-URL
                            // message from leaving the previous message's page in the frame.
                            frame = (Frame)getVisualChild(criticalAlertsContentControl, "FrameOfferDescription");
                            if (frame != null)
                            {
                                frame.Source = null;
                            }
                            currentMessage = (Message)(slinkyCriticalAlertsListBox.SelectedItem);
                            criticalAlertsContentControl.Content = currentMessage;
                            // For the URL display type, the Description text is the address loaded
                            // into the frame; for other types, Source stays null.
                            if (currentMessage.DescriptionDisplayType == eDescriptionDisplayType.URL)
                            {
                                if (frame != null)
                                { frame.Source = new Uri(currentMessage.Description); }
                            }
                            // Only one list keeps a selection; these assignments re-enter this
                            // handler with index -1, which the guard above ignores.
                            slinkyRecommendedAlertsListBox.SelectedIndex = -1;
                            slinkyCoolOffersListBox.SelectedIndex = -1;
                            // The focus flags and the argument order passed to
                            // SetAlertSectionHeights both put this section first, so it gets the
                            // focused height; the layout uses the most recently computed section
                            // heights.
                            _hcc1Focused = true;
                            _hcc2Focused = _hcc3Focused = false;
                            SetAlertSectionHeights(criticalAlertsHCC,recommendedAlertsHCC, coolOffersHCC,slinkyCriticalAlertsListBox,slinkyRecommendedAlertsListBox,slinkyCoolOffersListBox,_section1ActualHeight,_section2ActualHeight,_section3ActualHeight);
                            break;
                        }
                    // Same steps as the critical case, using the recommended list and content
                    // control and passing this section first to the layout.
                    case "slinkyRecommendedAlertsListBox":
                        {
                            recommendedAlertsContentControl.Visibility = Visibility.Visible;
                            frame = (Frame)getVisualChild(recommendedAlertsContentControl, "FrameOfferDescription");
                            if (frame != null)
                            {
                                frame.Source = null;
                            }

                            currentMessage = (Message)(slinkyRecommendedAlertsListBox.SelectedItem);
                            recommendedAlertsContentControl.Content = currentMessage;
                            if (currentMessage.DescriptionDisplayType == eDescriptionDisplayType.URL)
                            {
                                if (frame != null)
                                { frame.Source = new Uri(currentMessage.Description); }

                            }
                            slinkyCriticalAlertsListBox.SelectedIndex = -1;
                            
                            slinkyCoolOffersListBox.SelectedIndex = -1;
                            _hcc2Focused = true;
                            _hcc1Focused = _hcc3Focused = false;
                            SetAlertSectionHeights(recommendedAlertsHCC, criticalAlertsHCC,coolOffersHCC ,slinkyRecommendedAlertsListBox, slinkyCriticalAlertsListBox, slinkyCoolOffersListBox, _section2ActualHeight, _section1ActualHeight, _section3ActualHeight);
                            break;

                        }
                    // Same steps again for the cool-offer list; the other two lists are passed to
                    // the layout in top-to-bottom order after it.
                    case "slinkyCoolOffersListBox":
                        {
                            coolOffersContentControl.Visibility = Visibility.Visible;
                            frame = (Frame)getVisualChild(coolOffersContentControl, "FrameOfferDescription");
                            if (frame != null)
                            {
                                frame.Source = null;
                            }
                            currentMessage = (Message)(slinkyCoolOffersListBox.SelectedItem);
                            coolOffersContentControl.Content = currentMessage;
                            if (currentMessage.DescriptionDisplayType == eDescriptionDisplayType.URL)
                            {
                                if (frame != null)
                                { frame.Source = new Uri(currentMessage.Description); }
                            }
                            slinkyCriticalAlertsListBox.SelectedIndex = -1;
                            slinkyRecommendedAlertsListBox.SelectedIndex = -1;
                            _hcc3Focused = true;
                            _hcc1Focused = _hcc2Focused = false;
                            SetAlertSectionHeights(coolOffersHCC, criticalAlertsHCC,recommendedAlertsHCC, slinkyCoolOffersListBox, slinkyCriticalAlertsListBox, slinkyRecommendedAlertsListBox, _section3ActualHeight, _section1ActualHeight, _section2ActualHeight);
                            break;
                        }
                }
              
            }
        }

        /// <summary>
        /// Handles header clicks on the three HeaderedContentControls. An empty section shows its
        /// own no-alerts text; otherwise, selecting item 0 raises SelectionChanged, and
        /// OnSelectionChanged handles the display, the focus flags and the layout.
        /// </summary>
        private void HandleSectionClick(object sender, RoutedEventArgs e)
        {
            // The cast assumes the sender is a HeaderedContentControl; names other than the three
            // below do nothing.
            switch (((HeaderedContentControl)sender).Name)
            {
            

                case "criticalAlertsHCC":
                    {
                        if (this.slinkyCriticalAlertsListBox.Items.Count == 0)
                        {
                            ShowNoAlertsMessage(_pillarContent.ContentFormatter("Messages.NoAlerts.Critical"));
                            return;
                        }
                        // This flag is set here, but OnSelectionChanged rewrites all three flags
                        // once the selection changes.
                        _hcc1Focused = true;
                        // If item 0 is already selected, this assignment changes nothing, so no
                        // SelectionChanged follows and the layout stays as it is.
                        this.slinkyCriticalAlertsListBox.SelectedIndex = 0;

                        return;

                    }
                case "recommendedAlertsHCC":
                    {
                        // When this section is already focused, item 0 is selected without the
                        // empty-list check that follows.
                        if (_hcc2Focused)
                        {
                            this.slinkyRecommendedAlertsListBox.SelectedIndex = 0;
                            return;
                        }
                        if (this.slinkyRecommendedAlertsListBox.Items.Count==0)
                        {
                            ShowNoAlertsMessage(_pillarContent.ContentFormatter("Messages.NoAlerts.Recommended"));
                            return;
                        }
                        this.slinkyRecommendedAlertsListBox.SelectedIndex = 0;

                        return;

                    }
                case "coolOffersHCC":
                    {
                        if (_hcc3Focused)
                        {
                            this.slinkyCoolOffersListBox.SelectedIndex =0;
                            return;
                        }
                        if (this.slinkyCoolOffersListBox.Items.Count == 0)
                        {
                            ShowNoAlertsMessage(_pillarContent.ContentFormatter("Messages.NoAlerts.Offers"));
                            return;
                        }
                        this.slinkyCoolOffersListBox.SelectedIndex = 0;
                       
                        return;

                    }

            }
        }

        /// <summary>
        /// Depth-first, pre-order search of the visual tree that returns the first FrameworkElement
        /// with the given Name, starting object included, or null if there is none. Only elements
        /// already in the visual tree are found, so a template that has not yet been applied yields
        /// null.
        /// </summary>
        private DependencyObject getVisualChild(DependencyObject ob, string name)
        {
            var dob = ob as FrameworkElement;
            if (dob != null && dob.Name == name)

                return dob;

            // These are the VisualTreeHelper children of ob; each child's subtree is searched
            // completely before the next child.
            int count = VisualTreeHelper.GetChildrenCount(ob);

            for (int i = 0; i < count; ++i)
            {
                DependencyObject current = VisualTreeHelper.GetChild(ob, i);

                var ch = getVisualChild(current, name);

                if (ch != null) return ch;
            }
            return null;


        }

        /// <summary>
        /// Handles each view's MsgCollectionChanged. A removal moves the selection off the removed
        /// message, and an addition may replace the no-alerts text with a selection. In every case
        /// the section heights are recomputed and the sections laid out again.
        /// </summary>
        private void OnMsgCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MessageCollectionView messages = sender as MessageCollectionView;
            if (messages != null)
            {
                // The action enum is compared by its lower-cased name; any other action skips
                // straight to the height update.
                if (e.Action.ToString().ToLower() == "remove")
                {
                    // The view's CurrentItem is taken as the removed message, and its Severity
                    // picks the list box that may need a new selection.
                    Message deletedMsg = messages.CurrentItem as Message;
                    if (deletedMsg != null)
                    {
                        switch (deletedMsg.Severity)
                        {
                            case eSeverity.Critical:
                                {
                                    SetSelectedAfterDelete(this.slinkyCriticalAlertsListBox, deletedMsg);
                                    break;
                                }
                            case eSeverity.Recommended:
                                {
                                    SetSelectedAfterDelete(this.slinkyRecommendedAlertsListBox, deletedMsg);
                                    break;
                                }
                            case eSeverity.Cool:
                                {
                                    SetSelectedAfterDelete(this.slinkyCoolOffersListBox, deletedMsg);
                                    break;
                                }
                        }
                    }

                }
                else if (e.Action.ToString().ToLower() == "add")
                {
                    // This runs only when the no-alerts text is showing; DetermineVisibility then
                    // selects the first item of the first non-empty list.
                    if (noAlertsTextBlock.Visibility == Visibility.Visible)
                    {
                        DetermineVisibility();
                    }

                }

                // Uses the same per-section formula as SetCurrentActualHeight, but the grid total
                // and the preferred targets keep their last values.
                _section1ActualHeight = _sectionHeaderHeight + ((slinkyCriticalAlertsListBox.Items.Count)) * _listBoxItemHeight;
                _section2ActualHeight = _sectionHeaderHeight + ((slinkyRecommendedAlertsListBox.Items.Count) ) * _listBoxItemHeight;
                _section3ActualHeight = _sectionHeaderHeight + ((slinkyCoolOffersListBox.Items.Count)) * _listBoxItemHeight;

                // The focus order matches OnMainFrameSizeChanged: recommended if flagged, then
                // cool offers, otherwise critical.
                if (this._hcc2Focused == true)
                {
                    SetAlertSectionHeights(recommendedAlertsHCC, criticalAlertsHCC, coolOffersHCC, slinkyRecommendedAlertsListBox, slinkyCriticalAlertsListBox, slinkyCoolOffersListBox, _section2ActualHeight, _section1ActualHeight, _section3ActualHeight);
                }
                else if (this._hcc3Focused==true)
                {
                    SetAlertSectionHeights(coolOffersHCC, criticalAlertsHCC, recommendedAlertsHCC, slinkyCoolOffersListBox, slinkyCriticalAlertsListBox, slinkyRecommendedAlertsListBox, _section3ActualHeight, _section1ActualHeight, _section2ActualHeight);
                }
                else
                {
                    SetAlertSectionHeights(criticalAlertsHCC, recommendedAlertsHCC, coolOffersHCC, slinkyCriticalAlertsListBox, slinkyRecommendedAlertsListBox, slinkyCoolOffersListBox, _section1ActualHeight, _section2ActualHeight, _section3ActualHeight);
                }
                
            }
        }

        /// <summary>
        /// Shows a confirmation listing the manager's batch-updatable messages, rendered with
        /// batchUpdateConfirmationDataTemplate; when the list is null or empty, nothing is shown.
        /// </summary>
        private void OnBatchUpdateButtonClick(object sender, RoutedEventArgs e)
        {
            MessageList batchList = _alertsManager.GetBatchUpdatebleMessages();
            if ((batchList != null) && (batchList.Count > 0))
            {
                Converters converter = new Converters();
                // The callback is set before ShowPanel, and the message box reports its result to
                // that callback.
                _mainFrame.AdvisorMessageBox.AdvisorMessageBoxCallback = OnBatchUpdateConfirmMessageBoxClosed;
                _mainFrame.AdvisorMessageBox.AdvisorMessageBoxButton = AdvisorMessageBoxButton.None;
                _mainFrame.AdvisorMessageBox.AdvisorMessageBoxImage = AdvisorMessageBoxImage.None;
                // The caption and text are looked up by content key through ContentConverter; the
                // key is passed as the converter parameter, with no value.
                _mainFrame.AdvisorMessageBox.Title = converter.ContentConverter.Convert(null, null, "BatchUpdate.Confirmation.Caption", null).ToString();
                _mainFrame.AdvisorMessageBox.MessageText = converter.ContentConverter.Convert(null, null, "BatchUpdate.Confirmation.Title", null).ToString();
                _mainFrame.AdvisorMessageBox.ItemTemplate = this.FindResource("batchUpdateConfirmationDataTemplate") as DataTemplate;
                _mainFrame.AdvisorMessageBox.ItemsSource = batchList;

                
                _mainFrame.AdvisorMessageBox.ShowPanel(null);
            }
        }

        /// <summary>
        /// Only an OK result runs ActOnSelected; any other result leaves the messages untouched.
        /// </summary>
        private void OnBatchUpdateConfirmMessageBoxClosed(AdvisorMessageBoxResult result)
        {
            if (result == AdvisorMessageBoxResult.OK)
            {
                _alertsManager.ActOnSelected();
            }
        }

        /// <summary>
        /// Asks for confirmation before deleting the message bound to the clicked element. The
        /// message is kept in _currentMessage because the message-box callback receives only the
        /// result.
        /// </summary>
        private void OnDeleteMessageClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                _currentMessage = GetMessageFromElement(element);
                if (_currentMessage != null)
                {
                    Converters converter = new Converters();
                    _mainFrame.AdvisorMessageBox.AdvisorMessageBoxCallback = OnDeleteMessageBoxClosed;
                    _mainFrame.AdvisorMessageBox.AdvisorMessageBoxButton = AdvisorMessageBoxButton.None;
                    _mainFrame.AdvisorMessageBox.AdvisorMessageBoxImage = AdvisorMessageBoxImage.None;
                    _mainFrame.AdvisorMessageBox.Title = converter.ContentConverter.Convert(null, null, "Delete.Confirmation.Caption", null).ToString();
                    // StringFormatConverter formats the message title into the text found under
                    // the delete-confirmation key.
                    _mainFrame.AdvisorMessageBox.MessageText = converter.StringFormatConverter.Convert(_currentMessage.Title, null, "Delete.Confirmation.Message", null).ToString();
                    _mainFrame.AdvisorMessageBox.SizeToContent = SizeToContent.WidthAndHeight;
                    _mainFrame.AdvisorMessageBox.ShowPanel(null);
                }
            }
        }

        /// <summary>
        /// Deletes only on OK, and only while _currentMessage is still set.
        /// </summary>
        private void OnDeleteMessageBoxClosed(AdvisorMessageBoxResult result)
        {
            if ((_currentMessage != null) && (result == AdvisorMessageBoxResult.OK))
            {
                _alertsManager.DeleteMessage(_currentMessage);
            }
        }

        /// <summary>
        /// Runs the action of the message bound to the clicked element through the manager; an
        /// element with no message bound does nothing.
        /// </summary>
        private void OnRunMessageClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                Message currentMessage = GetMessageFromElement(element);
                if (currentMessage != null)
                {
                    _alertsManager.ActOn(currentMessage);
                }
            }
        }

        /// <summary>
        /// Checked and unchecked share this handler: IsChecked true marks the message Selected for
        /// the batch, and false puts it back to Batchable.
        /// </summary>
        private void BatchableOnChecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                Message message = GetMessageFromElement(checkbox);
                if (message != null)
                {
                    if (checkbox.IsChecked.Value)
                    {
                        message.BatchUpdateble = eBatchUpdateble.Selected;
                    }
                    else
                    {
                        message.BatchUpdateble = eBatchUpdateble.Batchable;
                    }
                    // The dialog lists copies read from the store: the choice is stored through
                    // the views' own message, which the alert manager writes back.
                    foreach (MessageCollectionView view in new MessageCollectionView[] { _alertsManager.GetCriticalMessages(), _alertsManager.GetRecommendedMessages(), _alertsManager.GetCoolMessages() })
                    {
                        // IndexOf returns -1 for a view that does not hold the message, and that
                        // view is skipped; a message found in more than one view is updated in
                        // each.
                        int shown = view.IndexOf(message);
                        if (shown >= 0)
                        {
                            view[shown].BatchUpdateble = message.BatchUpdateble;
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Context-menu handler: a CommandParameter of "read", in any letter case, marks the
        /// message Read, and any other parameter marks it Unread.
        /// </summary>
        private void OnMessageStateChange(object sender, RoutedEventArgs e)
        {
            MenuItem element = sender as MenuItem;
            if (element != null)
            {
                Message message = GetMessageFromElement(element);
                if (message != null)
                {
                    if (element.CommandParameter.ToString().ToLower() == "read")
                    {
                        message.State = eState.Read;

                    }
                    else
                    {
                        message.State = eState.Unread;
                    }
                }
            }
        }
        /// <summary>
        /// Passes the menu event and the selected message to the host's tracking record. The lists
        /// are checked in the order cool offers, critical, recommended. Because selecting in one
        /// list clears the others, normally at most one list has a selection; when none does, the
        /// message is null.
        /// </summary>
        protected void OnContextMenuPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement contextMenuItem = (FrameworkElement)e.OriginalSource;
            Message message = null;
            if (slinkyCoolOffersListBox.SelectedIndex > -1)
            {
                message = (Message)slinkyCoolOffersListBox.SelectedItem;

            }
            else if (slinkyCriticalAlertsListBox.SelectedIndex > -1)
            {
                message = (Message)slinkyCriticalAlertsListBox.SelectedItem;
            }
            else if (slinkyRecommendedAlertsListBox.SelectedIndex > -1)
            {
                message = (Message)slinkyRecommendedAlertsListBox.SelectedItem;
            }
            _mainFrame.CreateTrackingRecord(sender, e, message, this);

        }

        /// <summary>
        /// Marks right-button presses as handled during the tunnelling preview, so a right click
        /// does not change the list box selection. The cast holds because this handler is attached
        /// only for PreviewMouseDownEvent, whose arguments are MouseButtonEventArgs.
        /// </summary>
        private void OnPreviewMouseDownEvent(object sender, RoutedEventArgs e)
        {
            if (((MouseButtonEventArgs)e).ChangedButton == MouseButton.Right)
                e.Handled = true;
        }

        #endregion

        #region IPillar Members

        void IPillar.Init()
        {

        }

        /// <summary>
        /// InitializeComponent builds the named XAML elements. The constructor does not call it, so
        /// Load has to be called before the page is used.
        /// </summary>
        void IPillar.Load()
        {
            InitializeComponent();
        }

        string IPillar.PathImageBttn
        {
            // The icon path is the pillar root followed directly by the icon node's value, with no
            // separator added.
            get { return String.Format(@"{0}{1}", _pillarContent.PillarRoot, _pillarContent.GetNodeValue("Pillar.Icon.Image.Source")); }
        }

        string IPillar.TextImageBttn
        {
            get { return _pillarContent.GetNodeValue("Pillar.Title"); }
        }

        void IPillar.ActivateByParam(object _param)
        {

        }

        /// <summary>
        /// Returns a new empty list on every read, so this pillar exposes no preferences.
        /// </summary>
        public IList<PillarPreferences> Preferences
        {
            get
            {
                return new List<PillarPreferences>();
            }
        }

        /// <summary>
        /// A constant that does not depend on pillar content.
        /// </summary>
        string IPillar.UID
        {
            get { return "PC_ACTION_CENTER"; }
        }

        /// <summary>
        /// Assigned by the host. The message-box and tracking handlers dereference it, so it has to
        /// be set before they run.
        /// </summary>
        IMainFrame IPillar.MainFrame
        {
            get { return _mainFrame; }
            set { _mainFrame = value; }
        }

        #endregion

        #region IHibernate Members

        /// <summary>
        /// Current hibernation flags, starting at NullHibernateMode.
        /// </summary>
        private HibernateMode hmHibernate = HibernateMode.NullHibernateMode;

        /// <summary>
        /// Flag-based mode switch; setting the same value does nothing. Setting NullHibernateMode
        /// undoes each mode held in the old value: UI element first, then services, then binding.
        /// Any other value applies each mode it contains: binding first, then services, then UI
        /// element. Moving between two non-null values applies the new modes without undoing the
        /// old ones. The stored value changes only after these calls.
        /// </summary>
        public HibernateMode Hibernation
        {
            get { return hmHibernate; }
            set
            {
                if (hmHibernate != value)
                {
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
                    {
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

        }
        #endregion

       #region Private Methods

        /// <summary>
        /// Creates the page's PillarContent and registers it with Utilities. The constructor calls
        /// this first, because OnInitialized and the header-click handler read text from it.
        /// </summary>
        private void InitPillarContent()
        {
            _pillarContent = new PillarContent();

            Utilities.SetPillarContentObject(_pillarContent);
        }

        /// <summary>
        /// Points the batch button at the manager, binds each list box to its view, subscribes to
        /// that view's MsgCollectionChanged, and then picks the initial selection. The
        /// SelectionChanged handler is added only after DetermineVisibility has run, which is why
        /// DetermineVisibility calls OnSelectionChanged itself.
        /// </summary>
        private void BindMessages()
        {
            batchUpdateButton.DataContext = _alertsManager;

            MessageCollectionView criticalMessages = _alertsManager.GetCriticalMessages();
            criticalMessages.MsgCollectionChanged += OnMsgCollectionChanged;
            slinkyCriticalAlertsListBox.ItemsSource = criticalMessages;

            MessageCollectionView recommendedMessages = _alertsManager.GetRecommendedMessages();
            recommendedMessages.MsgCollectionChanged += OnMsgCollectionChanged;
            slinkyRecommendedAlertsListBox.ItemsSource = recommendedMessages;

            MessageCollectionView coolMessages = _alertsManager.GetCoolMessages();
            coolMessages.MsgCollectionChanged += OnMsgCollectionChanged;
            slinkyCoolOffersListBox.ItemsSource = coolMessages;
            // Runs before the layout heights are computed, so its layout call works from fields
            // that are still zero; OnLoaded recomputes the heights and lays the sections out
            // again.
            DetermineVisibility();
           
            // One handler on the stack panel receives SelectionChanged bubbling up from all three
            // list boxes.
            slinkyAlertListStackPanel.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(OnSelectionChanged));
            // One right-button preview handler is attached to each list box.
            slinkyCriticalAlertsListBox.AddHandler(ListBox.PreviewMouseDownEvent, new RoutedEventHandler(OnPreviewMouseDownEvent));
            slinkyRecommendedAlertsListBox.AddHandler(ListBox.PreviewMouseDownEvent, new RoutedEventHandler(OnPreviewMouseDownEvent));
            slinkyCoolOffersListBox.AddHandler(ListBox.PreviewMouseDownEvent, new RoutedEventHandler(OnPreviewMouseDownEvent));
            
        }

        /// <summary>
        /// Finds the message bound to a UI element. For a Button or CheckBox it uses the
        /// DataContext; for a MenuItem, the DataContext of the Grid the context menu is placed on;
        /// for a ListBox, the selected item. Other element types, or a bound object that is not a
        /// Message, give null.
        /// </summary>
        private Message GetMessageFromElement(FrameworkElement element)
        {
            Message message = null;
            if (element != null)
            {
                if (element is Button || element is CheckBox)
                {
                    message = element.DataContext as Message;
                }
                else if (element is MenuItem)
                {
                    // Expects the menu item to sit directly in a ContextMenu whose PlacementTarget
                    // is a Grid.
                    ContextMenu menu = element.Parent as ContextMenu;
                    Grid grid = menu.PlacementTarget as Grid;
                    message = grid.DataContext as Message;
                }
                else if (element is ListBox)
                {
                    message = ((ListBox)element).SelectedItem as Message;
                }
            }
            return message;
        }

        /// <summary>
        /// Acts only when the list box sits directly in a HeaderedContentControl and its selected
        /// message has the deleted message's Id, compared without regard to case.
        /// </summary>
        private void SetSelectedAfterDelete(ListBox listbox, Message deletedMsg)
        {
            HeaderedContentControl parent = listbox.Parent as HeaderedContentControl;
            if (parent != null)
            {
                Message message = listbox.SelectedItem as Message;
                        if ((message != null) && (String.Compare(message.Id, deletedMsg.Id, true) == 0))
                        {
                            // An emptied list hands over to DetermineVisibility, which selects the
                            // first item of another list or shows the no-alerts text.
                            if (listbox.Items.Count == 0)
                            {
                                DetermineVisibility();
                            }
                            else
                            {
                                // A current position equal to Count lies past the end, so the view
                                // steps back one: with 2 rows left and position 2, it moves to 1.
                                // Otherwise the view is asked to move to its own current position.
                                if (listbox.Items.CurrentPosition == listbox.Items.Count)
                                {
                                    listbox.Items.MoveCurrentToPrevious();
                                }
                                else
                                {
                                    listbox.Items.MoveCurrentToPosition(listbox.Items.CurrentPosition);
                                }
                        }
                            // Clears any pending delete target once the selected message turns out
                            // to be the deleted one.
                            _currentMessage = null;
                    }
                }
            }

        /// <summary>
        /// Clears every selection, hides all detail controls and shows the general no-alerts text.
        /// </summary>
        private void CollapseAll()
        {
            SetNegativeIndexes();
            criticalAlertsContentControl.Visibility = Visibility.Collapsed;
            recommendedAlertsContentControl.Visibility = Visibility.Collapsed;
            coolOffersContentControl.Visibility = Visibility.Collapsed;
            noAlertsTextBlock.Text = _pillarContent.ContentFormatter("Messages.NoAlerts");
            noAlertsTextBlock.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Same as CollapseAll but with text supplied by the caller; HandleSectionClick uses it for
        /// an empty section.
        /// </summary>
        private void ShowNoAlertsMessage(string noAlertsText)
        {
            SetNegativeIndexes();
            criticalAlertsContentControl.Visibility = Visibility.Collapsed;
            recommendedAlertsContentControl.Visibility = Visibility.Collapsed;
            coolOffersContentControl.Visibility = Visibility.Collapsed;
            noAlertsTextBlock.Text = noAlertsText;
            noAlertsTextBlock.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Chooses the initial or replacement selection: the first item of the first non-empty
        /// list, in critical, recommended, cool order, or the no-alerts text when all three lists
        /// are empty.
        /// </summary>
        private void DetermineVisibility()
        {
            // Clearing first guarantees that the SelectedIndex = 0 below is a change. Once the
            // SelectionChanged handler is attached, that change fires the handler in addition to
            // the direct OnSelectionChanged call.
            SetNegativeIndexes();

            if (!slinkyCriticalAlertsListBox.Items.IsEmpty)
            {
                slinkyCriticalAlertsListBox.SelectedIndex = 0;
                // A direct call with a null e, so OnSelectionChanged uses the list box passed as
                // sender.
                OnSelectionChanged(slinkyCriticalAlertsListBox, null);
                MarkAsRead(slinkyCriticalAlertsListBox);
                criticalAlertsContentControl.Visibility = Visibility.Visible;
            }
            else if (!slinkyRecommendedAlertsListBox.Items.IsEmpty)
            {
                slinkyRecommendedAlertsListBox.SelectedIndex = 0;
                OnSelectionChanged(slinkyRecommendedAlertsListBox, null);
                MarkAsRead(slinkyRecommendedAlertsListBox);
                recommendedAlertsContentControl.Visibility = Visibility.Visible;
            }
            else if (!slinkyCoolOffersListBox.Items.IsEmpty)
            {
                slinkyCoolOffersListBox.SelectedIndex = 0;
                OnSelectionChanged(slinkyCoolOffersListBox, null);
                MarkAsRead(slinkyCoolOffersListBox);
                coolOffersContentControl.Visibility = Visibility.Visible;
            }
            else
            {
                CollapseAll();
            }
        }

        /// <summary>
        /// Sets the list box's selected message to Read; GetMessageFromElement returns the list
        /// box's SelectedItem.
        /// </summary>
        private void MarkAsRead(ListBox listbox)
        {
            Message currentMessage = GetMessageFromElement(listbox);
            currentMessage.State = eState.Read;
        }

        /// <summary>
        /// Where a list had a selection, clearing it raises SelectionChanged with index -1, which
        /// OnSelectionChanged ignores.
        /// </summary>
        private void SetNegativeIndexes()
        {
            slinkyCriticalAlertsListBox.SelectedIndex = -1;
            slinkyRecommendedAlertsListBox.SelectedIndex = -1;
            slinkyCoolOffersListBox.SelectedIndex = -1;
        }

        /// <summary>
        /// Lays out three sections with the focused one first; the last three arguments give the
        /// full heights the sections need. Each HeaderedContentControl gets a height, and its list
        /// box gets that height minus the header, both clamped at zero. A focused section that
        /// needs at least its target gets that target plus any space the others leave unused. A
        /// focused section that needs less gets its full height, and the spare space is offered to
        /// the other two.
        /// </summary>
        private void SetAlertSectionHeights(HeaderedContentControl firsthcc, HeaderedContentControl secondhcc,HeaderedContentControl thirdhcc, ListBox firstlb, ListBox secondlb, ListBox thirdlb, double firstSectionActualHeight,double secondSectionActualHeight,double thirdSectionActualHeight)
        {
            // The focused section fills or overflows its target. Example with a 500-unit grid
            // (targets 298 and 101): 10 items need 381, so the section gets 298 and its list gets
            // 267.
            if (firstSectionActualHeight >= _preferredFocusedSectionHeight)
            {
                // The clamp at zero covers a negative target when the grid is under 202 units.
                firsthcc.Height = _preferredFocusedSectionHeight<0 ?0:_preferredFocusedSectionHeight;
                firstlb.Height = (firsthcc.Height - _sectionHeaderHeight) < 0 ? 0 : (firsthcc.Height - _sectionHeaderHeight);
                // Both other sections need at least 101, so each gets exactly 101, for a total of
                // 298 + 101 + 101 = 500.
                if (secondSectionActualHeight >= _preferredNonFocusedSectionHeight && thirdSectionActualHeight >= _preferredNonFocusedSectionHeight)
                {
                    secondhcc.Height = _preferredNonFocusedSectionHeight < 0 ? 0 : _preferredNonFocusedSectionHeight;
                    secondlb.Height = secondhcc.Height - _sectionHeaderHeight < 0 ? 0 : secondhcc.Height - _sectionHeaderHeight;
                    thirdhcc.Height = _preferredNonFocusedSectionHeight < 0 ? 0 : _preferredNonFocusedSectionHeight;
                    thirdlb.Height = thirdhcc.Height - _sectionHeaderHeight < 0 ? 0 : thirdhcc.Height - _sectionHeaderHeight;
                }
                else if (secondSectionActualHeight < _preferredNonFocusedSectionHeight && thirdSectionActualHeight < _preferredNonFocusedSectionHeight)
                {
                    // Both other sections need less than 101, so each gets its full height, and
                    // the sum of their shortfalls goes to the focused section, capped at its full
                    // height. Example: 1 item (66) and 0 items (31) free 35 + 70 = 105; since 298
                    // + 105 = 403 exceeds 381, the focused section gets 381.
                    secondhcc.Height = secondSectionActualHeight < 0 ? 0 : secondSectionActualHeight;
                    secondlb.Height = secondhcc.Height - _sectionHeaderHeight < 0 ? 0 : secondhcc.Height - _sectionHeaderHeight;
                    thirdhcc.Height = thirdSectionActualHeight < 0 ? 0 : thirdSectionActualHeight;
                    thirdlb.Height = thirdhcc.Height - _sectionHeaderHeight < 0 ? 0 : thirdhcc.Height - _sectionHeaderHeight;
                    double Section2and3ReductionHeight = (_preferredNonFocusedSectionHeight - secondSectionActualHeight) + (_preferredNonFocusedSectionHeight - thirdSectionActualHeight);
                    if ((this._preferredFocusedSectionHeight + Section2and3ReductionHeight <= firstSectionActualHeight))
                    {
                        firsthcc.Height = _preferredFocusedSectionHeight + Section2and3ReductionHeight < 0 ? 0 : _preferredFocusedSectionHeight + Section2and3ReductionHeight;
                        firstlb.Height = firsthcc.Height - _sectionHeaderHeight < 0 ? 0 : firsthcc.Height - _sectionHeaderHeight;
                    }
                    else
                    {
                        firsthcc.Height = firstSectionActualHeight < 0 ? 0 : firstSectionActualHeight;
                        firstlb.Height = firsthcc.Height - _sectionHeaderHeight < 0 ? 0 : firsthcc.Height - _sectionHeaderHeight;
                    }
                }
                else if (secondSectionActualHeight < _preferredNonFocusedSectionHeight && thirdSectionActualHeight >= _preferredNonFocusedSectionHeight)
                {
                    // Only the second section is short. Its shortfall goes to the focused section,
                    // whose height from the top of this branch is 298. Example: a second section
                    // of 66 frees 35, and 298 + 35 = 333 ≤ 381, so the focused section gets 333,
                    // for a total of 333 + 66 + 101 = 500.
                    secondhcc.Height = secondSectionActualHeight < 0 ? 0 : secondSectionActualHeight;
                    secondlb.Height = secondhcc.Height - _sectionHeaderHeight < 0 ? 0 : secondhcc.Height - _sectionHeaderHeight;
                    thirdhcc.Height = _preferredNonFocusedSectionHeight < 0 ? 0 : _preferredNonFocusedSectionHeight;
                    thirdlb.Height = thirdhcc.Height - _sectionHeaderHeight < 0 ? 0 : thirdhcc.Height - _sectionHeaderHeight;
                    double Section2ReductionHeight = _preferredNonFocusedSectionHeight - secondSectionActualHeight;
                    if (firsthcc.Height + Section2ReductionHeight <= firstSectionActualHeight)
                    {
                        // The clamp here only ever sees a non-negative value, because the second
                        // section is below 101 in this branch.
                        firsthcc.Height += Section2ReductionHeight < 0 ? 0 : Section2ReductionHeight;
                        firstlb.Height = firsthcc.Height - _sectionHeaderHeight < 0 ? 0 : firsthcc.Height - _sectionHeaderHeight;
                    }
                    else
                    {
                        // The focused section is capped at its full height, and the leftover goes
                        // to the third section, capped at that section's own full height. Example:
                        // if the focused section needs 311, then 298 + 35 = 333 leaves 22, so the
                        // third section may grow from 101 to 123.
                        Section2ReductionHeight = (firsthcc.Height + Section2ReductionHeight) - firstSectionActualHeight < 0 ? 0 : (firsthcc.Height + Section2ReductionHeight) - firstSectionActualHeight;
                        firsthcc.Height = firstSectionActualHeight < 0 ? 0 : firstSectionActualHeight;
                        firstlb.Height = firsthcc.Height - _sectionHeaderHeight < 0 ? 0 : firsthcc.Height - _sectionHeaderHeight;
                        if (thirdhcc.Height+Section2ReductionHeight<= thirdSectionActualHeight)
                        {
                            thirdhcc.Height += Section2ReductionHeight < 0 ? 0 : Section2ReductionHeight;
                            thirdlb.Height = thirdhcc.Height - _sectionHeaderHeight < 0 ? 0 : thirdhcc.Height - _sectionHeaderHeight;
                        }
                        else
                        {
                            thirdhcc.Height = thirdSectionActualHeight < 0 ? 0 : thirdSectionActualHeight;
                            thirdlb.Height = thirdhcc.Height - _sectionHeaderHeight < 0 ? 0 : thirdhcc.Height - _sectionHeaderHeight;
                        }
                        
                        
                        
                    }
                }
                else if (secondSectionActualHeight >= _preferredNonFocusedSectionHeight && thirdSectionActualHeight < _preferredNonFocusedSectionHeight)
                {
                    // Mirror of the branch above: here the third section is short, and the second
                    // receives any spare beyond the focused section's full height.
                    secondhcc.Height = _preferredNonFocusedSectionHeight < 0 ? 0 : _preferredNonFocusedSectionHeight;
                    secondlb.Height = secondhcc.Height - _sectionHeaderHeight < 0 ? 0 : secondhcc.Height - _sectionHeaderHeight;
                    thirdhcc.Height = thirdSectionActualHeight < 0 ? 0 : thirdSectionActualHeight;
                    thirdlb.Height = thirdhcc.Height - _sectionHeaderHeight < 0 ? 0 : thirdhcc.Height - _sectionHeaderHeight;
                    double Section3ReductionHeight = _preferredNonFocusedSectionHeight - thirdSectionActualHeight;
                    if (firsthcc.Height + Section3ReductionHeight <= firstSectionActualHeight)
                    {
                        firsthcc.Height += Section3ReductionHeight < 0 ? 0 : Section3ReductionHeight;
                        firstlb.Height = firsthcc.Height - _sectionHeaderHeight < 0 ? 0 : firsthcc.Height - _sectionHeaderHeight;
                    }
                    else
                    {
                        Section3ReductionHeight = (firsthcc.Height + Section3ReductionHeight) - firstSectionActualHeight < 0 ? 0 : (firsthcc.Height + Section3ReductionHeight) - firstSectionActualHeight;
                        firsthcc.Height = firstSectionActualHeight < 0 ? 0 : firstSectionActualHeight;
                        firstlb.Height = firsthcc.Height - _sectionHeaderHeight < 0 ? 0 : firsthcc.Height - _sectionHeaderHeight;
                        if (secondhcc.Height + Section3ReductionHeight <= secondSectionActualHeight)
                        {
                            secondhcc.Height += Section3ReductionHeight < 0 ? 0 : Section3ReductionHeight;
                            secondlb.Height = secondhcc.Height - _sectionHeaderHeight < 0 ? 0 : secondhcc.Height - _sectionHeaderHeight;
                        }
                        else
                        {
                            secondhcc.Height = secondSectionActualHeight < 0 ? 0 : secondSectionActualHeight;
                            secondlb.Height = secondhcc.Height - _sectionHeaderHeight < 0 ? 0 : secondhcc.Height - _sectionHeaderHeight;
                        }
                    }
                }
            }
            else 
            {
                // The focused section needs less than its target, so it gets its full height and
                // the difference is offered to the other two, half each at first. Example: 2 items
                // (101) against a 298 target free 197, offering each of the others 101 + 98.5 =
                // 199.5.
                firsthcc.Height = firstSectionActualHeight < 0 ? 0 : firstSectionActualHeight;
                firstlb.Height = firsthcc.Height - _sectionHeaderHeight < 0 ? 0 : firsthcc.Height - _sectionHeaderHeight;
                double firstSectionReductionHeight = _preferredFocusedSectionHeight - firstSectionActualHeight;
               double DivisionOfheightOfIfirstSectionLossIntoRemainingSection=  _preferredNonFocusedSectionHeight + ( firstSectionReductionHeight / 2);
                    // Both other sections can use their half (in the example, each needs at least
                    // 199.5), so both get it and the total is 101 + 199.5 + 199.5 = 500.
                    if ((DivisionOfheightOfIfirstSectionLossIntoRemainingSection <= secondSectionActualHeight && DivisionOfheightOfIfirstSectionLossIntoRemainingSection <= thirdSectionActualHeight))
                    {
                        secondhcc.Height = _preferredNonFocusedSectionHeight + ( firstSectionReductionHeight / 2 )< 0 ? 0 : (_preferredNonFocusedSectionHeight +( firstSectionReductionHeight / 2 ));
                        secondlb.Height = secondhcc.Height - _sectionHeaderHeight < 0 ? 0 : secondhcc.Height - _sectionHeaderHeight;
                        thirdhcc.Height = _preferredNonFocusedSectionHeight + ( firstSectionReductionHeight  /2) < 0 ? 0 : (_preferredNonFocusedSectionHeight +( firstSectionReductionHeight  / 2));
                        thirdlb.Height = thirdhcc.Height - _sectionHeaderHeight < 0 ? 0 : thirdhcc.Height - _sectionHeaderHeight;
                    }

                    else if (_preferredNonFocusedSectionHeight < secondSectionActualHeight)
                    {
                        // Otherwise, if the second section needs more than 101, it is offered the
                        // whole freed amount first: 101 + 197 = 298 in the example.
                        if (_preferredNonFocusedSectionHeight+firstSectionReductionHeight <= secondSectionActualHeight)
                        {
                            secondhcc.Height = _preferredNonFocusedSectionHeight + firstSectionReductionHeight < 0 ? 0 : (_preferredNonFocusedSectionHeight + firstSectionReductionHeight);
                            secondlb.Height = secondhcc.Height - _sectionHeaderHeight < 0 ? 0 : secondhcc.Height - _sectionHeaderHeight;
                            // The third section then gets 101 if it needs more than that;
                            // otherwise it gets its full height, and its shortfall is added to the
                            // second section, capped at the second's full height.
                            if (_preferredNonFocusedSectionHeight < thirdSectionActualHeight)
                            {
                                thirdhcc.Height = _preferredNonFocusedSectionHeight < 0 ? 0 : _preferredNonFocusedSectionHeight;
                                thirdlb.Height = thirdhcc.Height - _sectionHeaderHeight < 0 ? 0 : thirdhcc.Height - _sectionHeaderHeight;
                            }
                            else
                            {
                                thirdhcc.Height = thirdSectionActualHeight < 0 ? 0 : thirdSectionActualHeight;
                                thirdlb.Height = thirdhcc.Height - _sectionHeaderHeight < 0 ? 0 : thirdhcc.Height - _sectionHeaderHeight;
                                double Section3ReductionHeight = _preferredNonFocusedSectionHeight - thirdSectionActualHeight;
                                if (secondhcc.Height + Section3ReductionHeight <= secondSectionActualHeight)
                                {
                                    secondhcc.Height += Section3ReductionHeight < 0 ? 0 : Section3ReductionHeight;
                                    secondlb.Height = secondhcc.Height - _sectionHeaderHeight < 0 ? 0 : secondhcc.Height - _sectionHeaderHeight;
                                }
                                else
                                {
                                    secondhcc.Height = secondSectionActualHeight < 0 ? 0 : secondSectionActualHeight;
                                    secondlb.Height = secondhcc.Height - _sectionHeaderHeight < 0 ? 0 : secondhcc.Height - _sectionHeaderHeight;
                                 }
                            }

                        }
                        else
                        {
                            // The second section cannot use the whole amount, so it gets its full
                            // height, and the excess is added to the third section's 101, capped
                            // at the third's full height.
                            secondhcc.Height = secondSectionActualHeight < 0 ? 0 : secondSectionActualHeight;
                            secondlb.Height = secondhcc.Height - _sectionHeaderHeight < 0 ? 0 : secondhcc.Height - _sectionHeaderHeight;
                            double Section2ReductionHeight = (_preferredNonFocusedSectionHeight + firstSectionReductionHeight) - secondSectionActualHeight;
                            if (_preferredNonFocusedSectionHeight + Section2ReductionHeight > thirdSectionActualHeight)
                            {
                                thirdhcc.Height = thirdSectionActualHeight < 0 ? 0 : thirdSectionActualHeight;
                                thirdlb.Height = thirdhcc.Height - _sectionHeaderHeight < 0 ? 0 : thirdhcc.Height - _sectionHeaderHeight;
                            }
                            else
                            {
                                thirdhcc.Height = _preferredNonFocusedSectionHeight + Section2ReductionHeight < 0 ? 0 : _preferredNonFocusedSectionHeight + Section2ReductionHeight;
                                thirdlb.Height = thirdhcc.Height - _sectionHeaderHeight < 0 ? 0 : thirdhcc.Height - _sectionHeaderHeight;
                            }

                        }
                    }
                    else if (_preferredNonFocusedSectionHeight < thirdSectionActualHeight)
                    {
                        // The second section needs at most 101 but the third needs more, so the
                        // second gets its full height. The third is offered 101 plus the freed
                        // amount plus the second's shortfall, capped at its full height.
                        secondhcc.Height = secondSectionActualHeight < 0 ? 0 : secondSectionActualHeight;
                        secondlb.Height = secondhcc.Height - _sectionHeaderHeight < 0 ? 0 : secondhcc.Height - _sectionHeaderHeight;
                        double Section2ReductionHeight = _preferredNonFocusedSectionHeight - secondSectionActualHeight;
                        if (_preferredNonFocusedSectionHeight + firstSectionReductionHeight + Section2ReductionHeight > thirdSectionActualHeight)
                        {
                            thirdhcc.Height = thirdSectionActualHeight < 0 ? 0 : thirdSectionActualHeight;
                            thirdlb.Height = thirdhcc.Height - _sectionHeaderHeight < 0 ? 0 : thirdhcc.Height - _sectionHeaderHeight;
                        }
                        else
                        {
                            thirdhcc.Height = _preferredNonFocusedSectionHeight + firstSectionReductionHeight + Section2ReductionHeight < 0 ? 0 : _preferredNonFocusedSectionHeight + firstSectionReductionHeight + Section2ReductionHeight;
                            thirdlb.Height = thirdhcc.Height - _sectionHeaderHeight < 0 ? 0 : thirdhcc.Height - _sectionHeaderHeight;
                        }
                    }
                    else
                    {
                        // Neither other section needs more than 101, so all three sections get
                        // exactly their full heights, and part of the grid stays unused.
                        secondhcc.Height = secondSectionActualHeight < 0 ? 0 : secondSectionActualHeight;
                        secondlb.Height = secondhcc.Height - _sectionHeaderHeight < 0 ? 0 : secondhcc.Height - _sectionHeaderHeight;
                        thirdhcc.Height = thirdSectionActualHeight < 0 ? 0 : thirdSectionActualHeight;
                        thirdlb.Height = thirdhcc.Height - _sectionHeaderHeight < 0 ? 0 : thirdhcc.Height - _sectionHeaderHeight;
                    }
                
            }
        }

      
        #endregion
    }
}
