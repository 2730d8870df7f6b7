using System;
using System.IO;
using System.Xml;
using System.Diagnostics;

namespace DorreVan.ECenter.ECLibrary
{
    /// <summary>
    /// This class loads and saves data stored in external XML file.
    /// </summary>
    /// 
    /// <remarks>
    /// This class provides a way to Load and Save data stored and/or to be stored in a 
    /// local or remote data file/source.
    /// 
    /// Currently, the underlying mechanism for storaging the data is XML, and
    /// the datafile/reference to such a file is defined in the constructor.
    ///
    /// <description>
    ///	<para>
    ///	<h3>Supporting Data Persistence Through Other Medias:</h3>
    ///	At the API level, this class and its related parents can be rewritten
    /// to allow for other datasources, such as a database.  However, users of 
    /// this API should not be affected by this change.  Basically, fields and
    /// methods can remain the same, and only the internals of the reading and
    /// writing external data source should be overridden.
    ///	</para>
    ///	</description>
    /// </remarks>
    ///
    // ECInternalDataPersistence
    // -----------------------------------------------------------------------
    //
    // PRIVATE INSTANCE FIELD
    //
    // + XmlDataURL          :  FILE    - StringURL to the externalized data.
    // + InternalDataLoaded  :  STATUS  - True (Loaded) or False (Not).
    // + WhyNotLoaded        :  STATUS  - Exception if not Loaded.
    // + InternalDataSaved   :  STATUS  - True (Saved) or False (Not).
    // + WhyNotSaved         :  STATUS  - Exception if not Saved.
    // + InternalData        :  General ECenter Internal Data
    //
    //-------------------------------------------------
    // 
    internal class ECInternalDataPersistence
    {
        //------------------------------------------------
        // PRIVATE INSTANCE FIELDS
        //
        private String xmlDataURL;                      // ExternalData URL.
        private bool internalDataLoaded;                // Have we been loaded?
        private Exception whyInternalDataNotLoaded;     // Why did not load?
        private bool internalDataSaved;                 // Have we been saved?
        private Exception whyInternalDataNotSaved;      // Why did not save?
        private ECInternalData internalData;            // Our Data.

        //------------------------------------------------
        // PRIVATE STATIC FINALS
        //
        private static string LogSource = "ECInternalDataPersistence";


        //------------------------------------------------------------------
        // Method : ECInternalDataPersistence()
        // Access : Public Constructor
        //
        // Returns     : 
        // Parameter   : 
        //------------------------------------------
        // Class Constructor. 
        //
        public ECInternalDataPersistence()
        {
            // Setup the External Data File.
            this.xmlDataURL = ECConstants.default_ECInternalDataURL;
            
            // Verify the Directory Structure
            VerifyDataDirectory();
            
            // Start the Load of the Data File.
            this.load();         
        }
        
        //------------------------------------------------------------------
        // Method : ECInternalDataPersistence(string)
        // Access : Public Constructor
        //
        // Returns     : 
        // Parameter   :  xmlDataURL
        //------------------------------------------
        // Class Constructor.
        // @param xmlDataURL : URL of the internal data file
        //
        public ECInternalDataPersistence(string xmlDataURL)
        {
            // Null/empty XmlDataURL?
            if ((xmlDataURL == null) || (xmlDataURL.Length <= 0))
            {
                // Use default XmlDataURL.
                this.xmlDataURL = ECConstants.default_ECInternalDataURL;
            }
            else
            {
                // Setup the External Data File.
                this.xmlDataURL = xmlDataURL;
            }
          
            // Verify the Directory Structure
            VerifyDataDirectory();

            // Start the Load of the Data File.
            this.load();         
        }

        //------------------------------------------------------------------
        // Method : ECInternalDataPersistence(ECInternalData)
        // Access : Public Constructor
        //
        // Returns     : 
        // Parameter   :  internalData
        //------------------------------------------
        // Class Constructor.
        // @param internalData : The internal data.
        //
        public ECInternalDataPersistence(ECInternalData internalData)
        {
            // Setup the External Data File.
            this.xmlDataURL = ECConstants.default_ECInternalDataURL;

            // Verify the Directory Structure
            VerifyDataDirectory();

            // Null Internal Data?
            if (internalData == null)
            {
                // Create a default Internal Data
                internalData = new ECInternalData();
            }

            // Assign given or default data.
            this.internalData = internalData;

            // Try to perform a save.
            if (this.save())
            {
                // Force the Load to recover data.
                this.load();
            }
            else
            {
                // Log a message
                ECLogger.Log();
                ECLogger.Log(0, LogSource, "** Unable to Save Internal Data, Memory and Disk out of Sync!");
                ECLogger.Log();
            }            
        }
        
        //-------------------------------------------------
        // Accessor & Mutators for Xml Data URL.
        //
        public string XmlDataURL
        {
            get
            {
                return this.xmlDataURL;
            }
            set
            {
                this.xmlDataURL = value;
            }
        }

        //-------------------------------------------------
        // Accessor & Mutators for Data Persistance Flags
        //
        public bool InternalDataLoaded
        {
            get
            {
                return this.internalDataLoaded;
            }
        }
        public bool InternalDataSaved
        {
            get
            {
                return this.internalDataSaved;
            }
        }

        //-------------------------------------------------
        // Accessors
        //
        public ECInternalData InternalData
        {
            get 
            {
                // Internal Data Loaded?
                if (this.internalDataLoaded == true)
                {
                    return (this.internalData);
                }
                else
                {
                    return new ECInternalData();
                }
            }
        }
        
        //-------------------------------------------------
        // Accessors for Determining Why Not Loaded, etc.
        public Exception WhyInternalDataNotLoaded
        {
            get
            {
                return this.whyInternalDataNotLoaded;
            }
        }
        public Exception WhyInternalDataNotSaved
        {
            get
            {
                return this.whyInternalDataNotSaved;
            }
        }

        //-------------------------------------------------------------
        // Method : void load()           PRIVATE METHOD
        // Access : Internal Primary Method
        //
        // Returns     : void
        // Parameter   :  void
        //
        // Purpose     : This method is the internal primary method 
        //               for Loading the specified data file into 
        //               internal memory from external memory. 
        //
        private void load()
        {
            // Setup data
            this.internalData = new ECInternalData();

                // Locals.
            XmlTextReader xmlReader                 = null;
            FileInfo      filestats                 = null;

            // Always reset our loaded flag and exception.    
            this.internalDataLoaded              = false;
            this.whyInternalDataNotLoaded        = null;

            // Ok, here we go.
            if (this.xmlDataURL == null)
            {
                return;
            }

            // Check if file exists. Create as needed.
            filestats = new FileInfo(this.xmlDataURL);
            if (filestats.Exists == false)
            {
                internalData.NewConfigFile = true;
                this.create(this.xmlDataURL);
            }
            else
            {
                internalData.NewConfigFile = false;
            }

            // Let'em know whats going on.
            ECLogger.Log(3, LogSource, "Starting Load of ECenter Internal Data from:["+this.xmlDataURL+"]");
            
            try
            {
                // Locals.
                XmlDocument xmlDocument    = new XmlDocument();
                XmlNode     rootNode;

                // Start an XML Reader.
                xmlReader = new XmlTextReader(this.xmlDataURL);
                xmlReader.XmlResolver = null;
                xmlReader.Read();

                // Let's load the thing.
                xmlDocument.Load(xmlReader);

                // Start processing the nodes.
                rootNode = xmlDocument.DocumentElement;

                // Pickup the Date Attributes
                internalData.CreateDate = rootNode.Attributes[ECConstants.EC_INTERNAL_DATA_CREATE_DATE_ATTRIBUTE_NAME].InnerText;
                internalData.ModifyDate = rootNode.Attributes[ECConstants.EC_INTERNAL_DATA_MODIFY_DATE_ATTRIBUTE_NAME].InnerText;
                internalData.Language   = rootNode.Attributes[ECConstants.EC_INTERNAL_DATA_LANGUAGE_ATTRIBUTE_NAME].InnerText;

                // Get the list of child nodes, ie. Hidden Category, State, etc.
                XmlNodeList nodes = xmlDocument.DocumentElement.ChildNodes;

                // Let's go loop to create our Hidden Categories and ExcludedExperiences lists.
                foreach (XmlNode node in nodes)
                {
                    if (node.Name != null)
                    {
                        if (node.Name.Equals(ECConstants.EC_INTERNAL_DATA_HIDDEN_CAT_ELEMENT_NAME))
                        {
                            // Hidden Categories
                            this.loadHiddenCategories(node, internalData);
                        }
                        else if (node.Name.Equals(ECConstants.EC_INTERNAL_DATA_EXCLUDED_EXP_ELEMENT_NAME))
                        {
                            // Excluded Experiences
                            this.loadExcludedExperiences(node, internalData);
                        }
                        else if (node.Name.Equals(ECConstants.EC_INTERNAL_DATA_RELOAD_TIME_ELEMENT_NAME))
                        { 
                            // URL ReloadTimes
                            this.loadUrlReloadTimes(node, internalData);
                        }
                        else if (node.Name.Equals(ECConstants.EC_INTERNAL_DATA_OTHER_CONFIG_ELEMENT_NAME))
                        { 
                            // Other Configuration Data
                            this.loadOtherConfig(node, internalData);
                        }
                    }
                }

                // Make sure we list whats in there before ending.
                ECLogger.Log(3, LogSource, "Internal Data Create Date:[" + internalData.CreateDate + "]");
                ECLogger.Log(3, LogSource, "Internal Data Modify Date:[" + internalData.ModifyDate + "]");
                ECLogger.Log(3, LogSource, "Internal Data Language:[" + internalData.Language + "]");
                ECLogger.Log(3, LogSource, "Hidden Categories:[" + internalData.HiddenCategories.Count + "]");
                ECLogger.Log(3, LogSource, "Excluded Experiences:[" + internalData.ExcludedExperiences.Count + "]");

                // Successful Load
                this.internalDataLoaded = true;
                this.whyInternalDataNotLoaded = null;
                
                // Log it.
                ECLogger.Log(3, LogSource, "Load of ECenter Internal Data Successful.");
            }
            catch (Exception ex)
            {
                // Not Loaded and Why?
                this.internalDataLoaded       = false;
                this.whyInternalDataNotLoaded = ex;
                
                // Log this error
                ECLogger.Log();
                ECLogger.Log(0, LogSource, "Load of ECenter Internal Data Not Successful, Exception Encountered!", ex);
                ECLogger.Log();
            }
            finally
            {
                // Cleanup.
                if (xmlReader != null)
                {
                    // Close the xmlReader.
                    xmlReader.Close();
                }
            }
        }

		
        //-------------------------------------------------------------
        // Method : boolean Save()           PRIVATE METHOD
        // Access : Internal Primary Method
        //
        // Returns     : boolean
        // Parameter   :  void
        //
        // Purpose     : This method is the internal primary method 
        //               for Saving the in memory data to the 
        //               external data file.
        //
        private bool save()
        {
            // Always reset our saved flag and exception.    
            this.internalDataSaved       = false;
            this.whyInternalDataNotSaved = null;

            // Ok, here we go.
            if (this.xmlDataURL == null)
            {
                return false;
            }

            // Ok, here we go.
            if (this.internalData == null)
            {
                return false;
            }

            // Let'em know whats going on.
            ECLogger.Log(3, LogSource, "Starting Save of ECenter Internal Data to:["+this.xmlDataURL+"]");

            try
            {
                XmlDocument document = new XmlDocument();

                //Creates the Xml Declaration
                XmlNode node = document.CreateNode(XmlNodeType.XmlDeclaration, "", ""); 

                //assing created Xml Declaration to Xml Document
                document.AppendChild(node);

                // Root Element
                XmlElement root = document.CreateElement(ECConstants.EC_INTERNAL_DATA_ELEMENT_NAME);
                document.AppendChild(root);
                
                // Root Attributes.
                root.SetAttribute(ECConstants.EC_INTERNAL_DATA_CREATE_DATE_ATTRIBUTE_NAME, this.internalData.CreateDate);
                root.SetAttribute(ECConstants.EC_INTERNAL_DATA_MODIFY_DATE_ATTRIBUTE_NAME, this.getFormattedTimeOfDay());
                root.SetAttribute(ECConstants.EC_INTERNAL_DATA_LANGUAGE_ATTRIBUTE_NAME, this.internalData.Language);

                // Hidden Categories
                saveHiddenCategories(document, root, internalData);

                // Excluded Experiences
                saveExcludedExperiences(document, root, internalData);

                // Reload Times
                saveUrlReloadTimes(document, root, internalData);

                // Other Configuration Data
                saveOtherConfig(document, root, internalData);

                // Save the constructed document.
                document.Save(this.xmlDataURL);

                // Successful Save
                this.internalDataSaved = true;
                
                // Indicate a save was succesful
                return true;
            }
            catch (Exception ex)
            {
                // Not Saved and Why?
                this.internalDataSaved       = false;
                this.whyInternalDataNotSaved = ex;
                
                // Log this error
                ECLogger.Log();
                ECLogger.Log(0, LogSource, "Save of ECenter Internal Data Not Successful, Exception Encountered!", ex);
                ECLogger.Log();

                // Indicate ion error with the save process.
                return false;
            }
        }

        //-------------------------------------------------------------------
        // Method : void create(String xmlDataURL)        PRIVATE MEMBER
        //
        // Returns     : void
        // Parameter   :  xmlDataURL
        //
        // Purpose     : This method creates an internaldata data file. 
        //
        private void create(string xmlDataURL)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(
                      "<" + ECConstants.EC_INTERNAL_DATA_ELEMENT_NAME + " "
                    + ECConstants.EC_INTERNAL_DATA_CREATE_DATE_ATTRIBUTE_NAME + "=\"" + getFormattedTimeOfDay() + "\" "
                    + ECConstants.EC_INTERNAL_DATA_MODIFY_DATE_ATTRIBUTE_NAME + "=\"" + getFormattedTimeOfDay() + "\" "
                    + ECConstants.EC_INTERNAL_DATA_LANGUAGE_ATTRIBUTE_NAME + "=\"" + ECConstants.DefaultLanguage + "\">"
                    + "</" + ECConstants.EC_INTERNAL_DATA_ELEMENT_NAME + ">");

                document.Save(xmlDataURL);
            }
            catch (Exception ex)
            {
                // Log a message
                ECLogger.Log();
                ECLogger.Log(0, LogSource, "Unable to Save ECenter Internal Data Not Successful, Exception Encountered!", ex);
                ECLogger.Log();
            }
        }
        
        //-------------------------------------------------------------------
        // Method : void loadHiddenCategories(XmlNode, ECInternalData)        PRIVATE MEMBER
        //
        // Returns     : void
        // Parameter   : node, ecid
        //
        // Purpose     : Loads hidden category identifiers from xml node
        //
        private void loadHiddenCategories(XmlNode node, ECInternalData ecid)
        {
            ecid.clearHiddenCategories();    // Clear old list

            if ((node != null) && (node.HasChildNodes))
            {
                XmlNodeList childnodes = node.ChildNodes;

                foreach (XmlNode childnode in childnodes)
                {
                    if (childnode.Name != null)
                    {
                        if (childnode.Name.Equals(ECConstants.ECCATEGORY_ELEMENT_NAME))
                        {
                            ecid.addHiddenCategory(childnode.Attributes[ECConstants.EC_INTERNAL_DATA_ID_ATTRIBUTE_NAME].InnerText);
                        }
                    }    
                }
            }
        }

        //-------------------------------------------------------------------
        // Method : void saveHiddenCategories(XmlDocument, XmlElement, ECInternalData)        PRIVATE MEMBER
        //
        // Returns     : void
        // Parameter   : doc, parent, ecid
        //
        // Purpose     : Save hidden category identifiers
        //
        private void saveHiddenCategories(XmlDocument doc, XmlElement parent, ECInternalData ecid)
        {
            // Save, but only if there is something to save
            if (ecid.HiddenCategories.Count > 0)
            {
                // Create the main Hidden Category element name.
                XmlElement xmlHiddenCategoryElem = doc.CreateElement(ECConstants.EC_INTERNAL_DATA_HIDDEN_CAT_ELEMENT_NAME);

                // Process all the hiddenCategories by id.
                foreach (string ecCategoryId in ecid.HiddenCategories)
                {
                    // Not Null or Empty
                    if ((ecCategoryId != null) && (ecCategoryId.Trim().Length > 0))
                    {
                        // Create a single item node for the id.
                        XmlElement xmlCategoryIdElem = doc.CreateElement(ECConstants.ECCATEGORY_ELEMENT_NAME);

                        // Set the id child element attribute with the actual id.
                        xmlCategoryIdElem.SetAttribute(ECConstants.EC_INTERNAL_DATA_ID_ATTRIBUTE_NAME, ecCategoryId);

                        // Pack it up, move it out.
                        xmlHiddenCategoryElem.AppendChild(xmlCategoryIdElem);
                    }
                }

                // Pack up the HiddenCategories and Move It out
                parent.AppendChild(xmlHiddenCategoryElem);
            }
        }
        
        //-------------------------------------------------------------------
        // Method : void loadExcludedExperiences(XmlNode, ECInternalData)        PRIVATE MEMBER
        //
        // Returns     : void
        // Parameter   : node, ecid
        //
        // Purpose     : Loads excluded experience identifiers from xml node
        //
        private void loadExcludedExperiences(XmlNode node, ECInternalData ecid)
        {
            ecid.clearExcludedExperiences();    // Clear old list

            if ((node != null) && (node.HasChildNodes))
            {
                XmlNodeList childnodes = node.ChildNodes;

                foreach (XmlNode childnode in childnodes)
                {
                    if (childnode.Name != null)
                    {
                        if (childnode.Name.Equals(ECConstants.ECEXPERIENCE_ELEMENT_NAME))
                        {
                            ecid.addExcludedExperience(childnode.Attributes[ECConstants.EC_INTERNAL_DATA_ID_ATTRIBUTE_NAME].InnerText);
                        }
                    }    
                }
            }
        }

        //-------------------------------------------------------------------
        // Method : void saveExcludedExperiences(XmlDocument, XmlElement, ECInternalData)        PRIVATE MEMBER
        //
        // Returns     : void
        // Parameter   : doc, parent, ecid
        //
        // Purpose     : Save excluded experiences identifiers
        //
        private void saveExcludedExperiences(XmlDocument doc, XmlElement parent, ECInternalData ecid)
        {
            // Save, but only if there is something to save
            if (ecid.ExcludedExperiences.Count > 0)
            {
                // Create the main Excluded Experiences element name.
                XmlElement xmlExcludedExperienceElem = doc.CreateElement(ECConstants.EC_INTERNAL_DATA_EXCLUDED_EXP_ELEMENT_NAME);

                // Process all the excludedExperiences by id.
                foreach (string ecExperienceId in ecid.ExcludedExperiences)
                {
                    // Not Null or Empty
                    if ((ecExperienceId != null) && (ecExperienceId.Trim().Length > 0))
                    {
                        // Create a single item node for the id.
                        XmlElement xmlExperienceIdElem = doc.CreateElement(ECConstants.ECEXPERIENCE_ELEMENT_NAME);

                        // Set the id child element attribute with the actual id.
                        xmlExperienceIdElem.SetAttribute(ECConstants.EC_INTERNAL_DATA_ID_ATTRIBUTE_NAME, ecExperienceId);

                        // Pack it up, move it out.
                        xmlExcludedExperienceElem.AppendChild(xmlExperienceIdElem);
                    }
                }

                // Pack up the ExcludedExperiences and Move It out
                parent.AppendChild(xmlExcludedExperienceElem);
            }
        }

        //-------------------------------------------------------------------
        // Method : void loadUrlReloadTimes(XmlNode, ECInternalData)        PRIVATE MEMBER
        //
        // Returns     : void
        // Parameter   : node, ecid
        //
        // Purpose     : Loads urls and their reload times from xml node
        //
        private void loadUrlReloadTimes(XmlNode node, ECInternalData ecid)
        {
            ecid.clearUrlReloadTimes();    // Clear old list

            if ((node != null) && (node.HasChildNodes))
            {
                XmlNodeList childnodes = node.ChildNodes;
                string   url  = null;
                DateTime time;

                // Loop through the child nodes.
                foreach (XmlNode childnode in childnodes)
                {
                    if (childnode.Name != null)
                    {
                        if (childnode.Name.Equals(ECConstants.ECRELOAD_ELEMENT_NAME))
                        {
                            // Get URL Value to use as key
                            url = childnode.Attributes[ECConstants.EC_INTERNAL_DATA_URL_ATTRIBUTE_NAME].InnerText;
                            
                            // Get the associated Time Value
                            time = ECUtil.String2DateTime(childnode.Attributes[ECConstants.EC_INTERNAL_DATA_TIME_ATTRIBUTE_NAME].InnerText);
                            
                            ecid.addUrlReloadTime(url, time);
                        }
                    }    
                }
            }
        }

        //-------------------------------------------------------------------
        // Method : void loadOtherConfig(XmlNode, ECInternalData)        PRIVATE MEMBER
        //
        // Returns     : void
        // Parameter   : node, ecid
        //
        // Purpose     : Loads other configuration as a name/value pair
        //
        private void loadOtherConfig(XmlNode node, ECInternalData ecid)
        {
            ecid.OtherConfig.Clear();    // Clear old config

            if ((node != null) && (node.HasChildNodes))
            {
                XmlNodeList childnodes = node.ChildNodes;

                foreach (XmlNode childnode in childnodes)
                {
                    if (childnode.Name != null)
                    {
                        ecid.OtherConfig.Add(childnode.Name, childnode.InnerText);
                    }
                }
            }
        }

        //-------------------------------------------------------------------
        // Method : void saveUrlReloadTimes(XmlDocument, XmlElement, ECInternalData)        PRIVATE MEMBER
        //
        // Returns     : void
        // Parameter   : doc, parent, ecid
        //
        // Purpose     : Save excluded Websites & associated reload times.
        //
        private void saveUrlReloadTimes(XmlDocument doc, XmlElement parent, ECInternalData ecid)
        {
            // Save, but only if there is something to save
            if (ecid.UrlReloadTimes.Count > 0)
            {
                // Create the main UrlReloadTimes element name.
                XmlElement xmlUrlReloadTimesElem = doc.CreateElement(ECConstants.EC_INTERNAL_DATA_RELOAD_TIME_ELEMENT_NAME);

                // Process all the reload times by url.
                foreach (string ecUrl in ecid.UrlReloadTimes.Keys)
                {
                    // Not Null or Empty
                    if ((ecUrl != null) && (ecUrl.Trim().Length > 0))
                    {
                        // Create a single item node for the url.
                        XmlElement xmlUrlReloadTimeElem = doc.CreateElement(ECConstants.ECRELOAD_ELEMENT_NAME);

                        // Set the url child element attribute with the actual url.
                        xmlUrlReloadTimeElem.SetAttribute(ECConstants.EC_INTERNAL_DATA_URL_ATTRIBUTE_NAME, ecUrl);

                        // Get the the value associated with the key.
                        DateTime ecTime = (DateTime)ecid.UrlReloadTimes[ecUrl];

                        // Set the url child element attribute with the actual reload time.
                        xmlUrlReloadTimeElem.SetAttribute(ECConstants.EC_INTERNAL_DATA_TIME_ATTRIBUTE_NAME, ECUtil.DateTime2String(ecTime));

                        // Pack it up, move it out.
                        xmlUrlReloadTimesElem.AppendChild(xmlUrlReloadTimeElem);
                    }
                }

                // Pack up the UrlReloadTimes and Move It out
                parent.AppendChild(xmlUrlReloadTimesElem);
            }
        }

        //-------------------------------------------------------------------
        // Method : void saveOtherConfig(XmlDocument, XmlElement, ECInternalData)        PRIVATE MEMBER
        //
        // Returns     : void
        // Parameter   : doc, parent, ecid
        //
        // Purpose     : Save other configuration as name/value pairs
        //
        private void saveOtherConfig(XmlDocument doc, XmlElement parent, ECInternalData ecid)
        {
            // Save, but only if there is something to save
            if (ecid.OtherConfig.Count > 0)
            {
                // Create the main OtherConfig element name.
                XmlElement xmlOtherConfigElem = doc.CreateElement(ECConstants.EC_INTERNAL_DATA_OTHER_CONFIG_ELEMENT_NAME);

                // Process all the configuration entries by name.
                foreach (string configName in ecid.OtherConfig.Keys)
                {
                    // Not Null or Empty
                    if ((configName != null) && (configName.Trim().Length > 0))
                    {
                        // Create a single item node for the name.
                        XmlElement xmlConfigNameElem = doc.CreateElement(configName);

                        // Set the child element inner text content date value.
                        xmlConfigNameElem.InnerText = ecid.OtherConfig[configName].ToString();

                        // Pack it up, move it out.
                        xmlOtherConfigElem.AppendChild(xmlConfigNameElem);
                    }
                }

                // Pack up the OtherConfig and Move It out
                parent.AppendChild(xmlOtherConfigElem);
            }
        }

        //-------------------------------------------------------------------
        // Method : string getFormattedTimeOfDay()            PRIVATE MEMBER
        //
        // Returns     : string
        // Parameter   :  void
        //
        // Purpose     : This method returns the current time as a formatted
        //               string.
        //
        private string getFormattedTimeOfDay()
        {
            return ECUtil.DateTime2String(System.DateTime.Now);
        }

        //-------------------------------------------------------------------
        // Method : void VerifyDataDirectory()             PRIVATE MEMBER
        //
        // Returns     : void
        // Parameter   :  void
        //
        // Purpose     : Create the Data Directory if needed. 
        //
        private void VerifyDataDirectory()
        {
            // Make sure the URL is Properly Defined.
            if ((this.xmlDataURL == null) || (this.xmlDataURL.Length <= 0))
            {
                return;
            }

            // Working variables
            FileInfo       urlFile   = new FileInfo(this.xmlDataURL);
            DirectoryInfo  urlDir    = urlFile.Directory;

            // Let's examine the file and path
            if (urlDir.Exists == false)
            {
                System.IO.Directory.CreateDirectory(urlDir.ToString());
            }
        }


    }
}
