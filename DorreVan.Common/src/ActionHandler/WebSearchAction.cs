/*
 * URL action that turns a search query into an address and opens it through the single-string path
 * of CUrlActionHandler. The query is encoded as UTF-8, URL-encoded and appended to Domain. Domain
 * starts empty and can be set before Execute.
 */
using System;
using System.Text;
using System.Web;
using DorreVan.Common.Interfaces;

namespace DorreVan.Common.ActionHandler
{
    public class WebSearchAction : CUrlActionHandler
    {
        public const string ACTION_TYPE = "webSearch";
        string actionType;
        string domain;

        public WebSearchAction(string actionType)
        {
            this.actionType = actionType;
            this.Domain = "";
        }

        public string Domain
        {
            get { return domain; }
            set { domain = value; }
        }

        public override void Execute(object parameter)
        {
            string[] myparams = null;

            // A null parameter does nothing. A parameter that is neither a string nor an array
            // throws InvalidCastException at the cast.
            if (parameter is string[])
                myparams = parameter as string[];
            else if (parameter != null)
                myparams = new string[] { (string)parameter };
            
            if(myparams == null)
                return;

            if (myparams.Length != 1)
                throw new InvalidCastException("webSearch handler requires string parameter");

            string query = myparams[0];
            
            // encode the query text as UTF-8 bytes
            char[] chars = query.ToCharArray();
            // Four bytes per char is more than UTF-8 needs for any UTF-16 input, so one Convert
            // call fits the whole query.
            byte[] utf8Bytes = new byte[chars.Length * 4];
            System.Text.Encoder encoder = System.Text.Encoding.UTF8.GetEncoder();
            int charsUsed;
            int bytesUsed;
            bool complete;
            encoder.Convert(chars, 0, chars.Length, utf8Bytes, 0, utf8Bytes.Length, true,
                out charsUsed, out bytesUsed, out complete);            
            
            // build the search url from the url-encoded bytes
            string searchString = Domain + HttpUtility.UrlEncode(utf8Bytes, 0, bytesUsed);            

            // Example: the query "a é" encodes to 4 bytes and becomes "a+%c3%a9". With Domain
            // empty, that string goes to Process.Start as a one-element array.
            base.Execute(ActionManager.CreateParamArray(searchString));
        }

        #region IActionHandler Members
        public override string ActionType
        {
            get {
                if (this.actionType != null)
                    return actionType;

                return WebSearchAction.ACTION_TYPE; 
            }
        }
        #endregion
    }
}
