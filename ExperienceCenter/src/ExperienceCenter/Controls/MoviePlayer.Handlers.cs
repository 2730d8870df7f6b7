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
using IXVEVO.DALRITO.DorreVan.Utility;
using DorreVan.Common.Utility;
using DorreVan.ECenter.ECLibrary;

namespace ExperienceCenter.Controls
{
	public partial class MoviePlayer : ContentControl
	{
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
	}
}
