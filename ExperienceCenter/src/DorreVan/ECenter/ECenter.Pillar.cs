/*
 * Shows the categories held in the shared ECData singleton in a carousel and moves the user
 * between three levels: the carousel, a chosen category's offer list, and one offer's media
 * detail, tracked by the inChosenCategory and inOfferDetail flags and animated by cloned
 * storyboards. At startup OnInitialized either shows the opt-in screen or calls WatchCategories.
 * From then on, each change to ShownCategories restarts a one-second timer. That timer's tick
 * hides the loading screen and activates the carousel, and a second timer then selects the initial
 * category. A network monitor attached in OnLoaded forces a data tick when the connection leaves
 * its connected states, hibernation pauses or resumes that monitor and ECData's registry monitors,
 * and navigation is reported through SetCeementData.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Reflection.Emit;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using DorreVan.Common.Utility;
using DorreVan.Common.Utility.Logging;
using DorreVan.ECenter.ECLibrary;
using DorreVan.Common.Interfaces;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using DorreVan.Common.SystemStatus;
using System.ComponentModel;

namespace DorreVan.ECenter
{
	/// <summary>
	/// Interaction logic for ECenter.xaml
	/// </summary>

	public partial class ECenter : Page, IPillar, IHibernate, IInitialized, ICeementTracker
	{
        private DispatcherTimer dt_fc = new DispatcherTimer();
		/// <summary>
		/// Serializes AttachNetworkMonitor and _connInfo_PropertyChanged, so neither can replace or
		/// null _inetMon and _connInfo while the other is reading them.
		/// </summary>
		private object _networkLock = new object();
        /// <summary>
        /// Debounce timer: each ShownCategories change stops and restarts it, so its tick fires
        /// only after the collection has been quiet for one second. It is created in
        /// WatchCategories and is null until then.
        /// </summary>
        DispatcherTimer coll_timer;
        /// <summary>
        /// One-shot timer created by coll_timer_tick; its tick picks the category the carousel
        /// first rotates to.
        /// </summary>
        DispatcherTimer rotation_timer;
        /// <summary>
        /// Set once a coll_timer tick finds enough categories. After that, collection changes no
        /// longer restart coll_timer, and OnLoaded takes its re-check branch.
        /// </summary>
        bool collectionInitialized = false;
		/// <summary>
		/// The set of hibernation modes currently applied; NullHibernateMode means fully active.
		/// </summary>
		private HibernateMode hmHibernate = HibernateMode.NullHibernateMode;

#region IPillar methods

        // ////////////////////////////
        // IPillar:Init
        /// <summary>
		/// Method is called only once at startup, before the UI is loaded, for default property initialization.
		/// </summary>
		void IPillar.Init()
		{
			Console.WriteLine("Performing IPillar.Init() Method.");
            string notused = ECDataLocalizedResources.ShowHiddenCategory;



            string ECFrayName = ECConstants.ECForYouFile;

            // Runs only when the ForYou file is absent, so later runs skip it. CreateDirectory
            // does nothing when the folder already exists.
            if (!System.IO.File.Exists(ECFrayName))
            {
                Log.Debug("IPillar.Init(): Serializing Skeleton ForYou DockPopup");
                Directory.CreateDirectory(HPCultureInfo.appDataFolder);
                ECDataSerializer.seralizeUpdateNow(ECFrayName);
            }
		}

		/// <summary>
		/// Creates a new InternetMonitor on every call and subscribes to its primary connection
		/// only when that connection is in one of five states. Otherwise both fields are set to
		/// null, so the state handler and the hibernation methods skip the monitor.
		/// </summary>
		private void AttachNetworkMonitor()
		{
			lock (_networkLock)
			{
				// A page loaded again lets go of the monitor it attached before.
				if (_connInfo != null)
					_connInfo.PropertyChanged -= _connInfo_PropertyChanged;
				if (_inetMon != null)
					_inetMon.SetMode(MonitoringMode.Off);
				_inetMon = new InternetMonitor();
				_connInfo = _inetMon.GetMonitoredPrimaryConnection();
				if (_connInfo != null)
				{
					if (_connInfo.PerformanceMetrics == null)
					{
						// Speed is measured only when the connection carries no metrics yet.
						_connInfo.PerformanceMetrics = InternetMonitor.MonitorSpeed(_connInfo);
					}

					// Because it only subscribes while the connection is in one of these states,
					// the handler exists to catch a move out of them.
					if ((_connInfo.NetworkState != NetworkState.NO_CONFIG) &&
						(_connInfo.NetworkState != NetworkState.NOT_CONNECTED)
						)
					{
						_connInfo.PropertyChanged += new PropertyChangedEventHandler(_connInfo_PropertyChanged);
					}
					else
					{
						_connInfo = null;
						_inetMon = null;
					}
				} else {
					_inetMon = null;
				}
			}
		}

		private bool _displayShortcutInDock = false;
		void _connInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			lock (_networkLock)
			{
				if (_connInfo != null)
				{
					switch(e.PropertyName)
					{
						case "NetworkState":
							// These are the unconnected states of AttachNetworkMonitor; a change
							// into them is what triggers the work below.
							if (   (_connInfo.NetworkState == NetworkState.NO_CONFIG)
								|| (_connInfo.NetworkState == NetworkState.NOT_CONNECTED)
								)
							{
								try
								{
									ECData data = ECData.Create();
									if (data != null)
									{
										// A tick runs only when ECData reports an update is
										// required or the get-connected warning is up. With the
										// warning up, NeedUpdate is set to true before the tick.
										if (data.isUpdateRequired() || getConnectedMessageShowing)
										{
											if (getConnectedMessageShowing)
											{
												data.NeedUpdate = true;
											}
											data.tick();

											// After that one tick the page unsubscribes, puts the
											// monitor in Raw mode and drops both references, so
											// this block acts at most once per attach. If no tick
											// was needed, the subscription stays.
											_connInfo.PropertyChanged -= _connInfo_PropertyChanged;
											_connInfo = null;
											_inetMon.SetMode(MonitoringMode.Off);
											_inetMon = null;
										}
									}
								}
								catch (Exception ex)
								{
									// Log.HandleException decides whether to rethrow. When it
									// returns false, the error is only logged, and the
									// subscription is kept because the unsubscribe comes after the
									// tick.
									if (Log.HandleException(ex, MethodBase.GetCurrentMethod().DeclaringType))
									{
										throw;
									}
									Log.Error(String.Format("Caught unexpected exception in NetworkState change:{0}", ex.Message));
								}
							}
							break;
					}
				}
			}

		}

		// /////////////////////
		// IPillar:Load

        public bool DisplayShortcutInDock
        {
            get
            {
                return _displayShortcutInDock;
            }
            set
            {
                _displayShortcutInDock = value;
            }
        }

		// /////////////////////
		// IHibernate:IPillar
		HibernateMode IHibernate.Hibernation
		{
			get
			{
				return hmHibernate;
			}
			// Setting the current value again does nothing. Going to None undoes each mode that
			// was active, in the order UIElement, Services, Binding. Any other value applies the
			// modes it contains, in the order Binding, Services, UIElement. Example: from
			// Binding|Services to None runs UnHibernateServicesMode and then
			// UnHibernateBindingMode.
			set
			{
				if (hmHibernate != value)
				{

					if (value == HibernateMode.NullHibernateMode)
					{
						if (((hmHibernate & HibernateMode.UIElementMode) == HibernateMode.UIElementMode))
						{
							UnHibernateUIElementMode();
						}
						if (((hmHibernate & HibernateMode.ServicesMode) == HibernateMode.ServicesMode))
						{
							UnHibernateServicesMode();
						}
						if (((hmHibernate & HibernateMode.BindingMode) == HibernateMode.BindingMode))
						{
							UnHibernateBindingMode();
						}
					}
					else
					{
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
					hmHibernate = value;
				}
			}
		}

		/// <summary>
		/// Does nothing when no monitor is attached; _inetMon is null after a failed attach or
		/// after the state handler has run its one tick.
		/// </summary>
		private void HibernateBindingMode()
		{
			if (_inetMon != null)
			{
				_inetMon.SetMode(MonitoringMode.Off);
			}
		}

		/// <summary>
		/// Stops ECData's registry monitors; UnHibernateServicesMode starts them again.
		/// </summary>
		private void HibernateServicesMode()
		{
			ECData eData = ECData.Create();
			eData.RegistryMonitorsSTOP();
		}

		private void HibernateUIElementMode()
		{
		}

		private void UnHibernateUIElementMode()
		{
		}

		private void UnHibernateServicesMode()
		{
			ECData eData = ECData.Create();
			eData.RegistryMonitorsRUN();
		}

		/// <summary>
		/// Moves the monitor back from Raw to BindSourceUpdatedMonitor, if one is attached.
		/// </summary>
		private void UnHibernateBindingMode()
		{
			if (_inetMon != null)
			{
				_inetMon.SetMode(MonitoringMode.Interactive);
			}
		}
#endregion
        #region methods

        /// <summary>
        /// Storyboards are cloned and handlers wired before the consent check, because
        /// WatchCategories may run the collection handler at once. Consent comes from
        /// Utilities.AllowToUpdate. Without consent, only the opt-in screen appears, and nothing
        /// watches categories until OnAgreeLaunch.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            InitECDataTimer();
            setupAnimations();
            this.SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
            OpenRichMedia += new RoutedEventHandler(GoOfferDetail);
            OfferRemoved += new RoutedEventHandler(OnOfferRemoved);
            categoriesContainer.ItemChosen += new RoutedEventHandler(OnCategoryChosen);

            ECData.singleton.NetworkApproved = Utilities.AllowToUpdate;
            if (ECData.singleton.NetworkApproved)
            {
                // coll_timer is not started here directly; WatchCategories starts it only when
                // categories already exist or later change.
                WatchCategories();
            }
            else
            {
                OptInScreen.Visibility = System.Windows.Visibility.Visible;
            }

            Log.Info(LogSource + "EC Instantiated at " + ECUtil.DateTime2String(ECUtil.Now()));
            ECUtil.HideBoundingBox(categoriesContainer);
        }

        private Exception GetSourceData()
		{
            try
            {
                ECData data = ECData.Create();
                if (data != null)
                {
                    lock (data)
                    {
                        data.tick();
                    }
                }
            }
            catch (Exception ex) {
                if (Log.HandleException(ex, MethodBase.GetCurrentMethod().DeclaringType))
                {
                    throw;
                }
                return ex;
            }
            return null;
		}

		/// <summary>
		/// Replaces the opt-in screen with the loading screen, creates coll_timer, starts it once
		/// if categories are already present, and subscribes to later changes. Each call creates a
		/// new timer and adds another subscription.
		/// </summary>
		private void WatchCategories()
		{
            try
            {
                OptInScreen.Visibility = System.Windows.Visibility.Collapsed;
                LoadingScreen.Visibility = System.Windows.Visibility.Visible;
            }
            catch (Exception ex) {
                Log.Debug("Encountered problem setting Visibility in WatchCategories()");
                if (Log.HandleException(ex, MethodBase.GetCurrentMethod().DeclaringType))
                {
                    throw;
                }
            }
           
            coll_timer = new DispatcherTimer();
            coll_timer.Interval = TimeSpan.FromSeconds(1);
            coll_timer.Tick += coll_timer_tick;
            
            // A collection that is already filled raises no further change event, so the handler
            // is called by hand to start the debounce timer.
            if(ECData.singleton.ShownCategories != null && ECData.singleton.ShownCategories.Count>0)
                ShownCategories_CollectionChanged(null,null );

            ECData.singleton.ShownCategories.CollectionChanged += ShownCategories_CollectionChanged;
		}

		/// <summary>
		/// Before the first successful coll_timer tick, this shows either the get-connected warning
		/// or the loading text. After it, this re-checks for too few categories and, in that case,
		/// forces an update tick. Every load also attaches a new network monitor and records a show
		/// event.
		/// </summary>
		private void OnLoaded(Object o, RoutedEventArgs e)
		{
            ECUtil.HideBoundingBox(categoriesContainer);

            // we really mean to put the focus here because the UI in EC is dead once a Download is inprogress (ChangeManager)
            System.Windows.Input.FocusManager.SetFocusedElement(categoriesContainer, categoriesContainer);
            ECData data = ECData.Create();

            if (!collectionInitialized)
            {
                if (getConnectedMessageShowing)
                {
                    // Re-evaluates the categories, so the flag clears if enough have arrived since
                    // the warning went up.
                    showWarningIfNoCategories();
                }
                else
                {
                    LoadingScreenTextBlock.Text = ECDataLocalizedResources.Loading;
                    showLoadingScreen.Begin(this);
                }
            }
            else
            {
                if(data != null)
                    // we want to check if updating is necessary.  Sometimes HOG comes up before WiFi.  
                    // Once we're here, WiFi should be connectd and hopefully able to update 
                    // in a timely manner.
                    if (showWarningIfNoCategories())
                    {
                        data.NeedUpdate = true;
                        Log.Debug("Found that there are no categories.  Put up warning message");
                        showLoadingScreen.Begin(this);
                        data.tick();
                    }
            }

            AttachNetworkMonitor();
            SetCeementData(PillarName, typeof(System.Windows.Window).Name, null, ActionType.show);

            ECLogger.Log(ECLogger.Pri.RUDE, LogSource, "PageLoaded Event Popped.");
            Exception ex = GetSourceData();
            if (ex != null)
            {
                ECLogger.Log(String.Format("Caught unexpected exception in loading page:{0}", ex.Message));
                ECLogger.Log(ECLogger.Pri.ERROR, LogSource, ex.Message, ex);
            }
        }
		/// <summary>
		/// Every key is marked handled, including keys with no case here, so KeyDown never reaches
		/// child controls. Left steps back one level (detail to list, list to carousel) or rotates
		/// the carousel. Right and Return act only at the carousel level. Escape steps back one
		/// level and does nothing at the carousel level.
		/// </summary>
		private void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
                case Key.Left:
					if (inOfferDetail)
					{
                        GoOffers(null,null);
					}
                    else if (inChosenCategory)
                    {
                        GoCategories(null,null);
                    }
                    else
                    {
                        categoriesContainer.ScrollCounterClockwise();
                    }
                break;

                case Key.Right:
                    if (!inChosenCategory && !inOfferDetail)
                    {
                        categoriesContainer.ScrollClockwise();
                    }
					break;
                case Key.Return:
                    if (!inChosenCategory && !inOfferDetail)
                    {
                        // Raises ItemChosen with the carousel's selection as the source, the same
                        // path a carousel pick takes, so OnCategoryChosen handles it.
                        categoriesContainer.RaiseEvent(new RoutedEventArgs(ExperienceCenter.Controls.Carousel.ItemChosenEvent, categoriesContainer.SelectedItem));
                    }
                break;
                case Key.Escape:
					if (inOfferDetail)
					{
						this.GoOffers(null, null);
					}
                    else if (inChosenCategory)
					{
						this.GoCategories(null, null);
					}
				break;

                case Key.Up:
                    break;
			}
			e.Handled = true;
		}

		/// <summary>
		/// Consent is stored both in ECData and in Utilities.AllowToUpdate, so a later
		/// OnInitialized skips the opt-in screen. WatchCategories must run first because it creates
		/// the coll_timer started next. The explicit Start covers the case where no categories
		/// exist yet.
		/// </summary>
		private void OnAgreeLaunch(Object o, RoutedEventArgs e)
		{
            ECData.singleton.NetworkApproved = true;
            Utilities.AllowToUpdate = true;
			WatchCategories();
            coll_timer.Start();

            ECData.singleton.RemoteRead();
		}

        /// <summary>
        /// Returns to the carousel: stops and clears the media, clears both level flags, and
        /// records the same show event as OnLoaded.
        /// </summary>
        private void GoCategories(Object o, RoutedEventArgs e)
        { 
            this.ShowL2Back = false;
            this.ShowL3Back = false;
            transitionCategories.Begin(this);
            mediaPlayer.Stop();
            mediaPlayer.Content = null;
            inOfferDetail = false;
            inChosenCategory = false;
            SetCeementData(PillarName, typeof(System.Windows.Window).Name, null, ActionType.show);

        }
        /// <summary>
        /// Returns from offer detail to the list; inChosenCategory stays set, so the list level
        /// remains current.
        /// </summary>
        private void GoOffers(Object o, RoutedEventArgs e)
		{
            
            this.ShowL2Back = true;
            this.ShowL3Back = false;
            transitionOffersList.Begin(this);

            mediaPlayer.Stop();
            mediaPlayer.Content = null;
            inOfferDetail = false;
		}
		#region Category and Offer list methods

		/// <summary>
		/// Binds the detail panel to the carousel's current selection, not to the event source, so
		/// Return, dots and GoToCategory only need the selection set beforehand. The filter is
		/// applied before the scroll reset, so the reset acts on the filtered list.
		/// </summary>
		private void OnCategoryChosen(Object o, RoutedEventArgs e)
		{
            ShowL2Back = true;
            ShowL3Back = false;
            ECCategory selectedCat = (ECCategory)categoriesContainer.SelectedItem;
            selectedCat.Experiences.CollectionChanged += this.Experiences_CollectionChanged;
            categoryDetail.DataContext = selectedCat;

            ExperienceCenter.Utils.SmallIconConverter sIconConv = new ExperienceCenter.Utils.SmallIconConverter();
            // The sidebar icon is derived from the category Id alone, through the converter.
            ImageSource msduck = (ImageSource)sIconConv.Convert(selectedCat.Id, null, null,null);
            SIDEBAR_Icon.Source = msduck;

            OnFilterChange(null, null);

		  try
		  {
			// Returns null when the list has no visual children yet, for example before its
			// template is applied; the reset is then skipped.
			ScrollViewer sv = this.FindOffersListScroll();
			if (sv != null)
			{
			  sv.ScrollToTop();
			  this.OFFERS_ScrollThumb.Value = 0;

			}
		  }
		  catch (Exception ex)
		  {
			if (Log.HandleException(ex, MethodBase.GetCurrentMethod().DeclaringType))
			{
			  throw;
			}
		  }

		  transitionCategoryDetail.Begin(this);
            
            inChosenCategory = true;


            NameValueCollection pairs = new NameValueCollection();
            pairs.Add("ECCategory", selectedCat.Title);

            // The element name is the runtime type name and the title; a plain ECCategory titled
            // Music gives "ECCategory - Music".
            SetCeementData(String.Format("{0} - {1}", selectedCat.GetType().Name, selectedCat.Title), typeof(ECCategory).Name, pairs, ActionType.click);
		}

        private void OnUnHideCategory(Object o, RoutedEventArgs e)
        {
            if (showHiddenCategoriesBox.SelectedItem != null)
                UnHideCategory(((ECCategory)showHiddenCategoriesBox.SelectedItem).Id);
        }

        /// <summary>
        /// A null id is ignored. Otherwise ECData shows the category, the id is handed to the
        /// carousel's PostUnhide, and keyboard focus returns to the carousel.
        /// </summary>
        private void UnHideCategory(string catId)
        {
            if (catId == null)
                return;
            ECData.singleton.show(catId);
            categoriesContainer.PostUnhide = catId;
            
            // try to restore the keyboard focus, also an attempt to undo some dead keyboard behavior
            System.Windows.Input.Keyboard.Focus(categoriesContainer);
        }
		#endregion

		/// <summary>
		/// Stops itself first, so each start gives one tick, and does nothing if the carousel is
		/// already activated. With too few categories it shows the warning and leaves
		/// collectionInitialized false, so the next collection change restarts the timer. Otherwise
		/// it hides the loading screen, activates the carousel and starts rotation_timer.
		/// </summary>
		private void coll_timer_tick(Object sender, EventArgs e)
		{
			coll_timer.Stop();
			if (categoriesContainer.IsActivated)
				return;

            if (showWarningIfNoCategories())
            {
                return;
            }

            collectionInitialized = true;

            hideLoadingScreen.Begin(this);
            if (categoriesContainer.IsInitialized)
            {
                categoriesContainer.IsReady = true;
                categoriesContainer.Activate();
            }

            rotation_timer = new DispatcherTimer();
            rotation_timer.Interval = TimeSpan.FromSeconds(1);

            // Reset here, so IsFullyInitialized reports false until _hackAlotTimer ticks.
            _LoadingScreenCompletedHiding = false;

            rotation_timer.Tick += rotation_timer_Tick;
            rotation_timer.Start();
        }

        /// <summary>
        /// Selects InitialCategory if it is set and found, matching Ids case-sensitively, and then
        /// clears it. With no InitialCategory it selects index 0. An id that matches nothing stays
        /// set, and no selection changes. Timeline: one quiet second, then activation, one more
        /// second to this tick, and four more seconds to full initialization.
        /// </summary>
        void rotation_timer_Tick(object sender, EventArgs e)
        {
            // if there is an initial category specified then rotate to it
            //
            if(ECData.singleton.InitialCategory != null) 
            {
                foreach (ECCategory category in categoriesContainer.Items)
                {
                    if (category.Id.Equals(ECData.singleton.InitialCategory))
                    {
                        categoriesContainer.SelectedItem = category;
                        ECData.singleton.InitialCategory = null;
                    }
                }
            }
            else
            {
                categoriesContainer.SelectedIndex = 0;
            }
            rotation_timer.Stop();

            if (!_LoadingScreenCompletedHiding)
            {
                _hackAlotTimer = new DispatcherTimer();
                _hackAlotTimer.Interval = TimeSpan.FromSeconds(4);
                _hackAlotTimer.Tick += new EventHandler(_hackAlotTimer_Tick);
                _hackAlotTimer.Start();
            }

            Trace.WriteLine("Loading screen completed");
        }

        DispatcherTimer _hackAlotTimer;

        /// <summary>
        /// Sets the flag that IsFullyInitialized reads and detaches the timer, so it acts once.
        /// </summary>
        void _hackAlotTimer_Tick(object sender, EventArgs e)
        {
            // this is a fix for the rotation problem... kind of, this 4 second delay appears to make things stable
            if (!_LoadingScreenCompletedHiding)
            {
                _LoadingScreenCompletedHiding = true;
                Trace.WriteLine("Hack-Hack-Hack-A-LOT");
                if (_hackAlotTimer != null)
                {
                    _hackAlotTimer.Stop();
                    _hackAlotTimer.Tick -= _hackAlotTimer_Tick;
                    _hackAlotTimer = null;
                }
            }
        
        }

        /// <summary>
        /// True while the get-connected text is up. It makes OnLoaded skip the loading text and
        /// makes the network handler set NeedUpdate.
        /// </summary>
        bool getConnectedMessageShowing = false;
        
        /// <summary>
        /// Warns when at most one category is shown and none is hidden: 1 shown with 0 hidden
        /// warns, 1 shown with 2 hidden does not, and 0 shown with 0 hidden warns. A null
        /// collection means no warning. The flag records the result on every call.
        /// </summary>
        private bool showWarningIfNoCategories()
        {
            if (ECData.singleton.ShownCategories != null && ECData.singleton.ShownCategories.Count <= 1
                && ECData.singleton.HiddenCategories != null && ECData.singleton.HiddenCategories.Count == 0)
            {
                LoadingScreenTextBlock.Text = ECDataLocalizedResources.GetConnectedFirst;
                
                showLoadingScreen.Begin(this);
                getConnectedMessageShowing = true;
                return true;
            }
            getConnectedMessageShowing = false;
            return false;
        }

		#region Collection Routines
		#endregion

        #region Method Goto
        /// <summary>
        /// Lower-cases the id, unhides a matching hidden category by case-sensitive comparison, so
        /// hidden Ids match only when lower case. It then finds the category among the carousel
        /// items case-insensitively, selects it, stores it for rotation_timer, and opens its detail
        /// once the network is approved. With no matching item, nothing changes.
        /// </summary>
        public string GoToCategory
        {
            set
            {
                Collection<ECCategory> catsToHide = ECData.singleton.HiddenCategories;
                value = value.ToLower();
                if (catsToHide.Count > 0)
                {
                    foreach (ECCategory cat in catsToHide)
                    {
                        if(cat.Id.Equals(value))
                        {
                            Log.Debug("GoToCategory(): Unhiding category = " + value);
                            UnHideCategory(value);
                            break;
                        }
                    }
                }

                // handle the case where the items are null
                if (categoriesContainer.Items != null)
                {
                    foreach (ECCategory cat in categoriesContainer.Items)
                    {
                        if (cat.Id.ToUpper().Equals(value.ToUpper()))
                        {
                            categoriesContainer.SelectedItem = cat;
                            ECData.singleton.InitialCategory = cat.Id;
                            // this says we already popped the selection, if we are here the load is complete
                            if (ECData.singleton.NetworkApproved)
                            {
                                OnCategoryChosen(null, null);
                            }
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #endregion

        #region Datamembers, Events and more.

        // ////////////////////////////
        // Members
        #region setupAnimations

		private InternetMonitor _inetMon;
		private ConnectionInfo _connInfo;

#endregion
        #region Animations for Ec 

        #endregion
        #region Animation route

		private bool _LoadingScreenCompletedHiding = false;
        /// <summary>
        /// Stays false from coll_timer_tick until the four-second timer has ticked.
        /// </summary>
        bool IInitialized.IsFullyInitialized
        {
            get { return _LoadingScreenCompletedHiding; }
        }



        #endregion
        #region Storyboard Animation handling 
        #endregion        
        #region OffersListScroll
        #endregion
		#endregion

        #region ICeementTracker

        /// <summary>
        /// Forwards to the application when it implements ICeementTracker and does nothing
        /// otherwise; false is always passed as isAppending.
        /// </summary>
        public void TrackCeement(object trigger, CTrackElementInfo trackInfo, bool isAppending)
        {
            ICeementTracker el = null;

            if (Application.Current is ICeementTracker)
            {
                el = Application.Current as ICeementTracker;
            }

            if (el == null)
                return;
          
            el.TrackCeement(trigger, trackInfo, false);

        }
        #region IInitialized.Feature

        public string Feature
        {
            get { return FeatureName.Shop.ToString(); }
        }

        #endregion

        #region IInitialized.PillarName

        /// <summary>
        /// Used as the element name for the show events sent from OnLoaded and GoCategories.
        /// </summary>
        public string PillarName
        {
            get { return "PC Discovery"; }
        }

        #endregion

        #region IInitialized.SubFeature

        public string SubFeature
        {
            get { return null; }
        }

        #endregion
        /// <summary>
        /// The timestamp is local time. Pairs are copied key by key, and the NameValueCollection
        /// indexer joins several values for one key with commas, e.g. "a,b".
        /// </summary>
        private void SetCeementData(String eleName, String eleType, NameValueCollection keyValuePairs, ActionType action)
        {
            CTrackElementInfo trackInfo = new CTrackElementInfo();
            trackInfo.ElementName = eleName;
            trackInfo.ElementType = eleType;
            trackInfo.Action = action;
            trackInfo.TrackTimestamp = System.DateTime.Now;

            if (keyValuePairs != null)
            {
                foreach (string key in keyValuePairs.Keys)
                {
                    trackInfo.KeyValuePairs.Add(key, keyValuePairs[key]);
                }
            }
            TrackCeement(this, trackInfo, false);
        }

 #endregion
	}
}
