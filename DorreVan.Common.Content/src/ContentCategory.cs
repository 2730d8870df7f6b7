/*
 * Groups the Content items of one category under an id and a name, as read from XML through the
 * Name, Id and Contents properties. Lookups scan the same list that Contents exposes, by id or by
 * index, and on a miss they log and return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using DorreVan.Common.Utility;

namespace DorreVan.Common.Content
{
    /// <summary>
    /// ContentCategory. Contains item details and item list for a content category
    /// </summary>
    [Serializable]
    public class ContentCategory
    {
	#region Member variables

        private string m_id;
        private string m_name;
        private List<Content> m_itemList;

	#endregion

        /// <summary>
        /// Used by XmlSerializer. The item list stays null until Contents is assigned, and Items
        /// and both lookups need it set.
        /// </summary>
        public ContentCategory()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="categoryId">Name</param>
        /// <param name="categoryName">Name</param>
        /// <param name="items">
        /// Items contained in this category
        /// </param>
        public ContentCategory(string categoryId, string categoryName, List<Content> items)
        {
            // Only items is checked; a null id or name is stored as given.
            if (items == null)
            {
                Utility.Logging.Log.Error("ContentCategory() items is null "
                    + categoryId + " " + categoryName + ", Throwing ArgumentNullException(items)...");
                throw new ArgumentNullException("items");
            }

            m_name = categoryName;
            m_itemList = items;
            m_id = categoryId;
        }

        #region Properties

        /// <summary>
        /// Name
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
        /// Identifier
        /// </summary>
        [XmlElement]
        public string Id
        {
            set
            {
                m_id = value;
            }
            get
            {
                return m_id;
            }
        }

        /// <summary>
        /// Readonly list of items contained in this category
        /// </summary>
        [XmlIgnore]
        public System.Collections.ObjectModel.ReadOnlyCollection<Content> Items
        {
            // Wraps the live list rather than copying it, so later changes to the Contents list
            // show here. XmlIgnore keeps it out of the XML, where Contents already carries the
            // items.
            get { return m_itemList.AsReadOnly(); }
        }

        /// <summary>
        /// List of items contained in this category
        /// </summary>
        [XmlArray]
        public List<Content> Contents
        {
            set
            {
                m_itemList = value;
            }
            get
            {
                return m_itemList;
            }
        }

        #endregion

        //Methods
        /// <summary>
        /// Gets a content block by ID
        /// </summary>
        /// <param name="id">
        /// The unique ID of the content to retreive
        /// </param>
        /// <returns>A content block. Returns null if no match found.</returns>
        public Content GetContentBlock(string id)
        {
            // Linear scan with ordinal string equality; when ids repeat, the first item in list
            // order wins.
            foreach (Content item in m_itemList)
            {
                if (item.Id == id)
                    return item;
            }
            Utility.Logging.Log.Error("GetContentBlock() missing ID " + id);
            return null;
        }

        /// <summary>
        /// Gets a content block by position.
        /// </summary>
        /// <returns>
        /// A content block. Returns null if no match found.
        /// </returns>
        public Content GetContentBlock(int position)
        {
            // Positions from Count upward log and return null; with three items, 2 returns the
            // last one and 3 returns null.
            if (position < m_itemList.Count)
            {
                return m_itemList[position];
            }
            Utility.Logging.Log.Error("GetContentBlock() item missing at position " + position.ToString());
            return null;
        }
    }
}
