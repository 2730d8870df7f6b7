/*
 * Defines one carousel entry that tracks its placement, visible index and position, turns changes
 * of its IsSelected dependency property into bubbling Selected and Deselected routed events, and
 * handles the class-wide hide and unhide commands. Each item holds its owning Carousel. Rendering
 * compares the carousel's selected item with this item's content to mark itself selected. The
 * command handlers read and update the shared ECData.singleton list of shown categories and the
 * carousel's selection.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using ExperienceCenter;
using DorreVan.ECenter.ECLibrary;
using DorreVan.Common.Utility.Logging;

namespace ExperienceCenter.Controls
{
	public partial class CarouselItem : ContentControl 
	{
        int   _visibleIndex;
        string _placement;

        /// <summary>
        /// Must be assigned before the item renders or handles a hide or unhide command, since
        /// OnRender and both command handlers dereference it.
        /// </summary>
        public Carousel Carousel;
        /// <summary>
        /// Starts false and becomes true only in OnApplyTemplate, so until the template is applied,
        /// deselections raise no Deselected event.
        /// </summary>
        public bool     VisuallyActive;
        double _position;
        public static readonly DependencyProperty IsSelectedProperty;
        public static readonly RoutedEvent SelectedEvent;
        public static readonly RoutedEvent DeselectedEvent;

        public int VisibleIndex
        {
            set {_visibleIndex = value;}
            get {return _visibleIndex;}
        }
        public string Placement
        {
            set {_placement = value;}
            // A null placement reads as FRONT, so an item whose placement was never set is treated
            // as a front item by the selection logic.
            get {
                if (_placement != null)
                    return _placement;
                else
                    return "FRONT"; }
        }
        public double Position
        {
            set { _position = value; }
            get { return _position; }
        }

		public bool IsSelected
		{
			get {return (bool)GetValue(IsSelectedProperty);}
			set {SetValue(IsSelectedProperty, value);}
		}

		public event RoutedEventHandler Selected
		{
			add		{AddHandler(SelectedEvent, value);}
			remove	{RemoveHandler(SelectedEvent, value);}
		}

        public event RoutedEventHandler Deselected
        {
            add { AddHandler(DeselectedEvent, value); }
            remove { RemoveHandler(DeselectedEvent, value); }
        }  
       
        // Handle the OnIsSelectedChange event to fire Selected and Deselected events when IsSelected changes.
        public static void
            OnIsSelectedChange(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // convert the dependency object to the carousel item it must be
            CarouselItem ci = (CarouselItem)o;

            // The callback runs only when the value actually changes, so this branch is a
            // false-to-true selection and the else branch a true-to-false deselection.
            if ((bool)e.NewValue == true && (bool)e.OldValue == false)
            {
                // its a new selection,see if we actually want to respond
                
                // ignore new selections on back items
                if (ci.Placement == "BACK")
                    return;
                //Alternate view treated like back items in IsSelectedChanged
                if(ci.Placement == "ALTERNATE VIEW" && ci.Carousel.status != "ALTERNATE VIEW")
                    return;

                try {
                    ci.RaiseEvent(new RoutedEventArgs(SelectedEvent));
                }
                catch (System.InvalidOperationException e1)
                {
                    // Log.HandleException decides whether the exception is rethrown; when it
                    // returns false, the failed Selected event is dropped.
                    Boolean trow = Log.HandleException(e1, MethodBase.GetCurrentMethod().DeclaringType);
                    if (trow)
                        throw;
                }
            }
            else
            {   // its  a deselection, assuming its active, send the event

                // BACK items, and items whose template has not yet been applied, never report a
                // deselection.
                if (ci.Placement == "BACK" || !ci.VisuallyActive)
                    return;

                ci.RaiseEvent(new RoutedEventArgs(DeselectedEvent));
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            
            
            // Compares the content by reference. On a match, every render re-marks the item as
            // selected, which raises Selected only on the first false-to-true change, and records
            // the item as the carousel's selected front item.
            if(Carousel.SelectedItem == this.Content)
            {
                IsSelected = true;
                Carousel.selectedFrontCitem = this;

            }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            // Every content change replaces the style with the ecExplodedItem resource found from
            // the ECenter singleton, which takes precedence over the default style key set in the
            // static constructor.
            Style = (Style)DorreVan.ECenter.ECenter.singleton.FindResource("ecExplodedItem");
        }

		static CarouselItem()
		{
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(CarouselItem), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsSelectedChange)));

            _hideCommand        = new RoutedCommand("HideCommand", typeof(CarouselItem));
            _unHideCommand      = new RoutedCommand("UnHideCommand", typeof(CarouselItem));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(CarouselItem), new FrameworkPropertyMetadata(typeof(CarouselItem)));


            // Set CommandBinding
            CommandManager.RegisterClassCommandBinding(typeof(CarouselItem), new CommandBinding(_hideCommand, OnHideCommandExecute, HideCommandCanExecute));
            // Both commands are bound once for the whole class, so any CarouselItem handles them
            // when they are routed to it; the command objects are created just above because these
            // bindings need them.
            CommandManager.RegisterClassCommandBinding(typeof(CarouselItem), new CommandBinding(_unHideCommand, OnUnHideCommandExecute, UnHideCommandCanExecute));

            // Register Event
            SelectedEvent = EventManager.RegisterRoutedEvent("Selected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CarouselItem));
            DeselectedEvent = EventManager.RegisterRoutedEvent("Deselected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CarouselItem));
 		}

        public CarouselItem()
        {
            IsHitTestVisible = true;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            VisuallyActive = true;
            ECUtil.HideBoundingBox(this);
        }

        static public RoutedCommand HideCommand
        {
            get { return _hideCommand; }
        }

        static private RoutedCommand _hideCommand ;
        static private RoutedCommand _unHideCommand;

        static public RoutedCommand UnHideCommand
        {
            get { return _unHideCommand; }
        }


    }
}
