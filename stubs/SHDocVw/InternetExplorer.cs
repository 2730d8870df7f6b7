// Stand-in for the browser COM object (SHDocVw.InternetExplorer) that CUrlActionHandler (002)
// posts a form through. It is no browser: Navigate writes a page that posts the data to the
// address as soon as it is opened, and hands that page to the system's default browser.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace SHDocVw
{
    public interface InternetExplorer
    {
        void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
    }

    public class InternetExplorerClass : InternetExplorer
    {
        public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            byte[] post = PostData as byte[];
            if (post == null)
            {
                Process.Start(URL);
                return;
            }

            StringBuilder page = new StringBuilder("<html><body onload=\"document.forms[0].submit()\"><form method=\"post\" action=\"")
                .Append(WebUtility.HtmlEncode(URL)).Append("\">");
            foreach (string pair in Encoding.ASCII.GetString(post).Split('&'))
            {
                string[] nameValue = pair.Split(new[] { '=' }, 2);
                page.Append("<input type=\"hidden\" name=\"").Append(WebUtility.HtmlEncode(WebUtility.UrlDecode(nameValue[0])))
                    .Append("\" value=\"").Append(nameValue.Length > 1 ? WebUtility.HtmlEncode(WebUtility.UrlDecode(nameValue[1])) : string.Empty)
                    .Append("\"/>");
            }
            page.Append("</form></body></html>");

            string file = Path.Combine(Path.GetTempPath(), "post-" + Guid.NewGuid().ToString("N") + ".html");
            File.WriteAllText(file, page.ToString());
            Process.Start(file);
        }
    }
}
