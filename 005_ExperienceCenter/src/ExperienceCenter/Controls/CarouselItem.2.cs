/*
 * Represents one item on the category carousel. It tracks the item's placement, position and
 * visible index, and turns changes of IsSelected into bubbling Selected and Deselected routed
 * events. It also carries class-wide hide and unhide commands, whose parameter must be an
 * ECCategory. An item becomes selected either when IsSelected is set directly or when a render
 * finds its Content is the owning Carousel's SelectedItem. Hiding the selected category moves the
 * carousel's selection first and hands the id to Carousel.PostHide, while other hides and all
 * unhides go straight to ECData.singleton.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using DorreVan.ECenter;
using DorreVan.ECenter.ECLibrary;

namespace ExperienceCenter.Controls
{
    public class CarouselItem:ContentControl
    {

        public int VisibleIndex
        {get { return _visibleIndex; }
            set { _visibleIndex = value; }
        }

        int _visibleIndex;

        /// <summary>
        /// The placement strings compared here are "FRONT", "BACK" and "ALTERNATE VIEW"; an unset
        /// value reads as "FRONT".
        /// </summary>
        public string Placement
        {get 
            {
                if (_placement != null)
                {
                    return _placement;
                }
                else
                {return "FRONT";}}
            set
            {
                _placement = value;
            }
        }

        string _placement;
        public double Position { get { return _position; } set { _position = value; } }
        double _position;
        /// <summary>
        /// Owning carousel, read without null checks in rendering, selection and command handlers,
        /// so it must be assigned before any of them run.
        /// </summary>
        public Carousel Carousel;
        /// <summary>
        /// Set true once the template is applied; Deselected is raised only while this is true.
        /// </summary>
        public bool VisuallyActive;

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected",typeof(bool),typeof(CarouselItem), new FrameworkPropertyMetadata(false, OnIsSelectedChange));
        public bool IsSelected {
            get { return (bool) GetValue(IsSelectedProperty); }
            set {SetValue(IsSelectedProperty,value);}
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, so the else branch handles true to
        /// false. A false-to-true change raises Selected unless the item is at the back, or is an
        /// alternate-view item while the carousel's status is not alternate view. A true-to-false
        /// change raises Deselected for items that are not at the back and are visually active.
        /// </summary>
        public static void OnIsSelectedChange(DependencyObject o,DependencyPropertyChangedEventArgs e) {
            CarouselItem item = (CarouselItem) o;
            if ((bool) e.NewValue && !(bool) e.OldValue) {
                if (item.Placement == "BACK") {
                    return;
                }
                if (item.Placement == "ALTERNATE VIEW" &&
                    item.Carousel.status != "ALTERNATE VIEW") {
                    return;
                }
                try {
                    // An InvalidOperationException thrown while the event is raised or handled is
                    // caught here, and IsSelected stays true.
                    item.RaiseEvent(new RoutedEventArgs(SelectedEvent));
                } catch(System.InvalidOperationException){}
            } else if(item.Placement != "BACK"){
                if (item.VisuallyActive)
                {
                   item.RaiseEvent(new RoutedEventArgs(DeselectedEvent));
                
                }

            }
        }
        
        protected override void OnRender(DrawingContext drawingContext) {
            base.OnRender(drawingContext);
            // This is a reference comparison. A render whose Content is the carousel's selected
            // category marks the item selected and makes it the carousel's front item, while a
            // render never clears selection.
            if (Carousel.SelectedItem == Content) {
                IsSelected = true;
                Carousel.selectedFrontCitem = this;

            }
        }
            

        protected override void OnContentChanged(Object oldContent,Object newContent) {
            base.OnContentChanged(oldContent, newContent);
            // Every content change replaces any existing style with the ecExplodedItem resource,
            // which must resolve from ECenter.singleton or FindResource throws.
            Style=(Style) (DorreVan.ECenter.ECenter.singleton.FindResource("ecExplodedItem")) ;
        }

        public event RoutedEventHandler Selected {
            add { AddHandler(CarouselItem.SelectedEvent, value); }
            remove { RemoveHandler(CarouselItem.SelectedEvent, value); }
        }

        public event RoutedEventHandler Deselected {
            add {AddHandler(CarouselItem.DeselectedEvent, value); }
            remove {RemoveHandler(CarouselItem.DeselectedEvent, value);}
        }
        public static readonly System.Windows.RoutedEvent SelectedEvent = System.Windows.EventManager.RegisterRoutedEvent("Selected",
                                                                                                                RoutingStrategy.Bubble,
                                                                                                                typeof(RoutedEventHandler),
                                                                                                                typeof(CarouselItem));

        public static readonly System.Windows.RoutedEvent DeselectedEvent = System.Windows.EventManager.RegisterRoutedEvent("Deselected",
                                                                                                                RoutingStrategy.Bubble,
                                                                                                                typeof(RoutedEventHandler),
                                                                                                                typeof(CarouselItem));

        #region HideCommand

        static RoutedCommand _hideCommand = new RoutedCommand("HideCommand", typeof(CarouselItem));
        public static RoutedCommand HideCommand {
            get { return _hideCommand; }
        }


        /// <summary>
        /// Hiding is disabled when fewer than two categories are shown, so at least one always
        /// stays visible, and it is also disabled for categories marked Unhideable.
        /// </summary>
        private static void HideCommandCanExecute(Object o, CanExecuteRoutedEventArgs e)
        {
            ECCategory cat = (ECCategory) e.Parameter;
            if (ECData.singleton.ShownCategories.Count < 2)
            {
                e.CanExecute = false;
                return;
            }
            if (cat.Unhideable)
            {
                e.CanExecute = false;
                return;
            }
           
            e.CanExecute = true;
        }

        private static void OnHideCommandExecute(Object o, ExecutedRoutedEventArgs e) {
            CarouselItem item = o as CarouselItem;

            if (item == null) {
                return;
            }
            // Hiding the selected category moves the selection first, skipping one extra place
            // when more than two are shown and then wrapping. With 5 shown and index 3 selected,
            // the index goes 4, then 5, then 0; with 2 shown, index 1 becomes 0. The id goes to
            // PostHide rather than being hidden now.
            if (item.Carousel.SelectedItem.Equals(e.Parameter)) {
                int index = ECData.singleton.ShownCategories.IndexOf((ECCategory) e.Parameter);
                index++;
                if (ECData.singleton.ShownCategories.Count > 2)
                {
                    index++;
                }
                index %= ECData.singleton.ShownCategories.Count;
                item.Carousel.SelectedIndex = index;
                item.Carousel.PostHide = ((ECCategory) e.Parameter).Id;
            }
            else
            {
                ECCategory cat = (ECCategory) e.Parameter;
                ECData.singleton.hide(cat.Id);
            }
        }
        #endregion

        #region UnHide

        static RoutedCommand _unHideCommand = new RoutedCommand("UnHideCommand", typeof(CarouselItem));
        public static RoutedCommand UnHideCommand {
            get { return _unHideCommand; }
        }

        private static void UnHideCommandCanExecute(Object o, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        private static void OnUnHideCommandExecute(Object o, ExecutedRoutedEventArgs e) {
            CarouselItem item = o as CarouselItem;
            if (item == null) {
                return;
            }
            ECCategory cat= (ECCategory) e.Parameter;
            // The category is shown in the data first, and then its id is recorded in PostUnhide
            // for the carousel.
            ECData.singleton.show(cat.Id);
            item.Carousel.PostUnhide = cat.Id;

        }
        #endregion

        static CarouselItem()
        {

            // The item looks up its default template style keyed by its own type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (CarouselItem),
                                                                      new FrameworkPropertyMetadata(
                                                                          typeof (CarouselItem)));

            // Class bindings let every CarouselItem handle these commands when they are routed to
            // it, and o is the handling item.
            CommandManager.RegisterClassCommandBinding(typeof(CarouselItem), new CommandBinding(_hideCommand, OnHideCommandExecute, HideCommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(CarouselItem), new CommandBinding(_unHideCommand, OnUnHideCommandExecute, UnHideCommandCanExecute));

        }

        public CarouselItem() {
            IsHitTestVisible = true;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            VisuallyActive = true; //will be false when created, but enables a 
            //check to see if the items should be active
            ECUtil.HideBoundingBox(this);
        }

    }
}
