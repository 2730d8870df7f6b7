using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DorreVan.Common.Interfaces;
using DorreVan.Common.Utility;
using DorreVan.Common.Utility.Logging;

namespace DorreVan
{
    /// <summary>
    /// The main window: a dock with a button per pillar, and the active pillar's page beside it.
    /// A pillar is hibernated when another is shown in its place (not before it has been shown:
    /// a pillar loads what its hibernation stops only after it has started).
    /// </summary>
    public partial class MainFrame : Window, IMainFrame
    {
        private readonly Dictionary<string, IPillar> pillars = new Dictionary<string, IPillar>();
        private IPillar activePillar;
        private MessageBoxPanel messageBox;

        public MainFrame()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Joins each pillar to the frame (MainFrame, Init, Load), gives it a dock button, and
        /// shows the first.
        /// </summary>
        public void AddPillars(IEnumerable<IPillar> newPillars)
        {
            foreach (IPillar pillar in newPillars)
            {
                pillar.MainFrame = this;
                pillar.Init();
                pillar.Load();
                pillars[pillar.UID] = pillar;
                dock.Children.Add(CreateDockButton(pillar));
                if (activePillar == null)
                {
                    ActivatePillarByParam(pillar.UID, null);
                }
            }
        }

        private Button CreateDockButton(IPillar pillar)
        {
            StackPanel face = new StackPanel();
            try
            {
                face.Children.Add(new Image { Source = new BitmapImage(new Uri(pillar.PathImageBttn, UriKind.RelativeOrAbsolute)), Width = 48, Height = 48 });
            }
            catch (Exception ex)
            {
                Log.Error("No dock image for " + pillar.UID + ": " + ex.Message);
            }
            face.Children.Add(new TextBlock { Text = pillar.TextImageBttn, TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center });

            Button button = new Button { Content = face, Margin = new Thickness(4), Padding = new Thickness(4) };
            button.Click += delegate { ActivatePillarByParam(pillar.UID, null); };
            return button;
        }

        #region IMainFrame

        /// <summary>Shows the pillar <paramref name="pillarUid"/> and hands it <paramref name="param"/>.</summary>
        public void ActivatePillarByParam(string pillarUid, object param)
        {
            IPillar pillar;
            if (!pillars.TryGetValue(pillarUid, out pillar))
            {
                Log.Error("No pillar " + pillarUid);
                return;
            }

            if (activePillar != pillar)
            {
                if (activePillar != null)
                {
                    activePillar.Hibernation = HibernateMode.FullHibernateMode;
                }
                activePillar = pillar;
                pillar.Hibernation = HibernateMode.NullHibernateMode;
            }
            if (pillarFrame.Content != pillar)
            {
                // the pillar's own page, also when one of its pages is shown
                pillarFrame.Navigate(pillar);
            }
            pillar.ActivateByParam(param);
            RedoBackButtons();
        }

        public Window MainFrameHandle
        {
            get { return this; }
        }

        /// <summary>Records a click on <paramref name="sender"/> in the usage log, through the application.</summary>
        public void CreateTrackingRecord(object sender, MouseButtonEventArgs args, object param, object parentWindow)
        {
            FrameworkElement element = sender as FrameworkElement;
            CTrackElementInfo record = new CTrackElementInfo();
            record.ElementName = element == null || string.IsNullOrEmpty(element.Name) ? sender.GetType().Name : element.Name;
            record.ElementType = sender.GetType().Name;
            record.Action = ActionType.click;
            record.TrackTimestamp = DateTime.Now;
            if (param != null)
            {
                record.KeyValuePairs["param"] = param.ToString();
            }
            if (parentWindow != null)
            {
                record.KeyValuePairs["window"] = parentWindow.GetType().Name;
            }
            ((ICeementTracker)Application.Current).TrackCeement(sender, record, false);
        }

        public MessageBoxPanel AdvisorMessageBox
        {
            get
            {
                if (messageBox == null)
                {
                    messageBox = new MessageBoxPanel();
                    messageBox.Owner = this;
                }
                return messageBox;
            }
        }

        /// <summary>
        /// Shows a back button for each ShowXBack property of the active pillar that is true; a
        /// click hands "XBack" to the pillar's ActivateByParam.
        /// </summary>
        public void RedoBackButtons()
        {
            backButtons.Children.Clear();
            if (activePillar == null)
            {
                return;
            }
            foreach (PropertyInfo property in activePillar.GetType().GetProperties())
            {
                if (property.PropertyType == typeof(bool) && property.Name.StartsWith("Show") && property.Name.EndsWith("Back")
                    && (bool)property.GetValue(activePillar, null))
                {
                    string param = property.Name.Substring("Show".Length);
                    IPillar pillar = activePillar;
                    Button back = new Button { Content = "Back", Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) };
                    back.Click += delegate { pillar.ActivateByParam(param); };
                    backButtons.Children.Add(back);
                }
            }
        }

        #endregion
    }
}
