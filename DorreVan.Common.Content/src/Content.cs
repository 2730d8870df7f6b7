/*
 * Defines one guide item as XmlSerializer sees it: heading, description, thumbnail path and
 * presentation, classification, id, rule, display order and the list of ActionBundle entries, each
 * of which reads itself through its own IXmlSerializable code. Every setter compares the new value
 * with the current one and raises a property-change notification only when they differ. The
 * classification enum gives the hint stored on each item.
 */
using System;
using System.Collections.Generic;

namespace DorreVan.Common.Content
{
    /// <summary>
    /// Content classification hint
    /// </summary>
    public enum ContentClassification
    {
        /// <summary>
        /// Application is 0 and the following members count up from it, so Support, Related and
        /// Sponsored cast to 1, 2 and 3, while XmlSerializer writes them by name.
        /// </summary>
        Application = 0,
        Support,
        Related,
        Sponsored
    }

    /// <summary>
    /// Severity states of the modifier. For example, a smart meter might indicate success
    /// when the number returned exceeds a certain value and warning when less. Images for
    /// these states should be provided by the author as new ActionBundles or whatever.
    /// </summary>
    public enum ModifierState
    {
        OK,
        Warn,
        Critical,
        InsuficcientPermissions,
        NotAvailable,
        NoState,
        Unknown,
        Hidden,
        Good,
        RED,
        YELLOW,
        Passed,
        Error,
        Concerned,
        Happy,
        Mad,
        Recommended,
        Absent,
        Elevated,
        Neutral
    }

    /// <summary>
    /// Content to be rendered, or raw data
    /// 
    /// WARNING: DO not use the same Content instance multiple times. Make sure you load from file
    /// for each instance thats to be used. Or, serialize and recreate using new Content().
    /// 
    /// If two instances contain the same ActionBundleId things go real bad.
    /// </summary>
    [Serializable]
    public class Content
    {
	#region Member variables

        private string heading;
        private string description;
        private List<ActionBundle> actions;
        private string imagePath;
        private ImagePresentation imageProps;
        /// <summary>
        /// An item whose XML has no Classification element keeps Application, because
        /// deserialization starts from a newly constructed object.
        /// </summary>
        private ContentClassification classification = ContentClassification.Application;
        private string id;
        private Guid actPackId;
        private int order = 0; // 0 = dont care
        private string rule;
        /// <summary>
        /// Private, so only code inside Content can subscribe; NotifyPropertyChanged raises it.
        /// </summary>
        private event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

	#endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public Content()
        {
            // Starts as an empty list with room for one action, so a newly built item has a usable
            // Actions list.
            actions = new List<ActionBundle>(1);
        }

        /// <summary>
        /// Raises PropertyChanged with the property's name when there is a subscriber, and does
        /// nothing otherwise.
        /// </summary>
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Content heading
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public string Heading
        {
            set
            {
                // Strings are compared by content, so assigning text equal to the current heading
                // raises no notification.
                if (heading != value)
                {
                    heading = value;
                    NotifyPropertyChanged("Heading");
                }
            }
            get
            {
                return heading;
            }
        }

        /// <summary>
        /// Content description
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public string Description
        {
            set
            {
                if (description != value)
                {
                    description = value;
                    NotifyPropertyChanged("Description");
                }
            }
            get
            {
                return description;
            }
        }


        /// <summary>
        /// Array of actions mapped to their respective action handler/editor
        /// </summary>
        [System.Xml.Serialization.XmlArray]
        public List<ActionBundle> Actions
        {
            set
            {
                // The list is compared by reference. Replacing it with a different list holding
                // the same bundles still notifies, while adding to the current list never passes
                // through this setter.
                if (actions != value)
                {
                    actions = value;
                    NotifyPropertyChanged("Actions");
                }
            }
            get
            {
                return actions;
            }
        }


        /// <summary>
        /// Content image (thumbnail)
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public string ImagePath
        {
            set
            {
                if (imagePath != value)
                {
                    imagePath = value;
                    NotifyPropertyChanged("ImagePath");
                }
            }
            get
            {
                return imagePath;
            }
        }


        /// <summary>
        /// Content image presentation properties
        /// 
        /// Known limitation: Usable only by 2.0 content host
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public ImagePresentation ImageProperties
        {
            set
            {
                // Also compared by reference, so a different ImagePresentation with equal values
                // still notifies.
                if (imageProps != value)
                {
                    imageProps = value;
                    NotifyPropertyChanged("ImageProperties");
                }
            }
            get
            {
                return imageProps;
            }
        }

        /// <summary>
        /// Content Classification hint
        /// 
        /// Known limitation: Usable only by 2.0 content host
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public ContentClassification Classification
        {
            set
            {
                if (classification!=value)
                {
                    classification = value;
                    NotifyPropertyChanged("Classification");
                }
            }
            get
            {
                return classification;
            }
        }

        /// <summary>
        ///  Content Unique Identifier
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public string Id
        {
            set
            {
                if (id!=value)
                {
                    id = value;
                    NotifyPropertyChanged("Id");
                }
            }
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Action pack id
        /// </summary>
        public Guid ActionPackId
        {
            // ActionPackId and DisplayOrder carry no XmlElement attribute, but as public
            // read/write properties they are still serialized as elements of the same names.
            get { return actPackId; }
            set
            {
                if (actPackId != value)
                {
                    actPackId = value;
                    NotifyPropertyChanged("ActionPackId");
                }
            }
        }

        /// <summary>
        /// Position which this Content will be displayed, starting at 1
        /// </summary>
        public int DisplayOrder
        {
            get { return order; }
            set
            {
                if (order != value)
                {
                    order = value;
                    NotifyPropertyChanged("DisplayOrder");
                }
            }
        }

        /// <summary>
        /// Associated evaluator rule
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public string Rule
        {
            get { return rule; }
            set
            {
                if (rule != value)
                {
                    rule = value;
                    NotifyPropertyChanged("Rule");
                }
            }
        }
    }
}
