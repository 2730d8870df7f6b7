using System;
using System.Windows.Threading;
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// This class is used to store the data for a category as tracked by an atom feed.
/// </summary>
/// 
/// <remarks>
/// Categories represent a subset of all available experiences. Categories generally
/// group similar experiences and can be marked featured to highlight a particular
/// set of experiences. Categories include offers and programs as sub-categories.
/// Non-featured categories may be hidden by the user. Feeds may contain categories
/// that were not defined in the main feed. There is no file defining sub-categories,
/// that categorization occurs only by experience kind (programs or offers).
/// specific feed. Category elements are never hidden and can be sorted ascending
/// or descending based on the ranking.
/// </remarks>

//------------------------------------------------------------------------------
// CLASS DECLARATION
//------------------------------------------------------------------------------
namespace DorreVan.ECenter.ECLibrary
{
    public class ECCategory : System.ComponentModel.INotifyPropertyChanged, System.IComparable
    {
        public enum FilterTypes { ALL, PROGRAMS, OFFERS };      // Defines filter modes for Category experience list
 
        // private fields
        private string id;      // Unique ID for the caytegory
        private string title;   // Primary title
        private string extendedtitle; // Extended title
        private string description; // Description
        private string iconurl; // Icon URL
        private ImageSource iconbitmap; // Icon bitmap loaded on demand from URL
        private string imageurl; // Image URL
        private ImageSource imagebitmap; // Image bitmap loaded on demand from URL
        private int ranking;    // General ranking value; lower values are more important
        private bool unhideable; // Whether hide feature is prohibited on this category
        private FilterTypes filter; // Category experience filtering status
        private string feed; // Category feed URL
        private int newItemCnt;     // New/updated experiences for category

        // Whether or not to delete category if it becomes empty
        private bool keeper;

        // Experiences in this category
        private ObservableCollection<ECExperience> experiences;
       
        //------------------------------------------------------------------
        // Method : ECCategory()       PUBLIC CONSTRUCTOR
        //
        // Returns     : Void  - Called when class is instantiated 
        // Parameter   : id = category ID 
        //
        // Purpose     : Creates ECCategory class
        //
        public ECCategory(string id)
        {
            // Set the unique id
            this.id = id;

            // Clear other fields
            title = null;
            extendedtitle = null;
            description = null;
            iconurl = null;
            imageurl = null;
            unhideable = false;
            iconbitmap = null;
            imagebitmap = null;
            newItemCnt = 0;
            experiences = new ObservableCollection<ECExperience>();
        }

        //------------------------------------------------------------------
        // Method : Equals()       PUBLIC MENTHOD OVERRIDE
        //
        // Returns     : bool
        // Parameter   : obj
        //
        // Purpose     : Categories are equal when their ids are equal.
        //

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            ECCategory ec = (ECCategory)obj;

            return this.id.Equals(ec.id);
        }

        //------------------------------------------------------------------
        // Method : GetHashCode()       PUBLIC MENTHOD OVERRIDE
        //
        // Returns     : Integer hash code
        // Parameter   : void
        //
        // Purpose     : Generate hash code based on what defines equals for this class.
        //
        public override int GetHashCode()           
        {
            // Use the id as unique id
            return id.GetHashCode();
        }

        //------------------------------------------------------------------
        // Method : ToString()       PUBLIC MENTHOD OVERRIDE
        //
        // Returns     : string
        // Parameter   : void
        //
        // Purpose     : Define the string representation of an object.
        //
        public override string ToString()
        {
            return this.id;
        }

        //-------------------------------------------------------------
        // Method : int CompareTo(Object)  PUBLIC METHOD
        // Access : Public Method
        //
        // Returns     : int
        // Parameter   : obj (ECCategory object)
        //
        // Purpose     : Orders categories by ranking, then by title.
        //
        public int CompareTo(Object obj)  
        {
            ECCategory category = obj as ECCategory;

            // Perform a rank comparison first
            if (this.ranking != category.ranking)
            {
                return this.ranking - category.ranking; // expose highly ranked (lower valued) categories first
            }

            // Here, ranking is equal

            // Check for null conditions
            if (this.title == null && category.title == null)
            {
                return 0;
            }

            if (category.title == null)
            {
                return 1;
            }

            if (this.title == null)
            {
                return -1;
            }

            // Not null, return based on title
            return this.title.CompareTo(category.title);
        }

        // CHANGE NOTIFICATION

        //
        // INotifyPropertyChanged interface
        //
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;  // The callback type

        //
        // notify client application when an attached property has changed
        // 
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }

        // public access properties/methods
        public string Id
        {
            get
            {
                return id;
            }
            // No need for mutator
        }

        // Feed URL to access experiences associated with this category
        public string Feed
        {
            get
            {
                return feed;
            }
            set
            {
                if (value != feed)
                {
                    feed = value;
                    NotifyPropertyChanged("Feed");
                }
            }
        }

        // Collection of experiences associated with this category
        public ObservableCollection<ECExperience> Experiences
        {
            get
            {
                // Implement filtering operation if set
                if (filter == FilterTypes.ALL)
                {
                    return experiences;
                }

                // Apply the filter 
                ObservableCollection<ECExperience> filtered = new ObservableCollection<ECExperience>();

                foreach (ECExperience exp in experiences)
                {
                    switch (filter)
                    {
                        case FilterTypes.OFFERS:
                            if (exp.Kind == ECExperience.OPPORTUNITY)
                            {
                                filtered.Add(exp);
                            }
                            break;

                        case FilterTypes.PROGRAMS:
                            if (exp.Kind == ECExperience.ACTIVITY)
                            {
                                filtered.Add(exp);
                            }
                            break;
                    }
                }

                return filtered;
            }
            set
            {
                if (value != experiences)
                {
                    experiences = value;
                    NotifyPropertyChanged("Experiences");
                }
            }
        }

        // Primary title (string after :: appears as an ExtendedTitle)
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                if (value != title)
                {
                    if (value != null && value.Contains("::"))
                    {
                        // Split the string in two on the double colon
                        int i = value.IndexOf("::");
                        string n1 = value.Substring(0,i);
                        string n2 = value.Substring(i+2);

                        // Set title and extended title
                        title = n1.Trim();
                        NotifyPropertyChanged("Title");

                        extendedtitle = n2.Trim();
                        NotifyPropertyChanged("ExtendedTitle");
                    }
                    else
                    {
                        // No colons found in string set just the title
                        title = value;
                        NotifyPropertyChanged("Title");
                    }
                }
            }
        }

        // Extended title (often the actual program name for an activity category)
        public string ExtendedTitle
        {
            get
            {
                return extendedtitle;
            }
            set
            {
                if (value != extendedtitle)
                {
                    extendedtitle = value;
                    NotifyPropertyChanged("ExtendedTitle");
                }
            }
        }

        // Short description
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                if (value != description)
                {
                    description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        // Icon image URL
        public string IconUrl
        {
            get
            {
                return iconurl;
            }
            set
            {
                if (value != iconurl)
                {
                    iconurl = value;
                    NotifyPropertyChanged("IconUrl");

                    // Fetch the bitmap
                    new ECPendingFetch(value, new ECPendingFetch.Callback(IconBitmapFromUrl));
                }
            }
        }

        public void IconBitmapFromUrl(string url)
        {
            // Load it from cache first or from web if needed
            ImageSource iconimage = ECData.singleton.bitmapimageFromUrl(url);
            iconbitmap = iconimage;

            NotifyPropertyChanged("IconBitmap");
        }

        // Loaded icon image
        public ImageSource IconBitmap
        {
            get
            {
                return iconbitmap;
            }
            set
            {
                if (value != iconbitmap)
                {
                    iconbitmap = value;
                    NotifyPropertyChanged("IconBitmap");
                }
            }
        }

        // Image URL
        public string ImageUrl
        {
            get
            {
                return imageurl;
            }
            set
            {
                if (value != imageurl)
                {
                    imageurl = value;
                    NotifyPropertyChanged("ImageUrl");

                    // Fetch the bitmap
                    new ECPendingFetch(value, new ECPendingFetch.Callback(ImageBitmapFromUrl));
                }
            }
        }

        public void ImageBitmapFromUrl(string url)
        {
            // Load it from cache first or from web if needed
            ImageSource iconimage = ECData.singleton.bitmapimageFromUrl(url);
            imagebitmap = iconimage;

            NotifyPropertyChanged("ImageBitmap");
        }

        // Loaded image
        public ImageSource ImageBitmap
        {
            get
            {
                return imagebitmap;
            }
            set
            {
                if (value != imagebitmap)
                {
                    imagebitmap = value;
                    NotifyPropertyChanged("ImageBitmap");
                }
            }
        }

        // Display ranking
        public int Ranking
        {
            get
            {
                return ranking;
            }
            set
            {
                if (value != ranking)
                {
                    ranking = value;
                    NotifyPropertyChanged("Ranking");
                }
            }
        }

        // New Item count
        public int NewItemCnt
        {
            get
            {
                return newItemCnt;
            }
            set
            {
                if (value != newItemCnt)
                {
                    newItemCnt = value;
                    NotifyPropertyChanged("NewItemCnt");
                }
            }
        }

        // Whether or not category can be hidden from displayed list
        public bool Unhideable
        {
            get
            {
                return unhideable;
            }
            set
            {
                if (value != unhideable)
                {
                    unhideable = value;
                    NotifyPropertyChanged("Unhideable");
                }
            }
        }

        // Whether or not to keep category that is marked empty
        public bool Keeper
        {
            get
            {
                return keeper;
            }
            set
            {
                if (value != keeper)
                {
                    keeper = value;
                    NotifyPropertyChanged("Keeper");
                }
            }
        }

        // Add experience to list
        private delegate void Add_delegate(ECExperience exp);
        public void Add(ECExperience exp)
        {
            // Need to do this on application thread context if not already there
            if (!ECData.singleton.CheckAccess())
            {
                // Marshall this onto the correct thread using dispatcher
                ECData.singleton.Dispatcher.Invoke(DispatcherPriority.Background, new Add_delegate(this.Add), exp);
                return;
            }

            experiences.Add(exp);
            NotifyPropertyChanged("Experiences");
        }

        // Remove experience from list
        private delegate void Remove_delegate(ECExperience exp);
        public void Remove(ECExperience exp)
        {
            // Need to do this on application thread context if not already there
            if (!ECData.singleton.CheckAccess())
            {
                // Marshall this onto the correct thread using dispatcher
                ECData.singleton.Dispatcher.Invoke(DispatcherPriority.Background, new Remove_delegate(this.Remove), exp);
                return;
            }

            experiences.Remove(exp);
            NotifyPropertyChanged("Experiences");
        }

        // Find experience based on GUID
        public ECExperience Find(string guid)
        {
            for (int i = 0; i < experiences.Count; i++)
            {
                if (guid.Equals(experiences[i].Guid))
                {
                    return experiences[i];
                }
            }
            return null;
        }

        // Determine if experience is in this category
        public bool Contains(ECExperience exp)
        {
            return experiences.Contains(exp);
        }

        // Change background experience filter from all
        public void Filter(FilterTypes filter)
        {
            this.filter = filter;
            NotifyPropertyChanged("Experiences");
        }

        // Current number of experiences in category
        public int Count
        {
            get
            {
                return experiences.Count;
            }
        }
    }
}
