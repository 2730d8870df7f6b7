/*
 * Defines the XML shape of a usage report for XmlSerializer. A payload root holds one
 * session-tracking-info element, with appName and name/value attribute children, followed by
 * element entries that each carry name, type, sequence-id and their own attributes. Each class
 * keeps a private list, exposes it as an array property the serializer can write, and refills the
 * list from the array on read. Parameterless constructors exist for the serializer; the other
 * constructors and add methods are used when building logs in code.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using System.Collections.Generic;

namespace DorreVan.Common.Ceement.CeeWriter
{
    [XmlRoot("payload")]
	public class CeeLog
	{       
		public CeeLog()
		{
            
		} 

        public CeeLog(string appName)
        {
            m_sessionInfo = new SessionInfo(appName);            
        }

        /// <summary>
        /// Replaces any existing session, dropping its attributes.
        /// </summary>
        public void createSessionElement(string appName){
            m_sessionInfo = new SessionInfo(appName);
        }

        /// <summary>
        /// Does nothing when the log came from the parameterless constructor and has no session
        /// yet.
        /// </summary>
        public void addSessionAttribute(string name, string value)
        {
            if (m_sessionInfo != null){
                AttributeElement att = new AttributeElement(name, value);
                m_sessionInfo.addAttribute(att);
            }
        }

        /// <summary>
        /// Appends after any elements already present, so a merge keeps the temp log's entries
        /// first and the new ones after.
        /// </summary>
        public void addElements(Element[] elements) 
        {
            if (m_elementList == null) {
                m_elementList = new List<Element>();
            }
            m_elementList.AddRange(elements);
        }
        
        [XmlElement("session-tracking-info")]
		public SessionInfo SessionInfo
		{
			get { return m_sessionInfo; }
			set { m_sessionInfo = value; }
		}
		
		[XmlElement("element")]
		public Element[] Elements
		{
            // Returns a copy, so changing the array does not change the log; a null return makes
            // the serializer omit all element entries.
            get
            {
                if (m_elementList != null){
                    return m_elementList.ToArray();
                }
                else {
                    return null;
                }
            }
			set
			{
				// A null assignment keeps the current elements; any other array replaces them.
				if (value == null) {
                    return;
                }

				Element[] elements = value;
                if (m_elementList != null) {
                    m_elementList.Clear();
                }else{
                    m_elementList = new List<Element>();
                }                

                foreach (Element element in elements) {
                    m_elementList.Add(element);
                }
			}
		}

		private SessionInfo m_sessionInfo = null;		
		private List<Element> m_elementList = null;
	} 
    
    /// <summary>
    /// Session header with one appName attribute and session-tracking name/value pairs such as
    /// version, start, end and viewmode.
    /// </summary>
    public class SessionInfo
	{
        public SessionInfo()
		{

		}

        public SessionInfo(string appName)
        {
            m_appName = appName;
        }

        public void addAttribute(AttributeElement att)
        {
            if (m_attList == null) {
                m_attList = new List<AttributeElement>();
            }                         
            m_attList.Add(att);
        }

		[XmlAttribute("appName")]
		public string AppName
		{
            get { return m_appName; }
			set { m_appName = value;  }
		}
				
		[XmlElement("attribute")]
		public AttributeElement[] Attributes
        {
            get
            {
                if (m_attList != null){
                    return m_attList.ToArray();
                }
                else {
                    return null;
                }
            }
			set
			{
				if (value == null) {
                    return;
                }

				AttributeElement[] attributes = value;
                if (m_attList != null) {
                    m_attList.Clear();
                }else{
                    m_attList = new List<AttributeElement>();
                }                

                foreach (AttributeElement att in attributes) {
                    m_attList.Add(att);
                }
			}
		}
		       
        private string m_appName = null;                      
        private List<AttributeElement> m_attList = null;
    }

	/// <summary>
	/// One usage event; Sequence is the number CeeElementBuffer assigned and is written as
	/// sequence-id.
	/// </summary>
	public class Element
	{
		public Element()
		{
    
		}

        public Element(string name, string type, int sequence)
        {
            m_name = name;
            m_type = type;
            m_sequence = sequence;
        }

        public void addAtt(AttributeElement att)
        {
            if (m_attList == null) {
                m_attList = new List<AttributeElement>();
            }                         
            m_attList.Add(att);
        }
		
		[XmlAttribute("name")]
		public string Name
		{
            get { return m_name; }
			set { m_name = value; }
		}
		
		[XmlAttribute("type")]
		public string Type
		{
            get { return m_type; }
			set { m_type = value; }
		}

        [XmlAttribute("sequence-id")]
		public int Sequence
		{
            get { return m_sequence; }
			set { m_sequence = value; }
		}
		
		[XmlElement("attribute")]
		public AttributeElement[] Attributes
		{
			get 
			{
                if (m_attList != null){
                    return m_attList.ToArray();
                }
                else
                {
                    return null;
                }
			}
			set
			{				
				// As with the other setters, null leaves the existing attributes untouched.
				if (value == null) {
                    return;
                }

				AttributeElement[] attributes = value;
                if (m_attList != null) {
                    m_attList.Clear();
                }
                else {
                    m_attList = new List<AttributeElement>();
                }
                

                foreach (AttributeElement att in attributes) {
                    m_attList.Add(att);
                }
			}
		}

        private string m_name;
		private string m_type;
        private int m_sequence;
		private List<AttributeElement> m_attList = null;
	}

	/// <summary>
	/// Name/value pair used for both session attributes and event attributes, written as two XML
	/// attributes.
	/// </summary>
	public class AttributeElement
	{
        public AttributeElement()
        {
        }

        public AttributeElement(string name, string value)
		{
            m_name = name;
            m_value = value;
        }
		
		[XmlAttribute("name")]
		public string Name
		{
            get { return m_name; }
            set { m_name = value; }
		}
		
		[XmlAttribute("value")]
		public string Value
		{
            get { return m_value; }
            set { m_value = value; }
		}

        private string m_name;
        private string m_value;
	}
}
