/*
 * Turns an experience-center action into a styled button. Setting Action fills in the caption, a
 * default Tag and an icon style, and a click then acts on the action kind. Info actions open
 * through a hidden command shell, and Video raises a routed event for an ancestor to handle.
 * Support, Updates and Launch go straight to the shared UniversalLauncher. Remove and
 * RemoveLocalContent first show a Yes/No panel and keep the parameter in a field, so the callback
 * that runs after the answer acts on the value from the click. Every path that starts a command
 * first calls previewCommand, which can show the raw command to content authors.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Media;
using DorreVan.Common;
using ExperienceCenter;
using Microsoft.Win32;
using DorreVan.ECenter.ECLibrary;
using System.Windows.Data;
using IXVEVO.DALRITO.DorreVan.Utility;
using DorreVan.Common.Utility;


namespace ExperienceCenter.Controls
{
	public partial class ActionButton : Button
	{
		private static void ActionPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var ab = (ActionButton)obj;
			var action = (ECAction)e.NewValue;
			// The new value is used without a null check, so Action must always be set to a real
			// action.
			ab.Content = action.Title;
			// A Tag set before Action is kept; otherwise the Tag becomes the kind name, e.g.
			// "Video", which OnRender reads.
			if (ab.Tag == null)
				ab.Tag = action.Kind.ToString();
			// Remove and RemoveLocalContent share one icon, and a kind with no case keeps its
			// previous IconStyle. FindResource throws if the style key is not found anywhere up
			// the resource lookup.
			switch (ab.Action.Kind)
			{
					case ECAction.ActionKind.BestLink:
						ab.IconStyle = (Style)ab.FindResource("ecInfoIcon");
						break;

					case ECAction.ActionKind.Media:
						ab.IconStyle = (Style)ab.FindResource("ecVideoIcon");
						break;

					case ECAction.ActionKind.Launch:
						ab.IconStyle = (Style)ab.FindResource("ecLaunchIcon");
						break;

					case ECAction.ActionKind.Install:
						ab.IconStyle = (Style)ab.FindResource("ecCDIcon");
						break;

					case ECAction.ActionKind.Remove:
						ab.IconStyle = (Style)ab.FindResource("ecRemoveIcon");
						break;

					case ECAction.ActionKind.None:
						ab.IconStyle = (Style)ab.FindResource("ecRemoveIcon");
						break;

					case ECAction.ActionKind.Modify:
						ab.IconStyle = (Style)ab.FindResource("ecChangeIcon");
						break;
        }
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
            // Checked on every render: a Video action whose Tag reads "Video", including a Tag
            // defaulted from the kind, is disabled, and any other combination is set back to
            // enabled, replacing an IsEnabled value set elsewhere.
            if ((this.Tag != null) && ((this.Tag.ToString() == "Video") && (this.Action.Kind == ECAction.ActionKind.Media)))
            {
                this.IsEnabled = false;
            }
            else
            {
                this.IsEnabled = true;
            }
		}
	}
}
