/*
 * Shows one content source in either an embedded Frame or a MoviePlayer, both created once in the
 * constructor and reused. SetType picks the host from a MIME type and loads the current Source
 * into it, so Source must be set before SetType is called. Changing Source alone reloads nothing
 * because its change callback is empty. Stop halts the movie and clears the Frame's page.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DorreVan.ECenter.ECLibrary;

namespace ExperienceCenter.Controls
{
    public class RichMediaChooser : ContentControl
    {
        MoviePlayer moviePlayer;
        Frame htmlContainer;

        public static readonly DependencyProperty SourceProperty;
        
        static RichMediaChooser()
        {
            SourceProperty = DependencyProperty.Register("Source", typeof(Uri),
              typeof(RichMediaChooser), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSourceChanged)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RichMediaChooser), new FrameworkPropertyMetadata(typeof(RichMediaChooser)));
        }

        public RichMediaChooser()
        {
            moviePlayer = new MoviePlayer();
            htmlContainer = new Frame();
            // Border and padding are zeroed so the page fills the area with no frame edge.
            htmlContainer.BorderBrush = null;
            htmlContainer.BorderThickness = new Thickness(0);
            htmlContainer.Padding = new Thickness(0);
        }

        public void SetType(String mimeType)
        {
            //  Content is "Object", which precludes a polymorphic getter method.

            switch (mimeType)  // this needs to match "MimeType" XML attribute
            {
                case "text/html":
                    Content = htmlContainer;
                    htmlContainer.Source = Source;
                    break;

                case "application/x-shockwave-flash":
                    Content = htmlContainer;
                    // Flash content is not opened directly: ECUtil.mapFlashSource combines the
                    // source with the bundled flash.html asset path to give the page the Frame
                    // loads.
                    htmlContainer.Source = ECUtil.mapFlashSource(Source.ToString(), "Pillars\\ECenter\\Assets\\flash.html");
                    break;

                // Any other MIME type, including null, is treated as video.
                default:
                    Content = moviePlayer;
                    moviePlayer.Source = Source;
                    break;
            }
        }

        public void Stop() 
        {
            if (moviePlayer != null)
                moviePlayer.Stop();
            if (htmlContainer != null)
                htmlContainer.Source = null;
        }

        // The URLs have to be *displayed* in the browser exactly as they are entered in the XML, so
        //  escape them after they're read so the DOM is still valid without changing anything for the IE display.
        public string EscapeXmlString(string URL)
        {
            // An ampersand that already starts one of the five predefined XML entities is left
            // alone. Any other ampersand gets amp; inserted after it, turning & into &amp;, and
            // the loop then walks over the inserted letters, none of which is an ampersand.
            // Example: a&b&amp;c becomes a&amp;b&amp;c.
            for (int i = 0; i < URL.Length; i++ )
            {
                if (URL[i] == '&')
                {
                    // The length tests keep Substring inside the string before a whole entity is
                    // compared.
                    if (i + 5 < URL.Length && URL[i + 1] == 'a' && URL.Substring(i, 6) == "&apos;")
                        continue;
                    if (i + 5 < URL.Length && URL[i + 1] == 'q' && URL.Substring(i, 6) == "&quot;")
                        continue;

                    if (i + 3 < URL.Length && URL[i + 1] == 'g' && URL.Substring(i, 4) == "&gt;")
                        continue;
                    if (i + 3 < URL.Length && URL[i + 1] == 'l' && URL.Substring(i, 4) == "&lt;")
                        continue;
                    
                    if (i + 4 < URL.Length && URL[i + 1] == 'a' && URL.Substring(i, 5) == "&amp;")
                        continue;

                    URL = URL.Insert(i + 1, "amp;");
                }
            }
            //  after having been escaped by the XML library, this is back to the un-escaped string.
            URL = URL.Replace("'", "&apos;");
            // Quotes and angle brackets are replaced after the ampersand pass, so the ampersands
            // in the new entities are never escaped a second time.
            URL = URL.Replace(@"""", "&quot;");
            URL = URL.Replace(">", "&gt;");
            URL = URL.Replace("<", "&lt;");
            return URL;
        }

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Does nothing, so a new Source takes effect only on the next SetType call.
        /// </summary>
        private static void OnSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

    }
}
