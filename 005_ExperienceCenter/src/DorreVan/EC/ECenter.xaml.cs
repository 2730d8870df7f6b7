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
using DorreVan.EC.ECLibrary;
using DorreVan.Common.Interfaces;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using DorreVan.Common.SystemStatus;
using System.ComponentModel;

namespace DorreVan.EC
{
	/// <summary>
	/// Interaction logic for ECenter.xaml
	/// </summary>

	public partial class ECenter : Page, IPillar, IHibernate, IInitialized, ICeementTracker
	{
        /// <summary>
        /// Every constructor call overwrites this, so it always refers to the most recently
        /// constructed page.
        /// </summary>
        public static ECenter singleton = null; // this is expected to fail if we have more than one ECenter
        private DispatcherTimer dt_fc = new DispatcherTimer();
		/// <summary>
		/// Serializes AttachNetworkMonitor and _connInfo_PropertyChanged, so neither can replace or
		/// null _inetMon and _connInfo while the other is reading them.
		/// </summary>
		private object _networkLock = new object();
		static string LogSource = "ECenter";
        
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
        /// Navigation level: both flags false means the carousel, only inChosenCategory means the
        /// offer list, and both true means an offer's detail. The key, dot and removal handlers
        /// branch on these flags.
        /// </summary>
        bool inOfferDetail = false;
        bool inChosenCategory = false;

		/// <summary>
		/// The set of hibernation modes currently applied; None means fully active.
		/// </summary>
		private HibernateMode hmHibernate = HibernateMode.None;
		
		public ECenter()
		{
            singleton = this;
			// _pillarContent is built in the constructor, so the PathImageBttn and TextImageBttn
			// getters never find it null.
			InitPillarContent();
		}

#region EventosFacts

        DispatcherTimer dispatcherTimer;
        private IPillarContent _pillarContent = null;
        private IMainFrame _mainFrame = null;


        // ////////////////////////////
        // Events
        #region Events
        public static readonly RoutedEvent OpenRichMediaEvent = EventManager.RegisterRoutedEvent("OpenRichMedia", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ECenter));
        /// <summary>
        /// GoOfferDetail casts OriginalSource to ECExperience, so whoever raises this event must
        /// pass the experience as the event source.
        /// </summary>
        public event RoutedEventHandler OpenRichMedia
        {
            add { AddHandler(OpenRichMediaEvent, value); }
            remove { RemoveHandler(OpenRichMediaEvent, value); }
        }

        /// <summary>
        /// Raised with a null source by Experiences_CollectionChanged when the offer being shown
        /// leaves its category; OnOfferRemoved then falls back to the offer list.
        /// </summary>
        public static readonly RoutedEvent OfferRemovedEvent = EventManager.RegisterRoutedEvent("OfferRemoved", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ECenter));
        public event RoutedEventHandler OfferRemoved
        {
            add { AddHandler(OfferRemovedEvent, value); }
            remove { RemoveHandler(OfferRemovedEvent, value); }
        }

        public static readonly RoutedEvent ScreenChangedEvent = EventManager.RegisterRoutedEvent("ScreenChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ECenter));
        public event RoutedEventHandler ScreenChanged
        {
            add { AddHandler(ScreenChangedEvent, value); }
            remove { RemoveHandler(ScreenChangedEvent, value); }
        }
        #endregion
        #endregion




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
					if ((_connInfo.NetworkState == NetworkState.GoodConnection) ||
						(_connInfo.NetworkState == NetworkState.LimitedConnection) ||
						(_connInfo.NetworkState == NetworkState.LimitedInternetAccess) ||
						(_connInfo.NetworkState == NetworkState.FoundInternetDevices) ||
                        (_connInfo.NetworkState == NetworkState.ExhaustedQuota)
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
							// These are the same five states as in AttachNetworkMonitor; a change
							// to any state outside them is what triggers the work below.
							if (   (_connInfo.NetworkState != NetworkState.GoodConnection)
								&& (_connInfo.NetworkState != NetworkState.LimitedConnection)
								&& (_connInfo.NetworkState != NetworkState.LimitedInternetAccess)
								&& (_connInfo.NetworkState != NetworkState.FoundInternetDevices)
                                && (_connInfo.NetworkState != NetworkState.ExhaustedQuota)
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

		/// <summary>
		/// Method is called at startup and when the pillar is activated
		/// </summary>
		void IPillar.Load()
		{
			Console.WriteLine("Performing IPillar.Load() Method.");
            // Loading the XAML ends the page's initialization, which runs OnInitialized, so named
            // elements and storyboards get wired during this call.
            InitializeComponent();
		}

		// /////////////////////
		// IPillar:PathImageBttn
        string IPillar.PathImageBttn
        {
            get
            {
                // The root and the node value are joined with no separator added, e.g. "root/" and
                // "img/icon.png" give "root/img/icon.png".
                return String.Format("{0}{1}", _pillarContent.PillarRoot, _pillarContent.GetNodeValue("Pillar.Icon.Image.Source"));
            }
        }
        
        string IPillar.TextImageBttn
        {
            get
            {
                return _pillarContent.GetNodeValue("Pillar.Title");
            }
        }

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

        /// <summary>
        /// Only a Hashtable is acted on, and every key is cast to string, so a non-string key
        /// throws InvalidCastException. The first CATEGORY or OFFERS key ends the method, and
        /// Hashtable order is undefined, so at most one of them is handled. CATEGORY goes through
        /// the GoToCategory setter; OFFERS does nothing.
        /// </summary>
        void IPillar.ActivateByParam(Object _param)
		{
			Hashtable hashtable = _param as Hashtable;

			if (hashtable != null)
			{
				foreach (string key in hashtable.Keys)
				{
					switch (key)
					{
                        case "CATEGORY":
                            // A null value reaches the GoToCategory setter, whose ToLower call
                            // throws NullReferenceException.
                            GoToCategory = (string)hashtable[key];
                            return;
                        case "OFFERS":
							return;
					}
				}
			}
		}
		string IPillar.UID
		{
			get {
				return "ECENTER";
			}
		}

		/// <summary>
		/// Returns a new empty list on every call, so changes made by callers are not kept.
		/// </summary>
		public IList<PillarPreferences> Preferences
		{
			get
			{
				return new List<PillarPreferences>();
			}
		}


        IMainFrame IPillar.MainFrame
		{
			set { _mainFrame = value; }
			get { return _mainFrame; }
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

					if (value == HibernateMode.None)
					{
						if (((hmHibernate & HibernateMode.UIElement) == HibernateMode.UIElement))
						{
							UnHibernateUIElementMode();
						}
						if (((hmHibernate & HibernateMode.Services) == HibernateMode.Services))
						{
							UnHibernateServicesMode();
						}
						if (((hmHibernate & HibernateMode.Binding) == HibernateMode.Binding))
						{
							UnHibernateBindingMode();
						}
					}
					else
					{
						if ((value & HibernateMode.Binding) == HibernateMode.Binding)
						{
							HibernateBindingMode();
						}
						if ((value & HibernateMode.Services) == HibernateMode.Services)
						{
							HibernateServicesMode();
						}
						if ((value & HibernateMode.UIElement) == HibernateMode.UIElement)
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

        // ////////////////////
        // initPillarContent
        private void InitPillarContent()
        {
            //Initialization in main class 
            _pillarContent = new PillarContent();

            //set main resources
            Utilities.SetPillarContentObject(_pillarContent);
        }

        /// <summary>
        /// Storyboards are cloned and handlers wired before the consent check, because
        /// WatchCategories may run the collection handler at once. Consent comes from
        /// Utilities.AllowToUpdate. Without consent, only the opt-in screen appears, and nothing
        /// watches categories until OnAgreeLaunch.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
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

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {

           double height  = e.NewSize.Height;
           double width = e.NewSize.Width;

           // Only aspect ratios up to 1.75 rescale; wider windows keep the previous heights.
           // Example: 1600×1000 gives a ratio of 1.6, so the detail box becomes 684.25/1.6 ≈ 427.7
           // and the scrollbar 614.25/1.6 ≈ 383.9. A zero height gives an infinite ratio and fails
           // the test.
           if (width > 0 && (width / height) <= 1.75)
           {
               categoryDetailBox.Height = 684.25 / (width / height) ;
               OFFERS_Scrollbar.Height = 614.25 / (width / height) ;
           }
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
		/// <summary>
		/// Every action of Kind 1 sets the player's source and type, so with several such actions
		/// the last one wins; with none, Source is not set here. A non-absolute Parameter makes the
		/// Uri constructor throw UriFormatException.
		/// </summary>
		private void GoOfferDetail(Object o, RoutedEventArgs e)
		{
            this.ShowL2Back = false;
            this.ShowL3Back = true;

            ECExperience experience = (ECExperience)e.OriginalSource;

            // Must set otherwise ListBox may reject our focus command
            categoryOffersList.SelectedItem = experience;

			foreach (var act in experience.Actions)
			{
				if (act.Kind == 1)
				{
					mediaPlayer.Source = new Uri(act.Parameter);
					mediaPlayer.SetType(act.MIMEType);
				}
			}
            inOfferDetail = true;
			transitionOfferDetail.Begin(this);
		}

		/// <summary>
		/// Only the detail level reacts; at the list or carousel level a removed offer needs no
		/// navigation.
		/// </summary>
		private void OnOfferRemoved(Object o, RoutedEventArgs e)
		{

			if (inOfferDetail)
			{
				this.GoOffers(null, null);
			}
		}

		/// <summary>
		/// Attached to a category's Experiences when that category is chosen. It acts only in offer
		/// detail and only on Remove, checking whether the selected offer is still in the
		/// carousel's selected category. Example: while viewing B, removing A leaves IndexOf(B) at
		/// 0 or above and nothing happens; removing B gives -1 and raises OfferRemoved.
		/// </summary>
		private void Experiences_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (!inOfferDetail)
			{
				return;
			}

			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
			{
                ECCategory selectedCat = (ECCategory)categoriesContainer.SelectedItem;
                ECExperience selected = (ECExperience)categoryOffersList.SelectedItem;

                if (selectedCat.Experiences.IndexOf(selected) == -1)
				{
                    RaiseEvent(new RoutedEventArgs(OfferRemovedEvent, null));
				}
			}
		}

		private void OffersListScrollUp(Object o, RoutedEventArgs e)
		{
            ScrollViewer sv = FindOffersListScroll();
            if (sv != null)
            {
                sv.PageUp();
            }
		}

		private void OffersListScrollDown(Object o, RoutedEventArgs e)
		{
            ScrollViewer sv = FindOffersListScroll();
            if (sv != null)
            {
                sv.PageDown();
            }
		}

        private void OnScrollThumbMove(Object o, RoutedEventArgs e)
        {
            ScrollViewer sv = FindOffersListScroll();
            if (sv != null)
            {
                // The thumb's Maximum is set to ScrollableHeight in FindOffersListScroll, so its
                // value maps one to one onto the vertical offset.
                sv.ScrollToVerticalOffset(OFFERS_ScrollThumb.Value);
            }
        }

        /// <summary>
        /// PreviewMouseWheel fires before the list scrolls, so this reads the old offset;
        /// OnScrollChanged then writes the new one.
        /// </summary>
        private void OnOffersScroll(Object o, MouseWheelEventArgs e)
        {
            ScrollViewer sv = FindOffersListScroll();
            if (sv != null)
            {
                OFFERS_ScrollThumb.Value = sv.VerticalOffset;
            }
        }

        private void OnScrollChanged(Object o, ScrollChangedEventArgs args)
        {
            ScrollViewer sv = FindOffersListScroll();
            if (sv != null)
            {
                OFFERS_ScrollThumb.Value = sv.VerticalOffset;
            }
        }
        
		#region Category and Offer list methods

        /// <summary>
        /// Maps the selected item's Tag to a filter; ALL and any unknown tag give NONE. The null
        /// check covers calls that arrive before the carousel field is assigned. Also called from
        /// OnCategoryChosen, so a newly chosen category gets the filter already picked.
        /// </summary>
        private void OnFilterChange(Object o, RoutedEventArgs e)
        {
            if (categoriesContainer == null)
            {
                return;
            }
            ECCategory selectedCat = (ECCategory)categoriesContainer.SelectedItem;
            if (filterExperiences.SelectedItem == null)
            {
                return;
            }
            switch (((FrameworkElement)filterExperiences.SelectedItem).Tag.ToString())
            {
                case "PROGRAMS":
                    selectedCat.Filter(ECCategory.FilterTypes.PROGRAM);
                    break;
                case "OFFERS":
                    selectedCat.Filter(ECCategory.FilterTypes.OFFER);
                    break;
                default:
                    selectedCat.Filter(ECCategory.FilterTypes.NONE);
                    break;

            }
        }

		/// <summary>
		/// Binds the detail panel to the carousel's current selection, not to the event source, so
		/// Return, dots and GoToCategory only need the selection set beforehand. The filter is
		/// applied before the scroll reset, so the reset acts on the filtered list.
		/// </summary>
		private void OnCategoryChosen(Object o, RoutedEventArgs e)
		{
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

        /// <summary>
        /// While a category's offer list is open, changing the dot re-raises ItemChosen so the
        /// detail panel rebinds. In offer detail, or at the carousel level, it does nothing. It
        /// uses the carousel's SelectedItem, not the dot's.
        /// </summary>
        private void OnCategoryDotChanged(Object o, RoutedEventArgs e)
        {
            if (categoriesContainer == null)
            {
                return;
            }
            ECCategory selectedCat = (ECCategory)categoriesContainer.SelectedItem;
            if (ecCatDotsListBox.SelectedItem == null)
            {
                return;
            }
            ECCategory dotSelectedCat = (ECCategory)ecCatDotsListBox.SelectedItem;

            if (inOfferDetail)
                return;
            if (inChosenCategory && !inOfferDetail)
            {
                categoriesContainer.RaiseEvent(new RoutedEventArgs(ExperienceCenter.Controls.Carousel.ItemChosenEvent, categoriesContainer.SelectedItem));
            }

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
		/// <summary>
		/// Stopping and then restarting is the debounce; once collectionInitialized is set, this
		/// only stops the timer. WatchCategories calls it with null arguments, which it never
		/// reads.
		/// </summary>
		private void ShownCategories_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
            coll_timer.Stop();
            if (!collectionInitialized)
            {
                coll_timer.Start();
                Console.WriteLine("Timer Started");
            }
		}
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

        private bool      showl2back = false;
        private bool     showl3back = false;
		private InternetMonitor _inetMon;
		private ConnectionInfo _connInfo;

        /// <summary>
        /// Set by the navigation methods: true only at the offer-list level. ShowL3Back is true
        /// only in offer detail.
        /// </summary>
        public bool ShowL2Back
        {
            get { return showl2back; }
            set
            {
                if (value != showl2back)
                {
                    showl2back = value;
                }
            }
        }

        public bool ShowL3Back
        {
            get { return showl3back; }
            set
            {
                if (value != showl3back)
                {
                    showl3back = value;
                }
            }
        }
#endregion
        #region Animations for Ec 
        private Storyboard transitionCategories;
        private Storyboard transitionCategoryDetail;
        private Storyboard transitionOffersList;
        private Storyboard transitionOfferDetail;
        private Storyboard showLoadingScreen;
        private Storyboard hideLoadingScreen;


        /// <summary>
        /// FindResource throws when a key is missing, so all six storyboards must exist in the
        /// page's resources. CurrentTimeInvalidated fires on every clock tick of the storyboard,
        /// not just at the end, so FindOffersListScroll keeps refreshing the scrollbar while the
        /// category detail animates in.
        /// </summary>
        private void setupAnimations()
        {
            transitionCategories = getAni("ecShowCategories");
            transitionCategoryDetail = getAni("ecShowCategoryDetail");
            transitionOffersList = getAni("ecShowOffersList");
            transitionOfferDetail = getAni("ecShowOfferDetail");
            showLoadingScreen = getAni("ecShowLoadingScreen");
            hideLoadingScreen = getAni("ecEndLoadingScreen");

            transitionCategoryDetail.CurrentTimeInvalidated += new EventHandler(transitionCategoryDetail_Completed);

        }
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



		void transitionCategoryDetail_Completed(object sender, EventArgs e)
		{
			try
			{
				FindOffersListScroll();
			}
			catch
			{
				// no need 
			}
		}
        #endregion
        #region Storyboard Animation handling 
        /// <summary>
        /// Clone returns a modifiable copy, so starting and changing it leaves the shared resource
        /// untouched; Begin(this) resolves target names in this page's namescope.
        /// </summary>
        private Storyboard getAni(string resourceName)
        {
            Storyboard ani = (Storyboard)this.FindResource(resourceName);
            ani = ani.Clone() as Storyboard;
            return ani;
        }
        #endregion        
        #region OffersListScroll
        /// <summary>
        /// Expects the ListBox template to have a Border at its root holding a ScrollViewer; any
        /// other Border child throws InvalidCastException. As a side effect it sets the thumb's
        /// Maximum to the scrollable height and hides the custom scrollbar when that height is
        /// zero.
        /// </summary>
        private ScrollViewer FindOffersListScroll()
		{
          if (VisualTreeHelper.GetChildrenCount(categoryOffersList) <= 0)
          {
            return null;
          }
          Border border = VisualTreeHelper.GetChild(categoryOffersList, 0) as Border;
			if (border != null)
			{
				ScrollViewer sv = (ScrollViewer) border.Child;
				if (sv != null)
				{
                    OFFERS_ScrollThumb.Maximum = sv.ScrollableHeight;
                    if (sv.ScrollableHeight == 0)
                        OFFERS_Scrollbar.Visibility = Visibility.Collapsed;
                    else
                        OFFERS_Scrollbar.Visibility = Visibility.Visible;

			  return sv;
				}
			}
			return null;
		}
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
        private void BreakIt(Object sender, RoutedEventArgs e)
        {
            ObjectDataProvider dataProvider = (ObjectDataProvider)this.FindResource("dataProvider");
        }
	}
}
