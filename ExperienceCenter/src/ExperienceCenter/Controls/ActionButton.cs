/*
 * Provides a button that takes its caption and icon from an action and, when clicked, carries out
 * that action according to its kind. Setting the Action property fills in the content and Tag and
 * picks an icon style. A click then opens a file or link through the command shell, raises a
 * routed media event, or launches the parameter. For Remove and MP kinds, a click first shows a
 * Yes/No panel, and the answer later runs the stored parameter or removes an entry. Before any
 * launch, a shared helper may show a blocking preview of the command.
 */
using DorreVan.Common.Utility;
using DorreVan.Common.Utility.Logging;
using IXVEVO.DALRITO.DorreVan.Utility;
using DorreVan.ECenter;
using DorreVan.ECenter.ECLibrary;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ExperienceCenter.Controls
{
    /// <summary>
    /// The control shows nothing itself: the caption comes from the action title, the icon from
    /// IconStyle, and all behaviour runs through OnClick.
    /// </summary>
    public partial class ActionButton : Button
    {
        #region Private Member

        /// <summary>
        /// Set by an MP click and read later by RemoveECExperience. There is one slot per button,
        /// so a second MP click before the first answer overwrites it.
        /// </summary>
        private string _ecExperienceParamToDelete;
        /// <summary>
        /// Set by a Remove click and read by RunECExperienceParam once the user answers Yes.
        /// </summary>
        private string _ecExperienceParamToRun;

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Every change to this property runs ActionPropertyChanged, which derives Content, Tag and
        /// IconStyle from the new action.
        /// </summary>
        public static readonly DependencyProperty ActionProperty =
            DependencyProperty.Register(
                        "Action",
                        typeof(ECAction),
                        typeof(ActionButton),
                        new FrameworkPropertyMetadata(null, new PropertyChangedCallback(ActionPropertyChanged)));

        /// <summary>
        /// Has no change callback, so setting it only stores the style chosen in
        /// ActionPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty IconStyleProperty =
            DependencyProperty.Register(
                        "IconStyle",
                        typeof(Style),
                        typeof(ActionButton),
                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None)
                        );

        #endregion

        #region Constructor

        static ActionButton()
        {
            // Makes WPF look up the default style keyed by ActionButton instead of the inherited
            // Button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionButton), new FrameworkPropertyMetadata(typeof(ActionButton)));
        }

        #endregion

        #region Properties

        public ECAction Action
        {
            get { return (ECAction)GetValue(ActionProperty); }
            set { SetValue(ActionProperty, value); }
        }

        public Style IconStyle
        {
            get { return (Style)GetValue(IconStyleProperty); }
            set { SetValue(IconStyleProperty, value); }
        }
        #endregion

        protected override void OnClick()
        {
            // The base call raises Click and runs any bound command before the kind-specific step.
            base.OnClick();
            switch (Action.Kind)
            {
                case ECAction.ActionKind.BestLink:
                    StartProcess(Action.Parameter);
                    break;

                case ECAction.ActionKind.Media:
                    // Action.Parent becomes the event source, so handlers higher in the tree
                    // receive the parent item rather than this button.
                    this.RaiseEvent(new RoutedEventArgs(ECenter.OpenRichMediaEvent, this.Action.Parent));
                    break;

                case ECAction.ActionKind.Launch:
                    previewCommand(Action.Parameter);
                    UniversalLauncher.Instance.Launch(Action.Parameter);
                    break;

                case ECAction.ActionKind.Install:
                    previewCommand(Action.Parameter);
                    UniversalLauncher.Instance.Launch(Action.Parameter);
                    break;

                case ECAction.ActionKind.Remove:
                    // The preview appears before the confirmation panel, so in preview mode the
                    // user sees the command even if they later answer No.
                    previewCommand(Action.Parameter);
                    _ecExperienceParamToRun = Action.Parameter.ToString();
                    MessageBoxPanel panel = new MessageBoxPanel();
                    panel.AdvisorMessageBoxButton = AdvisorMessageBoxButton.YesNo;
                    panel.AdvisorMessageBoxImage = AdvisorMessageBoxImage.Warning;
                    panel.Title = PillarContent.Current.GetNodeValue("Message.UninstallExperience.Title");
                    panel.MessageText = PillarContent.Current.GetNodeValue("Message.UninstallExperience.Body");
                    panel.AdvisorMessageBoxCallback = new AdvisorMessageBoxCallback(RunECExperienceParam);
                    panel.SizeToContent = SizeToContent.WidthAndHeight;
                    // Showing the panel does not run anything. The launch happens only in the
                    // callback, which reads the field saved above.
                    panel.ShowPanel(null);
                    break;

                case ECAction.ActionKind.None:
                    // No preview here, because this branch removes an entry instead of running a
                    // command.
                    _ecExperienceParamToDelete = Action.Parameter.ToString();
                    MessageBoxPanel panel1 = new MessageBoxPanel();
                    panel1.AdvisorMessageBoxButton = AdvisorMessageBoxButton.YesNo;
                    panel1.AdvisorMessageBoxImage = AdvisorMessageBoxImage.Warning;
                    panel1.Title = PillarContent.Current.GetNodeValue("Message.RemoveExperience.Title");
                    panel1.MessageText = PillarContent.Current.GetNodeValue("Message.RemoveExperience.Body");
                    panel1.AdvisorMessageBoxCallback = new AdvisorMessageBoxCallback(RemoveECExperience);
                    panel1.SizeToContent = SizeToContent.WidthAndHeight;
                    panel1.ShowPanel(null);
                    break;

                case ECAction.ActionKind.Modify:
                    previewCommand(Action.Parameter);
                    UniversalLauncher.Instance.Launch(Action.Parameter);
                    break;
            }
        }

        private void RemoveECExperience(AdvisorMessageBoxResult result)
        {
            if (result == AdvisorMessageBoxResult.Yes)
            {
                // The true argument is passed through to the data store unchanged. Any answer
                // other than Yes removes nothing.
                ECData.singleton.remove(_ecExperienceParamToDelete, true);
            }
        }

        private void RunECExperienceParam(AdvisorMessageBoxResult result)
        {
            if (result == AdvisorMessageBoxResult.Yes)
            {
                // Runs the parameter saved at click time, not the current Action, so a change to
                // Action while the panel is open does not alter what runs.
                UniversalLauncher.Instance.Launch(_ecExperienceParamToRun);
            }
        }

        private static void previewCommand(string ecommand)
        {
            try
            {
                // Preview mode is on when the registry key exists or the utility flag returns
                // true. The message box blocks, so the caller's launch waits until OK is pressed.
                if (Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MellaDor\IXVEVO Advisor\Pillars\ECenter\DebugLaunch") != null || ECUtil.getPreviewCommand())
                {
                    MessageBox.Show("About to try to run this " +
                        "command:\n\n" + ecommand + "\n\nPlease verify cmd if desired via start menu. EC has heuristics to try to get this command to run.\nThis dialog box is meant for authors preview.",
                        "DEBUG MESSAGE",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                // Errors such as a failed registry read are logged and swallowed. They are
                // rethrown only when Log.HandleException returns true.
                if (Log.HandleException(ex, MethodInfo.GetCurrentMethod().DeclaringType)) throw;
            }
        }

        private static Process StartProcess(string command)
        {
            Process newProcess = null;
            // Expands variables, strips every quote, then wraps the whole result in one pair of
            // quotes. For example, "%WINDIR%\notepad.exe" with WINDIR set to C:\Windows becomes
            // "C:\Windows\notepad.exe".
            String executable = "\"" + Environment.ExpandEnvironmentVariables(command).Replace("\"", "") + "\"";
            previewCommand(executable);
            try
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = "cmd.exe";
                // start reads its first quoted argument as a window title, so the fixed title
                // keeps the quoted path from being taken as the title. /C closes cmd after start
                // returns.
                info.Arguments = "/C start \"IXVEVO Advisor Experience Center\" " + executable;
                // Hides only the cmd window. The program that start opens uses its own window.
                info.WindowStyle = ProcessWindowStyle.Hidden;
                newProcess = new Process();
                newProcess.StartInfo = info;
                newProcess.Start();
            }
            catch (Exception ex)
            {
                // A failed start returns null after the error is logged and shown to the user.
                newProcess = null;
                Log.Error("Problem running " + executable + ":" + ex);
                MessageBox.Show("Problem running\n\n" + executable + "\n\n" + ex.Message,
                    "ERROR",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                if (Log.HandleException(ex, MethodInfo.GetCurrentMethod().DeclaringType)) throw;
            }

            // On success this is the cmd process, not the program it started, and OnClick ignores
            // it.
            return newProcess;
        }

    }
}
