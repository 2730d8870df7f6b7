/*
 * Edits XML files in place. Each method loads the whole file into an XmlDocument with no resolver
 * for external resources, evaluates an XPath relative to the root element, and uses only the first
 * match. The two editing methods then save the document back over the same file.
 */
using System.Xml;

namespace DorreVan.Common.Utility
{
    /// <summary>
    /// XMLEdit 的摘要说明。
    /// </summary>
    public class XMLEdit
    {
        #region constructors
        public XMLEdit()
        {
        }
        #endregion

        #region methods
        #region node operations
        public void RemoveNode(string xmlFile, string xPath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(xmlFile);
            XmlNode xmlNode = xmlDoc.DocumentElement.SelectSingleNode(xPath);
            if (xmlNode != null)
            {
                // The root element has no parent element, so an XPath that selects the root itself
                // fails here.
                xmlNode.ParentNode.RemoveChild(xmlNode);
            }
            // Saves even when nothing matched, rewriting the file with unchanged content.
            xmlDoc.Save(xmlFile);
        }
        public void AppendNode(string xmlFile, string xPath, string xmlString)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlDocument stringDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            stringDoc.XmlResolver = null;
            xmlDoc.Load(xmlFile);
            stringDoc.LoadXml(xmlString);
            XmlNode parentXmlNode = xmlDoc.DocumentElement.SelectSingleNode(xPath);
            // A node must be imported into xmlDoc before it can be appended there. If the XPath
            // matches nothing, the next line throws and the file is never saved.
            XmlNode appendNode = xmlDoc.ImportNode(stringDoc.DocumentElement, true);
            parentXmlNode.AppendChild(appendNode);
            xmlDoc.Save(xmlFile);
        }
        public bool FindNode(string xmlFile, string xPath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(xmlFile);
            XmlNode xmlNode = xmlDoc.DocumentElement.SelectSingleNode(xPath);
            if (xmlNode != null)
                return true;
            return false;
        }
        #endregion
        #endregion

    }
}
