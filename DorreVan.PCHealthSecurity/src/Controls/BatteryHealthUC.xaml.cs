/*
 * Shows the battery's charge as a fill shape, moved and stretched in proportion to the charge, and
 * exposes the battery's health, modifier state and related content as change-notifying properties.
 * The constructor takes a monitor and its status object from the factory. OnInitialized, and
 * OnLoaded, then follow one flow: wait for the status's ReadyToBind change if it is not ready;
 * otherwise bind, and either play the intro animation the first time or snap the fill to the
 * current charge. The flag for a completed bind is kept in Application.Current.Properties, so
 * every instance of the control shares it. After binding, status change events keep the properties
 * and the fill current, and Hibernation detaches or reattaches this wiring and turns the monitor
 * off or back to interactive.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DorreVan.Common.Content;
using DorreVan.Common.Interfaces;
using DorreVan.Common.SystemStatus;
using DorreVan.PCHealthSecurity.Lib;
using System.ComponentModel;
using System.Windows.Threading;

namespace DorreVan.PCHealthSecurity.Controls
{
	/// <summary>
	/// Interaction logic for BatteryHealthUC.xaml
	/// </summary>
	public partial class BatteryHealthUC : UserControl, INotifyPropertyChanged, IHibernate
	{
		/// <summary>
		/// Source of the status object and of the associated content list; the same monitor is
		/// switched off and on by hibernation.
		/// </summary>
		private BatteryMonitor _batteryMonitor;
		/// <summary>
		/// Status object taken once in the constructor; its PropertyChanged event drives binding
		/// readiness and all later updates.
		/// </summary>
		private BatteryStatus _batteryStatus;
		/// <summary>
		/// Stays null until Bind runs, and is set back to null when binding is hibernated.
		/// </summary>
		private ReadOnlyCollection<Content> _contentCategoryItems = null;
		private ModifierState _modifierState;

        private BatteryHealth _health;

		/// <summary>
		/// True once Bind has run in this application; it is read back from, and written to, the
		/// shared "BatteryBound" entry so a new instance can skip the intro animation.
		/// </summary>
		private bool _bound = false;

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raises PropertyChanged only when there are subscribers, so setting a property before
        /// anything listens is harmless.
        /// </summary>
        private void NotifyPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }

        }
		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion


        #region API-level DependencyProperties

        /// <summary>
        /// The setter raises a change only when the new collection is a different reference;
        /// assigning the same collection again notifies no one.
        /// </summary>
        public ReadOnlyCollection<Content> ContentCategoryItemsAPIProperty
        {
            get
            {
                return _contentCategoryItems;
            }
            set
            {
                if (_contentCategoryItems != value)
                {
                    _contentCategoryItems = value;
                    NotifyPropertyChanged("ContentCategoryItemsAPIProperty");
                }
            }
        }

        /// <summary>
        /// Mirrors the status's ModifierState and notifies only when the value actually differs.
        /// </summary>
        public ModifierState ModifierStateAPIProperty
        {
            get
            {
                return _modifierState;
            }
            set
            {
                if (_modifierState != value)
                {
                    _modifierState = value;
                    NotifyPropertyChanged("ModifierStateAPIProperty");
                }
            }
        }

        /// <summary>
        /// Mirrors the status's Health, following the same compare-then-notify rule as the other
        /// two properties.
        /// </summary>
        public BatteryHealth HealthAPIProperty
        {
            get
            {
                return _health;
            }
            set
            {
                if (_health != value)
                {
                    _health = value;
                    NotifyPropertyChanged("HealthAPIProperty");
                }
            }
        }

        #endregion



		/// <summary>
		/// Constructor.
		/// </summary>
		public BatteryHealthUC()
		{
            // Both fields are set before InitializeComponent so they are already usable when
            // OnInitialized calls ReadyBinding.
            _batteryMonitor = PCHSFactory.Gadgets.Battery;
			_batteryStatus = _batteryMonitor.GetBatteryStatus();

			InitializeComponent();
		}

        /// <summary>
        /// Same three-way decision as ReadyBinding, but on the cached path it reuses the transforms
        /// already on the fill elements instead of creating new ones.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _batteryStatus.PropertyChanged += new PropertyChangedEventHandler(ListenForL2Changes);

            // Refreshes _bound from the shared flag, because another instance may have bound since
            // this one was created.
            if (Application.Current.Properties.Contains("BatteryBound"))
                _bound = (bool)Application.Current.Properties["BatteryBound"];

            // When the status is not ready, nothing is drawn yet; OnReadyToBind finishes the work
            // once the status reports ready.
            if (!_batteryStatus.ReadyToBind)
            {
                // Will happen the first time the monitor queries info
                _batteryStatus.PropertyChanged += new PropertyChangedEventHandler(OnReadyToBind);
                return;
            }
            else if (!_bound)
            {
                BeginInitAnimation();
                Bind();
                return;
            }

            //coming back from a cached state
            Bind();

            // The intro animation is skipped on this path, so the elements it would have faded in
            // are set to full opacity and the cover text is hidden directly.
            BatteryTextElements.Opacity
                = PercentChargeBack.Opacity
                = BatteryFill.Opacity = 1;

            InitTextBlock.Opacity = 0;

            DoubleAnimation percentAnim = new DoubleAnimation();

            percentAnim.Duration = new Duration(TimeSpan.FromSeconds(0));
            percentAnim.From = -53.0;
            // With a zero duration the fill jumps straight to its target; for a PercentCharge of
            // 0.5 the target is 88 × 0.5 − 53 = −9, and a charge of 0 gives −53, equal to From.
            percentAnim.To = (88.0 * ((double)(Convert.ToDouble(_batteryStatus.PercentCharge) / 1))) + -53.0;

            // Uses the transform defined on fill_top itself; the as-cast yields null if that
            // element carries some other kind of transform.
            TranslateTransform transform1 = fill_top.RenderTransform as TranslateTransform;

            transform1.BeginAnimation(TranslateTransform.XProperty, percentAnim);

            DoubleAnimation percentAnim2 = new DoubleAnimation();

            percentAnim2.Duration = new Duration(TimeSpan.FromSeconds(0));
            percentAnim2.From = 0.02;
            // For a PercentCharge of 0.5 the horizontal scale goes to 1.68 × 0.5 + 0.02 = 0.86; a
            // charge of 0 gives 0.02, equal to From.
            percentAnim2.To = (1.68 * ((double)(Convert.ToDouble(_batteryStatus.PercentCharge) / 1))) + 0.02;

            ScaleTransform transform2 = fill_main.RenderTransform as ScaleTransform;

            transform2.BeginAnimation(ScaleTransform.ScaleXProperty, percentAnim2);
        }

        /// <summary>
        /// Runs the binding flow as soon as the control is initialized, without waiting for it to
        /// be loaded.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (Application.Current.Properties.Contains("BatteryBound")) _bound = (bool)Application.Current.Properties["BatteryBound"];
            ReadyBinding();
        }

        /// <summary>
        /// Shared by OnInitialized and UnHibernateBindingMode; removing a handler that was never
        /// attached has no effect, so the remove-then-add pairs work on the first call as well.
        /// </summary>
        private void ReadyBinding()
        {
            _batteryStatus.PropertyChanged -= ListenForL2Changes;      //prevent dual registration
            _batteryStatus.PropertyChanged += ListenForL2Changes;
            if (!_batteryStatus.ReadyToBind)
            {
                _batteryStatus.PropertyChanged -= OnReadyToBind;
                _batteryStatus.PropertyChanged += OnReadyToBind;
                return;
            }
            else if (!_bound)
            {
                BeginInitAnimation();
                Bind();
                return;
            }

            //coming back from a cached state
            Bind();

            BatteryTextElements.Opacity
                = PercentChargeBack.Opacity
                = BatteryFill.Opacity = 1;

            InitTextBlock.Opacity = 0;

            DoubleAnimation slideAnim = new DoubleAnimation();

            slideAnim.Duration = new Duration(TimeSpan.FromSeconds(0));           
            // No From is given, so the zero-duration animation starts from the transform's base
            // value and lands at once on the charge position, for example −9 at a charge of 0.5.
            slideAnim.To = (88.0 * ((double)(Convert.ToDouble(_batteryStatus.PercentCharge)/1))) + -53.0;

            // Fresh transforms replace whatever was on the fill elements, so no earlier animation
            // is left attached to the new ones.
            TranslateTransform translation = new TranslateTransform();
            fill_top.RenderTransform = translation;
            translation.BeginAnimation(TranslateTransform.XProperty, slideAnim);

            DoubleAnimation scaleAnim = new DoubleAnimation();

            scaleAnim.Duration = new Duration(TimeSpan.FromSeconds(0));
            scaleAnim.To = (1.68 * ((double)(Convert.ToDouble(_batteryStatus.PercentCharge) / 1))) + 0.02;

            ScaleTransform scaling = new ScaleTransform();
            fill_main.RenderTransform = scaling;
            scaling.BeginAnimation(ScaleTransform.ScaleXProperty, scaleAnim);


        }

        /// <summary>
        /// Called on every path once the status is ready, including after waking from hibernation.
        /// </summary>
        private void Bind()
        {
            // Clearing DataContext first makes the bindings re-evaluate even when the same status
            // object is assigned again.
            BatteryView.DataContext = null;
            BatteryView.DataContext = _batteryStatus;
            ModifierStateAPIProperty = _batteryStatus.ModifierState;
            HealthAPIProperty = _batteryStatus.Health;


                // The content list is fetched again on each bind and after every status change
                // event.
                ContentCategoryItemsAPIProperty = _batteryMonitor.GetAssociatedContent().Items;

            _bound = true;
            // Publishing the flag lets later instances know the intro animation has already
            // played.
            Application.Current.Properties["BatteryBound"] = _bound;
        }

        /// <summary>
        /// Three elements fade in over 3 seconds: they stay invisible until 60% (1.8 s) and then
        /// reach full opacity at 3 s. Meanwhile the cover text stays fully visible until 40% (1.2
        /// s) and is gone at 3 s.
        /// </summary>
        private void BeginInitAnimation()
        {
            DoubleAnimationUsingKeyFrames fadeInInit = new DoubleAnimationUsingKeyFrames();
            fadeInInit.Duration = new Duration(TimeSpan.FromSeconds(3));

            // add the key frames
            fadeInInit.KeyFrames.Add(new LinearDoubleKeyFrame(0.0, KeyTime.FromPercent(0.0)));
            fadeInInit.KeyFrames.Add(new LinearDoubleKeyFrame(0.0, KeyTime.FromPercent(.6)));
            fadeInInit.KeyFrames.Add(new LinearDoubleKeyFrame(1.0, KeyTime.FromPercent(1.0)));

            // start the animation
            BatteryTextElements.BeginAnimation(OpacityProperty, fadeInInit);

            DoubleAnimationUsingKeyFrames percentTextIn = new DoubleAnimationUsingKeyFrames();
            percentTextIn.Duration = new Duration(TimeSpan.FromSeconds(3));

            // add the key frames
            percentTextIn.KeyFrames.Add(new LinearDoubleKeyFrame(0.0, KeyTime.FromPercent(0.0)));
            percentTextIn.KeyFrames.Add(new LinearDoubleKeyFrame(0.0, KeyTime.FromPercent(.6)));
            percentTextIn.KeyFrames.Add(new LinearDoubleKeyFrame(1.0, KeyTime.FromPercent(1.0)));

            // start the animation
            PercentChargeBack.BeginAnimation(OpacityProperty, percentTextIn);

            DoubleAnimationUsingKeyFrames chargeIconIn = new DoubleAnimationUsingKeyFrames();
            chargeIconIn.Duration = new Duration(TimeSpan.FromSeconds(3));

            // add the key frames
            chargeIconIn.KeyFrames.Add(new LinearDoubleKeyFrame(0.0, KeyTime.FromPercent(0.0)));
            chargeIconIn.KeyFrames.Add(new LinearDoubleKeyFrame(0.0, KeyTime.FromPercent(.6)));
            chargeIconIn.KeyFrames.Add(new LinearDoubleKeyFrame(1.0, KeyTime.FromPercent(1.0)));

            // start the animation
            BatteryFill.BeginAnimation(OpacityProperty, chargeIconIn);


            DoubleAnimationUsingKeyFrames fadeOutCover = new DoubleAnimationUsingKeyFrames();
            // Only the cover fade carries a Completed handler, so the fill starts growing only
            // after the whole 3-second fade.
            fadeOutCover.Completed += InitTextFade_Completed;
            fadeOutCover.Duration = new Duration(TimeSpan.FromSeconds(3));

            // add the key frames
            fadeOutCover.KeyFrames.Add(new LinearDoubleKeyFrame(1.0, KeyTime.FromPercent(0.0)));
            fadeOutCover.KeyFrames.Add(new LinearDoubleKeyFrame(1.0, KeyTime.FromPercent(.4)));
            fadeOutCover.KeyFrames.Add(new LinearDoubleKeyFrame(0.0, KeyTime.FromPercent(1.0)));

            // start the animation
            InitTextBlock.BeginAnimation(OpacityProperty, fadeOutCover);

        }

        /// <summary>
        /// Grows the fill over 2 seconds from the empty position (−53, scale 0.02) to the charge
        /// position; at a charge of 0.5 that ends at −9 and 0.86.
        /// </summary>
        private void InitTextFade_Completed(object sender, EventArgs e)
        {
            DoubleAnimation slideAnim = new DoubleAnimation();

            slideAnim.Duration = new Duration(TimeSpan.FromSeconds(2));
            slideAnim.From = -53;
            slideAnim.To = (88.0 * ((double)(Convert.ToDouble(_batteryStatus.PercentCharge) / 1))) + -53.0;
            // A deceleration ratio of 1 makes the whole 2-second move slow down continuously
            // toward its end.
            slideAnim.DecelerationRatio = 1;

            TranslateTransform translation = new TranslateTransform();
            fill_top.RenderTransform = translation;
            translation.BeginAnimation(TranslateTransform.XProperty, slideAnim);

            DoubleAnimation scaleAnim = new DoubleAnimation();

            scaleAnim.Duration = new Duration(TimeSpan.FromSeconds(2));
            scaleAnim.From = 0.02;
            scaleAnim.To = (1.68 * ((double)(Convert.ToDouble(_batteryStatus.PercentCharge) / 1))) + 0.02;
            scaleAnim.DecelerationRatio = 1;

            ScaleTransform scaling = new ScaleTransform();
            fill_main.RenderTransform = scaling;
            scaling.BeginAnimation(ScaleTransform.ScaleXProperty, scaleAnim);


        }



        /// <summary>
        /// Listens to every status change but acts only when ReadyToBind itself changed and is now
        /// true.
        /// </summary>
        private void OnReadyToBind(object sender, PropertyChangedEventArgs e)
        {

            if (e.PropertyName.Equals("ReadyToBind") && _batteryStatus.ReadyToBind)
            {
                // Bind and the intro animation touch UI elements, so they are queued on the
                // control's dispatcher instead of running on whichever thread raised the event.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate(object arg)
                {
                    Bind();
                    BeginInitAnimation();
                    return null;
                }, null);
            }

        }

        /// <summary>
        /// Keeps the control current after binding: two properties are copied directly, and a
        /// charge change redraws the fill.
        /// </summary>
        private void ListenForL2Changes(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ModifierState":
                    this.ModifierStateAPIProperty = _batteryStatus.ModifierState;
                    break;
                case "Health":
                    this.HealthAPIProperty = _batteryStatus.Health;
                    break;
                case "PercentCharge":
                    // The fill redraw is queued on the dispatcher and snaps to the new charge with
                    // zero-duration animations on fresh transforms, the same calculation used on
                    // the cached path.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate(object arg)
                    {
                        DoubleAnimation slideAnim = new DoubleAnimation();

                        slideAnim.Duration = new Duration(TimeSpan.FromSeconds(0));
                        slideAnim.To = (88.0 * ((double)(Convert.ToDouble(_batteryStatus.PercentCharge) / 1))) + -53.0;

                        TranslateTransform translation = new TranslateTransform();
                        fill_top.RenderTransform = translation;
                        translation.BeginAnimation(TranslateTransform.XProperty, slideAnim);

                        DoubleAnimation scaleAnim = new DoubleAnimation();

                        scaleAnim.Duration = new Duration(TimeSpan.FromSeconds(0));
                        scaleAnim.To = (1.68 * ((double)(Convert.ToDouble(_batteryStatus.PercentCharge) / 1))) + 0.02;

                        ScaleTransform scaling = new ScaleTransform();
                        fill_main.RenderTransform = scaling;
                        scaling.BeginAnimation(ScaleTransform.ScaleXProperty, scaleAnim);
                        return null;
                    }, null);
                    break;
            }

            // Runs for every property name, including ones not handled above, so any status change
            // refreshes the content list.
            ContentCategoryItemsAPIProperty = _batteryMonitor.GetAssociatedContent().Items;
        }

        #region IHibernate Members

        /// <summary>
        /// Holds the current mode as a flag combination; NullHibernateMode means fully awake.
        /// </summary>
        HibernateMode hmHibernate = HibernateMode.NullHibernateMode;
        public HibernateMode Hibernation
        {
            get
            {
                return hmHibernate;
            }
            set
            {
                // Setting the current mode again does nothing, so no step runs twice.
                if (hmHibernate == value) return;

                // Waking undoes each flag set in the old mode, in the reverse order of
                // hibernation: UI elements, then services, then binding.
                if (value == HibernateMode.NullHibernateMode)
                {
                    if ((hmHibernate & HibernateMode.UIElementMode) == HibernateMode.UIElementMode)
                        this.UnHibernateUIElementMode();

                    if ((hmHibernate & HibernateMode.ServicesMode) == HibernateMode.ServicesMode)
                        this.UnHibernateServicesMode();

                    if ((hmHibernate & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                        this.UnHibernateBindingMode();
                }
                else
                {
                    // Going from one non-null mode to another runs only the hibernate steps for
                    // the new flags; no un-hibernate step runs unless the new value is
                    // NullHibernateMode.
                    if ((value & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                        this.HibernateBindingMode();

                    if ((value & HibernateMode.ServicesMode) == HibernateMode.ServicesMode)
                        this.HibernateServicesMode();

                    if ((value & HibernateMode.UIElementMode) == HibernateMode.UIElementMode)
                        this.HibernateUIElementMode();
                }

                hmHibernate = value;
            }
        }

        /// <summary>
        /// Detaches both status handlers so no binding or redraw happens while hibernated, then
        /// clears the data context and the content list.
        /// </summary>
        private void HibernateBindingMode()
        {
            _batteryStatus.PropertyChanged -= OnReadyToBind;
            _batteryStatus.PropertyChanged -= ListenForL2Changes;

            BatteryView.DataContext = null;

            ContentCategoryItemsAPIProperty = null;

            // Stops monitoring after the handlers are detached; UnHibernateBindingMode sets the
            // monitor back to interactive.
            _batteryMonitor.SetMode(MonitoringMode.Off);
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
            // Reattaches the handlers and rebinds through the same three-way check; because the
            // shared flag is already true, this takes the cached path and skips the intro
            // animation.
            ReadyBinding();

            _batteryMonitor.SetMode(MonitoringMode.Interactive);
  
        }
        #endregion

    }
}
