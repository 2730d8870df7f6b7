/*
 * Defines the button sets, icons and answers of the program's message box, and the window that
 * shows them. ShowPanel turns the settings into control visibility, blocks in ShowDialog, then
 * hands the answer to the callback and clears the per-message settings. Every button handler goes
 * through CaptureButtonResult, which records the answer and hides the window, and OnClosing turns
 * a user's close into a hide while the main window is visible or absent. Because the same instance
 * is hidden rather than closed, the message text, buttons, image and callback carry over to the
 * next ShowPanel unless the caller sets them again.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace DorreVan.Common.Utility
{
    /// <summary>
    /// None shows the OK button alone, unless the consent part is shown, in which case no standard
    /// button appears.
    /// </summary>
    public enum AdvisorMessageBoxButton
    {
        None,
        OK,
        OKCancel,
        YesNo,
        YesNoCancel
    }

    public enum AdvisorMessageBoxImage
    {
        None,
        Information,
        Question,
        Warning
    }

    public enum AdvisorMessageBoxResult
    {
        OK,
        Cancel,
        Yes,
        No,
        Abort
    }

    /// <summary>
    /// Called by ShowPanel after the modal loop ends, on the thread that called ShowPanel.
    /// </summary>
    public delegate void AdvisorMessageBoxCallback(AdvisorMessageBoxResult result);

    /// <summary>
    /// The program's message box. Set its texts, buttons and image, then ShowPanel: it is modal,
    /// and once a button closes it, AdvisorMessageBoxResult holds the answer (Abort when the window
    /// is closed without one) and AdvisorMessageBoxCallback is called with it. Closing only hides
    /// the panel, so one panel can be shown again. With strIsPII "Visible" the panel asks for
    /// consent to send personal information through its own Yes and No buttons.
    /// </summary>
    public partial class MessageBoxPanel : Window
    {
        public MessageBoxPanel()
        {
            InitializeComponent();
        }

        public AdvisorMessageBoxButton AdvisorMessageBoxButton { get; set; }

        public AdvisorMessageBoxImage AdvisorMessageBoxImage { get; set; }

        public AdvisorMessageBoxCallback AdvisorMessageBoxCallback { get; set; }

        public AdvisorMessageBoxResult AdvisorMessageBoxResult { get; private set; }

        public string MessageText
        {
            get { return txtMessage.Text; }
            set { txtMessage.Text = value; }
        }

        public string MessageDetail
        {
            get { return txtDetail.Text; }
            set { txtDetail.Text = value; }
        }

        public string HelpLink { get; set; }

        /// <summary>"Visible" shows the consent part; anything else hides it.</summary>
        public string strIsPII { get; set; }

        public DataTemplate ItemTemplate
        {
            get { return lstItems.ItemTemplate; }
            set { lstItems.ItemTemplate = value; }
        }

        public IEnumerable ItemsSource
        {
            get { return lstItems.ItemsSource; }
            set { lstItems.ItemsSource = value; }
        }

        /// <summary>Shows the panel modally, over <paramref name="owner"/> when it is a window.</summary>
        public void ShowPanel(object owner)
        {
            Window ownerWindow = owner as Window;
            // Without a window argument the application's main window becomes the owner, unless
            // this panel is the main window; the owner is set only when visible, since WPF refuses
            // an owner window that has not been shown.
            if (ownerWindow == null && Application.Current != null && Application.Current.MainWindow != this)
            {
                ownerWindow = Application.Current.MainWindow;
            }
            if (ownerWindow != null && ownerWindow.IsVisible)
            {
                Owner = ownerWindow;
            }

            bool pii = "visible".Equals((strIsPII ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
            pnlPII.Visibility = pii ? Visibility.Visible : Visibility.Collapsed;
            AdvisorMessageBoxButton buttons = AdvisorMessageBoxButton;
            // Standard buttons are dropped only when the consent part shows and buttons is None;
            // consent with YesNo still shows Yes and No.
            bool standard = !pii || buttons != AdvisorMessageBoxButton.None;
            btnOK.Visibility = Shown(standard && (buttons == AdvisorMessageBoxButton.None || buttons == AdvisorMessageBoxButton.OK || buttons == AdvisorMessageBoxButton.OKCancel));
            btnStdYes.Visibility = Shown(standard && (buttons == AdvisorMessageBoxButton.YesNo || buttons == AdvisorMessageBoxButton.YesNoCancel));
            btnStdNo.Visibility = btnStdYes.Visibility;
            btnCancel.Visibility = Shown(standard && (buttons == AdvisorMessageBoxButton.OKCancel || buttons == AdvisorMessageBoxButton.YesNoCancel));
            // The detail expander and help line appear only when they have text.
            expDetail.Visibility = Shown(!string.IsNullOrEmpty(MessageDetail));
            runHelp.Text = HelpLink;
            txtHelp.Visibility = Shown(!string.IsNullOrEmpty(HelpLink));
            imgIcon.Source = GetIcon(AdvisorMessageBoxImage);

            // Reset before each showing so an answer from the previous use cannot carry over.
            AdvisorMessageBoxResult = AdvisorMessageBoxResult.Abort;
            // Returns once the panel is hidden, by a button or by the close that OnClosing
            // cancels.
            ShowDialog();

            AdvisorMessageBoxCallback callback = AdvisorMessageBoxCallback;
            if (callback != null)
            {
                callback(AdvisorMessageBoxResult);
            }

            // one panel serves every caller: what this one set goes with its message
            ItemsSource = null;
            ItemTemplate = null;
            MessageDetail = string.Empty;
            HelpLink = null;
            strIsPII = null;
        }

        /// <summary>Takes <paramref name="result"/> as the answer and closes the panel.</summary>
        public void CaptureButtonResult(AdvisorMessageBoxResult result)
        {
            // Set before Hide so ShowPanel reads it as soon as ShowDialog returns.
            AdvisorMessageBoxResult = result;
            Hide();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // The close is cancelled and turned into a hide unless a main window exists and is
            // hidden; only then does the panel really close, after which it cannot be shown again.
            if (Application.Current == null || Application.Current.MainWindow == null || Application.Current.MainWindow.IsVisible)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private static Visibility Shown(bool shown)
        {
            return shown ? Visibility.Visible : Visibility.Collapsed;
        }

        private static BitmapSource GetIcon(AdvisorMessageBoxImage image)
        {
            Icon icon = null;
            switch (image)
            {
                case AdvisorMessageBoxImage.Information: icon = SystemIcons.Information; break;
                case AdvisorMessageBoxImage.Question: icon = SystemIcons.Question; break;
                case AdvisorMessageBoxImage.Warning: icon = SystemIcons.Warning; break;
            }
            // Converts the system icon to a WPF image; None gives no image.
            return icon == null ? null : Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        private void OnOK(object sender, RoutedEventArgs e) { CaptureButtonResult(AdvisorMessageBoxResult.OK); }

        private void OnYes(object sender, RoutedEventArgs e) { CaptureButtonResult(AdvisorMessageBoxResult.Yes); }

        private void OnNo(object sender, RoutedEventArgs e) { CaptureButtonResult(AdvisorMessageBoxResult.No); }

        private void OnCancel(object sender, RoutedEventArgs e) { CaptureButtonResult(AdvisorMessageBoxResult.Cancel); }

        /// <summary>
        /// Answers Abort, the same as closing the window.
        /// </summary>
        private void OnClose(object sender, RoutedEventArgs e) { CaptureButtonResult(AdvisorMessageBoxResult.Abort); }

        private void OnHelp(object sender, RoutedEventArgs e)
        {
            // Opens the link through the shell; the help line shows only when HelpLink has text.
            Process.Start(HelpLink);
        }
    }
}
