/*
 * Reads and writes one launchable action from guide XML: a title, an action handler resolved by
 * type name through ActionManager, and a parameter that is either a string or a list of strings.
 * ReadXml picks one of two paths from the SupressExceptions setting. One is a strict reader that
 * expects title, actionType, actionParamType and actionParam in exactly that order. The other is a
 * tolerant scan that matches elements by name and logs failures. Both paths hand the deserialized
 * parameter to ActionManager.CreateParamArray, and the tolerant path ends with SanityCheck, which
 * logs missing data without throwing. WriteXml emits the same four elements in the order the
 * strict reader needs.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using DorreVan.Common.ActionHandler;
using DorreVan.Common.Utility.Logging;

namespace DorreVan.Common.Content
{
    /// <summary>
    /// Raised when the handler for an action type cannot be found
    /// </summary>
    public delegate void ActionHandlerNotFoundHandler(object sender, EventArgs e);

    /// <summary>
    /// 
    /// </summary>
    public class ActionNotFoundEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the action type string that ActionManager could not resolve to a handler.
        /// </summary>
        private string param;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="s"></param>
        public ActionNotFoundEventArgs(string s)
        {
            this.param = s;
        }

        /// <summary>
        /// 
        /// </summary>
        public string Parameter
        {
            get { return param; }
            set { param = value; }
        }
    }

    /// <summary>
    /// Container for an action and it's associated action parameter. Typically there is only
    /// one action parameter per action, however the actual parameter can be a List (IList) and
    /// enumerated using MultiActionHandler
    /// 
    ///		[pp:ActionBundle displayorder="1" type="DorreVan.Common.ActionHandler.LaunchApp">
    ///		  <pp:title>Firefox</pp:title>
    ///		  <pp:actionParamType>System.Collections.Generic.List`1[System.String], mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</pp:actionParamType>
    ///		  <pp:actionParam>
    ///		    <pp:string>%ProgramFiles%\Mozilla Firefox\firefox.exe</pp:string>
    ///		  </pp:actionParam>
    ///		</pp:ActionBundle>
    ///	
    /// </summary>
    [Serializable]
    public class ActionBundle : IXmlSerializable
    {
	#region Member variables

        /// <summary>
        /// Raised while reading when no handler is found for the action type; being private, it can
        /// only be subscribed from inside this class.
        /// </summary>
        private event ActionHandlerNotFoundHandler ActionNotFound;
        private string title;
        /// <summary>
        /// Resolved from the actionType element text by ActionManager.GetActionHandler; it stays
        /// null when that fails and the failure is not rethrown, which SanityCheck then logs.
        /// </summary>
        private IActionHandler action;
        /// <summary>
        /// After a read this holds the result of ActionManager.CreateParamArray, not the raw string
        /// or list taken from the XML.
        /// </summary>
        private object param;
        private int order;
        private Guid actId;
        private Guid paramId;

	#endregion

        #region Properties

        /// <summary>
        /// 
        /// </summary>
        public Guid ParameterId
        {
            get { return paramId; }
            set { paramId = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public Guid ActionId
        {
            get { return actId; }
            set { actId = value; }
        }

        /// <summary>
        /// A display order of 0 means do not display the action bundle
        /// </summary>
        public int DisplayOrder
        {
            get
            {
                return order;
            }
            set
            {
                order = value;
            }
        }


        /// <summary>
        /// 
        /// </summary>
        public string Title
        {
            set
            {
                title = value;
            }
            get
            {
                return title;
            }
        }


        /// <summary>
        /// 
        /// </summary>
        public IActionHandler Action
        {
            set
            {
                if (action != value)
                {
                    action = value;
                }
            }
            get
            {
                return action;
            }
        }


        /// <summary>
        /// 
        /// </summary>
        public object Param
        {
            set
            {
                if (this.param != value)
                    this.param = value;
            }
            get
            {
                return this.param;
            }
        }

        #endregion

        #region IXmlSerializable Methods and Members

        /// <summary>
        /// 
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            // Writes the four child elements in the order ReadStrict reads them, with the title
            // as CDATA so markup characters in it pass through unescaped. Both action and param
            // must be set, because their ActionType and runtime type are used directly.
            writer.WriteStartElement("title");
            writer.WriteCData(this.title);
            writer.WriteEndElement();

            writer.WriteStartElement("actionType");
            writer.WriteString(this.action.ActionType);
            writer.WriteEndElement();

            // A parameter read from XML is held as a string array; it is written as the list of
            // strings that a reader accepts.
            object param = this.param is string[] ? new List<string>((string[])this.param) : this.param;

            writer.WriteStartElement("actionParamType");
            writer.WriteString(param.GetType().AssemblyQualifiedName);
            writer.WriteEndElement();

            writer.WriteStartElement("actionParam");
            // The serializer is built for the parameter's runtime type, the same type whose
            // assembly-qualified name was written just above, so a reader can resolve it again.
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(param.GetType());
            ser.Serialize(writer, param);
            writer.WriteEndElement();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(XmlReader reader)
        {
            // Holds the last actionParamType text seen. ParseContent needs it once it reaches
            // actionParam, so actionParamType must come first in the document, or the type lookup
            // fails.
            string aParamType = String.Empty;

            // The alternative try { dual path is there for debugging

            if (Properties.Settings.Default.SupressExceptions)
            {
                ReadStrict(reader);
            }
            else
            {
                try
                {
                    // Reads the nodes of this bundle, up to its end tag. The container names
                    // listed below are skipped, actionParamType is captured, and any other element
                    // (title, actionType, actionParam or an unknown name) goes to ParseContent.
                    int bundleDepth = reader.Depth;
                    bool emptyBundle = reader.IsEmptyElement;
                    while (!emptyBundle && reader.Read() && !(reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.Depth == bundleDepth))
                    {
                        if (reader.NodeType == System.Xml.XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "ActionBundle":
                                case "string":
                                case "Classification":
                                case "Id":
                                case "Content":
                                case "Heading":
                                case "Description":
                                case "ArrayOfString":
                                case "ImagePath":
                                case "Actions":
                                case "ContentCategory":
                                case "Name":
                                case "Contents":
                                    break;
                                case "actionParamType":
                                    aParamType = reader.ReadString();
                                    break;

                                default:
                                    ParseContent(reader, aParamType);
                                    break;
                            }
                        }
                    }
                    // Steps past the bundle's end tag so the caller's reader continues after it.
                    reader.Read();
                    // Reached only when the loop ends normally; an exception skips the check.
                    SanityCheck();
                }
                catch (Exception ex)
                {
                    // The log message names the node the reader stopped on, plus its value when it
                    // has one.
                    string msg = reader.Name;

                    if (reader.HasValue)
                        msg += " " + reader.Value;


                    Log.Error(msg + ", Exception:" + ex);

                    // The Propagate Policy decides whether the error reaches the caller; when it
                    // declines, the bundle is left with whatever fields were already set.
                    bool rethrow = Log.HandleException(ex, "Propagate Policy");

                    if (rethrow)
                        throw;
                }
            }
        }

        /// <summary>
        /// Handles one element the scan did not skip. An exception from any case is logged with the
        /// current node and passed to the Propagate Policy; if the policy does not rethrow, the
        /// bundle keeps the fields set before the failure.
        /// </summary>
        private void ParseContent(XmlReader reader, string aParamType)
        {
            string elementName;
            string aActionType;
            ActionHandlerNotFoundHandler handler;

            try
            {
                elementName = reader.Name;

                switch (elementName)
                {
                    case "title":
                        this.title = reader.ReadString();
                        break;

                    case "actionType":
                        aActionType = reader.ReadString();
                        try
                        {
                            this.action = ActionManager.GetActionHandler(aActionType);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("Handler Name:"
                                + aActionType + ", Exception:" + ex);

                            //If there are any delegates attached, this will call them.
                            handler = ActionNotFound;
                            // With a subscriber attached, the missing handler is reported through
                            // the event and never rethrown; only when there is no subscriber does
                            // the policy decide.
                            if (handler != null)
                            {
                                handler(this, new ActionNotFoundEventArgs(aActionType));
                            }
                            else
                            {
                                // Get the policy and see if the caller wants us to rethrow
                                bool rethrow = Log.HandleException(ex, "Propagate Policy");

                                if (rethrow)
                                    throw;
                            }
                        }
                        break;

                    case "actionParam":
                        Type t = ResolveParamType(aParamType);
                        XmlSerializer serializer = new XmlSerializer(t);
                        // Steps past the actionParam start tag so the serializer begins on the
                        // child element, for example the string element holding the path in a list
                        // parameter.
                        reader.Read();
                        this.param = serializer.Deserialize(reader);

                        // ResolveParamType admits only string or List<string>, so anything that is
                        // not a string is a list. Either way ActionManager receives a string
                        // array, with one element for a single string.
                        if (this.param is String)
                        {
                            this.param = ActionManager.CreateParamArray(new string[] { (string)this.param });
                        }
                        else
                        {
                            this.param = ActionManager.CreateParamArray(((List<string>)this.param).ToArray());
                        }
                        break;

                    default:
                        {
                            string aMsg = String.Empty;

                            aMsg = reader.Name;

                            if (reader.HasValue)
                                aMsg += " " + reader.Value;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                string aMsg = String.Empty;

                aMsg = reader.Name;

                if (reader.HasValue)
                    aMsg += " " + reader.Value;

                Log.Error(aMsg + ", Exception:" + ex);

                // Get the policy and see if the caller wants us to rethrow
                bool xrethrow = Log.HandleException(ex, "Propagate Policy");

                if (xrethrow)
                    throw;
            }

        }


        /// <summary>
        /// Strict reader: one Read steps onto the bundle's first child. The four elements must then
        /// follow in order with nothing between them, and any other layout throws from
        /// ReadStartElement. The final Read moves past the bundle's end tag so the caller's reader
        /// continues after it.
        /// </summary>
        private void ReadStrict(XmlReader reader)
        {
            reader.Read();

            reader.ReadStartElement("title");
            this.title = reader.ReadString();
            reader.ReadEndElement();

            reader.ReadStartElement("actionType");

            string actionTypeStr = reader.ReadString();
            try
            {
                this.action = ActionManager.GetActionHandler(actionTypeStr);
            }
            catch (Interfaces.ActionHandlerNotRegistered exc)
            {
                bool rethrow = Log.HandleException(exc, "Propagate Policy");

                if (rethrow)
                    throw;	// God save the API caller

                //If there are any delegates attached, this will call them.  
                ActionHandlerNotFoundHandler handler = ActionNotFound;

                if (handler != null)
                {
                    handler(this, new ActionNotFoundEventArgs(actionTypeStr));
                }
            }
            reader.ReadEndElement();

            reader.ReadStartElement("actionParamType");
            string paramType = reader.ReadString();
            reader.ReadEndElement();

            reader.ReadStartElement("actionParam");
            XmlSerializer serializer = new XmlSerializer(ResolveParamType(paramType));
            // No extra Read is needed here, because ReadStartElement already left the reader on
            // the parameter's own element.
            this.param = serializer.Deserialize(reader);

            if (this.param is String)
            {
                this.param = ActionManager.CreateParamArray(new string[] { (string)this.param });
            }
            else
            {
                this.param = ActionManager.CreateParamArray(((List<string>)this.param).ToArray());
            }

            reader.ReadEndElement();

            reader.Read();
        }

        /// <summary>
        /// Turns the actionParamType text into a Type and accepts only string and
        /// List&lt;string&gt;. A name that resolves to nothing gives null and fails the same test,
        /// so any other value, such as a type name for int, ends in an XmlException.
        /// </summary>
        private static Type ResolveParamType(string typeName)
        {
            Type t = Type.GetType(typeName);
            if (t != typeof(string) && t != typeof(List<string>))
                throw new XmlException("Unsupported action parameter type: " + typeName);
            return t;
        }

        /// <summary>
        /// Logs, without throwing, each required value still missing after a tolerant read: a null
        /// Action or Param, a negative DisplayOrder or an empty Title. One bundle can log several
        /// messages, and it is kept either way.
        /// </summary>
        private void SanityCheck()
        {
            try
            {
                if (this.Action == null)
                {
                    string msg = "Content.cs SanityCheck() fatal XML data error. Action property is null";
                    Log.Error(msg);
                }

                if (this.DisplayOrder < 0)
                {
                    string msg = "Content.cs SanityCheck() fatal XML data error. DisplayOrder <= 0 ";
                    Log.Error(msg);
                }

                if (this.Param == null)
                {
                    string msg = "Content.cs SanityCheck() fatal XML data error. Param == null";
                    Log.Error(msg);
                }

                if (string.IsNullOrEmpty(this.Title))
                {
                    string msg = "Content.cs SanityCheck() fatal XML data error. Title == null";
                    Log.Error(msg);
                }
            }
            catch (Exception ex)
            {
                // Get the policy and see if the caller wants us to rethrow
                bool rethrow = Log.HandleException(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

                if (rethrow)
                    throw;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // IXmlSerializable implementations return null here; schema checking is done by
            // CategoryCollection.ValidateDocument instead.
            return (null);
        }

        #endregion
    }
}
