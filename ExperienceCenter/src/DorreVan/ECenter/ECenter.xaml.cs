/*
 * Drives the page's navigation between three levels (the category carousel, one category's list of
 * experiences, and one experience's rich media) by running cloned storyboards that switch element
 * visibility, and tracks the current level in inOfferDetail and inChosenCategory. Nothing is
 * watched until network use is approved. After that, every change to
 * ECData.singleton.ShownCategories restarts a one-second timer. Only when a full second passes
 * without a change is the loading screen hidden, the carousel activated and a starting category
 * picked. A twenty-minute timer and the page load both call GetSourceData to refresh the data.
 * ShowL2Back and ShowL3Back are pushed to the host frame so its back buttons match the current
 * level, and the host can step back through ActivateByParam.
 */
using System;
using System.Collections;
using System.Management;
using System.IO;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using ExperienceCenter.Controls;
using DorreVan.ECenter.ECLibrary;
using DorreVan.Common.Interfaces;
using DorreVan.Common.Utility;

namespace DorreVan.ECenter
{
    /// <summary>
    /// Interaction logic for ECenter.xaml
    /// </summary>
    public partial class ECenter : IPillar, IHibernate
    {
        #region Timer Definition
        /// <summary>
        /// Refresh timer, created and started in InitECDataTimer; its tick handler stops it and
        /// starts it again around each fetch.
        /// </summary>
        private DispatcherTimer dispatcherTimer;
        #endregion

        #region IPillar Members

        void IPillar.Load()
        {
            Console.WriteLine("Performing IPillar.Load() Method.");
            // The markup, with its named elements and storyboard resources, is loaded here rather
            // than in the constructor. OnInitialized and every handler that touches those elements
            // depend on this call having run.
            this.InitializeComponent();
        }

        string IPillar.PathImageBttn
        {
            // Joins PillarRoot and the configured icon path with nothing between them, so the root
            // must already end with a separator for the result to be a usable path.
            get { return string.Format("{0}{1}", this._pillarContent.PillarRoot, this._pillarContent.GetNodeValue("Pillar.Icon.Image.Source")); }
        }

        string IPillar.TextImageBttn
        {
            get { return this._pillarContent.GetNodeValue("Pillar.Title"); }
        }

        /// <summary>
        /// A Hashtable deep-links: every key is cast to string, so a non-string key throws
        /// InvalidCastException. The first CATEGORY or OFFERS key ends the method, and Hashtable
        /// order is undefined, so at most one of them is handled. CATEGORY goes through the
        /// GoToCategory setter; OFFERS does nothing.
        /// </summary>
        void IPillar.ActivateByParam(object _param)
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
            // "L2Back" returns to the carousel and "L3Back" returns from the media view to the
            // list. Any other value does nothing, including null or a non-string that the as-cast
            // turns into null.
            switch (_param as string)
            {
                case "L2Back": GoCategories(null, null); break;
                case "L3Back": GoOffers(null, null); break;
            }
        }

        string IPillar.UID
        {
            get { return "ECENTER"; }
        }

        public System.Collections.Generic.IList<PillarPreferences> Preferences
        {
            // Returns a new empty list on every read, so the page exposes no preferences and
            // changes made to the returned list are lost.
            get { return new System.Collections.Generic.List<PillarPreferences>(); }
        }

        IMainFrame IPillar.MainFrame
        {
            get { return this._mainFrame; }
            set { this._mainFrame = value; }
        }

        #endregion		

        #region Hibernation implementation

        #endregion

        private  void InitPillarContent()
        {
            // The same content object answers PathImageBttn and TextImageBttn, and it is also
            // registered through Utilities.SetPillarContentObject.
            this._pillarContent = new PillarContent();
            Utilities.SetPillarContentObject(this._pillarContent);
        }

        static ECenter()
        {
            // The static constructor runs once for the type, so the three routed events are
            // registered exactly once. They bubble, so a descendant of the page that raises one
            // reaches the handlers the page adds in OnInitialized.
            LogSource = "ECenter";
            /*
             * Routed Event for opening richmedia. 
             */
            OpenRichMediaEvent = EventManager.RegisterRoutedEvent(
                "OpenRichMedia", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ECenter));
            OfferRemovedEvent = EventManager.RegisterRoutedEvent(
                "OfferRemoved", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ECenter));
            ScreenChangedEvent = EventManager.RegisterRoutedEvent(
                "ScreenChanged", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ECenter));
        }

        public static ECenter singleton = null;
        /// <summary>
        /// Each new instance overwrites the static singleton, so it always points at the most
        /// recently constructed page.
        /// </summary>
        public ECenter()
        {
            ECenter.singleton = this;
            InitPillarContent();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            System.Windows.Size size = e.NewSize;
            double height = size.Height;
            double width = e.NewSize.Width;
            // Heights are changed only for sizes no wider than 1.75 times their height; wider
            // shapes keep the last heights. Example: 1600 by 1000 gives a ratio of 1.6, so the
            // detail box becomes 684.25 / 1.6 ≈ 427.7 and the scrollbar 614.25 / 1.6 ≈ 383.9. A
            // zero height makes the ratio infinite and skips the block, and the width check keeps
            // zero widths out.
            if (width > 0 && width / height <= 1.75)
            {
                categoryDetailBox.Height = 684.25 / (width / height);
                OFFERS_Scrollbar.Height = 614.25 / (width / height);
            }
        }

        private void GoOfferDetail(Object o, RoutedEventArgs e)
        {
            ShowL2Back = false;
            ShowL3Back = true;
            // The experience arrives as the event's OriginalSource, so whoever raises
            // OpenRichMedia must pass the ECExperience as the source, or the cast fails. Selecting
            // it in the list lets Experiences_CollectionChanged later check whether it was
            // removed.
            ECExperience ece = (ECExperience)e.OriginalSource;
            categoryOffersList.SelectedItem = ece;
            // Every action whose Kind is 1 sets the player's source and type, so with several such
            // actions the last one wins. With none, the player keeps whatever source it had
            // before.
            foreach (ECAction ecact in ece.Actions)
            {
                if (ecact.Kind == 1)
                {
                    mediaPlayer.Source = new Uri(ecact.Parameter);
                    mediaPlayer.SetType(ecact.MIMEType);
                }
            }
            inOfferDetail = true;
            transitionOfferDetail.Begin(this);
        }

        private void OnOfferRemoved(Object o, RoutedEventArgs e)
        {
            if (inOfferDetail)
            {
                GoOffers(null, null);
            }
        }

        /// <summary>
        /// Subscribed in OnCategoryChosen. While the media view is open, a removal from the chosen
        /// category is checked against the experience on display. If that experience is gone,
        /// OfferRemoved is raised and OnOfferRemoved returns to the list.
        /// </summary>
        private void Experiences_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!inOfferDetail) return;
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                ECCategory chosencat = (ECCategory)categoriesContainer.SelectedItem;
                ECExperience chosenexp = (ECExperience)categoryOffersList.SelectedItem;
                if (chosencat.Experiences.IndexOf(chosenexp) == -1)
                {
                    this.RaiseEvent(new RoutedEventArgs(ECenter.OfferRemovedEvent, null));
                }
            }
        }

        /// <summary>
        /// Each click pages by one viewport, and a RepeatButton keeps clicking while held.
        /// FindOffersListScroll returns null before the list's template is applied, and then the
        /// click does nothing.
        /// </summary>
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

        /// <summary>
        /// The thumb runs from 0 to the viewer's ScrollableHeight, which FindOffersListScroll sets,
        /// so its value maps straight onto a vertical offset in the same units.
        /// </summary>
        private void OnScrollThumbMove(Object o, RoutedEventArgs e)
        {
            ScrollViewer sv = FindOffersListScroll();
            if (sv != null)
            {
                sv.ScrollToVerticalOffset(this.OFFERS_ScrollThumb.Value);
            }
        }

        /// <summary>
        /// As a preview handler this runs before the wheel moves the list, so it copies the old
        /// offset; OnScrollChanged copies the new one afterwards.
        /// </summary>
        private void OnOffersScroll(Object o, MouseWheelEventArgs e)
        {
            ScrollViewer sv = FindOffersListScroll();
            if (sv != null)
            {
                this.OFFERS_ScrollThumb.Value = sv.VerticalOffset;
            }
        }

        private void OnScrollChanged(Object o, ScrollChangedEventArgs args)
        {
            ScrollViewer sv = FindOffersListScroll();
            if (sv != null)
            {
                this.OFFERS_ScrollThumb.Value = sv.VerticalOffset;
            }
        }

        private void OnFilterChange(Object o, RoutedEventArgs e)
        {
            // This can fire while the markup is still loading: the first item's IsSelected sets
            // the selection before categoriesContainer, declared later in the markup, exists, and
            // the check returns early then. OnCategoryChosen also calls it with null arguments to
            // apply the current choice to a newly opened category.
            if (categoriesContainer == null) return;
            ECCategory cat = (ECCategory)categoriesContainer.SelectedItem;
            if (filterExperiences.SelectedItem == null) return;
            // Tags come from the ComboBoxItems. Any tag other than PROGRAMS or OFFERS, including
            // BOTH, applies FilterTypes.ALL.
            switch (((FrameworkElement)filterExperiences.SelectedItem).Tag.ToString())
            {
                case "PROGRAMS": cat.Filter(ECCategory.FilterTypes.PROGRAMS); break;
                case "OFFERS": cat.Filter(ECCategory.FilterTypes.OFFERS); break;
                default: cat.Filter(ECCategory.FilterTypes.ALL); break;
            }
        }

        /// <summary>
        /// The dots list shares its selection two-way with the carousel, so picking a dot changes
        /// the carousel's category. When a category's list is open, ItemChosen is raised again so
        /// OnCategoryChosen reloads the detail for the new category. In the media view and at the
        /// top level nothing more happens.
        /// </summary>
        private void OnCategoryDotChanged(Object o, RoutedEventArgs e)
        {
            if (categoriesContainer == null) return;
            ECCategory cat = (ECCategory)categoriesContainer.SelectedItem;
            if (ecCatDotsListBox.SelectedItem == null) return;
            ECCategory item = (ECCategory)ecCatDotsListBox.SelectedItem;
            if (inOfferDetail) return;
            if (inChosenCategory && !inOfferDetail)
            {
                categoriesContainer.RaiseEvent(new RoutedEventArgs(Carousel.ItemChosenEvent, categoriesContainer.SelectedItem));
            }
        }

        #region Timer Code
        /// <summary>
        /// - this timer is to wait to see if any more events came in indicating that more categories are loading up. 
        /// </summary>

        /// <summary>
        /// Each change stops the timer and, before initialization, starts it again, so it ticks
        /// only once changes have been quiet for a full second. Example: changes at 0.0 s, 0.4 s
        /// and 0.9 s give one tick at 1.9 s. After initialization the timer is only stopped.
        /// </summary>
        private void ShownCategories_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<ECCategory> categories = (ObservableCollection<ECCategory>)sender;
            coll_timer.Stop(); // k/o the timer, every time it comes in
            if(!collectionInitialized) coll_timer.Start(); // if this is the first col change event. changes after init mean offline and online cat changes..
            System.Console.WriteLine("Timer Started");
        }
        #endregion
        #region Routed Event Registration
        public static readonly RoutedEvent OpenRichMediaEvent;
        public static readonly RoutedEvent OfferRemovedEvent;
        public static readonly RoutedEvent ScreenChangedEvent;

        /// <summary>
        /// CLR Event Wrapper that goes with the OpenRichMedia Routed Event our users
        /// will subscribe to.
        /// </summary>
        public event RoutedEventHandler OpenRichMedia
        {
            add { AddHandler(OpenRichMediaEvent, value); }
            remove { RemoveHandler(OpenRichMediaEvent, value); }
        }

        public event RoutedEventHandler OfferRemoved
        {
            add { AddHandler(OfferRemovedEvent, value); }
            remove { RemoveHandler(OfferRemovedEvent, value); }
        }

        /// <summary>
        /// Routed Event Wrapper that goes with the ScreenChanged Routed Event our users
        /// can also subscribe to.
        /// </summary>
        public event RoutedEventHandler ScreenChanged
        {
            add { AddHandler(ScreenChangedEvent, value); }
            remove { RemoveHandler(ScreenChangedEvent, value); }
        }

        #endregion

        #region Private implementation

        #region private fields

        private IPillarContent _pillarContent;
        private IMainFrame _mainFrame;

        // Are we at offer detail?
        private bool inOfferDetail = false;
        // Are we at offer list page?
        private bool inChosenCategory = false;
        // Log source for ECenter is ECenter
        private static string LogSource;

        private bool showl2back = false;
        /// <summary>
        /// The host frame is notified only when the value actually changes, so assigning the same
        /// value again does not redraw the back buttons.
        /// </summary>
        public bool ShowL2Back
        {
            set
            {
                if (value != showl2back)
                {
                    showl2back = value;
                    ((IPillar)this).MainFrame.RedoBackButtons();
                }
            }
            get { return showl2back; }
        }

        private bool showl3back = false;
        /// <summary>
        /// Uses the same change-only notification as ShowL2Back; it is true only while the media
        /// view is shown.
        /// </summary>
        public bool ShowL3Back
        {
            set
            {
                if (value != showl3back)
                {
                    showl3back = value;
                    ((IPillar)this).MainFrame.RedoBackButtons();
                }
            }
            get { return showl3back; }
        }

        /// <summary>
        /// Private clones of the page's storyboard resources, filled by setupAnimations. They are
        /// begun with the page as their root, so TargetName resolves against the page's named
        /// elements.
        /// </summary>
        Storyboard transitionCategories;
        Storyboard transitionCategoryDetail;
        Storyboard transitionOffersList;
        Storyboard transitionOfferDetail;
        Storyboard showLoadingScreen;
        Storyboard hideLoadingScreen;
        #endregion

        #region private methods

        /// <summary>
        /// Setup the animations that are interesting to be able to run
        /// when the user clicks on pillar navigation buttons or selects something
        /// that causes a pillar navigation internally.
        /// </summary>
        private void setupAnimations()
        {
            transitionCategories = getAni("ecShowCategories");
            transitionCategoryDetail = getAni("ecShowCategoryDetail");
            transitionOffersList = getAni("ecShowOffersList");
            transitionOfferDetail = getAni("ecShowOfferDetail");
            showLoadingScreen = getAni("ecShowLoadingScreen");
            hideLoadingScreen = getAni("ecEndLoadingScreen");

            // CurrentTimeInvalidated fires whenever the storyboard's clock moves, including when
            // it begins. The handler therefore runs each time the category detail is shown, not
            // once at completion.
            transitionCategoryDetail.CurrentTimeInvalidated += new EventHandler(transitionCategoryDetail_Completed);
        }

        // after entering category detail, fix the range of the slider for offers list scroll
        private void transitionCategoryDetail_Completed(Object sender, EventArgs e)
        {
            try
            {
                // The result is discarded. The call is made for its side effect of refreshing the
                // thumb's maximum and the scrollbar's visibility, and errors from the cast inside
                // it are ignored.
                ScrollViewer sv = FindOffersListScroll();
            }
            catch { }
        }

        /// <summary>
        /// Get Animation by ResourceName, Clone it and return it.
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        private Storyboard getAni(string resourceName)
        {
            // FindResource throws when the key is missing, and the cast fails if the resource is
            // not a Storyboard. The clone gives the page its own copy to begin.
            Storyboard s = (Storyboard)this.FindResource(resourceName);
            s = s.Clone();
            return s;
        }

        /// <summary>
        /// Find the ScrollViewer in the Offers ListBox so we can call 
        /// ScrollViewer.PageUp() and ScrollViewer.PageDown() methods from
        /// the Toss it Up/Down trough.
        /// </summary>
        /// <returns></returns>
        private ScrollViewer FindOffersListScroll()
        {
            // Relies on the ListBox template's first visual child being a Border whose Child is
            // the ScrollViewer. Before the template is applied there are no children and null is
            // returned.
            if (VisualTreeHelper.GetChildrenCount(categoryOffersList) > 0)
            {
                Border border = VisualTreeHelper.GetChild(categoryOffersList, 0) as Border;
                if (border != null)
                {
                    ScrollViewer scroll = (ScrollViewer)border.Child;
                    if (scroll != null)
                    {
                        // Every call also syncs the thumb's range to the scrollable height and
                        // collapses the whole side scrollbar when the content fits, so each scroll
                        // handler refreshes both.
                        OFFERS_ScrollThumb.Maximum = scroll.ScrollableHeight;
                        if (scroll.ScrollableHeight == 0)
                        {
                            OFFERS_Scrollbar.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            OFFERS_Scrollbar.Visibility = System.Windows.Visibility.Visible;
                        }
                        return scroll;
                    }
                }
            }
            return null;
        }

        private void InitECDataTimer()
        {
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // Hours, minutes and seconds, giving a twenty-minute interval.
            dispatcherTimer.Interval = new TimeSpan(0, 20, 0);
            dispatcherTimer.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer during the fetch and starting it again afterwards restarts its
            // interval, so the next refresh comes twenty minutes after this one returns.
            if (dispatcherTimer != null)
                dispatcherTimer.Stop();

            Exception ex = GetSourceData();
            if (ex != null)
            {
                ECLogger.Log(String.Format("Caught unexpected exception in Dispatcher Timer Tick:{0}", ex.Message));
                ECLogger.Log(ECLogger.Pri.ERROR, LogSource, ex.Message, ex);
            }
            if (dispatcherTimer != null)
                dispatcherTimer.Start();
        }
        #endregion

        private void BreakIt(object sender, RoutedEventArgs e)
        {
            ObjectDataProvider provider = (ObjectDataProvider)this.FindResource("dataProvider");
        }
        #endregion
    }
}
