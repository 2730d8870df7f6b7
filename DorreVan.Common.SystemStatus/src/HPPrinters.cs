/*
 * Keeps a bindable list of installed printers for a status panel, with a fixed "add printer"
 * placeholder pinned as the last item. The constructor adds the placeholder and starts a thread
 * running Initialize. Initialize enumerates Win32_Printer instances through WMI, filters and
 * normalizes each one through ValidatePrinter and CreateHPPrinterObject, and queues every list
 * change to the UI dispatcher, so the collection is only changed on the UI thread. Each printer
 * gets a status-to-severity mapping and a default action from an XML content file; vendor printers
 * get a supplies-ordering action built from the model and a per-user ID kept in the registry. A
 * one-shot timer reruns Initialize and re-arms after each run, and OnPrinterEvent applies single
 * WMI creation, modification or deletion events.
 */
using System;
using System.Collections.ObjectModel;
using System.Security;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Management;
using DorreVan.Common.Utility;
using DorreVan.Common.Content;
using DorreVan.Common.ActionHandler;
using System.Windows.Threading;
using System.ComponentModel;
using System.Diagnostics;
using DorreVan.Common.SystemStatus;
using System.Timers;
using System.Threading;
using System.Net.Sockets;
using Microsoft.Win32;



namespace DorreVan.Common.SystemStatus
{
    /// <summary>
    /// Inherits from an ObservableCollection for displaying items in the Printers section of System Status item.  
    /// Implements INotifyPropertyChanged to alert when properties have changed.
    /// During instantiation, it will subtain a list of HP printers and its tasks and attach it to a HPPrinter object
    /// that will be inserted into the Item class of ObservableCollection.
    /// </summary>
    public class HPPrinters : ObservableCollection<HPPrinter>, IPerfMonitor
    {
        /// <summary>
        /// Per-user key under HKEY_CURRENT_USER that holds the supplies ID, stored in the value
        /// named by SURESUPPLYSERIALKEYVALUE.
        /// </summary>
        private const string SW_HP_HPKEY = @"Software\Velvito-Calmelix\DorreVan";
        private const string SW_HP_DORREVANKEY = @"Software\Velvito-Calmelix\DorreVan";
        private const string SURESUPPLYSERIALKEYVALUE = @"SureSupplyID";
        private const string SURESUPPLYSERIALKEY = @"Software\Velvito-Calmelix\DorreVan\SureSupplyID";

        /// <summary>
        /// Product-family markers searched for in this order in a vendor model string.
        /// ValidatePrinter uses the first one found to decide where model trimming starts, so an
        /// earlier entry wins when a model contains two.
        /// </summary>
        private string[] chPrinterTypes = new string[] {
            "DESKJET", "PHOTOSMART", "BUSINESS INKJET","OFFICEJET","PSC",
            "LASERJET", "DIGITAL COPIER"
        };

        /// <summary>
        /// Suffix markers cut from the model string. Every entry is tried in turn from just after
        /// the family marker, and each hit truncates the model there, so the model ends up cut at
        /// the earliest marker that occurs.
        /// </summary>
        private string[] chPrinterSubTypes = new string[] {
            "CARTRIDGE", "MFP","PCL","PS","POSTSCRIPT","MOPIER","DRIVER",
            "SERIES"
        };

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Backing delegate for the explicit PropertyChanged accessors; NotifyPropertyChanged
        /// raises it.
        /// </summary>
        private event PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        #endregion INotifyPropertyChanged Members

        #region Data Members

        ModifierState modifierState;
        ActionBundle defaultAction;
        /// <summary>
        /// Stays false until SetDefaultPrinter has run on the dispatcher after an enumeration, so a
        /// view can wait for a chosen default before binding.
        /// </summary>
        bool readyToBind;
        /// <summary>
        /// Reloaded from the printer states XML file on each Initialize pass; GetAssociatedContent
        /// looks categories up in it by the integer value of PrinterType.
        /// </summary>
        CategoryCollection printersContentCollection;
        /// <summary>
        /// Set to the local machine hive by Initialize. ValidatePrinter and GetRegUuidKey open
        /// subkeys from it, so they need Initialize to have reached that point first.
        /// </summary>
        RegistryKey baseRegistryKey = null;
        Guid regGuid;
        /// <summary>
        /// Per-user supplies ID that is formatted into the ordering XML; loaded or created by
        /// GetSureSupplyID.
        /// </summary>
        string sureSupplyID;
        ManagementEventWatcher printerWatcher;
	
        HPPrinter defaultPrinter;
        /// <summary>
        /// Placeholder item created in the constructor. It stays the last element of the
        /// collection, and its model text switches between the add-printer and none-found strings
        /// as real printers are added or removed.
        /// </summary>
        HPPrinter nullPrinter;

        private string _textAddPrinter = string.Empty;
        private string _textNoPrinters = string.Empty;

        /// <summary>
        /// Set true once WMI enumeration has started in Initialize, and reset to false if
        /// Initialize throws.
        /// </summary>
        bool printerEnumerated;

        #endregion

        #region Accessors

        /// <summary>
        /// One-shot refresh timer created by SetupPrinterListener. It is null until then, and while
        /// it is null SetMode does nothing.
        /// </summary>
        private System.Timers.Timer timerRefresh = null;
        /// <summary>
        /// Mode last stored by SetMode; SetupPrinterListener will not create the timer when it is
        /// Off.
        /// </summary>
        private MonitoringMode mode;

        public ModifierState ModifierState
        {
            get { return modifierState; }
            set
            {
                // Raises PropertyChanged only when the value actually changes; the other accessors
                // in both classes follow the same pattern.
                if (modifierState != value)
                {
                    modifierState = value;
                    NotifyPropertyChanged("ModifierState");
                }
            }
        }

        public ActionBundle DefaultAction
        {
            get { return defaultAction; }
            set
            {
                if (defaultAction != value)
                {
                    defaultAction = value;
                    NotifyPropertyChanged("DefaultAction");
                }
            }
        }
        public HPPrinter DefaultPrinter
        {
            get { return defaultPrinter; }
            set
            {
                if (defaultPrinter != value)
                {
                    defaultPrinter = value;
                    NotifyPropertyChanged("DefaultPrinter");
                }
            }
        }
        public bool ReadyToBind
        {
            get { return readyToBind; }
            set
            {
                if (readyToBind != value)
                {
                    readyToBind = value;
                    NotifyPropertyChanged("ReadyToBind");
                }
            }
        }

        #endregion Accessors

        #region Event Implementations

        private void NotifyPropertyChanged(string name)
        {
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion Event Implementations

        #region HPPrinter.CreateHPPrinterObject

        /// <summary>
        /// The worker function that reads selected printer properties from
        /// Win32_Printer class and checks if the printer was created from either
        /// an HP driver or a Microsoft driver and maps it to a printer in the HP LJ range.
        /// </summary>
        /// <param name="win32Printer">Management object representing the printer.</param>
        /// <param name="hpPrinter">Can be null. Pass null when creating new object</param>
        /// <returns>HP printer object if the Win32_Printer was created with an HP driver; null otherwise.</returns>
        private HPPrinter CreateHPPrinterObject(ManagementBaseObject win32Printer, HPPrinter hpPrinter)
        {
            Debug.WriteLine("HPPrinters.CreateHPPrinterObject entry...");
            string hpPrinterName = null;
            string hpPrinterModel = null;
            HPPrinter.PrinterType installedPrinterType = HPPrinter.PrinterType.NONHP;

            // Only printers that pass ValidatePrinter are filled in. Otherwise the passed object
            // is returned untouched, which is null when called from Initialize, so callers treat
            // null as "skip this printer".
            if (ValidatePrinter(win32Printer, out hpPrinterName, out hpPrinterModel, out installedPrinterType))
            {
                
                Debug.WriteLine("valid printer...");

                // A null argument means a fresh entry; a non-null one is an existing list item
                // that OnPrinterEvent refreshes in place.
                if (hpPrinter == null)
                {
                    hpPrinter = new HPPrinter();
                }

                hpPrinter.PrinterName = hpPrinterName;
                hpPrinter.PrinterModel = hpPrinterModel;
                hpPrinter.InstalledPrinterType = installedPrinterType;

                // a printer that reports no error state reads as 0
                UInt16 printerStatus = Convert.ToUInt16(win32Printer.Properties["ExtendedDetectedErrorState"].Value);

                // WMI codes above 15 have no member in PrinterErrorStatusEnum, so they collapse to
                // OTHER. For example, 17 becomes OTHER and then a Warn state below; values 0 to 15
                // are cast directly.
                if ((int)printerStatus > 15)
                    hpPrinter.PrinterStatus = HPPrinter.PrinterErrorStatusEnum.OTHER;
                else
                    hpPrinter.PrinterStatus = (HPPrinter.PrinterErrorStatusEnum)printerStatus;

                // Maps each status to a severity: READY (0) and NOERROR (2) pass, low supplies, an
                // open door and OTHER warn, and states that stop printing are errors.
                switch (hpPrinter.PrinterStatus)
                {
                    case HPPrinter.PrinterErrorStatusEnum.NOERROR:
                    case HPPrinter.PrinterErrorStatusEnum.READY:
                        hpPrinter.ModifierState = ModifierState.Passed;
                        break;
                    case HPPrinter.PrinterErrorStatusEnum.LOWTONER:
                    case HPPrinter.PrinterErrorStatusEnum.LOWPAPER:
                    case HPPrinter.PrinterErrorStatusEnum.OTHER:
                    case HPPrinter.PrinterErrorStatusEnum.DOOROPEN:
                        hpPrinter.ModifierState = ModifierState.Warn;
                        break;
                    case HPPrinter.PrinterErrorStatusEnum.NOPAPER:
                    case HPPrinter.PrinterErrorStatusEnum.NOTONER:
                    case HPPrinter.PrinterErrorStatusEnum.JAMMED:
                    case HPPrinter.PrinterErrorStatusEnum.SERVICEREQUESTED:
                    case HPPrinter.PrinterErrorStatusEnum.OUTPUTBINFULL:
                    case HPPrinter.PrinterErrorStatusEnum.PAPERPROBLEM:
                    case HPPrinter.PrinterErrorStatusEnum.CANNOTPRINTPAGE:
                    case HPPrinter.PrinterErrorStatusEnum.USERINTERVENTIONREQUIRED:
                    case HPPrinter.PrinterErrorStatusEnum.OUTOFMEMORY:
                    case HPPrinter.PrinterErrorStatusEnum.SERVERUNKNOWN:
                        hpPrinter.ModifierState = ModifierState.Error;
                        break;
                    default:
                        hpPrinter.ModifierState = ModifierState.Warn;
                        break;
                }

                // The Default property is cast straight to Boolean. SetDefaultPrinter later picks
                // the first item with IsDefault set.
                hpPrinter.IsDefault = (Boolean)win32Printer.Properties["Default"].Value;
                ContentCategory printerContent =
                      GetAssociatedContent(hpPrinter);

                // Only the first action of the first content entry is used. Its handler, title and
                // parameters are copied into a new bundle owned by this printer, and the handler
                // and parameters are also exposed separately for the supplies link.
                if (printerContent != null)
                {
                    ActionBundle bundle = new ActionBundle();
                    bundle.Action = printerContent.Contents[0].Actions[0].Action;
                    bundle.Title = printerContent.Contents[0].Actions[0].Title;
                    bundle.Param = printerContent.Contents[0].Actions[0].Param;
                    hpPrinter.DefaultAction = bundle;
                    hpPrinter.SureSupplyWebService = bundle.Action;
                    hpPrinter.SureSupplyWebServiceParam = bundle.Param;
                }
            }
            Debug.WriteLine("done...");
            return hpPrinter;
        }


        #endregion HPPrinter.CreateHPPrinterObject

        #region Registry functions

        /// <summary>
        /// Returns the Registry key where Windows Update keeps its settings.
        /// </summary>
        RegistryKey GetRegUuidKey()
        {
            RegistryKey regkey = null;
            // Tries the native path first and then the 32-bit redirected path under WOW6432Node;
            // returns null if neither exists. Requires baseRegistryKey to be set.
            regkey = baseRegistryKey.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\WindowsUpdate");
            if (null == regkey)
            {
                regkey = baseRegistryKey.OpenSubKey("Software\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\WindowsUpdate");
            }

            return regkey;
        }

        /// <summary>
        /// Writes the ID under the current user's key, creating the key as needed. It returns false
        /// instead of throwing on any failure, so GetSureSupplyID carries on with an unsaved ID,
        /// and a new one is generated on the next run.
        /// </summary>
        bool SaveSureSupplyIDToReg(string ssID)
        {
            try
            {
                RegistryKey regkey = Registry.CurrentUser.CreateSubKey(SW_HP_HPKEY);
                if (null==regkey)
                {
                    Registry.CurrentUser.CreateSubKey(SW_HP_HPKEY);
                    Registry.CurrentUser.CreateSubKey(SW_HP_DORREVANKEY);
                }

                if (null == regkey)
                {
                    return false;
                }

                regkey.SetValue(SURESUPPLYSERIALKEYVALUE, ssID);

                return true;
            }
            catch (Exception)
            { }
            return false;
        }


        /// <summary>
        /// Builds a 39-character ID: the literal "YY", the current two-digit year and month, the 32
        /// hex digits of a new GUID without hyphens, and a trailing "0". It also stores the ID in
        /// sureSupplyID.
        /// </summary>
        string GenerateNewSureSupplyID()
        {
            Guid guid = new Guid();
            guid = Guid.NewGuid();


            DateTime dt = DateTime.Now;
            string YYMM = dt.ToString("yyMM");

            sureSupplyID = String.Format("YY{0}{1}0", YYMM, guid.ToString("N"));
            
            return sureSupplyID;
        }



        /// <summary>
        /// Returns an empty string when the key or the value is missing, and GetSureSupplyID treats
        /// that as "not yet generated".
        /// </summary>
        string GetSureSupplyIDFromReg()
        {
            RegistryKey regkey = Registry.CurrentUser.OpenSubKey(SW_HP_HPKEY);
            if (null == regkey)
            {
                return string.Empty;
            }

            Object o = regkey.GetValue(SURESUPPLYSERIALKEYVALUE);
            if (null == o)
            {
                return string.Empty;
            }

            return o.ToString();
        }

        /// <summary>
        /// Reuses a stored non-empty ID, so one user keeps the same ID across runs. Otherwise it
        /// creates one and tries to persist it, and returns it even if saving failed.
        /// </summary>
        string GetSureSupplyID()
        {
            string ssid = GetSureSupplyIDFromReg();
            if (ssid.Length > 0)
            {
                return ssid;
            }

            ssid = GenerateNewSureSupplyID();

            SaveSureSupplyIDToReg(ssid);
            
            return ssid;
        }

        #endregion


        /// <summary>
        /// Runs on the loader thread and again on every timer tick. It never touches the collection
        /// directly: the clear, add and default-selection steps are queued to the UI dispatcher at
        /// the same DataBind priority, so they run there in the order queued. If no Application
        /// exists, enumeration is skipped but the timer setup still runs.
        /// </summary>
        private void Initialize()
        {
		
            try
            {
                Application app = Application.Current;
                if (app != null)
                {
                    baseRegistryKey = Registry.LocalMachine;
                    // The supplies ID must be ready before any printer is built, because
                    // GetAssociatedContent formats it into the ordering XML.
                    sureSupplyID = GetSureSupplyID();


                    ManagementClass printerClass = new ManagementClass("Win32_Printer");
                    ManagementObjectCollection printerInstances;
                    HPPrinter newPrinterObject = null;
                

                    // Content must be loaded before CreateHPPrinterObject runs, since
                    // GetAssociatedContent reads it for every valid printer.
                    printersContentCollection = CategoryCollection.Load("HPPrintersStates.xml");
                    printerInstances = printerClass.GetInstances();
                    printerEnumerated = true;

                    // Queued before any AddPrinter, so the previous pass's entries are removed
                    // first while the placeholder is kept.
                    app.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new DispatcherOperationCallback(ClearPrinters), null);

                    foreach (ManagementObject printer in printerInstances)
                    {
                        // a printer that cannot be read is left out; the others are still listed
                        try
                        {
                            newPrinterObject = CreateHPPrinterObject(printer, null);
                            if (newPrinterObject != null)
                            {
                                // Hands the new item to the UI thread, where AddPrinter inserts it
                                // ahead of the placeholder.
                                app.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new DispatcherOperationCallback(AddPrinter), newPrinterObject);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine("Exception:" + ex.ToString());
                        }
                    }

                    // Queued last, so it runs after every add of this pass and sees their
                    // IsDefault flags.
                    app.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new DispatcherOperationCallback(SetDefaultPrinter), null);

                }

                // On the first pass the timer does not exist yet, so SetMode returns without
                // storing the mode. On later passes it re-enables the existing timer, and
                // SetupPrinterListener creates the timer only once.
                SetMode(MonitoringMode.Interactive);
                SetupPrinterListener();
            }

            catch (Exception ex)
            {
                // Any failure outside the per-printer loop ends this pass and marks enumeration as
                // not done. If the failure comes before SetMode and SetupPrinterListener, timer
                // setup is skipped too, so on a first pass no refresh timer is created.
                Debug.WriteLine("Exception:" + ex.ToString());
                printerEnumerated = false;
                return;
            }      
        }

        #region UIThread


		/// <summary>
		/// Removes items from the front while more than one remains, which keeps exactly the last
		/// item, the placeholder. Returns null because DispatcherOperationCallback needs a return
		/// value.
		/// </summary>
		private object ClearPrinters(object arg)
        {
            while (Count > 1)
            {
                RemoveAt(0);
            }
            return null;
        }

        /// <summary>
        /// Inserts at Count - 1 so the new printer lands just before the placeholder. For example,
        /// with two printers plus the placeholder (Count 3) it goes to index 2. Once a real printer
        /// exists, the placeholder's model text becomes the add-printer text.
        /// </summary>
        private object AddPrinter(object hpPrinterParam)
        {
            HPPrinter hpPrinter = (HPPrinter)hpPrinterParam;
            if (hpPrinter != null)
            {
                Insert(Count - 1, hpPrinter);
                nullPrinter.PrinterModel = _textAddPrinter;
            }
            return null;
        }

        /// <summary>
        /// Removes the given item. When only the placeholder is left (Count 1), its model text
        /// reverts to the none-found text.
        /// </summary>
        private object RemovePrinters(object hpPrinterParam)
        {
            HPPrinter hpPrinter = (HPPrinter)hpPrinterParam;
            if (hpPrinter != null)
            {
                Remove(hpPrinter);
            }

            if (Count <= 1)
            {
                nullPrinter.PrinterModel = _textNoPrinters;
            }
            return null;
        }

        /// <summary>
        /// Picks the first item flagged IsDefault. If none is flagged, it falls back to index 0:
        /// the first listed printer, or the placeholder when that is the only item. Either way
        /// ReadyToBind becomes true.
        /// </summary>
        private object SetDefaultPrinter(object nullObject)
        {
            foreach (HPPrinter printer in this)
            {
                if (printer.IsDefault == true)
                {
                    DefaultPrinter = printer;
                    ReadyToBind = true;
                    return null;
                }
            }
            DefaultPrinter = Items[0];
            ReadyToBind = true;
            return null;
        }







        #endregion UIThread

        #region HPPrinter Operations

        /// <summary>
        /// Matches on the exact WMI caption stored as PrinterName and returns the first match, or
        /// null.
        /// </summary>
        private HPPrinter FindPrinter(string printerName)
        {
            HPPrinter hpPrinter = null;

            foreach (HPPrinter printerItem in this.Items)
            {
                if (printerItem.PrinterName == printerName)
                {
                    hpPrinter = printerItem;
                    break;
                }
            }
            return hpPrinter;
        }

        /// <summary>
        /// Handles one WMI instance event. The event class name selects the case, and
        /// TargetInstance carries the printer's Win32_Printer properties; an event without it is
        /// ignored. The lookup by caption decides between refreshing an existing item and adding a
        /// new one.
        /// </summary>
        private void OnPrinterEvent(Object sender, EventArrivedEventArgs e)
        {
            string operation = e.NewEvent.ClassPath.ClassName;
            ManagementBaseObject targetObject = e.NewEvent["TargetInstance"] as ManagementBaseObject;
            if (targetObject == null)
            {
                return;
            }

            string printerName = targetObject["Caption"].ToString();
            string driverName = targetObject["DriverName"].ToString();

            HPPrinter targetHPPrinter = null;
            
            bool replaceExistingItem = true;
            Application app = Application.Current;

            targetHPPrinter = FindPrinter(printerName);

            switch (operation)
            {
                case "__InstanceCreationEvent":
                case "__InstanceModificationEvent":
                    //there may be cases of modification that should be handled as we are testing...           
                    if (targetHPPrinter != null)
                        replaceExistingItem = false;
                    
                    // An existing item is refilled in place and not added again. A printer seen
                    // for the first time is added only when ValidatePrinter accepts it, because
                    // CreateHPPrinterObject otherwise returns null.
                    targetHPPrinter = CreateHPPrinterObject(targetObject, targetHPPrinter);
                    if (replaceExistingItem && targetHPPrinter != null && app != null)
                        app.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new DispatcherOperationCallback(AddPrinter), targetHPPrinter);

                    // Runs after either path so the default selection reflects any change to the
                    // Default flag.
                    if (app != null)
                        app.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new DispatcherOperationCallback(SetDefaultPrinter), null);
                    break;

                case "__InstanceDeletionEvent":
                    // Remove the printer only if it satisfies HP Printer condition
                    if (targetHPPrinter != null && app != null)
                        app.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new DispatcherOperationCallback(RemovePrinters), targetHPPrinter);
                    break;

                default:
                    return;
            };
        }

        #endregion

        #region HelperFunctions


        /// <summary>
        /// Decides whether a printer is listed and normalizes its model text. It returns false only
        /// for virtual printers recognized by driver text (fax, document writers, office and note
        /// outputs, PDF writers). Every other printer returns true: typed NONHP unless its model
        /// contains one of the two vendor markers, in which case it is typed HP and its model is
        /// trimmed to family and number.
        /// </summary>
        private bool ValidatePrinter(ManagementBaseObject hpPrinterObject, out string hpPrinterName,
            out string hpPrinterModel, out HPPrinter.PrinterType installedPrinterType)
        {
            installedPrinterType = HPPrinter.PrinterType.NONHP;
            // Caption becomes the printer name and DriverName the starting model text; both are
            // read with ToString.
            hpPrinterName = hpPrinterObject["Caption"].ToString();
            hpPrinterModel = hpPrinterObject["DriverName"].ToString();
            bool networkPrinter = (bool)hpPrinterObject.Properties["Network"].Value;


            // first figure out if the driver is a FAX driver and skip
            // the Printer if so.

            if (hpPrinterModel.IndexOf("fax", StringComparison.OrdinalIgnoreCase) != -1)
            {
                return false;
            }

            if (hpPrinterModel.IndexOf("Microsoft XPS Document Writer", StringComparison.OrdinalIgnoreCase) != -1)
            {
                return false;
            }

            if (hpPrinterModel.IndexOf("Microsoft Office", StringComparison.OrdinalIgnoreCase) != -1)
            {
                return false;
            }

            if (hpPrinterModel.IndexOf("OneNote", StringComparison.OrdinalIgnoreCase) != -1)
            {
                return false;
            }

            // The trailing space matters: only driver text that contains "PDF" followed by a space
            // is excluded.
            if (hpPrinterModel.IndexOf("PDF ", StringComparison.OrdinalIgnoreCase) != -1)
            {
                return false;
            }

            // Check the registry to get the 'Model_Name' for the printer, if set.
            // This key is populated with the true model name. Typically used for
            // printers that are shared.

            string driverRegPath = "SYSTEM\\CurrentControlSet\\Control\\Print\\Printers\\" + hpPrinterName + "\\PrinterDriverData";

            RegistryKey localRegKey = baseRegistryKey.OpenSubKey(driverRegPath);
            string realModelName;

            if (localRegKey != null)
            {
                realModelName = (string)localRegKey.GetValue("Model_Name");

                // A missing, blank or whitespace-only Model_Name is ignored and the driver text is
                // kept.
                if (realModelName != null)
                {
                    realModelName = realModelName.Trim();
                    if (realModelName.Length > 0)
                    {
                        hpPrinterModel = realModelName;
                    }
                }
                
                localRegKey.Close();
            }

            // With neither vendor marker present, the printer is listed as NONHP with its
            // untrimmed model text. The test is a case-insensitive substring match, so those
            // letters anywhere in the model count.
            if (hpPrinterModel.IndexOf("HP", StringComparison.OrdinalIgnoreCase) == -1
                && hpPrinterModel.IndexOf("VELVITO", StringComparison.OrdinalIgnoreCase) == -1)
            {
                return true;
            }

            installedPrinterType = HPPrinter.PrinterType.HP;

            int count = chPrinterTypes.GetLength(0);
            int typeIndex = -1;
            int i;

            // After the loop, i is the index of the first family marker found, or equals count
            // when none matched; typeIndex holds that marker's position, or -1. Both are used
            // further down.
            for (i = 0; i < count; i++)
            {
                typeIndex = hpPrinterModel.IndexOf(chPrinterTypes[i], StringComparison.OrdinalIgnoreCase);
                if (typeIndex >= 0)
                {
                    break;
                }
            }

            if (typeIndex == -1)
            {

                // Fallback for the case-sensitive abbreviation "CLJ": the model is rebuilt around
                // it. For example, "HP CLJ 3600" splits into "HP" and "3600" and becomes "HP Color
                // LaserJet 3600", and typeIndex keeps the abbreviation's position.
                typeIndex = hpPrinterModel.IndexOf("CLJ");
                if (typeIndex >= 0)
                {
                    string[] models = hpPrinterModel.Split(new string[] { "CLJ" }, 2, StringSplitOptions.None);
                    hpPrinterModel = models[0].Trim() + " Color LaserJet " + models[1].Trim();
                }
            }

            int subModelIndex = -1;
            if (typeIndex >= 0)
            {
                // skip over past the characters
                subModelIndex = hpPrinterModel.IndexOfAny("(/-".ToCharArray(), typeIndex);
                if (subModelIndex >= 0)
                {
                    hpPrinterModel = hpPrinterModel.Substring(0, subModelIndex);
                }
            }

            // skip over past the characters
            if (i <= chPrinterTypes.GetUpperBound(0))
            {
                typeIndex += chPrinterTypes[i].Length;
            }
            else
            {
                typeIndex = 0;
            }

            // get the index of our marker and save our printer subtype
            // the subtype might be at the end of the type model name or
            // before a begining of a bracket.
            count = chPrinterSubTypes.GetLength(0);
            subModelIndex = -1;

            // Example: "HP LaserJet 4000 Series PCL6" with typeIndex 11 is cut at PCL (24) to "HP
            // LaserJet 4000 Series ", then at SERIES (17) to "HP LaserJet 4000 ", and the trim
            // below gives "HP LaserJet 4000".
            for (i = 0; i < count; i++)
            {
                subModelIndex = hpPrinterModel.IndexOf(chPrinterSubTypes[i], typeIndex, StringComparison.OrdinalIgnoreCase);
                if (subModelIndex >= 0)
                {
                    hpPrinterModel = hpPrinterModel.Substring(0, subModelIndex);
                }
            }

            hpPrinterModel = hpPrinterModel.Trim();

            return true;
        }


        /// <summary>
        /// Looks up the category by the integer value of PrinterType (HP 0, NONHP 1, ADDPRINTER 2).
        /// Non-vendor printers get that category as loaded. For vendor printers, the first action
        /// of the first entry is set to a URL handler whose parameters carry the supplies link and
        /// an XML description of this printer. These fields are set on the object GetCategory
        /// returned, and CreateHPPrinterObject copies them out right after the call.
        /// </summary>
        public ContentCategory GetAssociatedContent(HPPrinter hpPrinter)
        {
            ContentCategory printerCategory =
                  printersContentCollection.GetCategory((int)hpPrinter.InstalledPrinterType);

            if (hpPrinter.InstalledPrinterType == HPPrinter.PrinterType.NONHP)
            {
                return printerCategory; // just return the default
            }

            if (hpPrinter.InstalledPrinterType == HPPrinter.PrinterType.HP)
            {
                DorreVanInfo aslInfo = DorreVanInfo.GetInstance();
                Debug.WriteLine("HPPrinter object creation");
                //SSNewBuy XML
                printerCategory.Contents[0].Actions[0].Action = ActionManager.GetActionHandler("url");

                string SSNewBuyXML = "XMLSupplies=<Printers><XML_Version>1.0</XML_Version>"
                + "<Device_Configuration>"
                + "<Printer_Information><Product_Name>{0}</Product_Name>"
                + "<Serial_Number>{1}</Serial_Number></Printer_Information></Device_Configuration>"
                + "<Supplies_Information><Localization><Language>{2}</Language><Country>{3}</Country>"
                + "<Application>HPA</Application><Application_Version>2.4</Application_Version>"
                + "<Application_CalledBy>HPA</Application_CalledBy></Localization></Supplies_Information></Printers>";

                // Fills the template in order: model, supplies ID, language in upper case, country
                // in lower case.
                string SSPrinterFullInfo = string.Format(SSNewBuyXML, hpPrinter.PrinterModel, sureSupplyID, aslInfo.getLanguage().ToUpper(), aslInfo.getCountry().ToLower());
                

               printerCategory.Contents[0].Actions[0].Param = ActionManager.CreateParamArray("https://supplies.example/go/ordersupplies-na?AppName=HPA", SSPrinterFullInfo);

            }

            return printerCategory;
        }

        /// <summary>
        /// Timer callback, raised on a thread-pool thread. It stops the timer, reruns the full
        /// Initialize pass, then starts the timer again. Because AutoReset is false, this restart
        /// is what schedules the next tick.
        /// </summary>
        protected void OnPrinterRefresh(Object src, ElapsedEventArgs e)
        {
            if (timerRefresh != null)
            {
                //fast call..
                timerRefresh.Stop();
            }

            Initialize();

            if (timerRefresh != null)
            {
                timerRefresh.Start();
            }
        }

        #endregion HelperFunctions

        public void SetupPrinterListener()
        {
            if (mode == MonitoringMode.Off)
                return;

            // Creates the timer only once; later calls find it and do nothing. AutoReset is false,
            // so it fires a single time per start, and OnPrinterRefresh restarts it.
            if (timerRefresh == null)
            {
                // Setup a timer to update every 5 mins
                timerRefresh = new System.Timers.Timer();
                timerRefresh.AutoReset = false;
                timerRefresh.Elapsed += new ElapsedEventHandler(OnPrinterRefresh);
                timerRefresh.Interval = 300000d;
                timerRefresh.Start();
            }
        }

        public void SetMode(MonitoringMode _mode)
        {
            // Does nothing, not even store the mode, until the timer exists.
            if (timerRefresh == null)
                return;

            mode = _mode;
            // Off disables the timer; Interactive and Background both enable it, so they differ
            // only in the stored mode.
            switch (mode)
            {
                case MonitoringMode.Off:
                    timerRefresh.Enabled = false;
                    break;
                case MonitoringMode.Interactive:
                    timerRefresh.Enabled = true;
                    break;
                case MonitoringMode.Background:
                    timerRefresh.Enabled = true;
                    break;
            }
        }

        public MonitoringMode GetCurrentMode()
        {
            return mode;
        }

        #region Class Constructor

        /// <summary>
        /// Builds the placeholder first so it is always the last item, then starts Initialize on a
        /// separate thread so WMI and registry work stays off the caller's thread. The list fills
        /// later through the dispatcher.
        /// </summary>
        public HPPrinters()
        {
            ReadyToBind = false;

            _textAddPrinter = PillarContent.Current.GetNodeValue("PrinterStatus.AddPrinter");
            _textNoPrinters = PillarContent.Current.GetNodeValue("PrinterStatus.NoneFound");

            nullPrinter = new HPPrinter();
            nullPrinter.PrinterName = _textAddPrinter; 
            nullPrinter.PrinterModel = _textNoPrinters;
            nullPrinter.PrinterStatus = HPPrinter.PrinterErrorStatusEnum.READY;
            nullPrinter.ModifierState = ModifierState.Passed;
            nullPrinter.InstalledPrinterType = HPPrinter.PrinterType.ADDPRINTER;

            ActionBundle nullPrinterActions = new ActionBundle();
            nullPrinterActions.Title =  _textAddPrinter; 
            nullPrinterActions.Action = ActionManager.GetActionHandler("exe");
            // The placeholder's action runs rundll32 with the shell entry point that opens the
            // system add-printer UI.
            nullPrinterActions.Param = ActionManager.CreateParamArray("rundll32.exe", "Shell32.dll,SHHelpShortcuts_RunDLL AddPrinter");
            nullPrinter.DefaultAction = nullPrinterActions;

            Add(nullPrinter);

            // A foreground thread by default, so it runs to completion even if the caller's thread
            // ends.
            Thread loader = new Thread(Initialize);
            loader.Start();

        }

        #endregion Class Constructor

        #region Class Destructor

        ~HPPrinters()
        {
            // Runs on the finalizer thread during collection and stops the WMI watcher if one was
            // assigned.
            if (printerWatcher != null)
            printerWatcher.Stop();
        }

        #endregion Class Destructor

    }


    /// <summary>
    /// Class that represents HP printers in an ObservableCollection.
    /// To be used in the HPPrinters class as an ObservableCollection.
    /// 
    /// The ObservableCollection<HPPrinter> will be the implementing UI in the Items tag.
    /// </summary>
    public class HPPrinter : INotifyPropertyChanged
    {

        #region INotifyPropertyChanged Members

        private event PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        #endregion INotifyPropertyChanged Members

        #region Data Members
        string printerName;
        string printerModel;
        PrinterErrorStatusEnum printerStatus;
        /// <summary>
        /// Handler and parameters for the supplies link, copied from the default action by
        /// CreateHPPrinterObject.
        /// </summary>
        IActionHandler sureSupplyWebService;
        object sureSupplyWebServiceParam;
        bool isDefault;
        PrinterType installedPrinterType;
        ModifierState modifierState;
        ActionBundle defaultAction;

        #endregion Data Members


        #region Constants

        /// <summary>
        /// Printer status enumeration from the MSDN documentation for Win32_Printer.
        /// This will be mapped to a pack://application:,/,/Images directory to display the status bar
        /// </summary>
        public enum PrinterErrorStatusEnum
        {
            /// <summary>
            /// Numbering follows the ExtendedDetectedErrorState codes 0 to 15, so
            /// CreateHPPrinterObject can cast them directly; renumbering would break that mapping.
            /// </summary>
            READY = 0,
            OTHER = 1,
            NOERROR = 2,
            LOWPAPER = 3,
            NOPAPER = 4,
            LOWTONER = 5,
            NOTONER = 6,
            DOOROPEN = 7,
            JAMMED = 8,
            SERVICEREQUESTED = 9,
            OUTPUTBINFULL = 10,
            PAPERPROBLEM = 11,
            CANNOTPRINTPAGE = 12,
            USERINTERVENTIONREQUIRED = 13,
            OUTOFMEMORY = 14,
            SERVERUNKNOWN = 15
        }

        public enum PrinterType
        {
            /// <summary>
            /// Declaration order fixes the integer values that GetAssociatedContent uses to look up
            /// content categories.
            /// </summary>
            HP,
            NONHP,
            ADDPRINTER
        }

        #endregion Constants

        #region Accessors

        public ModifierState ModifierState
        {
            get { return modifierState; }
            set
            {
                if (modifierState != value)
                {
                    modifierState = value;
                    NotifyPropertyChanged("ModifierState");
                }
            }
        }
    
        public string PrinterName
        {
            get { return printerName; }
            set
            {
                if (printerName != value)
                {
                    printerName = value;
                    NotifyPropertyChanged("PrinterName");
                }
            }
        }

        public string PrinterModel
        {
            get { return printerModel; }
            set
            {
                if (printerModel != value)
                {                 
                    printerModel = value;
                    NotifyPropertyChanged("PrinterModel");
                }
            }
        }

        public PrinterErrorStatusEnum PrinterStatus
        {
            get { return printerStatus; }
            set
            {
                if (printerStatus != value)
                {
                    printerStatus = value;
                    NotifyPropertyChanged("PrinterStatus");
                }
            }
        }

        public IActionHandler SureSupplyWebService
        {
            get { return sureSupplyWebService; }
            set
            {
                if (sureSupplyWebService != value)
                {
                    sureSupplyWebService = value;
                    NotifyPropertyChanged("SureSupplyWebService");
                }
            }
        }

        public object SureSupplyWebServiceParam
        {
            get { return sureSupplyWebServiceParam; }
            set
            {
                // An object-typed comparison is by reference, so assigning a new parameter array
                // always counts as a change and raises the event.
                if (sureSupplyWebServiceParam != value)
                {
                    sureSupplyWebServiceParam = value;
                    NotifyPropertyChanged("SureSupplyWebServiceParam");
                }
            }
        }


        public bool IsDefault
        {
            get { return isDefault; }
            set
            {
                if (isDefault != value)
                {
                    isDefault = value;
                    NotifyPropertyChanged("IsDefault");
                }
            }
        }

        public PrinterType InstalledPrinterType
        {
            get { return installedPrinterType; }
            set
            {
                if (installedPrinterType != value)
                {
                    installedPrinterType = value;
                    NotifyPropertyChanged("InstalledPrinterType");
                }
            }
        }

        public ActionBundle DefaultAction
        {
            get { return defaultAction; }
            set
            {
                if (defaultAction != value)
                {
                    defaultAction = value;
                    NotifyPropertyChanged("DefaultAction");
                }
            }
        }

        #endregion Accessors

        #region Event Implementations

        private void NotifyPropertyChanged(string name)
        {
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion Event Implementations

    }



}
