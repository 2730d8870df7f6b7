/*
 * Represents one guide XML file as a named list of ContentCategory objects and builds it with
 * XmlSerializer. Load resolves a relative name against DynamicContentFolder and deserializes
 * straight from the file, logging any failure and returning an empty collection on error.
 * LoadStrippingWhitespace reads the file line by line, trims and joins the lines, deserializes the
 * result and reports failures to the event log. When the SchemaValidation setting is on, either
 * loader then validates against the configured XSD, which only logs problems unless the exception
 * policy rethrows. Callers then fetch categories by index or id.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using DorreVan.Common.Interfaces;
using DorreVan.Common.Utility;
using DorreVan.Common.Utility.Logging;

namespace DorreVan.Common.Content
{
    /// <summary>
    /// Content collection. Serializable and represent 
    /// a xml file.
    /// 
    /// To load a xml file use the Load method.
    /// To access the content categories try
    /// 
    /// Example:
    ///     [pp:CategoryCollection name="SBS 2K8 First Use (US)">
    ///         [pp:ContentCategory id="Category1" name="Top">
    ///             [pp:Contents id="Content1">
    ///             
    ///             </pp:Content>
    ///         </pp:ContentCategory>
    ///     [/pp:CategoryCollection]
    ///     
    /// See DorreVan.Xsd|DorreVan.xsd for more details
    /// </summary>
    [Serializable]
    public class CategoryCollection
    {
        private string m_name;
        /// <summary>
        /// Set to an empty list by the constructor and replaced when deserialization assigns
        /// Categories.
        /// </summary>
        private List<ContentCategory> m_catList = null;

        #region Properties
        /// <summary>
        /// 
        /// </summary>
        [XmlElement]
        public string Name
        {
            set
            {
                m_name = value;
            }
            get
            {
                return m_name;
            }
        }


        /// <summary>
        /// 
        /// </summary>
        [XmlArray]
        public List<ContentCategory> Categories
        {
            set
            {
                m_catList = value;
            }
            get
            {
                return m_catList;
            }
        }

        #endregion

        /// <summary>
        /// 
        /// </summary>
        public CategoryCollection()
        {
            m_catList = new List<ContentCategory>();
        }

        /// <summary>
        /// Takes an xml string and creates a ContentCategory i.e. correctly maps
        /// each element to the respective object attributes.
        /// </summary>
        /// <param name="filename">
        /// Relative path to the document and migth include the filename
        /// </param>
        /// <returns>
        /// ContentCategory
        /// </returns>
        /// <remarks>
        /// In order to use this method, you need to associate an xsd file with
        /// the xml document using the schemaLocation attribute. This is used to
        /// validate the xml document on load!!! Thats how we know what data types the
        /// file is.
        ///
        /// [<Categories xmlns="urn:WPF_ProjectGuide" xmlns:xsi="http://www.w3.org1/2001/XMLSchema-instance"
        ///  xsi:schemaLocation="urn:WPF_ProjectGuide DorreVan.xsd">]
        /// </remarks>
        public static CategoryCollection Load(string filename)
        {
            // Treats the name as relative to DynamicContentFolder.
            return Load(filename, false);
        }

        /// <summary>
        /// Takes an xml string and creates a ContentCategory i.e. correctly maps
        /// each element to the respective object attributes.
        /// </summary>
        /// <param name="path">full path to the document and migth include the filename</param>
        /// <returns>ContentCategory</returns>
        /// <remarks>
        /// In order to use this method, you need to associate an xsd file with
        /// the xml document using the schemaLocation attribute. This is used to
        /// validate the xml document on load!!! Thats how we know what data types the
        /// file is.
        ///
        /// [<Categories xmlns="urn:WPF_ProjectGuide" xmlns:xsi="http://www.w3.org1/2001/XMLSchema-instance"
        ///  xsi:schemaLocation="urn:WPF_ProjectGuide DorreVan.xsd">]
        /// </remarks>
        public static CategoryCollection LoadStrippingWhitespace(string path)
        {
            CategoryCollection c = new CategoryCollection();
            try
            {
                // A missing file is not an error: the empty collection comes back, and nothing is
                // logged or validated.
                if (File.Exists(path) == false)
                {
                    // If the file doesn't exist just return a default setup
                    return c;
                }
#region Hack
                StringBuilder s = new StringBuilder();
                using (StreamReader sr = new StreamReader(path))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Trimming each line and joining with no separator removes indentation and
                        // line breaks, so "  <Name>" followed by "  Top</Name>" becomes
                        // "<Name>Top</Name>". Text that spans several lines is joined with no
                        // space between the parts.
                        line = line.Trim();
                        s.Append(line);
                    }
                    // CurrentEncoding reflects what the reader detected while reading, so the
                    // joined text is encoded back the same way the file was decoded.
                    byte[] buffer = sr.CurrentEncoding.GetBytes(s.ToString());
                    using (MemoryStream ms = new MemoryStream(buffer))
                    {
                        ms.Seek(0, SeekOrigin.Begin);
                        Type t = typeof(CategoryCollection);
                        XmlSerializer ser = new XmlSerializer(t);
                        c = (CategoryCollection)ser.Deserialize(ms);
                    }
                }
#endregion Hack

                // Validation runs inside the try, so even an exception that ValidateDocument
                // rethrows is written to the event log, and the collection is still returned.
                if (Properties.Settings.Default.SchemaValidation)
                {
                    ValidateDocument(path);
                }
            }
            catch (Exception ex)
            {
                // After a failure, c is either the empty default or, if the exception came after
                // deserialization, the already filled collection.
                Interfaces.Diagnostics.WriteEventLog(ex,"CategoryCollection Deserialize (ReadXml) threw exception and collection is empty");
            }
            return c;
        }

        /// <summary>
        /// Takes an xml string and creates a ContentCategory i.e. correctly maps
        /// each element to the respective object attributes.
        /// </summary>
        /// <param name="filename">
        /// Full path to the document and migth include the filename
        /// </param>
        /// <returns>ContentCategory</returns>
        /// <remarks>
        /// In order to use this method, you need to associate an xsd file with
        /// the xml document using the schemaLocation attribute. This is used to
        /// validate the xml document on load!!! Thats how we know what data types the
        /// file is.
        ///
        /// [<Categories xmlns="urn:WPF_ProjectGuide" xmlns:xsi="http://www.w3.org1/2001/XMLSchema-instance"
        ///  xsi:schemaLocation="urn:WPF_ProjectGuide DorreVan.xsd">]
        /// </remarks>
        public static CategoryCollection Load(string filename, bool isAbsolutePath)
        {
            CategoryCollection c = new CategoryCollection();
            XmlSerializer ser = null;
            FileStream fs = null;

            // For example, "guide.xml" becomes DynamicContentFolder, a backslash and "guide.xml";
            // absolute paths are used unchanged.
            if (!isAbsolutePath)
                filename = HPCultureInfo.DynamicContentFolder + "\\" + filename;

            Utility.Logging.Log.Debug("Loading content file " + filename);

            try
            {
                #region Hack
                Type t = typeof(CategoryCollection);
                ser = new XmlSerializer(t);
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                c = (CategoryCollection)ser.Deserialize(fs);
                #endregion Hack
            }
            catch (Exception ex)
            {
                // The error is logged and the empty collection created at the start is returned,
                // so the caller sees the same result as for a file with no categories.
                Utility.Logging.Log.Error("CategoryCollection Deserialize (ReadXml) threw exception and collection is empty. " + ex);
            }
            finally
            {
                // Closing in finally releases the file whether or not deserialization threw.
                if (fs != null)
                    fs.Close();
            }

            // This sits outside the try, so validation runs even after a failed load, and an
            // exception that ValidateDocument rethrows reaches the caller.
            if (Properties.Settings.Default.SchemaValidation)
            {
                ValidateDocument(filename);
            }

            return c;
        }

        /// <summary>
        /// Gets the Items contained in the Category list.
        /// </summary>
        /// <returns>Category m_itemList</returns>
        public System.Collections.ObjectModel.ReadOnlyCollection<ContentCategory> GetCategories()
        {
             // AsReadOnly wraps the live list; later changes to Categories show through it.
             return m_catList.AsReadOnly();
        }

        /// <summary>
        /// Gets a specific category. This is faster then GetCategory(string id)
        /// when the position is known.
        /// </summary>
        /// <param name="position">The zero order based position other wise known
        /// as the index of the category in the m_catList.</param>
        /// <returns>Returns null if position is invalid</returns>
        public ContentCategory GetCategory(int position)
        {
            // Both bounds are checked, so -1 or Count logs and returns null; with two categories,
            // only 0 and 1 succeed.
            if ((position >= 0) && (position<m_catList.Count))
            {
                return m_catList[position];
            }
            Utility.Logging.Log.Error("ContentCategory.GetCategory() missing m_catList at position "
                + position.ToString());
            return null;
        }

        // Delegates
        /// <summary>
        /// 
        /// </summary>
        protected delegate void ReloadHandlerType();

        /// <summary>
        /// Gets a specific category based on a unique Id.
        /// </summary>
        /// <param name="id">Id of the category to look for</param>
        /// <returns>Matching ContentCategory or null</returns>
        public ContentCategory GetCategory(string id)
        {
            // The first match in list order wins; ids are compared as ordinal strings.
            foreach (ContentCategory item in m_catList)
            {
                if (item.Id == id)
                    return item;
            }
            Utility.Logging.Log.Error("ContentCategory.GetCategory() missing m_catList ID " + id);
            return null;
        }

        #region Serialize checker
        /// <summary>
        /// Validates document against schema 
        /// </summary>
        /// <param name="path"></param>
        /// <remarks>Logs errors when validation fails</remarks>
        protected static void ValidateDocument(string path)
        {
            ///<param>Limitation: You can only have one target namespace per loaded xsd! Don't load data that has
            ///use-cases for multiple target namespaces! Unform the file bundle.
            ///new CategoryCollection at least is, so this should not pose a problem.</param>
            try
            {
                // The schema path is ProjectGuideXSDPath with the schema file name appended
                // directly, so the setting must end with a path separator. The schema is
                // registered under ProjectGuideNamespace.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.Schemas.Add(Properties.Settings.Default.ProjectGuideNamespace, Properties.Settings.Default.ProjectGuideXSDPath + "DorreVan.xsd");
                settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallback);
                settings.ValidationType = ValidationType.Schema;
                // Because a handler is attached, schema errors go to ValidationCallback instead of
                // throwing, and ReportValidationWarnings sends warnings there too.
                settings.ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings;

                XmlDocument doc = new XmlDocument();
                // Load validates while reading, and Validate checks the loaded tree again with the
                // same callback, so one problem may be reported by both passes.
                using (XmlReader reader = XmlReader.Create(path, settings))
                {
                    doc.Load(reader);
                }
                doc.Validate(ValidationCallback);
            }
            catch (Exception ex)
            {
                // Failures outside the callback end up here, such as a missing file, an unreadable
                // schema or malformed XML; the policy decides whether the caller sees them.
                Utility.Logging.Log.Error("ValidateDocument failed " + path + ", Exception:" + ex);

                bool rethrow = Utility.Logging.Log.HandleException(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

                if (rethrow)
                    throw;
            }
        }

        /// <summary>
        /// Formats the message, line, position and source of each validation issue. Warnings and
        /// errors are both logged at Error level and nothing is thrown, so a schema issue alone
        /// does not stop the load.
        /// </summary>
        private static void ValidationCallback(Object sender, ValidationEventArgs args)
        {
            string errMsg;
            try
            {
                errMsg = String.Format("{0}, Line: {1}, Pos: {2}, {3}",
                        args.Exception.Message,
                        args.Exception.LineNumber,
                        args.Exception.LinePosition,
                        args.Exception.SourceUri);

                if (args.Severity == XmlSeverityType.Warning)
                {
                    Utility.Logging.Log.Error(errMsg);
                }
                else if (args.Severity == XmlSeverityType.Error)
                {
                    Utility.Logging.Log.Error(errMsg);
                }
            }
            catch (Exception ex)
            {
                Utility.Logging.Log.Error("ValidateDocument failed, Exception:" + ex);

                // Get the policy and see if the caller wants us to rethrow
                bool rethrow = Utility.Logging.Log.HandleException(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

                if (rethrow)
                    throw;
            }

        }

        #endregion
    }
}
