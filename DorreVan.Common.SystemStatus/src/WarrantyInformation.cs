/*
 * Computes the machine's warranty timeline and exposes it as bindable properties. The constructor
 * starts Initialize on a worker thread. That thread derives BornOnDate from an ini value or a
 * driver file name, reads hardware identifiers, picks a start date and computes DaysRemaining and
 * DaysPassed from the manufacturer and extended term months. It then sets Status from the months
 * elapsed and from whether a BaseWarrantyEndDate value exists under strHPCUADVISOR, loads content
 * categories and queues SetDefaultAction on the WPF dispatcher. That callback sets ReadyToBind and
 * creates a DateTimeChangeListener, whose WM_TIMECHANGE and WMI notifications call Reinitialize to
 * recompute the counts, status and content; ServicePlan holds one plan's term and contact details.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Win32;
using System.Management;


using DorreVan.Common.Utility;
using DorreVan.Common.ActionHandler;
using DorreVan.Common.Content;
using DorreVan.Common.SystemStatus.Properties;

namespace DorreVan.Common.SystemStatus
{
    /// <summary>
    /// Each notifying setter here raises PropertyChanged only when the value differs. Events fire
    /// on whatever thread assigns the value, which during startup is the Initialize worker thread.
    /// </summary>
    public class WarrantyInformation : INotifyPropertyChanged, IPerfMonitor
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// InitStatus only ever assigns NEW, WARRANTYNOTCHECKED and THREEMONTHS.
        /// GetAssociatedContent maps NEW to category 0, WARRANTYNOTCHECKED to category 1 and every
        /// other value to category 2.
        /// </summary>
        public enum WarrantyStatus { NEW, WARRANTYNOTCHECKED, THREEMONTHS, SIXMONTHS, ELEVENMONTHS, THIRTEENMONTHS };
        
        bool _blnPII = false;
        bool _blnPermAccessExists = false;
        bool _blnPIIAlways = false;
        /// <summary>
        /// Minimum number of days since BornOnDate before InitDaysCheck probes the primary network
        /// interface to set BlnPII.
        /// </summary>
        private int intsettlingtime = 90;
        private int intbasewarrantyend = 395; //13 months - 3 days + 2 days (since its based on 31 day months.

        private string strHPSP = @"HKEY_LOCAL_MACHINE\SOFTWARE\MellaDor\System Properties";
        /// <summary>
        /// Registry key holding the BaseWarrantyEndDate value. MetReadEndDateFromRegistry and
        /// MetCheckWarrantyStatus read it, and SaveWarrantyInfo writes it.
        /// </summary>
        private string strHPCUADVISOR = @"HKEY_CURRENT_USER\SOFTWARE\MellaDor\DorreVan";

        private string _strserialnumber = "";
        private string _strproductnumber = "";
        private string _strcountrycode = "";
        private string _strcustomsolutionid = "";

        private DateTime bornOnDate;
        private int daysRemaining;
        private int daysPassed;
        private DateTime enddate;
        private DateTime espenddate;

        /// <summary>
        /// Set by Initialize to PurchaseDate when one exists, otherwise to BornOnDate. Every day
        /// and month count is based on it, and DateTimeChangeListener builds its WMI query from its
        /// time of day.
        /// </summary>
        private DateTime startDateTime;
        private WarrantyStatus status;
        private IActionHandler espWebsite;
        private object espWebsiteParam;
        private IActionHandler supportServices;
        private object supportServicesParam;
        private DateTime purchaseDate;
        private bool validated;
        private ServicePlan extendedServicePlan;
        private ServicePlan manufacturerPlan;
        private DateTime remindOnDate;
        private int defaultWarrantyMonths;
        private WarrantyConfig warrantyConfig;
        private CategoryCollection warrantyContentCollection;
        private ActionBundle defaultAction;
        private ModifierState modifierState;

        //Structure for logging
        System.Data.DataTable _aesdata = new System.Data.DataTable();

        //Object to listen for time changes fromm the user
        private DateTimeChangeListener dtcl;

        /// <summary>
        /// Initialize runs on a separate thread, so the constructor returns before any warranty
        /// value is computed. ReadyToBind starts false and becomes true only when SetDefaultAction
        /// runs.
        /// </summary>
        public WarrantyInformation()
        {
            readyToBind = false;
            Thread initInformation = new Thread(Initialize);
            initInformation.Start();

            //Create columns for storing AES Logs
            AESData.Columns.Add("Key");
            // Column order matters: SaveWarrantyInfo reads index 1 of the matching row, which is
            // this Value column.
            AESData.Columns.Add("Value");
        }
        
        public bool BlnPII
        {
            get
            { return _blnPII; }
            set
            { _blnPII = value; }
        }

        /// <summary>
        /// Filled by InitDaysCheck from HPSystemInfo.SerialNumber.
        /// </summary>
        public string strSN
        {
            get
            { return _strserialnumber; }
            set
            { _strserialnumber = value; }
        }

        public string DisplaySerialNumber
        {
            get { return strSN; }
        }
        /// <summary>
        /// InitDaysCheck stores the product number here after cutting it at the first '#', '-' and
        /// '_'.
        /// </summary>
        public string strPN
        {
            get
            { return _strproductnumber; }
            set
            { _strproductnumber = value; }
        }
        public string DisplayProductNumber
        {
            get { return strPN; }
        }
        /// <summary>
        /// Holds the region part of the current culture name: "en-US" gives "US". A neutral name
        /// such as "fr" has no '-' and is kept whole.
        /// </summary>
        public string strCC
        {
            get
            { return _strcountrycode; }
            set
            { _strcountrycode = value; }
        }
        /// <summary>
        /// Built fresh on each read from the executing assembly's revision number, split into its
        /// high and low 16 bits. A revision of 0x00020005 gives major 2 and minor 5, so the result
        /// is "TCA25".
        /// </summary>
        public string strCSID
        {
            get
            {
                Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                short majorVer = ver.MajorRevision;
                short minorVer = ver.MinorRevision;
                _strcustomsolutionid = "TCA" + Convert.ToString(majorVer) + Convert.ToString(minorVer);
                return _strcustomsolutionid;
            }
        }

        /// <summary>
        /// Reads the PIIAlways value under PIIfullpath2 first, then under PIIfullpath. Any
        /// non-empty value, even "false", makes this true; it is true only when neither key has the
        /// value. The result is recomputed from the registry on every read.
        /// </summary>
        public bool BlnPIIPermAccessExists
        {
            get
            {
                RegistryHelper regHelper = new RegistryHelper();
                nsRegistry.ClsRegistry reg = new nsRegistry.ClsRegistry();
                string strValue = "";

                if (reg.MetOpenKey(regHelper.PIIfullpath2) != null)
                {
                    strValue = reg.MetGetValue(regHelper.PIIAlways, reg.MetOpenKey(regHelper.PIIfullpath2));
                }
                else if (reg.MetOpenKey(regHelper.PIIfullpath) != null)
                {
                    strValue = reg.MetGetValue(regHelper.PIIAlways, reg.MetOpenKey(regHelper.PIIfullpath));
                }
                else
                {
                    strValue = "";
                }

                if (strValue == "")
                { _blnPermAccessExists = false; }
                else
                { _blnPermAccessExists = true; }

                return _blnPermAccessExists;
            }
        }
        /// <summary>
        /// Checks PIIfullpath before PIIfullpath2, the opposite order from BlnPIIPermAccessExists,
        /// so the two properties can read different keys when both exist.
        /// </summary>
        public bool BlnPIIAlways
        {
            get
            {
                RegistryHelper regHelper = new RegistryHelper();
                nsRegistry.ClsRegistry reg = new nsRegistry.ClsRegistry();
                string strValue = "";

                if (reg.MetOpenKey(regHelper.PIIfullpath) != null)
                {
                    strValue = reg.MetGetValue(regHelper.PIIAlways, reg.MetOpenKey(regHelper.PIIfullpath));
                }
                else if (reg.MetOpenKey(regHelper.PIIfullpath2) != null)
                {
                    strValue = reg.MetGetValue(regHelper.PIIAlways, reg.MetOpenKey(regHelper.PIIfullpath2));
                }

                // Only the text "true", in any letter case, gives true. "false", an empty string
                // or any other text gives false.
                if (strValue.ToLower() == "false")
                { _blnPIIAlways = false; }
                else if (strValue.ToLower() == "true")
                { _blnPIIAlways = true; }
                else
                { _blnPIIAlways = false; }

                return _blnPIIAlways;
            }
        }
        public DateTime EndDate
        {
            get { return enddate; }
            set
            {
                if (this.enddate != value)
                {
                    this.enddate = value;
                    this.NotifyPropertyChanged("EndDate");
                }
            }
        }
        
        public DateTime ESPEndDate
        {
            get { return espenddate; }
            set
            {
                if (this.espenddate != value)
                {
                    this.espenddate = value;
                    this.NotifyPropertyChanged("ESPEndDate");
                }
            }
        }
        public string DisplayEndDate
        {
            get
            {
                // Convert.ToDateTime(null) yields DateTime.MinValue, so an EndDate that was never
                // set shows as an empty string instead of the minimum date.
                if (EndDate.Equals(Convert.ToDateTime(null)))
                { return String.Empty; }
                else
                    return EndDate.ToShortDateString(); 
            }
        }

        public string DisplayESPEndDate
        {
            get
            {
                // Uses the same unset test as DisplayEndDate. Set dates are shown as short dates
                // in the current culture.
                if (ESPEndDate.Equals(Convert.ToDateTime(null)))
                { return String.Empty; }
                else
                    return ESPEndDate.ToShortDateString();
            }
        }

        public System.Data.DataTable AESData
        {
            get { return _aesdata; }
            set { _aesdata = value; }
        }

        //Function to read the registry and store Base Warranty End Information
        private bool MetReadEndDateFromRegistry(nsRegistry.ClsRegistry objReg)
        {
            // Returns true and sets EndDate only when three things hold: the key exists, it has a
            // BaseWarrantyEndDate value, and that value parses in the current culture. The text
            // "absent" is the default passed to GetValue so that a missing value can be told
            // apart, and any exception gives false.
            bool isBaseWarrantyDateInRegistry = false;            
            RegistryKey key = null;

            try
            {
                isBaseWarrantyDateInRegistry = objReg.MetKeyExists(strHPCUADVISOR);

                if (isBaseWarrantyDateInRegistry)
                {
                    key = objReg.MetOpenKey(strHPCUADVISOR);
                    string enddt;
                    enddt = Convert.ToString(key.GetValue("BaseWarrantyEndDate", "absent"));

                    if (enddt != "absent")
                    {
                        isBaseWarrantyDateInRegistry = true;
                        EndDate = DateTime.Parse(enddt, System.Globalization.CultureInfo.CurrentCulture);
                    }
                    else
                    { isBaseWarrantyDateInRegistry = false; }
                }
                else
                { 
                    isBaseWarrantyDateInRegistry = false; 
                }
            }
            catch
            {
                isBaseWarrantyDateInRegistry = false;
            }

            finally
            {
                // Runs on every path, so MetCloseKey is called with null when the key was never
                // opened.
                objReg.MetCloseKey(key);
            }
            return isBaseWarrantyDateInRegistry;
        }

        //Function to write the registry and store Base Warranty End Information
        public bool SaveWarrantyInfo(System.Data.DataTable dtAES)
        {
            bool result = false;
            RegistryKey key = null;
            nsRegistry.ClsRegistry myReg = new nsRegistry.ClsRegistry();
            try
            {
                // An empty table returns false without touching the registry. Otherwise the first
                // row whose Key is 'End Date' supplies its second column. If no such row exists,
                // the indexing throws and the catch returns false.
                if (dtAES.Rows.Count > 0)
                {
                    string strEndDT = Convert.ToString(dtAES.Select("key= 'End Date'")[0][1]);
                    key = myReg.MetOpenKey(strHPCUADVISOR);

                    // EndDate changes only after the registry write reports success. It is parsed
                    // in the current culture, the same one MetReadEndDateFromRegistry uses, so the
                    // text must match that culture's date format.
                    if (myReg.MetSetValue("BaseWarrantyEndDate", strEndDT, key))
                    {
                        EndDate = DateTime.Parse(strEndDT, System.Globalization.CultureInfo.CurrentCulture);
                        result = true;
                    }
                }
            }
            catch
            {
                result = false;
            }
            finally
            {
                myReg.MetCloseKey(key);
            }
            return result;
        }
        /// <summary>
        /// Order matters here. BornOnDate must exist before InitDaysCheck measures the settling
        /// time and before the start date can fall back to it. ManufacturerServicePlan must be
        /// created before its TermMonths is set, and InitStatus needs startDateTime. The content
        /// collection must be loaded before the dispatcher callback calls GetAssociatedContent.
        /// </summary>
        private void Initialize()
        {

            warrantyConfig = WarrantyConfig.Default;

            InitBornOnDate();
            // BlnPII is reset before InitDaysCheck, so it stays false when the settling time has
            // not passed and no probe is made.
            BlnPII = false;
            InitDaysCheck();
            InitPurchaseDate();

            ManufacturerServicePlan = new ServicePlan();

            defaultWarrantyMonths = warrantyConfig.MfgTermMonths;

            // A configured term of 0 is treated as unset and replaced by 12 months. The extended
            // term below has no such default and may stay 0.
            if (0 == defaultWarrantyMonths)
            {
                defaultWarrantyMonths = 12;
            }

            manufacturerPlan.TermMonths = defaultWarrantyMonths;

            extendedServicePlan = new ServicePlan();
            extendedServicePlan.TermMonths = warrantyConfig.ESPTermMonths;

            // DateTime.MinValue means no purchase date is known, so the computed BornOnDate
            // becomes the start.
            if (PurchaseDate == DateTime.MinValue)
            {
                startDateTime = BornOnDate;
            }
            else
            {
                startDateTime = PurchaseDate;
            }

            // The two terms are summed, added as calendar months and the difference is truncated
            // to whole days. For example, 12 manufacturer months plus 0 extended months, with a
            // start 200 days ago, gives about 165 days remaining. DaysPassed keeps growing past
            // the term, while DaysRemaining is held at 0.
            DaysRemaining = (int)(startDateTime.AddMonths(this.manufacturerPlan.TermMonths + this.extendedServicePlan.TermMonths) - DateTime.Now).TotalDays;
            DaysPassed = (int)(DateTime.Now - startDateTime).TotalDays;
            if (DaysRemaining < 0)
            {
                DaysRemaining = 0;
            }

            InitStatus();

            InitUrlActions();

            warrantyContentCollection = CategoryCollection.Load(@"WarrantyStates.xml");

            // Outside a WPF application Application.Current is null. SetDefaultAction is then
            // never queued, so ReadyToBind stays false and no time-change listener is created.
            Application app = Application.Current;

            if (app != null)
            {
                // BeginInvoke moves the callback to the UI thread at DataBind priority. The
                // listener's window is therefore created on a thread that pumps messages and can
                // receive WM_TIMECHANGE.
                app.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new DispatcherOperationCallback(this.SetDefaultAction), null);
            }
        }

        /// Method used to update properties if system date/time has changed by the user
        public void Reinitialize()
        {
            // Keeps the startDateTime chosen by Initialize, so only the clock moves the result.
            // DateTimeChangeListener calls this from its window procedure on the UI thread and
            // from WMI events on the watcher's own thread.
            DaysRemaining = (int)(startDateTime.AddMonths(this.manufacturerPlan.TermMonths + this.extendedServicePlan.TermMonths) - DateTime.Now).TotalDays;
            DaysPassed = (int)(DateTime.Now - startDateTime).TotalDays;
            if (DaysRemaining < 0)
            {
                DaysRemaining = 0;
            }
            InitStatus();
            this.GetAssociatedContent();
        }

        /// <summary>
        /// The callback argument is null and is ignored, and it returns null. ReadyToBind is raised
        /// only after the content has been resolved and just before the listener starts.
        /// </summary>
        private object SetDefaultAction(object defaultActionBundle)
        {
            this.GetAssociatedContent();
            ReadyToBind = true;
            dtcl = new DateTimeChangeListener(this);
            return null;
        }

        private void InitStatus()
        {

            //Implementing and handling specific statuses other than the previously supported ones (might be taken care of in the configansys.xml anyways). 
            nsRegistry.ClsRegistry regRef = new nsRegistry.ClsRegistry();

            DateTime currentDate = DateTime.Now;

            // Counts whole calendar months between startDateTime and now, minus one if today's day
            // of the month is earlier than the start day. For example, a start on the 20th and a
            // current date on the 10th four months later gives 4 - 1 = 3.
            int intMonthsSince = ((currentDate.Year - startDateTime.Year) * 12) + currentDate.Month - startDateTime.Month;

            //if the current day is less than the start day of the month, an extra month needs to be taken away.
            if (currentDate.Day < startDateTime.Day)
                intMonthsSince--;

            // Under 3 months the status is always NEW, with no registry check. From 3 months on,
            // every band assigns THREEMONTHS when a BaseWarrantyEndDate value exists and
            // WARRANTYNOTCHECKED otherwise.
            if (intMonthsSince < 3)
                Status = WarrantyStatus.NEW;
            else if (intMonthsSince >= 3 && intMonthsSince < 6)
            {
                if (this.MetCheckWarrantyStatus(regRef))
                    Status = WarrantyStatus.THREEMONTHS;
                else
                    Status = WarrantyStatus.WARRANTYNOTCHECKED;
            }
            else if (intMonthsSince >= 6 && intMonthsSince < 11)
            {
                if (this.MetCheckWarrantyStatus(regRef))
                    Status = WarrantyStatus.THREEMONTHS;
                else
                    Status = WarrantyStatus.WARRANTYNOTCHECKED;
            }
            else if (intMonthsSince >= 11 && intMonthsSince < 13)
            {
                if (this.MetCheckWarrantyStatus(regRef))
                    Status = WarrantyStatus.THREEMONTHS;
                else
                    Status = WarrantyStatus.WARRANTYNOTCHECKED;
            }
            else
            {
                if (this.MetCheckWarrantyStatus(regRef))
                    Status = WarrantyStatus.THREEMONTHS;
                else
                    Status = WarrantyStatus.WARRANTYNOTCHECKED;
            }
            // Every evaluation resets ModifierState to NotAvailable, whatever the status.
            this.ModifierState = ModifierState.NotAvailable;
        }

        /// <summary>
        /// Does the same lookup as MetReadEndDateFromRegistry but only tests whether the value is
        /// present. It neither parses the value nor sets EndDate, and any failure counts as absent.
        /// </summary>
        private bool MetCheckWarrantyStatus(nsRegistry.ClsRegistry objReg)
        {
            bool isRegPresent = false;
            RegistryKey key = null;

            try
            {
                isRegPresent = objReg.MetKeyExists(strHPCUADVISOR);
                if (isRegPresent)
                {
                    key = objReg.MetOpenKey(strHPCUADVISOR);
                    string enddt;
                    enddt = Convert.ToString(key.GetValue("BaseWarrantyEndDate", "absent"));
                    if (enddt != "absent")
                    {
                        isRegPresent = true;
                    }
                    else
                    { isRegPresent = false; }
                }
                else
                { isRegPresent = false; }
            }
            catch
            {
                isRegPresent = false;
            }

            finally
            {
                objReg.MetCloseKey(key);
            }
            return isRegPresent;
        }

        // Should only be called by APIs.  Do not use INTERNALLY.
        // Will be used if there is an action method for this function
        public void Save()
        {
            // Saves both term lengths through WarrantyConfig, then recomputes DaysRemaining from
            // PurchaseDate or BornOnDate. Unlike Initialize, it neither holds the result at zero
            // nor updates startDateTime, DaysPassed or Status.
            warrantyConfig.ESPTermMonths = this.extendedServicePlan.TermMonths;
            warrantyConfig.MfgTermMonths = this.manufacturerPlan.TermMonths;
            warrantyConfig.Save();

            if (PurchaseDate == DateTime.MinValue)
            {
                DaysRemaining = (int)(this.BornOnDate.AddMonths(this.manufacturerPlan.TermMonths + this.extendedServicePlan.TermMonths) - DateTime.Now).TotalDays;
            }
            else
            {
                DaysRemaining = (int)(this.PurchaseDate.AddMonths(this.manufacturerPlan.TermMonths + this.extendedServicePlan.TermMonths) - DateTime.Now).TotalDays;
            }
        }

        private void InitUrlActions()
        {
            // Both links use the same "url" action handler and differ only in their parameter
            // strings. ESPUrl and SupportUrl must be non-null because ToCharArray is called on
            // them.
            string str = new string(warrantyConfig.ESPUrl.ToCharArray());
            this.ESPWebsite = ActionManager.GetActionHandler("url");
            this.ESPWebsiteParam = str;

            str = new string(warrantyConfig.SupportUrl.ToCharArray());
            this.SupportServices = ActionManager.GetActionHandler("url");
            this.SupportServicesParam = str;
        }

        private void NotifyPropertyChanged(String name)
        {
            // The delegate is copied to a local so that a handler removed on another thread
            // between the check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            { handler(this, new PropertyChangedEventArgs(name)); }
        }

        /*
         * Properties
         */

        public ModifierState ModifierState
        {
            get { return modifierState; }
            set
            {
                if (this.modifierState != value)
                {
                    this.modifierState = value;
                    this.NotifyPropertyChanged("ModifierState");
                }
            }
        }

        public DateTime BornOnDate
        {
            get { return bornOnDate; }
            set
            {
                if (this.bornOnDate != value)
                {
                    this.bornOnDate = value;
                    this.NotifyPropertyChanged("BornOnDate");
                }
            }
        }

        public int DaysRemaining
        {
            get { return daysRemaining; }
            set
            {
                if (this.daysRemaining != value)
                {
                    this.daysRemaining = value;
                    this.NotifyPropertyChanged("DaysRemaining");
                }
            }
        }

        public WarrantyStatus Status
        {
            get { return status; }
            set
            {
                if (this.status != value)
                {
                    this.status = value;
                    this.NotifyPropertyChanged("Status");
                }
            }
        }

        public int DaysPassed
        {
            get { return daysPassed; }
            set
            {
                if (this.daysPassed != value)
                {
                    this.daysPassed = value;
                    this.NotifyPropertyChanged("DaysPassed");
                }
            }
        }

        public IActionHandler ESPWebsite
        {
            get { return espWebsite; }
            set
            {
                if (this.espWebsite != value)
                {
                    this.espWebsite = value;
                    this.NotifyPropertyChanged("ESPWebsite");
                }
            }
        }

        public object ESPWebsiteParam
        {
            get { return espWebsiteParam; }
            set
            {
                if (this.espWebsiteParam != value)
                {
                    this.espWebsiteParam = value;
                    this.NotifyPropertyChanged("ESPWebsiteParam");

                }
            }
        }

        public IActionHandler SupportServices
        {
            get { return supportServices; }
            set
            {
                if (this.supportServices != value)
                {
                    this.supportServices = value;
                    this.NotifyPropertyChanged("SupportServices");
                }
            }
        }
        public object SupportServicesParam
        {
            get { return supportServicesParam; }
            set
            {
                if (this.supportServicesParam != value)
                {
                    this.supportServicesParam = value;
                    this.NotifyPropertyChanged("SupportServicesParam");
                }
            }
        }

        public DateTime PurchaseDate
        {
            // Compared with DateTime.MinValue by Initialize and Save to decide whether BornOnDate
            // replaces it as the start.
            get { return purchaseDate; }
            set
            {
                if (this.purchaseDate != value)
                {
                    this.purchaseDate = value;
                    this.NotifyPropertyChanged("PurchaseDate");
                }
            }
        }

        public bool Validated
        {
            get { return validated; }
            set
            {
                if (this.validated != value)
                {
                    this.validated = value;
                    this.NotifyPropertyChanged("Validated");
                }
            }
        }
        public ServicePlan ExtendedServicePlan
        {
            get { return extendedServicePlan; }
            set
            {
                if (this.extendedServicePlan != value)
                {
                    this.extendedServicePlan = value;
                    this.NotifyPropertyChanged("ExtendedServicePlan");
                }
            }
        }
        public ServicePlan ManufacturerServicePlan
        {
            get { return manufacturerPlan; }
            set
            {
                if (this.manufacturerPlan != value)
                {
                    this.manufacturerPlan = value;
                    this.NotifyPropertyChanged("ManufacturerServicePlan");
                }
            }
        }
        public DateTime RemindOnDate
        {
            get { return remindOnDate; }
            set
            {
                if (this.remindOnDate != value)
                {
                    this.remindOnDate = value;
                    this.NotifyPropertyChanged("RemindOnDate");
                }
            }
        }

        /// <summary>
        /// Goes true once SetDefaultAction has run on the dispatcher. A consumer can wait for it
        /// before reading the computed values.
        /// </summary>
        private bool readyToBind;
        public bool ReadyToBind
        {
            get { return readyToBind; }
            set
            {
                if (this.readyToBind != value)
                {
                    this.readyToBind = value;
                    this.NotifyPropertyChanged("ReadyToBind");
                }
            }
        }

        /*
         * End Properties
        */


        private void InitBornOnDate()
        {
            const int maxLength = 255;
            string filePath;
            string hpFolderPath;
            DateTime initialDate;
            System.Text.StringBuilder changeDate = new System.Text.StringBuilder(maxLength);

            filePath = @"c:\hp\support\hpsysdrv.dat";

            // May put it in config file
            hpFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System) + @"\drivers" ;

            // GetPrivateProfileString returns the number of characters copied into changeDate, at
            // most maxLength. A result of 0 means the BFirst entry is missing or empty, which
            // sends control to the driver-file search.
            if (0 != CInteropServices.GetPrivateProfileString("HPSYSDRV", "BFirst", string.Empty, changeDate, maxLength, filePath))
            {
                string changeDateStr = changeDate.ToString();
                try
                {
                    // Culture that originated the changeDateStr - MUST be this culture
                    initialDate = DateTime.ParseExact(changeDateStr, "MM-dd-yyyy HH:mm:ss UTC", Thread.CurrentThread.CurrentUICulture).ToLocalTime().ToUniversalTime();
                }
                catch
                {
                    // The second try parses the same text with en-US formatting in case the UI
                    // culture rejects it. If both tries fail, a fixed fallback date is used.
                    try
                    {
                        // Fallback in order to handle invariant culture
                        initialDate = DateTime.ParseExact(changeDateStr, "MM-dd-yyyy HH:mm:ss UTC",
                        new System.Globalization.CultureInfo("en-US", true)).ToLocalTime().ToUniversalTime();

                    }
                    catch
                    {
                        // Some default value
                        initialDate = new DateTime(2005, 1, 1);
                    }
                }


            }
            else
            {
                string[] fileNames;
                string fileName;
                string dateString;

                try
                {
                    // File names on the V03 template supporting Varql base or SP create date retrieval
                    fileNames = System.IO.Directory.GetFiles(hpFolderPath, @"103C_HP*");

                    // No matching driver file was found, so the fixed fallback date is used.
                    if (0 == fileNames.Length)
                    {
                        initialDate = new DateTime(2005, 1, 1);  // need a fallback in this case
                    }
                    else
                    {
                        fileName = fileNames[0];
                        initialDate = System.IO.File.GetCreationTimeUtc(fileName);

                        // Get the modification DateTime embedded in the filename aa103C_HP_tyymmdd_driver.cab
                        dateString = fileName.Substring(fileName.IndexOf("_T") + 2, 6);

                        // Parses the six characters after the first "_T" in the full path as
                        // yyMMdd. A Substring that runs past the end of the path throws, and the
                        // outer catch then applies the fallback.
                        try
                        {
                            // Culture that originated the changeDateStr - MUST be this culture
                            initialDate = DateTime.ParseExact(dateString, "yyMMdd", Thread.CurrentThread.CurrentUICulture).ToUniversalTime();
                        }
                        catch
                        {
                            try
                            {
                                initialDate = DateTime.ParseExact(dateString, "yyMMdd",
                                    new System.Globalization.CultureInfo("en-US", true)).ToUniversalTime();

                            }
                            catch
                            {
                                // Some default value
                                initialDate = new DateTime(2005, 1, 1);
                            }
                        }
                    }

                }
                catch (System.Exception)
                {
                    initialDate = new DateTime(2005, 1, 1);  // Fallback
                }

            }
            // BornOnDate is assigned once at the end, so its PropertyChanged fires a single time
            // with the final value.
            BornOnDate = initialDate;
        }

        /// <summary>
        /// Fills strSN, strPN and strCC, then returns the time elapsed since BornOnDate. Initialize
        /// does not use the returned TimeSpan.
        /// </summary>
        private System.TimeSpan InitDaysCheck()
        {

            RegistryHelper regHelper = new RegistryHelper();

            HPSystemInfo oHPSystemInfo = new HPSystemInfo();

                strSN = "";

                strSN = oHPSystemInfo.SerialNumber;

                strPN = oHPSystemInfo.ProductNumber;

                // Each cut keeps the text before the first occurrence, applied in the order '#',
                // '-', '_'. For example, "AB12#X" becomes "AB12" and "AB123-001_x" becomes
                // "AB123".
                if (strPN.IndexOf('#') != -1)
                {
                    strPN = strPN.Substring(0, strPN.IndexOf('#'));
                }
                if (strPN.IndexOf('-') != -1)
                {
                    strPN = strPN.Substring(0, strPN.IndexOf('-'));
                }
                if (strPN.IndexOf('_') != -1)
                {
                    strPN = strPN.Substring(0, strPN.IndexOf('_'));
                }


                strCC = System.Globalization.CultureInfo.CurrentCulture.Name;

                if (strCC.IndexOf('-') != -1)
                {
                    strCC = strCC.Substring(strCC.IndexOf('-') + 1, (strCC.Length) - strCC.IndexOf('-') - 1);
                }
                
            TimeSpan sortFrom = System.DateTime.Now.Subtract(BornOnDate);
            ConnectionInfo objPI = null;
            // The interface is probed only when at least intsettlingtime days have passed. For
            // example, 100 days since BornOnDate probes, while 30 days leaves BlnPII false.
            if (sortFrom.Days >= intsettlingtime)
            {
                objPI = new ConnectionInfo(InternetMonitor.GetPrimaryInterface());
                if (objPI.Connected == true)
                {
                    BlnPII = true;
                }
                else
                {
                    BlnPII = false;

                }
            }
            return sortFrom;
        }

        /// <summary>
        /// Prefers regHelper.path2 over regHelper.path. Returns the name/value table built by
        /// MetGetKeyNameValues and closes the key afterwards.
        /// </summary>
        System.Data.DataTable ReadRegistry()
        {
            nsRegistry.ClsRegistry objReg = new nsRegistry.ClsRegistry();

            RegistryHelper regHelper = new RegistryHelper();

            RegistryKey key = null;

            if (objReg.MetKeyExists(regHelper.path2))
            {
                key = objReg.MetOpenKey(regHelper.path2);
            }
            else if (objReg.MetKeyExists(regHelper.path))
            { key = objReg.MetOpenKey(regHelper.path); }

            System.Data.DataTable dt = objReg.MetGetKeyNameValues(key);
            objReg.MetCloseKey(key);
            return dt;
        }

        private void InitPurchaseDate()
        {
            
        }
        #region "PerfMon"

        /// <summary>
        /// Maps Status to a category index in the collection loaded from WarrantyStates.xml. It
        /// needs Initialize to have loaded that collection first, which holds for both of its
        /// callers, since the listener that triggers Reinitialize is created only after loading.
        /// </summary>
        public ContentCategory GetAssociatedContent()
        {
            ContentCategory contentCategory;

            switch (Status)
            {
                case WarrantyStatus.NEW:
                    {
                        contentCategory = warrantyContentCollection.GetCategory(0);
                        break;
                    }
                case WarrantyStatus.WARRANTYNOTCHECKED:
                    {
                        contentCategory = warrantyContentCollection.GetCategory(1);
                        break;
                    }
                //With new implementation, we wont be checking at 3 months or beyond - the only thing we need to check for is end date
                //after 3rd month to the 13th month. Therefore, we will leave other cases (14hrs, >14hrs) unchanged as THREEMONTHS but 
                //implement them differently for cleaner code and better flexibility on the implemenation side.

                case WarrantyStatus.THREEMONTHS:
                    {
                        contentCategory = warrantyContentCollection.GetCategory(2);
                        break;
                    }
                case WarrantyStatus.SIXMONTHS:
                    {
                        contentCategory = warrantyContentCollection.GetCategory(2);
                        break;
                    }
                case WarrantyStatus.ELEVENMONTHS:
                    {
                        contentCategory = warrantyContentCollection.GetCategory(2);
                        break;
                    }
                case WarrantyStatus.THIRTEENMONTHS:
                    {
                        contentCategory = warrantyContentCollection.GetCategory(2);
                        break;
                    }
                default:
                    {
                        contentCategory = warrantyContentCollection.GetCategory(2);
                        break;
                    }
            }
            return contentCategory;
        }

        public ActionBundle DefaultAction
        {
            get { return defaultAction; }
            set
            {
                if (this.defaultAction != value)
                {
                    this.defaultAction = value;
                    this.NotifyPropertyChanged("DefaultAction");
                }
            }
        }

        public DateTime StartDateTime
        {
            get { return startDateTime; }
            set
            {
                if (this.startDateTime != value)
                {
                    this.startDateTime = value;
                    this.NotifyPropertyChanged("StartDateTime");
                }
            }
        }

        public void SetMode(MonitoringMode newMode)
        {
            // no implementation to avoid reinitialization
        }

        /// <summary>
        /// Always reports Background, whatever was passed to SetMode.
        /// </summary>
        public MonitoringMode GetCurrentMode()
        {
            return MonitoringMode.Background;
        }

        #endregion
    }

    /// <summary>
    /// the service plan class for maintaining plan informations
    /// </summary>
    public class ServicePlan : INotifyPropertyChanged
    {
        #region MEMBERS
        /// <summary>
        /// Every setter below raises PropertyChanged with its own property name, and only when the
        /// new value differs.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private string provider;
        private string planName;
        private int termMonths;

        private string phoneNumber;
        private string planNumber;
        private IActionHandler webUrl;

        private bool validated;

        #endregion

        public string Provider
        {
            get { return provider; }
            set
            {
                if (this.provider != value)
                {
                    this.provider = value;
                    this.NotifyPropertyChanged("Provider");
                }
            }
        }
        public string PlanName
        {
            get { return planName; }
            set
            {
                if (this.planName != value)
                {
                    this.planName = value;
                    this.NotifyPropertyChanged("PlanName");
                }
            }
        }
        /// <summary>
        /// WarrantyInformation adds the manufacturer and extended TermMonths together before
        /// calling AddMonths on the start date.
        /// </summary>
        public int TermMonths
        {
            get { return termMonths; }
            set
            {
                if (this.termMonths != value)
                {
                    this.termMonths = value;
                    this.NotifyPropertyChanged("TermMonths");
                }
            }
        }
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                if (this.phoneNumber != value)
                {
                    this.phoneNumber = value;
                    this.NotifyPropertyChanged("PhoneNumber");
                }
            }
        }
        public string PlanNumber
        {
            get { return planNumber; }
            set
            {
                if (this.planNumber != value)
                {
                    this.planNumber = value;
                    this.NotifyPropertyChanged("PlanNumber");
                }
            }
        }
        public IActionHandler WebUrl
        {
            get { return webUrl; }
            set
            {
                if (this.webUrl != value)
                {
                    this.webUrl = value;
                    this.NotifyPropertyChanged("WebUrl");
                }
            }
        }
        public bool Validated
        {
            get { return validated; }
            set
            {
                if (this.validated != value)
                {
                    this.validated = value;
                    this.NotifyPropertyChanged("Validated");
                }
            }
        }

        private void NotifyPropertyChanged(String name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            { handler(this, new PropertyChangedEventArgs(name)); }
        }
    }

    //Class to listen for system date/time changes
    class DateTimeChangeListener : System.Windows.Forms.NativeWindow
    {
        /// <summary>
        /// The message Windows sends to top-level windows when the system time changes.
        /// </summary>
        private const int WM_TIMECHANGE = 0x1E;
        WarrantyInformation warrantyInformation;
        ManagementEventWatcher wmiWatcher;

        public DateTimeChangeListener(WarrantyInformation pwarrantyInformation)
        {
            warrantyInformation = pwarrantyInformation;
            DateTime yoyo = warrantyInformation.StartDateTime;
            System.Windows.Forms.CreateParams createParams = new System.Windows.Forms.CreateParams();
            createParams.Caption = "WarrantyDateTimeChangeListener";
            // Creates a hidden top-level window handle so that WndProc receives the time-change
            // broadcast.
            base.CreateHandle(createParams);
            // WMI polls Win32_LocalTime every 60 seconds and reports a modification whose hour,
            // minute and second equal those of StartDateTime. A start time of 14:05:30 gives
            // Hour=14, Minute=5 and Second=30.
            string q = "SELECT * FROM __InstanceModificationEvent WITHIN 60 WHERE TargetInstance ISA 'Win32_LocalTime' AND TargetInstance.Hour={0} AND TargetInstance.Minute={1} AND TargetInstance.Second={2}";
            string query = string.Format(q, yoyo.Hour, yoyo.Minute, yoyo.Second);
            wmiWatcher = new ManagementEventWatcher(new ManagementScope(@"root\CIMV2"), new EventQuery(query));
            wmiWatcher.EventArrived += new EventArrivedEventHandler(wmiWatcher_ProcessEvent);
            wmiWatcher.Start();
        }
        ~DateTimeChangeListener()
        {
            if (wmiWatcher != null)
            {
                wmiWatcher = null;
            }
        }

        /// <summary>
        /// The watcher raises this on its own thread, so Reinitialize and the PropertyChanged
        /// events it causes run off the UI thread.
        /// </summary>
        void wmiWatcher_ProcessEvent(object sender, EventArrivedEventArgs e)
        {
            warrantyInformation.Reinitialize();
        }
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {

            // Time-change messages are handled here and not passed on. All other messages go to
            // the default processing.
            if (m.Msg == WM_TIMECHANGE)
            {
                warrantyInformation.Reinitialize();
            }
            else
            {
                base.WndProc(ref m);
            }
        }
    }
}
