/*
 * Plays a movie inside a templated control. OnApplyTemplate looks up the named template parts and
 * wires the buttons and media events. Load, Play, Pause and Stop then drive the MediaElement and
 * keep IsPlaying in step with it. A 0.1-second DispatcherTimer, started in the constructor, widens
 * the scrubber fill to match the playback position while IsPlaying is true. Playback begins when
 * the MediaElement raises Loaded, or when Source changes after the template is applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DorreVan.Common;
using ExperienceCenter;
using ExperienceCenter.Common;
using IXVEVO.DALRITO.DorreVan.Utility;
using DorreVan.Common.LogManager;
using DorreVan.Common.Utility;
using DorreVan.Common.UI;
using DorreVan.ECenter.ECLibrary;

namespace ExperienceCenter.Controls
{
	public class MoviePlayer : ContentControl
	{

		/// <summary>
		/// Runs on the UI thread for the control's whole life; its ticks do nothing until a
		/// template is applied and playback is on.
		/// </summary>
		protected System.Windows.Threading.DispatcherTimer dt = new System.Windows.Threading.DispatcherTimer();

		private MediaElement _player;

		private Button _playButton;
		private Button _pauseButton;
		private Button _volumeButton;

		private FrameworkElement _scrubber;
		private FrameworkElement _scrubberInside;
		private FrameworkElement _volumeControl;

		private TextBlock _loadingText;

		static MoviePlayer()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MoviePlayer),
				new FrameworkPropertyMetadata(typeof(MoviePlayer)));
		}

		// Constructs a new player component for controlling a media element.
		public MoviePlayer()
		{
			dt.Interval = TimeSpan.FromSeconds(0.1);
			dt.Tick += new EventHandler(UpdateScrubber);
			dt.Start();
		}

		// Gets the internal media elements and ties function handlers to the buttons.
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			
			_player = (MediaElement)Template.FindName("PART_MediaElement", this);
			
			_playButton		= (Button)	  Template.FindName("PART_PlayButton", this);
			_pauseButton	= (Button)	  Template.FindName("PART_PauseButton", this);
			_volumeButton	= (Button)	  Template.FindName("PART_VolumeButton", this);
			
			_scrubber		= (FrameworkElement)	Template.FindName("PART_Scrubber", this);
			_scrubberInside = (FrameworkElement)	Template.FindName("PART_ScrubberFill", this);
			_volumeControl  = (FrameworkElement)	Template.FindName("PART_VolumeControl", this);
			
			_loadingText = (TextBlock) Template.FindName("PART_LoadingText", this);

			// Only the media element, the three buttons and the scrubber are checked here; the
			// fill, the volume panel and the loading text are not.
			if (_player == null ||
				_pauseButton == null ||
				_playButton == null ||
				_volumeButton == null ||
				_scrubber == null)
				throw new Exception("Required template parts could not be loaded");

			_player.MediaFailed += new EventHandler<ExceptionRoutedEventArgs>(OnMediaFailed);
			_player.Loaded		+= new RoutedEventHandler(OnMediaLoaded);
			
			_playButton.Click	+= new RoutedEventHandler(OnClickPlay);
			_pauseButton.Click	+= new RoutedEventHandler(OnClickPause);
			_volumeButton.Click += new RoutedEventHandler(OnClickVolume);
		}

		#region Control button click handlers

		private void OnClickPlay(object o, RoutedEventArgs e)
		{
			Play();
		}

		private void OnClickPause(object o, RoutedEventArgs e)
		{
			Pause();
		}

		private void OnClickVolume(object o, RoutedEventArgs e)
		{
			// Toggles between Collapsed and Visible; a Hidden panel counts as not Collapsed and
			// becomes Collapsed.
			_volumeControl.Visibility = (_volumeControl.Visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed);
		}

		#endregion

		#region General event handlers

		private void OnMediaFailed(object o, ExceptionRoutedEventArgs e)
		{
			_loadingText.Text = "There was a problem loading the movie (NOT TRANSLATED).";
			_loadingText.Text = ECDataLocalizedResources.MovieLoadProblemText;
		}

		private void OnMediaLoaded(object o, RoutedEventArgs e)
		{
			Load();
		}

		/// <summary>
		/// Example: at 30 s of a 120 s movie, percent is 0.25, so a 400-pixel scrubber gets a
		/// 100-pixel fill. It waits until NaturalDuration has a TimeSpan, which it lacks before the
		/// media has opened.
		/// </summary>
		private void UpdateScrubber(object o, EventArgs e)
		{
			if (_scrubber == null || !IsPlaying)
				return;

			double percent;

			if (_player.NaturalDuration.HasTimeSpan == false)
				return;

			percent = _player.Position.TotalMilliseconds / _player.NaturalDuration.TimeSpan.TotalMilliseconds;

			_scrubberInside.Width = (percent) * (_scrubber.ActualWidth);
		}

		#endregion

		public void Load()
		{
			// Before OnApplyTemplate there is no media element, so a Source set early is skipped
			// here and playback starts later from the element's Loaded event.
			if (_player == null)
			{
				return;
			}

			Play();
		}

		public void Play()
		{
			// MediaElement accepts Play and Pause calls only in Manual mode, so an automatic Play
			// behavior is switched over before the first call; other modes are left as they are.
			if (_player.LoadedBehavior == MediaState.Play)
				_player.LoadedBehavior = MediaState.Manual;
			_player.Play();
			IsPlaying = true;
		}

		public void Pause()
		{
			_player.Pause();
			IsPlaying = false;
		}
		
		public void Stop()
		{
			if (_player == null)
				return;

			// Any exception from stopping is swallowed, so IsPlaying is still cleared.
			try
			{
				_player.Stop();
			}
			catch
			{
			}

			IsPlaying = false;
		}

		#region Dependency Properties

		public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(MoviePlayer), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSourceChanged)));
		public Uri Source
		{
			get { return (Uri)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}
		/// <summary>
		/// Every Source change starts playback again through Load, once the template is applied.
		/// </summary>
		private static void OnSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			MoviePlayer player = (MoviePlayer)o;
			player.Load();
		}

		// Determines the initial volume of the player, and exposes the volume as a dependency property
		public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume", typeof(double), typeof(MoviePlayer), new FrameworkPropertyMetadata(0.3));
		public double Volume
		{
			get { return (double)GetValue(VolumeProperty); }
			set { SetValue(VolumeProperty, value); }
		}

		/// <summary>
		/// Set only by Play, Pause and Stop; the timer moves the scrubber only while it is true.
		/// </summary>
		public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register("IsPlaying", typeof(bool), typeof(MoviePlayer), new FrameworkPropertyMetadata(false));
		public bool IsPlaying
		{
			get { return (bool)GetValue(IsPlayingProperty); }
			set { SetValue(IsPlayingProperty, value); }
		}

		#endregion
	}
}
