using System;
using System.Windows.Threading;
using System.Windows.Media;
using System.Collections.ObjectModel;

/// <summary>
/// This class is used to store the data for an experience as tracked by an atom feed.
/// </summary>
/// 
/// <remarks>
/// Experiences represent items that have actions the user can take. These actions should be
/// implemented using a pair comprised of display and launch so that the user can see what
/// the activity will do.
/// 
/// Sample experiences include activities and opportunities. Programs are broken out as
/// activities with learn and register actions. Offers are break out as opportunities with
/// learn and redeem actions. An experience does not have to be a program or offer.
/// 
/// </remarks>

//------------------------------------------------------------------------------
// CLASS DECLARATION
//------------------------------------------------------------------------------
namespace DorreVan.ECenter.ECLibrary
{
    public class ECExperience  : System.ComponentModel.INotifyPropertyChanged, System.IComparable
    {
        public const int OPPORTUNITY = 0;
        public const int ACTIVITY = 1;

        // Private fields for the class
        private string guid;       // Unique identifier for experience, must not change
        private string title;      // Defines display heading for the method
        private string description; // Additional details on displayed prompt
        private string iconurl;    // Points to icon associated with this experience
        private ImageSource iconbitmap; // Bitmap of icon retrieved from iconurl on demand
        private string iconhint; // Typically used to display tooltip for ECenter icon
        private string imageurl; // EC promotional image URL
        private ImageSource imagebitmap; // EC promotional image bitmap
        private string imagealttext; // Alternate image text 
        private int imageheight; // Default big image height in screen pixels
        private int imagewidth; // Default big image width in screen pixels
        private string imagemime; // Image mime type
        private string publisher; // Publishing company name
        private string version; // Publishing version number
        private long size; // Preestimated size of content related to this experience
        private DateTime effective; // Date when this becomes active
        private DateTime expires; // Date when this expires
        private int ranking; // Sort order for display
        private int kind; // Experience kind (opportunity, activity)
        private string feed; // Built in reference to last feed containing this item

        // Whether or not to delete experience when it is removed from all categories
        private bool keeper;
        private bool isNewItem;    // Updated experiences

        // Actions supported by this experience
        private ObservableCollection<ECAction> actions;

        //------------------------------------------------------------------
        // Method : ECExperience()       PUBLIC CONSTRUCTOR
        //
        // Returns     : Void  - Called when class is instantiated 
        // Parameter   : guid = experience unique identifier
        //
        // Purpose     : Creates ECExperience class
        //
        public ECExperience(string guid)
        {
            // Set the unique id
            this.guid = guid;

            // Initialize action list
            actions = new ObservableCollection<ECAction>();
        }

        //------------------------------------------------------------------
        // Method : Equals()       PUBLIC MENTHOD OVERRIDE
        //
        // Returns     : bool
        // Parameter   : obj
        //
        // Purpose     : Experiences are equal when their guids are equal.
        //

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            ECExperience ec = (ECExperience)obj;
            return this.guid.Equals(ec.guid) ;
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
            // Use the guid as unique id
            return guid.GetHashCode();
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
            return this.guid;
        }

        //-------------------------------------------------------------
        // Method : int CompareTo(Object)  PUBLIC METHOD
        // Access : Public Method
        //
        // Returns     : int
        // Parameter   : obj (ECExperience object)
        //
        // Purpose     : Orders experiences by ranking, then by title.
        //
        public int CompareTo(Object obj)  
        {
            ECExperience experience = obj as ECExperience;

            // Perform a rank comparison first
            if (this.ranking != experience.ranking)
            {
                return experience.ranking - this.ranking;
            }

            // Here, ranking is equal

            // Check for null conditions
            if (this.title == null && experience.title == null)
            {
                return 0;
            }

            if (experience.title == null)
            {
                return 1;
            }

            if (this.title == null)
            {
                return -1;
            }

            // Not null, return based on title
            return this.title.CompareTo(experience.title);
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
        public string Guid
        {
            get
            {
                return guid;
            }
            // No need for mutator
        }

        // Last feed URL containing this experience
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

        // Primary experience title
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
                    title = value;
                    NotifyPropertyChanged("Title");
                }
            }
        }

        // Experience kind (opportunity, activity)
        public int Kind
        {
            get
            {
                return kind;
            }
            set
            {
                if (value != kind)
                {
                    kind = value;
                    NotifyPropertyChanged("Kind");
                }
            }
        }

        // Long description for display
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

        // Optional icon hint text (used for tooltip)
        public string IconHint
        {
            get
            {
                return iconhint;
            }
            set
            {
                if (value != iconhint)
                {
                    iconhint = value;
                    NotifyPropertyChanged("IconHint");
                }
            }
        }

        // Promotional image URL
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

        // Alternate image hint text (used for tooltip and form text)
        public string ImageAltText
        {
            get
            {
                return imagealttext;
            }
            set
            {
                if (value != imagealttext)
                {
                    imagealttext = value;
                    NotifyPropertyChanged("ImageAltText");
                }
            }
        }

        // Image mime type
        public string ImageMime
        {
            get
            {
                return imagemime;
            }
            set
            {
                if (value != imagemime)
                {
                    imagemime = value;
                    NotifyPropertyChanged("ImageMime");
                }
            }
        }

        // Image height
        public int ImageHeight
        {
            get
            {
                return imageheight;
            }
            set
            {
                if (value != imageheight)
                {
                    imageheight = value;
                    NotifyPropertyChanged("ImageHeight");
                }
            }
        }

        // Image width
        public int ImageWidth
        {
            get
            {
                return imagewidth;
            }
            set
            {
                if (value != imagewidth)
                {
                    imagewidth = value;
                    NotifyPropertyChanged("ImageWidth");
                }
            }
        }

        // Name of publisher
        public string Publisher
        {
            get
            {
                return publisher;
            }
            set
            {
                if (value != publisher)
                {
                    publisher = value;
                    NotifyPropertyChanged("Publisher");
                }
            }
        }

        // Resource version
        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                if (value != version)
                {
                    version = value;
                    NotifyPropertyChanged("Version");
                }
            }
        }

        // Preestimated downloadable size of content
        public long Size
        {
            get
            {
                return size;
            }
            set
            {
                if (value != size)
                {
                    size = value;
                    NotifyPropertyChanged("Size");
                }
            }
        }

        // Active date
        public DateTime Effective
        {
            get
            {
                return effective;
            }
            set
            {
                if (value != effective)
                {
                    effective = value;
                    NotifyPropertyChanged("Effective");
                }
            }
        }

        // Expiration date
        public DateTime Expires
        {
            get
            {
                return expires;
            }
            set
            {
                if (value != expires)
                {
                    expires = value;
                    NotifyPropertyChanged("Expires");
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

        // Collection of actions for this experience
        public ObservableCollection<ECAction> Actions
        {
            get
            {
                return actions;
            }
            set
            {
                if (value != actions)
                {
                    actions = value;
                    NotifyPropertyChanged("Actions");
                }
            }
        }

        // Add action to action list
        public delegate void Add_delegate(ECAction action);
        public void Add(ECAction action)
        {
            // Need to do this on application thread context if not already there
            if (!ECData.singleton.CheckAccess())
            {
                // Marshall this onto the correct thread using dispatcher
                ECData.singleton.Dispatcher.Invoke(DispatcherPriority.Background, new Add_delegate(this.Add), action);
                return;
            }

            action.Parent = this;
            actions.Add(action);
        }

        // Clear the action list
        public delegate void Clear_delegate();
        public void Clear()
        {
            // Need to do this on application thread context if not already there
            if (!ECData.singleton.CheckAccess())
            {
                // Marshall this onto the correct thread using dispatcher
                ECData.singleton.Dispatcher.Invoke(DispatcherPriority.Background, new Clear_delegate(this.Clear));
                return;
            }

            actions.Clear();
        }

        // Whether or not to keep experience when it is removed from all categories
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

        // Experience has been updated 
        public bool IsNewItem
        {
            get
            {
                return isNewItem;
            }
            set
            {
                if (value != isNewItem)
                {
                    isNewItem = value;
                    NotifyPropertyChanged("IsNewItem");
                }
            }
        }
    }
}
