/*
 * Plays a video using a control template that must supply a MediaElement, play, pause and volume
 * buttons, and a progress track. The button clicks are wired to Play, Pause and a volume-panel
 * toggle. A DispatcherTimer started in the constructor ticks every tenth of a second for the
 * control's lifetime and resizes the progress fill while IsPlaying is true. Playback starts
 * whenever Source changes or the MediaElement finishes loading, both through Load, which does
 * nothing until the template has been applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DorreVan.Common.Utility.Logging;

namespace ExperienceCenter.Controls
{
    public partial class MoviePlayer : ContentControl
    {
        public static readonly DependencyProperty SourceProperty;
        public static readonly DependencyProperty VolumeProperty;
        public static readonly DependencyProperty IsPlayingProperty;

        // the interior elements of the control;
        // these get set when we override the template.

        private MediaElement       _player;
        private Button             _playButton;
        private Button             _pauseButton;
        private Button             _volumeButton;

        private FrameworkElement   _scrubber;
        private FrameworkElement   _scrubberInside;
        private FrameworkElement    _volumeControl;
        private TextBlock           _loadingText;
        
        static MoviePlayer()
        {
            SourceProperty = DependencyProperty.Register("Source", typeof(Uri),
               typeof(MoviePlayer), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSourceChanged)));
            
           // Volume defaults to 0.3 and IsPlaying to false. Neither property has a change
           // callback, so setting them does not by itself start, stop or change playback.
           VolumeProperty = DependencyProperty.Register("Volume", typeof(double),
               typeof(MoviePlayer), new FrameworkPropertyMetadata((double)0.3,
               FrameworkPropertyMetadataOptions.None));
           IsPlayingProperty = DependencyProperty.Register("IsPlaying", typeof(bool),
               typeof(MoviePlayer), new FrameworkPropertyMetadata((bool)false,
               FrameworkPropertyMetadataOptions.None));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(MoviePlayer), new FrameworkPropertyMetadata(typeof(MoviePlayer)));
        }


        protected DispatcherTimer dt = new DispatcherTimer();
        public MoviePlayer() {
            dt.Interval = TimeSpan.FromSeconds(.1);
            dt.Tick += new EventHandler(UpdateScrubber);
            dt.Start();
        }

        public override void OnApplyTemplate()
        { 
            base.OnApplyTemplate();

            _player            = (MediaElement)Template.FindName("PART_MediaElement", this);
            _playButton        = (Button)Template.FindName("PART_PlayButton", this);
            _pauseButton       = (Button)Template.FindName("PART_PauseButton", this);
            _volumeButton      = (Button)Template.FindName("PART_VolumeButton", this);
            _scrubber          = (FrameworkElement)Template.FindName("PART_Scrubber", this);
            _scrubberInside    = (FrameworkElement)Template.FindName("PART_ScrubberFill", this);
            _volumeControl     = (FrameworkElement)Template.FindName("PART_VolumeControl", this);
            _loadingText       = (TextBlock)Template.FindName("PART_LoadingText", this);


            // Only these five parts are checked; a template missing any of them fails with an
            // exception rather than producing a partly working player.
            if (_player == null || _pauseButton == null || _playButton == null || _volumeButton == null || _scrubber == null)
            {
                Log.Info("Required template parts could not be loaded, throwing Exception...");
                throw new Exception("Required template parts could not be loaded");
            }

            // Handlers are attached each time a template is applied, to the parts that template
            // created.
            _player.MediaFailed               += new EventHandler<ExceptionRoutedEventArgs>(OnMediaFailed);
            _player.Loaded                    += new RoutedEventHandler(OnMediaLoaded);

            _playButton.Click                 += new RoutedEventHandler(OnClickPlay);
            _pauseButton.Click                += new RoutedEventHandler(OnClickPause);
            _volumeButton.Click               += new RoutedEventHandler(OnClickVolume);
        }

        private void OnMediaFailed(object o, ExceptionRoutedEventArgs e)
        {
            _loadingText.Text = "There was a problem loading the movie (NOT TRANSLATED).";
            _loadingText.Text = DorreVan.ECenter.ECLibrary.ECDataLocalizedResources.MovieLoadProblemText;
        }

        public void Load()
        {
            if (_player == null)
                return;

            Play();
        }

        public void Play()
        {
            // Hack because MediaElement was starting to play before it is positioned correctly 
            if (_player.LoadedBehavior == MediaState.Play)
                _player.LoadedBehavior = MediaState.Manual;
            // Once LoadedBehavior is Manual, the MediaElement follows these explicit Play, Pause
            // and Stop calls, and IsPlaying is set to match so the scrubber timer starts updating.
            _player.Play();
            IsPlaying = true;
            if ((_playButton != null) && (_playButton.Focusable))
                _playButton.Focus();
        }

        public void Pause()
        {
            // Pause moves focus to the pause button, while Play and Stop move it to the play
            // button.
            if ((_pauseButton != null) && (_pauseButton.Focusable))
                _pauseButton.Focus();
            _player.Pause();
            IsPlaying = false;
        }

        public void Stop()
        {
            // Focus is set even when the player does not exist yet, because this runs before the
            // null check.
            if ((_playButton != null) && (_playButton.Focusable))
                _playButton.Focus();

            if (_player == null) 
                return;
           
            try
            {
                _player.Stop();

            }
            catch(Exception e)
            {
                // Log.HandleException decides whether the failure is rethrown; if it is not,
                // IsPlaying is still cleared below.
                Boolean trow= Log.HandleException(e, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                if(trow)
                   throw;
                
            }
            IsPlaying = false;
        }
        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void OnSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            MoviePlayer mp = (MoviePlayer)o;
            // A new Source restarts playback through Load, which does nothing before the template
            // is applied.
            mp.Load();
        }

        public double Volume
        {
            get { return (double)GetValue(VolumeProperty); }
            set { SetValue(VolumeProperty, value); }
        }

        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }
    }
}
