/*
 * Opens URLs in two ways. A single string, or a one-element string array, goes to Process.Start.
 * An array of two or more elements is posted as a form to a new Internet Explorer window. For a
 * post, Execute stores the request in instance fields and starts a thread whose WebNavigate reads
 * them and logs any failure.
 */
using System;
using System.Text;
using SHDocVw;
using DorreVan.Common.Interfaces;
using DorreVan.Common;
using System.Threading;

namespace DorreVan.Common.ActionHandler
{
    public class CUrlActionHandler : ActionHandlerBase
    {
        public const string ACTION_TYPE = "url";

        /// <summary>
        /// Request fields written by Execute and read by WebNavigate on the worker thread, so they
        /// are filled before the thread starts.
        /// </summary>
        private string url;
        private object oBrowserNavFlags;
        private object oFrame;
        private object vPost;
        private object vHeader;

        public override void Execute(object parameter)
        {
            string[] myparams = parameter as string[];
            if (myparams == null && parameter != null)
                System.Diagnostics.Process.Start((string)parameter);
            else
            {
                // An empty array reaches myparams[0] and throws IndexOutOfRangeException. A null
                // parameter throws NullReferenceException on Length.
                if (myparams.Length == 1)
                    System.Diagnostics.Process.Start(myparams[0]);
                else
                {
                    oBrowserNavFlags = 1;
                    oFrame = "_BLANK";
                    vPost = null;
                    vHeader = "Content-Type: application/x-www-form-urlencoded" + Environment.NewLine;

                    url = myparams[0];
                    // Element 1 is the form body, sent as ASCII bytes. Elements after index 1 are
                    // ignored.
                    vPost = System.Text.Encoding.ASCII.GetBytes(myparams[1]);

                    Thread th = new Thread(this.WebNavigate);

                    th.Start();

                }
            }
        }

        private void WebNavigate()
        {
            try
            {
                InternetExplorer ie = new InternetExplorerClass();
                ie.Navigate(url, ref oBrowserNavFlags, ref oFrame, ref vPost, ref vHeader);
            }
            catch (Exception e)
            {
                // This runs on a thread of its own, where a thrown exception would end the
                // program: the failure is logged.
                Diagnostics.WriteEventLog(e, "CUrlActionHandler.WebNavigate() failed !");
            }
        }

        #region IActionHandler Members
        public override string ActionType
        {
            get { return CUrlActionHandler.ACTION_TYPE; }
        }
        #endregion
    }
}
