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
using ExperienceCenter.Common;
using Microsoft.Win32;
using DorreVan.ECenter.ECLibrary;
using System.Windows.Data;
using IXVEVO.DALRITO.DorreVan.Utility;
using DorreVan.Common.LogManager;
using DorreVan.Common.Utility;
using DorreVan.Common.UI;
using DorreVan.cdparser;


namespace ExperienceCenter.Controls
{
	public class ActionButton : Button
	{
        /// <summary>
        /// Parameter of the latest RemoveLocalContent click, read by RemoveECExperience once the
        /// user answers; each such click overwrites it.
        /// </summary>
        private string _ecExperienceParamToDelete;
        /// <summary>
        /// Parameter of the latest Remove click, launched by RunECExperienceParam only when the
        /// user answers Yes.
        /// </summary>
        private string _ecExperienceParamToRun;
        /// <summary>
        /// Changing Action runs ActionPropertyChanged, which derives Content, Tag and IconStyle
        /// from the new action.
        /// </summary>
        public static readonly DependencyProperty ActionProperty = DependencyProperty.Register("Action", typeof(ECAction), typeof(ActionButton), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(ActionPropertyChanged)));

		static ActionButton()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionButton),
				new FrameworkPropertyMetadata(typeof(ActionButton)));
		}

		public ECAction Action
		{
			get { return (ECAction)GetValue(ActionProperty); }
			set { SetValue(ActionProperty, value); }
		}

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
					case ECAction.ActionKind.Info:
						ab.IconStyle = (Style)ab.FindResource("ecInfoIcon");
						break;

					case ECAction.ActionKind.Video:
						ab.IconStyle = (Style)ab.FindResource("ecVideoIcon");
						break;

					case ECAction.ActionKind.Support:
						ab.IconStyle = (Style)ab.FindResource("ecLaunchIcon");
						break;

					case ECAction.ActionKind.Updates:
						ab.IconStyle = (Style)ab.FindResource("ecCDIcon");
						break;

					case ECAction.ActionKind.Remove:
						ab.IconStyle = (Style)ab.FindResource("ecRemoveIcon");
						break;

					case ECAction.ActionKind.RemoveLocalContent:
						ab.IconStyle = (Style)ab.FindResource("ecRemoveIcon");
						break;

					case ECAction.ActionKind.Launch:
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
            if ((this.Tag != null) && ((this.Tag.ToString() == "Video") && (this.Action.Kind == ECAction.ActionKind.Video)))
            {
                this.IsEnabled = false;
            }
            else
            {
                this.IsEnabled = true;
            }
		}

		public Style IconStyle
		{
			get { return (Style)GetValue(IconStyleProperty); }
			set { SetValue(IconStyleProperty, value); }
		}

		public static readonly DependencyProperty IconStyleProperty = DependencyProperty.Register("IconStyle", typeof(Style), typeof(ActionButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

		protected override void OnClick()
		{
			// The base call runs first, so Click handlers and any bound command fire before the
			// action itself.
			base.OnClick();
			switch (this.Action.Kind)
			{
				case ECAction.ActionKind.Info:
					StartProcess(this.Action.Parameter);
					break;

				case ECAction.ActionKind.Video:
					// The action's parent travels as the event source, so the ancestor that
					// handles rich media learns what to open.
					RaiseEvent(new RoutedEventArgs(DorreVan.ECenter.ECenter.OpenRichMediaEvent, Action.Parent));
					break;

				case ECAction.ActionKind.Support:
					previewCommand(this.Action.Parameter);
					UniversalLauncher launcher = UniversalLauncher.Instance; 
					launcher.Launch(this.Action.Parameter);
					break;

				case ECAction.ActionKind.Updates:
					previewCommand(this.Action.Parameter);
					UniversalLauncher launcher2 = UniversalLauncher.Instance;
					launcher2.Launch(this.Action.Parameter);
					break;

				case ECAction.ActionKind.Remove:
					previewCommand(Action.Parameter);
                    // Kept in a field because the confirmation answer arrives later through
                    // RunECExperienceParam.
                    _ecExperienceParamToRun = Action.Parameter.ToString();
					MessageBoxPanel removeContent = new MessageBoxPanel();
					removeContent.AdvisorMessageBoxButton = AdvisorMessageBoxButton.YesNo; //xaml
					removeContent.AdvisorMessageBoxImage = AdvisorMessageBoxImage.Question;
					removeContent.Title = PillarContent.Current.GetNodeValue("Message.UninstallExperience.Title"); //xaml
					removeContent.MessageText = PillarContent.Current.GetNodeValue("Message.UninstallExperience.Body");
					removeContent.AdvisorMessageBoxCallback = new AdvisorMessageBoxCallback(RunECExperienceParam);
					removeContent.SizeToContent = SizeToContent.WidthAndHeight;
					removeContent.ShowPanel(null);
					break;

				case ECAction.ActionKind.RemoveLocalContent:
					// No command preview is shown here because nothing is launched; the answer
					// goes to RemoveECExperience.
					_ecExperienceParamToDelete = Action.Parameter.ToString();
					MessageBoxPanel deleteContent = new MessageBoxPanel();
					deleteContent.AdvisorMessageBoxButton = AdvisorMessageBoxButton.YesNo; 
					deleteContent.AdvisorMessageBoxImage = AdvisorMessageBoxImage.Question;
					deleteContent.Title = PillarContent.Current.GetNodeValue("Message.RemoveExperience.Title"); //xaml
					deleteContent.MessageText = PillarContent.Current.GetNodeValue("Message.RemoveExperience.Body");
					deleteContent.AdvisorMessageBoxCallback = new AdvisorMessageBoxCallback(RemoveECExperience);
					deleteContent.SizeToContent = SizeToContent.WidthAndHeight;
					deleteContent.ShowPanel(null);
					break;

				case ECAction.ActionKind.Launch:
					previewCommand(this.Action.Parameter);
					UniversalLauncher launcher3 = UniversalLauncher.Instance;
					launcher3.Launch(this.Action.Parameter);
					break;
            }
		}

		private void RemoveECExperience(AdvisorMessageBoxResult result)
		{
			// Any answer other than Yes leaves the content untouched.
			if (result != AdvisorMessageBoxResult.YesButtonClicked) return;
			// The shared ECData comes from the "dataProvider" resource found through the element's
			// resource lookup, so the button must sit where that resource is defined.
			ObjectDataProvider _objDataProvider = FindResource("dataProvider") as ObjectDataProvider;
			ECData g_data = _objDataProvider.Data as ECData;

			g_data.remove(_ecExperienceParamToDelete, true);
		}

        private void RunECExperienceParam(AdvisorMessageBoxResult result)
        {
            if (result != AdvisorMessageBoxResult.YesButtonClicked) return;
            UniversalLauncher launcher = UniversalLauncher.Instance;
            launcher.Launch(_ecExperienceParamToRun);
        }


        /// <summary>
        /// Shows the command in a blocking dialog when a debug key exists under the current user's
        /// registry hive or ECUtil.getPreviewCommand() returns true. Every exception, from the
        /// registry or the dialog, is swallowed, so a preview problem never stops the launch that
        /// follows.
        /// </summary>
        private static void previewCommand(string ecommand)
        {
            try
            {
                RegistryKey mykey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\MellaDor\\IXVEVO Advisor\\Pillars\\ECenter\\DebugLaunch");
                if ((mykey != null) || ECUtil.getPreviewCommand())
                {
                    MessageBox.Show("About to try to run this command:\n\n" + ecommand + "\n\nPlease verify cmd if desired via start menu. EC has heuristics to try to get this command to run.\nThis dialog box is meant for authors preview.",
                        "DEBUG MESSAGE", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// Opens Info targets through "cmd /C start", so the shell picks the program for a document
        /// or link. The first quoted argument after start is taken as the window title, which is
        /// why the command comes after the fixed title. Environment variables are expanded first,
        /// e.g. %ProgramFiles% becomes the real folder.
        /// </summary>
        private static Process StartProcess(string command)
        {
            Process proc = null;
            string ecommand = "\"" + System.Environment.ExpandEnvironmentVariables(command) + "\"";
            previewCommand(ecommand);

            try
            {
                ecommand = "\"" + ecommand + "\"";

                ProcessStartInfo info = new ProcessStartInfo();

                info.FileName = @"cmd.exe";
                info.Arguments = "/C start \"IXVEVO Advisor Experience Center\" " + ecommand;
                info.WindowStyle = ProcessWindowStyle.Hidden;
                proc = new Process();
                proc.StartInfo = info;
                proc.Start();
                return proc;
            }
            catch (Exception e)
            {
                // On failure the user sees the command and the error, and null is returned;
                // OnClick does not use the result.
                proc = null;
                MessageBox.Show("Problem running\n\n" + ecommand + "\n\n" + e.Message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return proc;
        }
    }
}
