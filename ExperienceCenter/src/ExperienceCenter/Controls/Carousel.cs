/*
 * Arranges a list box's items as a two-row carousel: a front arc with the selected item in the
 * middle and its neighbours either side, and a back arc, laid out right to left, that carries the
 * rest of the ring. A selection change starts a timed rotation. A per-frame rendering handler
 * advances it by shifting every visual by an eased offset from its resting position, and splices
 * new visuals in at the row ends as items cross an edge. When the time runs out, the rows are
 * rebuilt around the new selection and snapped to evenly spaced positions. Below five items the
 * rows are emptied and ItemsVisuals gets one flat visual per item instead. Activate must succeed
 * before rotations or item changes take effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Diagnostics;
using DorreVan.ECenter.ECLibrary;
using DorreVan.Common.Utility.Logging;

namespace ExperienceCenter.Controls
{
    public class Carousel : ListBox
    {
        #region Public Constants

        /// <summary>
        /// Placement tags used by CreateVirtualVisual, updateElementPosition and calculatePoint.
        /// Any other string, ALTERNATE_VIEW included, falls through to the flat-view cache.
        /// </summary>
        public const string FRONT = "FRONT";
        public const string BACK = "BACK";
        /// <summary>
        /// Values that UpdateCollections stores in status: normal view when there are at least
        /// minItems items, alternate view otherwise.
        /// </summary>
        public const string NORMAL_VIEW = "NORMAL VIEW";
        public const string ALTERNATE_VIEW = "ALTERNATE VIEW";
        /// <summary>
        /// Tells AddVirtualVisual which end to grow. BEGINNING prepends the item before the current
        /// first one; END appends the item after the last.
        /// </summary>
        public const string BEGINNING = "BEGINNING";
        public const string END = "END";
        public const string CLOCKWISE = "CLOCKWISE";
        public const string COUNTER_CLOCKWISE = "COUNTER CLOCKWISE";

        #endregion Public Constants

        #region Protected Fields

        /// <summary>
        /// Below this count both rows are emptied and one flat visual is built per item.
        /// </summary>
        protected int minItems = 5; // To activate Normal View
        /// <summary>
        /// Visible front slots. Each row holds two more entries than its number here, one hidden
        /// buffer at each end that slides into view during a rotation, so the front row has 5
        /// entries by default.
        /// </summary>
        protected int numFrontItems = 3;
        /// <summary>
        /// The back row is trimmed to numBackItems + 2 entries, which is seven by default.
        /// </summary>
        protected int numBackItems = 5;

        /// <summary>
        /// Arc height used in calculatePoint. The front arc multiplies it by five, so its centre
        /// sits 100 units below its ends.
        /// </summary>
        protected double animatableHeight = 20;
        /// <summary>
        /// Taken from ActualWidth on the first render only. Positions 0..1 map linearly onto
        /// 0..animatableWidth.
        /// </summary>
        protected double animatableWidth;

        #endregion

        #region Public Properties

        public string status;
        public bool _IsActivated = false;
        /// <summary>
        /// Set from outside. Activate does nothing until it is true.
        /// </summary>
        public bool IsReady = false;
        public bool IsActivated
        {
            get { return _IsActivated; }
            set
            {
                _IsActivated = value;
                Trace.WriteLine(string.Format("Carousel.IsActivated = {0}", _IsActivated));
            }
        }

        /// <summary>
        /// The key is held until the next rotation settles. StopRotation then passes it to
        /// ECData.singleton.hide and clears it.
        /// </summary>
        public string PostHide
        {
            set { posthide = value; }
        }

        /// <summary>
        /// The key is held until the render loop next finds no rotation running. OnRenderFrame then
        /// selects the result of ECData.singleton.find for it, which starts a rotation, and clears
        /// it.
        /// </summary>
        public string PostUnhide
        {
            set { postunhide = value; }
        }

        #endregion


        #region Private Fields

        private string posthide;
        private string postunhide;

        /// <summary>
        /// Duration of the current rotation in seconds, and the part still to run. Their ratio
        /// drives the easing in OnRenderFrame.
        /// </summary>
        private double rotationTime;
        private double rotationTimeRemaining;

        /// <summary>
        /// DateTime ticks of the previous animated frame. Zero means the next frame only records a
        /// baseline.
        /// </summary>
        private long lastRenderTick;

        /// <summary>
        /// Total distance, in 0..1 position units, that the front and back rows travel over the
        /// whole rotation.
        /// </summary>
        private double frontDeltaFraction;
        private double backDeltaFraction;

        private bool templatePartsLoaded;

        private Panel templateBackContainer;
        private Panel templateFrontContainer;
        private RepeatButton templateNextButton;
        private RepeatButton templatePrevButton;

        private TransformGroup _layoutTransform;
        private TransformGroup _renderTransform;

        /// <summary>
        /// Kept in a field so that the same delegate instance is attached to
        /// CompositionTarget.Rendering on load and detached on unload.
        /// </summary>
        private readonly EventHandler OnRenderFrameHandler;

        /// <summary>
        /// Grows by one slot width for every visual that AddVirtualVisual splices in during a
        /// rotation, so each later arrival is placed further beyond the edge. StopRotation resets
        /// both offsets to zero.
        /// </summary>
        private double frontPositionOffset;
        private double backPositionOffset;

        private int _indexDiff = -1;

        /// <summary>
        /// Holds one visual per data item per row, looked up by reference and never removed. The
        /// same object therefore comes back when an item returns to a row.
        /// </summary>
        private Collection<CarouselItem> FrontVirtualVisualsCache = new Collection<CarouselItem>();
        private Collection<CarouselItem> BackVirtualVisualsCache = new Collection<CarouselItem>();
        private Collection<CarouselItem> AltVirtualVisualsCache = new Collection<CarouselItem>();

        #endregion


        #region Static and Constructor

        static Carousel()
        {
            // Lets the style keyed on this type supply the template, which must contain the four
            // parts that OnApplyTemplate looks up.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Carousel), new FrameworkPropertyMetadata(typeof(Carousel)));
            ItemChosenEvent = EventManager.RegisterRoutedEvent("ItemChosen", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Carousel));
        }

        public Carousel()
        {
            // Each control gets rows of its own; the registered defaults are shared by all.
            FrontItems = new ObservableCollection<Object>();
            BackItems = new ObservableCollection<Object>();
            ItemsVisuals = new ObservableCollection<CarouselItem>();

            OnRenderFrameHandler = new EventHandler(OnRenderFrame);

            Loaded += new RoutedEventHandler(Carousel_Loaded);
            Unloaded += new RoutedEventHandler(Carousel_Unloaded);
        }

        private void Carousel_Loaded(object sender, RoutedEventArgs e)
        {
            // The per-frame callback runs only while the control is loaded. It both animates
            // rotations and applies a pending PostUnhide.
            System.Windows.Media.CompositionTarget.Rendering += OnRenderFrameHandler;
        }

        private void Carousel_Unloaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Media.CompositionTarget.Rendering -= OnRenderFrameHandler;
        }



        #endregion

        #region Activate, ScrollingClicks

        /// <summary>
        /// Returns early until the template is applied and IsReady is set; OnRender keeps calling
        /// it until it succeeds. With no selection, the middle item is chosen: index 3 of 7 items,
        /// for example. StopRotation clears any rotation state first, then the rows are rebuilt and
        /// snapped to their rest positions.
        /// </summary>
        public void Activate()
        {
            if (!templatePartsLoaded || !IsReady)
                return;

            // Initialize SelectedIndex if not initialized.
            if (SelectedIndex == -1)
                SelectedIndex = Items.Count / 2;

            IsActivated = true;

            StopRotation();

            UpdateCollections();
            UpdateVirtualVisuals();

            InitializePositions();
        }

        /// <summary>
        /// Moves the selection one step right, wrapping around: from index 7 of 8 back to 0. It is
        /// ignored mid-rotation. Changing SelectedIndex reaches OnSelectionChanged and so starts
        /// Rotate.
        /// </summary>
        public void ScrollClockwise()
        {
            if (IsRotating)
                return;

            if (SelectedIndex + 1 >= Items.Count)
                SelectedIndex = 0;
            else
                SelectedIndex += 1;
        }

        private void ScrollClockwise(object o, RoutedEventArgs e)
        {
            ScrollClockwise();
        }

        /// <summary>
        /// Mirror of ScrollClockwise: from index 0 it wraps to the last item.
        /// </summary>
        public void ScrollCounterClockwise()
        {
            if (IsRotating)
                return;

            if (SelectedIndex <= 0)
                SelectedIndex = Items.Count - 1;
            else
                SelectedIndex -= 1;
        }

        private void ScrollCounterClockwise(object o, RoutedEventArgs e)
        {
            ScrollCounterClockwise();
        }

        #endregion Activate, ScrollingClicks

        #region Template Handling

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If any of the four named parts is absent an exception is thrown, because the rest of
            // the class uses them without null checks.
            templateBackContainer = (Panel)Template.FindName("BackContainer", this);
            templateFrontContainer = (Panel)Template.FindName("FrontContainer", this);

            templateNextButton = (RepeatButton)Template.FindName("ButtonNext", this);
            templatePrevButton = (RepeatButton)Template.FindName("ButtonPrev", this);

            templatePartsLoaded =
                templateFrontContainer != null &&
                templateBackContainer != null &&
                templateNextButton != null &&
                templatePrevButton != null;

            if (!templatePartsLoaded)
            {
                Log.Info("Some required template parts could not be found, Throwing Exception...");

                throw new Exception("Some required template parts could not be found");
            }

            // Both buttons are RepeatButtons, so holding one keeps stepping, but each click is
            // dropped while a rotation is running.
            templateNextButton.Click += new RoutedEventHandler(ScrollClockwise);
            templatePrevButton.Click += new RoutedEventHandler(ScrollCounterClockwise);

            ECUtil.HideBoundingBox(templateNextButton);
            ECUtil.HideBoundingBox(templatePrevButton);
            ECUtil.HideBoundingBox(templateBackContainer);
            ECUtil.HideBoundingBox(templateFrontContainer);
        }

        private TransformGroup TemplatedLayoutTransform
        {
            get
            {
                if (_layoutTransform != null)
                    return _layoutTransform;

                // FindResource throws if the key is not found. The group is fetched once and then
                // cloned for each visual, so per-item scaling edits only touch the copies.
                _layoutTransform = (TransformGroup)FindResource("Carousel_LayoutTransform");

                return _layoutTransform;
            }
        }

        private TransformGroup TemplatedRenderTransform
        {
            get
            {
                if (_renderTransform != null)
                    return _renderTransform;

                _renderTransform = (TransformGroup)FindResource("Carousel_RenderTransform");

                return _renderTransform;
            }
        }

        #endregion Template Handling

        #region Dependency Properties

        /// <summary>
        /// Base rotation time in seconds. Rotate adds extra time for long jumps.
        /// </summary>
        public static readonly DependencyProperty RotationSpeedProperty =
            DependencyProperty.Register(
            "RotationSpeed",
            typeof(double),
            typeof(Carousel),
            new FrameworkPropertyMetadata(
                (double).5,
                FrameworkPropertyMetadataOptions.None
                )
            );

        /// <summary>
        /// True while OnRenderFrame is animating. Scrolling and item clicks are ignored during this
        /// time.
        /// </summary>
        public static readonly DependencyProperty IsRotatingProperty =
            DependencyProperty.Register(
            "IsRotating",
            typeof(bool),
            typeof(Carousel),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.None
                )
            );

        /// <summary>
        /// Front row data, ordered left to right, with the selected item at index 2 when the row is
        /// built.
        /// </summary>
        public static readonly DependencyProperty FrontItemsProperty =
            DependencyProperty.Register(
            "FrontItems",
            typeof(ObservableCollection<Object>),
            typeof(Carousel),
            new FrameworkPropertyMetadata(
                new ObservableCollection<Object>(),
                FrameworkPropertyMetadataOptions.None
                )
            );

        /// <summary>
        /// Back row data, shown right to left on screen, because InitializePositions gives index 0
        /// position 1.
        /// </summary>
        public static readonly DependencyProperty BackItemsProperty =
            DependencyProperty.Register(
            "BackItems",
            typeof(ObservableCollection<Object>),
            typeof(Carousel),
            new FrameworkPropertyMetadata(
                new ObservableCollection<Object>(),
                FrameworkPropertyMetadataOptions.None
                )
            );

        /// <summary>
        /// Filled only in the flat view, with one visual per item.
        /// </summary>
        public static readonly DependencyProperty ItemsVisualsProperty =
            DependencyProperty.Register(
            "ItemsVisuals",
            typeof(ObservableCollection<CarouselItem>),
            typeof(Carousel),
            new FrameworkPropertyMetadata(
                new ObservableCollection<CarouselItem>(),
                FrameworkPropertyMetadataOptions.None
                )
            );

        public double RotationSpeed
        {
            get { return (double)GetValue(RotationSpeedProperty); }
            set { SetValue(RotationSpeedProperty, value); }
        }

        public bool IsRotating
        {
            get { return (bool)GetValue(IsRotatingProperty); }
            set { SetValue(IsRotatingProperty, (bool)value); }
        }

        public ObservableCollection<Object> FrontItems
        {
            get { return (ObservableCollection<Object>)GetValue(FrontItemsProperty); }
            set { SetValue(FrontItemsProperty, value); }
        }

        public ObservableCollection<Object> BackItems
        {
            get { return (ObservableCollection<Object>)GetValue(BackItemsProperty); }
            set { SetValue(BackItemsProperty, value); }
        }

        public ObservableCollection<CarouselItem> ItemsVisuals
        {
            get { return (ObservableCollection<CarouselItem>)GetValue(ItemsVisualsProperty); }
            set { SetValue(ItemsVisualsProperty, value); }
        }

        #endregion Dependency Properties

        #region Routed Events

        /// <summary>
        /// Bubbling event raised, with the item's content as its source, when the already selected
        /// item is clicked.
        /// </summary>
        public static readonly RoutedEvent ItemChosenEvent;

        public event RoutedEventHandler ItemChosen
        {
            add { AddHandler(ItemChosenEvent, value); }
            remove { RemoveHandler(ItemChosenEvent, value); }
        }

        #endregion Routed Events

        #region Event Handlers

        /// <summary>
        /// Ignored until the control is activated. If the selected item was removed or replaced,
        /// the selection steps right first. The rows are then rebuilt with the front container
        /// cleared, so its child order matches FrontItems again.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The base handler clears the selection of a removed item, so it is taken first.
            object selectedItem = SelectedItem;
            base.OnItemsChanged(e);

            if (!IsActivated)
                return;

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove ||
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
            {
                if (e.OldItems.IndexOf(selectedItem) != -1)
                {
                    ScrollClockwise();
                }
            }

            UpdateCollections();
            UpdateVirtualVisuals(true);
            InitializePositions();
        }

        /// <summary>
        /// A click on another item selects it and starts the rotation; a click on the selected item
        /// raises ItemChosen. Clicks during a rotation are dropped.
        /// </summary>
        private void OnItemClicked(object o, System.Windows.Input.MouseEventArgs e)
        {
            if (IsRotating)
                return;

            CarouselItem ci = (CarouselItem)e.Source;

            if (ci.Content == SelectedItem)
                RaiseEvent(new RoutedEventArgs(ItemChosenEvent, ci.Content));
            else
                SelectedItem = ci.Content;
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Captured once, so a later resize does not change the arc width.
            if (animatableWidth == 0)
                animatableWidth = this.ActualWidth;

            if (!IsActivated)
            {
                Activate();
            }
        }

        /// <summary>
        /// While idle, this only handles a pending PostUnhide. While rotating, elapsed ticks are
        /// converted to seconds (100 ns per tick, so 167000 ticks become 0.0167) and subtracted
        /// from the remaining time. Each visual is drawn at its fixed Position plus the eased share
        /// of the total travel, not moved by a per-frame step.
        /// </summary>
        private void OnRenderFrame(object o, EventArgs e)
        {
            if (!IsRotating)
            {
                try
                {
                    if (postunhide != null)
                    {
                        SelectedItem = ECData.singleton.find(postunhide);
                        postunhide = null;
                    }
                }
                catch (Exception exception)
                {
                    // Rethrows only when Log.HandleException returns true.
                    if (Log.HandleException(exception, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType))
                        throw;
                }
                return;
            }

            // The first rotating frame only stamps a baseline, so no time is consumed before one
            // exists.
            if (lastRenderTick <= 0)
            {
                lastRenderTick = DateTime.Now.Ticks;
                return;
            }
            long nowTick = DateTime.Now.Ticks;
            double renderDiff = (nowTick - lastRenderTick) / 1000000000.0 * 100.0;
            double delta;

            // An empty front row means the flat view, which has nothing to animate, so the
            // rotation ends at once.
            if (FrontItems.Count > 0)
            {
                // With f = remaining/total falling from 1 to 0, the factor here equals sin((1 -
                // f)·π/2): 0 at the start, about 0.71 halfway and 1 at the end, so motion starts
                // fast and slows down. Back visuals shift the opposite way to front ones because
                // the back row runs right to left.
                delta = backDeltaFraction * (1 - easingFunction(rotationTimeRemaining / rotationTime));
                foreach (CarouselItem element in templateBackContainer.Children)
                    updateElementPosition(element, element.Position + delta, BACK);

                delta = frontDeltaFraction * (1 - easingFunction(rotationTimeRemaining / rotationTime));
                foreach (CarouselItem element in templateFrontContainer.Children)
                    updateElementPosition(element, element.Position - delta, FRONT);

                // Children[0] is the leftmost front visual and the last child the rightmost,
                // because AddVirtualVisual only inserts at index 0 or appends.
                CarouselItem lastItem = templateFrontContainer.Children[0] as CarouselItem;
                CarouselItem firstItem = templateFrontContainer.Children[templateFrontContainer.Children.Count - 1] as CarouselItem;

                // Moving left (delta > 0): as soon as the leftmost visual's shifted position
                // reaches 0, a new item is appended on the right. This happens on the first frame
                // for the hidden buffer, then every 0.25 of travel with five front entries, so one
                // splice per slot. Moving right mirrors this at position 1.
                if (delta > 0)
                {
                    if (lastItem.Position - delta <= 0) AddVirtualVisual(END);
                }
                else if (delta < 0)
                {
                    if (firstItem.Position - delta >= 1) AddVirtualVisual(BEGINNING);
                }

                // The baseline is re-read after the layout work, so time spent between the two
                // reads is not counted in the next frame's elapsed time.
                rotationTimeRemaining -= renderDiff;
                lastRenderTick = DateTime.Now.Ticks;

                // When time runs out, the rows are recomputed around the new selection. Front
                // visuals already present are kept, and everything snaps to the exact grid, which
                // covers any shortfall left by the last eased frame.
                if (rotationTimeRemaining <= 0)
                {
                    StopRotation();

                    UpdateCollections();
                    UpdateVirtualVisuals();
                    InitializePositions();
                }
            }
            else
            {
                StopRotation();
            }
        }

        #endregion Event Handlers

        #region virtual tree handling

        /// <summary>
        /// Visuals last flagged as selected in each row. StopRotation records them so that the next
        /// selection change can clear them.
        /// </summary>
        public CarouselItem selectedFrontCitem, selectedBackCitem, selectedAltCitem;
        /// <summary>
        /// Pure deselections are ignored. Old selection flags are cleared now, and the new item is
        /// flagged only when the rotation stops. Rotate does nothing before activation.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            if (e.AddedItems.Count == 0) return;

            if (selectedFrontCitem != null) selectedFrontCitem.IsSelected = false;
            if (selectedBackCitem != null) selectedBackCitem.IsSelected = false;
            if (selectedAltCitem != null) selectedAltCitem.IsSelected = false;

            foreach (var item in FrontVirtualVisualsCache)
            {
                item.IsSelected = false;
            }

            Rotate();
        }

        /// <summary>
        /// Rebuilds both rows around the selected index s of n items. Front takes s-2..s+2 modulo
        /// n. Back starts at s+2 and runs n-3 items. Under seven entries, s+1 is prepended and s-1
        /// appended; over seven, it is trimmed from the end on odd counts and the start on even
        /// ones. Example n=12, s=0: front is 10,11,0,1,2; back 2..10 becomes 2..9, then 3..9.
        /// </summary>
        private void UpdateCollections()
        {
            if (Items == null)
                return;
            if (Items.Count < minItems)
            {
                FrontItems.Clear();
                BackItems.Clear();
                status = ALTERNATE_VIEW;
                return;
            }
            else
                status = NORMAL_VIEW;

            FrontItems.Clear();
            BackItems.Clear();

            int indexOfSelectedItem = Items.IndexOf(SelectedItem);

            // A selection not found in Items is treated as index 0.
            if (indexOfSelectedItem < 0)
                indexOfSelectedItem = 0;

            // Prepare FrontItems collection
            int itemsCount = Items.Count;

            for (int i = 0; i < numFrontItems + 2; i++)
                FrontItems.Add(Items[(itemsCount + indexOfSelectedItem - 2 + i) % itemsCount]);

            for (int i = 0; i < itemsCount - numFrontItems; i++)
                BackItems.Add(Items[(itemsCount + indexOfSelectedItem - 2 + numFrontItems + 2 - 1 + i) % itemsCount]);

            if (BackItems.Count < numBackItems + 2)
            {
                BackItems.Insert(0, Items[(itemsCount + indexOfSelectedItem - 2 + numFrontItems + 2 - 2) % itemsCount]);
                BackItems.Add(Items[(itemsCount + indexOfSelectedItem - 2 + numFrontItems + 2 - 1 + (itemsCount - numFrontItems)) % itemsCount]);
            }

            while (BackItems.Count > numBackItems + 2)
            {
                if (BackItems.Count % 2 == 0)
                    BackItems.Remove(BackItems[0]);
                else
                    BackItems.Remove(BackItems[BackItems.Count - 1]);
            }
        }

        protected void HideEndItems(ObservableCollection<object> collection)
        {
            if (collection == null)
                return;
            int count = collection.Count;
        }

        /// <summary>
        /// Returns the cached visual in the row's cache whose Content is the same object as data.
        /// Otherwise it builds one with its own clones of the template transforms, a random name
        /// and a click handler, and adds it to that cache.
        /// </summary>
        private CarouselItem CreateVirtualVisual(object data, string placement)
        {
            Collection<CarouselItem> itemvisuals;

            switch (placement)
            {
                case FRONT:
                    itemvisuals = FrontVirtualVisualsCache; break;
                case BACK:
                    itemvisuals = BackVirtualVisualsCache; break;
                default:
                    itemvisuals = AltVirtualVisualsCache; break;
            }

            foreach (CarouselItem item in itemvisuals)
                if (item.Content == data)
                    return item;

            CarouselItem ci = new CarouselItem();

            ci.Carousel = this;
            ci.Placement = placement;
            ci.Name = "CarouselItem" + (new Random()).Next(100000000).ToString();
            ci.Content = data;
            ci.RenderTransform = (Transform)TemplatedRenderTransform.Clone();
            ci.LayoutTransform = (Transform)TemplatedLayoutTransform.Clone();
            ci.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(OnItemClicked);
            itemvisuals.Add(ci);

            return ci;
        }

        /// <summary>
        /// Normal view: the back container is rebuilt in BackItems order. The front container is
        /// either cleared, or only stripped of visuals whose data left FrontItems, so surviving
        /// visuals stay where the rotation left them; missing ones are appended. VisibleIndex
        /// follows the row index, which InitializePositions uses. Flat view: both containers are
        /// emptied and ItemsVisuals gets one visual per item.
        /// </summary>
        private void UpdateVirtualVisuals(bool forceReload)
        {
            if (!templatePartsLoaded)
            {
                IsActivated = false;
                return;
            }
            if (Items.Count >= minItems)
            {
                ItemsVisuals.Clear();

                templateBackContainer.Children.Clear();

                for (int i = 0; i < BackItems.Count; i++)
                {
                    CarouselItem ci = CreateVirtualVisual(BackItems[i], BACK);
                    ci.VisibleIndex = i;
                    templateBackContainer.Children.Add(ci);
                }


                if (forceReload)
                {
                    templateFrontContainer.Children.Clear();
                }
                else
                {
                    for (int i = 0; i < templateFrontContainer.Children.Count; i++)
                    {
                        if (!FrontItems.Contains(((CarouselItem)templateFrontContainer.Children[i]).Content))
                        {
                            templateFrontContainer.Children.RemoveAt(i);
                            // Steps back so that the element shifted into slot i by RemoveAt is
                            // checked too.
                            i--;
                        }
                    }
                }

                for (int i = 0; i < FrontItems.Count; i++)
                {
                    CarouselItem ci = CreateVirtualVisual(FrontItems[i], FRONT);
                    ci.VisibleIndex = i;
                    if (templateFrontContainer.Children.IndexOf(ci) == -1)
                        templateFrontContainer.Children.Add(ci);
                }
            }
            else
            {
                templateFrontContainer.Children.Clear();
                templateBackContainer.Children.Clear();

                ItemsVisuals.Clear();

                foreach (object item in Items)
                    ItemsVisuals.Add(CreateVirtualVisual(item, ALTERNATE_VIEW));
            }
        }

        private void UpdateVirtualVisuals()
        {
            UpdateVirtualVisuals(false);
        }

        /// <summary>
        /// Shifts both rows by one item during a rotation. BEGINNING drops the rightmost front
        /// visual and prepends the predecessor of FrontItems[0], wrapping from index 0 to the last
        /// item, left of position 0. In the back row it drops the last entry and prepends a
        /// predecessor beyond position 1. END mirrors this. Each visual is looked up before its
        /// data is removed, so the right instance leaves its container.
        /// </summary>
        private void AddVirtualVisual(string where)
        {
            CarouselItem ci;

            if (where == BEGINNING)
            {
                ci = CreateVirtualVisual(FrontItems[FrontItems.Count - 1], FRONT);
                FrontItems.RemoveAt(FrontItems.Count - 1);
                templateFrontContainer.Children.Remove(ci);

                int index = Items.IndexOf(FrontItems[0]);
                if (index == 0)
                    index = Items.Count - 1;
                else
                    index--;
                FrontItems.Insert(0, Items[index]);

                ci = CreateVirtualVisual(FrontItems[0], FRONT);

                // establish order on which scrolling will eventually work (b/c this will be inserted)
                frontPositionOffset += 1.0 / (FrontItems.Count - 1);
                // With five front entries the step is 0.25, so the first splice lands at -0.25 and
                // a second one in the same rotation at -0.5.
                ci.Position = 0 - frontPositionOffset;

                templateFrontContainer.Children.Insert(0, ci);

                ci = CreateVirtualVisual(BackItems[BackItems.Count - 1], BACK);
                BackItems.RemoveAt(BackItems.Count - 1);
                templateBackContainer.Children.Remove(ci);

                index = Items.IndexOf(BackItems[0]);
                if (index <= 0)
                    index = Items.Count - 1;
                else
                    index--;
                BackItems.Insert(0, Items[index]);

                ci = CreateVirtualVisual(BackItems[0], BACK);

                // establish order on which scrolling will eventually work (b/c this will be inserted)
                backPositionOffset += 1.0 / (BackItems.Count - 1);
                // The back step is 1/6 for seven entries. New back items enter on the right,
                // beyond 1.
                ci.Position = 1 + backPositionOffset;
                templateBackContainer.Children.Insert(0, ci);
            }
            if (where == END)
            {
                ci = CreateVirtualVisual(FrontItems[0], FRONT);
                FrontItems.RemoveAt(0);
                templateFrontContainer.Children.Remove(ci);

                int index = Items.IndexOf(FrontItems[FrontItems.Count - 1]);
                if (index == Items.Count - 1)
                    index = 0;
                else
                    index++;
                FrontItems.Add(Items[index]);

                ci = CreateVirtualVisual(FrontItems[FrontItems.Count - 1], FRONT);

                // establish order on which scrolling will eventually work (b/c this will be inserted)
                frontPositionOffset += 1.0 / (FrontItems.Count - 1);
                // The first END splice lands at 1.25 and a second at 1.5; each then slides left by
                // the frame's delta.
                ci.Position = 1 + frontPositionOffset;
                
                templateFrontContainer.Children.Add(ci);

                ci = CreateVirtualVisual(BackItems[0], BACK);
                BackItems.RemoveAt(0);
                templateBackContainer.Children.Remove(ci);

                index = Items.IndexOf(BackItems[BackItems.Count - 1]);
                if (index == Items.Count - 1)
                    index = 0;
                else
                    index++;
                BackItems.Add(Items[index]);

                ci = CreateVirtualVisual(BackItems[BackItems.Count - 1], BACK);

                // establish order on which scrolling will eventually work (b/c this will be inserted)
                backPositionOffset += 1.0 / (BackItems.Count - 1);
                // Enters at the left end of the back row, below 0.
                ci.Position = 0 - backPositionOffset;
                templateBackContainer.Children.Add(ci);
            }

        }

        /// <summary>
        /// Spaces visuals evenly by VisibleIndex. Front index i of 5 gets i/4, so 0, 0.25 … 1, with
        /// the selected item at 0.5. Back index i of 7 gets 1 - i/6. Position is stored because
        /// OnRenderFrame offsets every frame from it.
        /// </summary>
        protected void InitializePositions()
        {
            if (!templatePartsLoaded)
            {
                IsActivated = false;
                return;
            }
            foreach (CarouselItem element in templateFrontContainer.Children)
            {
                double position = (double)element.VisibleIndex / (double)(templateFrontContainer.Children.Count - 1);
                element.Position = position;
                updateElementPosition(element, position, FRONT);
            }

            foreach (CarouselItem element in templateBackContainer.Children)
            {
                double position = (double)element.VisibleIndex / (double)(templateBackContainer.Children.Count - 1);
                position = 1 - position;
                element.Position = position;
                updateElementPosition(element, position, BACK);
            }
        }

        /// <summary>
        /// Only prepares a rotation toward SelectedItem; OnRenderFrame does the motion. Buffers are
        /// made visible first so they can slide in. Time is RotationSpeed plus 0.4 per whole
        /// multiple of numFrontItems in the jump: a jump of 2 adds nothing, a jump of 3 gives 0.9 s
        /// by default. Front travel is indexDiff/4; back travel is scaled by 4/6, so both rows move
        /// indexDiff slots.
        /// </summary>
        public void Rotate()
        {
            if (!IsActivated)
                return;

            UnhideEndItems(FrontVirtualVisualsCache);
            UnhideEndItems(BackVirtualVisualsCache);


            int indexDiff = calculateIndexDiff();

            rotationTime = RotationSpeed + (Math.Abs(indexDiff) > 1 ? (0.4 * (Math.Abs(indexDiff) / numFrontItems)) : 0);
            rotationTimeRemaining = rotationTime;

            frontDeltaFraction = (indexDiff / (double)(numFrontItems + 2 - 1));
            backDeltaFraction = frontDeltaFraction * ((double)(FrontItems.Count - 1) / (double)(BackItems.Count - 1));

            IsRotating = true;

        }

        /// <summary>
        /// Clears the rotation state, including the tick baseline and splice offsets. It then flags
        /// every cached visual holding SelectedItem in all three caches, runs a pending PostHide
        /// and hides the buffer entries at both row ends.
        /// </summary>
        public void StopRotation()
        {
            IsRotating = false;
            lastRenderTick = 0;
            frontPositionOffset = 0;
            backPositionOffset = 0;

            foreach (var item in FrontVirtualVisualsCache)
            {
                if (item.Content == SelectedItem)
                {
                    selectedFrontCitem = item;
                    selectedFrontCitem.IsSelected = true;
                }
            }

            foreach (var item in BackVirtualVisualsCache)
            {
                if (item.Content == SelectedItem)
                {
                    selectedBackCitem = item;
                    selectedBackCitem.IsSelected = true;
                }
            }

            foreach (var item in AltVirtualVisualsCache)
            {
                if (item.Content == SelectedItem)
                {
                    selectedAltCitem = item;
                    selectedAltCitem.IsSelected = true;
                }
            }

            if (posthide != null)
            {
                ECData.singleton.hide(posthide);
                posthide = null;
            }



            HideEndItems(FrontItems, FrontVirtualVisualsCache, true);
            HideEndItems(BackItems, BackVirtualVisualsCache, false);
        }

        /// <summary>
        /// Hides every visual in the cache whose content equals the row's first or last entry,
        /// which are the buffers outside the visible slots. A front row under five entries or a
        /// back row under three is left alone. The whole cache is scanned, so visuals not in a
        /// container are affected too.
        /// </summary>
        protected void HideEndItems(ObservableCollection<Object> categories, Collection<CarouselItem> items, bool front)
        {
            int numberOfItemsNeeded = 5;

            if (!front)
                numberOfItemsNeeded = 3;

            if (categories == null || categories.Count == 0) return;

            if (categories.Count < numberOfItemsNeeded) return;

            object firstItem = categories[0];
            object lastItem = categories[categories.Count - 1];

            foreach (CarouselItem item in items)
            {
                if (item.Content.Equals(firstItem) || item.Content.Equals(lastItem))
                {
                    item.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Called at rotation start so that the buffers sliding in can be seen. StopRotation hides
        /// the new ends again.
        /// </summary>
        protected void UnhideEndItems(Collection<CarouselItem> items)
        {
            foreach (CarouselItem item in items)
                item.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Places the visual and scales and fades it by sin(position·π), which peaks at 0.5. Front:
        /// scale 1 to 1.15 and opacity 0.6 to 1 from ends to centre. Back: scale 0.9 to 0.55 and
        /// opacity 0.7 to 0.5. Outside 0..1 the sine turns negative: at 1.25 a front item scales to
        /// about 0.89, with opacity about 0.32. The layout transform must be a group whose first
        /// child is a ScaleTransform.
        /// </summary>
        protected void updateElementPosition(CarouselItem item, double position, string placement)
        {
            Point pt = calculatePoint(position, placement);

            item.SetValue(Canvas.LeftProperty, pt.X);
            item.SetValue(Canvas.TopProperty, pt.Y);

            // Scale items depending on their position and placement

            ScaleTransform st = (item.LayoutTransform as TransformGroup).Children[0] as ScaleTransform;

            if (placement == BACK)
            {
                st.ScaleX = 0.9 - Math.Sin(position * Math.PI) * 0.35;
                st.ScaleY = 0.9 - Math.Sin(position * Math.PI) * 0.35;
                item.Opacity = 0.7 - Math.Sin(position * Math.PI) * 0.2;
            }
            else
            {
                st.ScaleX = 1 + Math.Sin(position * Math.PI) * 0.15;
                st.ScaleY = 1 + Math.Sin(position * Math.PI) * 0.15;
                item.Opacity = 0.6 + Math.Sin(position * Math.PI) * 0.4;
            }
        }

        /// <summary>
        /// x runs linearly across animatableWidth, and y follows a half-sine of height
        /// animatableHeight. Front y is multiplied by five, so with height 20 the centre is at 100
        /// and the ends at 0. Back y becomes 1 - y, so its centre rises to -19 while its ends sit
        /// at 1.
        /// </summary>
        protected Point calculatePoint(double position, string placement)
        {
            double x = animatableWidth * position;
            double y = animatableHeight * Math.Sin(position * Math.PI);

            if (placement == BACK)
                y = 1 - y;

            if (placement == FRONT)
                y *= 5;

            return new Point(x, y);
        }

        int lastCalculatedAtIndex = -1;

        /// <summary>
        /// Signed shortest distance around the ring from the front row's centre entry,
        /// FrontItems[2], to SelectedIndex; a positive result means the selection lies to the
        /// right. It returns 0 in the flat view.
        /// </summary>
        protected int calculateIndexDiff()
        {
            int diff;

            if (FrontItems.Count == 0)
                return 0;

            int frontIndex = Items.IndexOf(FrontItems[(numFrontItems + 2 + 1) / 2 - 1]); // rounded (n + 1) / 2
            diff = FindContinuousDistance(SelectedIndex, frontIndex, Items.Count);
            lastCalculatedAtIndex = SelectedIndex;

            _indexDiff = diff;

            return diff;
        }

        /// <summary>
        /// Takes num1 - num2 and wraps it so its size is at most half the ring. With 10 items, 9
        /// and 1 give 8, which wraps to -2; 1 and 9 give +2. A distance of exactly half, such as 5
        /// of 10, keeps its sign.
        /// </summary>
        private int FindContinuousDistance(int num1, int num2, int total)
        {
            int diff = 0;

            diff = num1 - num2;
            if (Math.Abs(diff) <= total / 2)
                return diff;

            if (diff < 0)
                return diff + total;
            else
                return diff - total;
        }

        /// <summary>
        /// Gives 1 at f = 1, about 0.29 at f = 0.5 and 0 at f = 0.
        /// </summary>
        protected double easingFunction(double fraction)
        {
            return (1 - Math.Sin((1 - fraction) * Math.PI / 2));
        }

        /// <summary>
        /// Removes the first numItems entries. Collection.RemoveAt throws if fewer entries exist.
        /// </summary>
        public static void CollectionRemove(Collection<Object> items, int numItems)
        {
            for (int i = 0; i < numItems; i++)
                items.RemoveAt(0);
        }

        /// <summary>
        /// Appends at most count items from aList, starting at startIndex and stopping at the end
        /// of aList. It does nothing when either list is null.
        /// </summary>
        public static void CollectionCopy(Collection<Object> aList, Collection<Object> bList, int startIndex, int count)
        {
            if (aList != null && bList != null)
                for (int i = startIndex; i < startIndex + count && i < aList.Count; i++)
                    bList.Add(aList[i]);
        }
        #endregion virtual tree handling


    }
}
