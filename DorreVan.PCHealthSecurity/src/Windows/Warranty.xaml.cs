/*
 * Runs a WPF page that shows warranty, extended-plan and product details from the
 * WarrantyInformation object taken from PCHSFactory.Gadgets. With consent, it fetches the warranty
 * end date through an entitlement parser. In the constructor, once enough days have passed and no
 * end date is stored under strHPCUADVISOR, PIIProcess either acts on a stored consent choice or
 * shows a consent panel. That panel's YES handler runs DoEntitlement, which fetches the table,
 * saves its End Date to the registry and sets EndDate. MetWarrantyInfoVisibility then shows or
 * hides each section by status and by which display values are non-empty. Binding waits for
 * ReadyToBind through ReadyBinding and OnReadyToBind, and the Hibernation setter detaches or
 * reattaches that binding.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using nsRegistry;
using DorreVan.Common.Utility;
using DorreVan.Common.SystemStatus;
using DorreVan.PCHealthSecurity.Lib;
using DorreVan.Common.Interfaces;
using Microsoft.Win32;

namespace DorreVan.PCHealthSecurity.Windows
{
    /// <summary>
    /// Interaction logic for Warranty.xaml
    /// </summary>
    public partial class Warranty : Page, IHibernate
    {
        #region Registry paths
        const string strHPSP = "HKEY_LOCAL_MACHINE\\SOFTWARE\\MellaDor\\System Properties";
        const string strCU = "HKEY_CURRENT_USER\\SOFTWARE";
        const string strHPCU = "HKEY_CURRENT_USER\\SOFTWARE\\MellaDor";
        /// <summary>
        /// Key holding the BaseWarrantyEndDate value that MetReadEndDateFromRegistry and PIIProcess
        /// read and SaveWarrantyInfo writes. strCU and strHPCU are the parents SaveWarrantyInfo
        /// creates it under when it is missing.
        /// </summary>
        const string strHPCUADVISOR = "HKEY_CURRENT_USER\\SOFTWARE\\MellaDor\\DorreVan";

        #endregion Registry paths
        /// <summary>
        /// Consent panel reused by PIIProcess; the constructor wires its YES, NO and
        /// show-information handlers.
        /// </summary>
        private MessageBoxPanel objMBPanel = new MessageBoxPanel();
        /// <summary>
        /// Only OnInitialized assigns this, and the constructor reads it right after
        /// InitializeComponent; every other method reads or updates it.
        /// </summary>
        private WarrantyInformation _warranty;
        /// <summary>
        /// Days, compared with DaysPassed, that must have elapsed before the constructor tries a
        /// warranty lookup.
        /// </summary>
        private int intsettlingtime = 90;
        private int intbasewarrantyend = 395;

        /// <summary>
        /// Holds whichever panel the bool overload of ShowPIIScreen last showed, so btnCLOSE_Click
        /// records Abort on that panel rather than on the consent panel.
        /// </summary>
        private MessageBoxPanel objMBPanel1 = new MessageBoxPanel();

        public Warranty()
        {
            InitializeComponent();
            // Removing each handler before adding it keeps it attached once even if this wiring
            // runs again on the same panel.
            objMBPanel.txbShowSystemInformation.MouseLeftButtonDown -= new MouseButtonEventHandler(txbShowSystemInformation_MouseLeftButtonDown);
            objMBPanel.txbShowSystemInformation.MouseLeftButtonDown += new MouseButtonEventHandler(txbShowSystemInformation_MouseLeftButtonDown);
            objMBPanel.btnNO.Click -= new RoutedEventHandler(btnNO_Click);
            objMBPanel.btnNO.Click += new RoutedEventHandler(btnNO_Click);
            objMBPanel.btnYES.Click -= new RoutedEventHandler(btnYES_Click);
            objMBPanel.btnYES.Click += new RoutedEventHandler(btnYES_Click);
            // The && short-circuits, so the registry is read only after the settling time. For
            // example, DaysPassed 120 with no stored end date runs PIIProcess, while DaysPassed 30
            // or a parsable stored date skips it.
            if (_warranty.DaysPassed >= intsettlingtime && !MetReadEndDateFromRegistry(new ClsRegistry()))
            {
                   PIIProcess(); 
            }
            MetWarrantyInfoVisibility();
                     
        }
        /// <summary>
        /// Recomputes section visibility from the current status. A null _warranty leaves the page
        /// untouched, and a status with no case below leaves the three stacks as they were.
        /// </summary>
        private void MetWarrantyInfoVisibility()
        {
            if (_warranty == null)
                return;
            _warranty.Reinitialize();
            switch (_warranty.Status)
            {
                case WarrantyInformation.WarrantyStatus.NEW:
                    stkBaseWarranty.Visibility = Visibility.Hidden;
                    ManualWarrantyCheck.Visibility = Visibility.Hidden;
                    stkESP.Visibility = Visibility.Hidden;
                    L2ProductInfoVisibility();
                    break;
                case WarrantyInformation.WarrantyStatus.WARRANTYNOTCHECKED:
                    stkBaseWarranty.Visibility = Visibility.Hidden;
                    ManualWarrantyCheck.Visibility = Visibility.Visible;
                    stkESP.Visibility = Visibility.Hidden;
                    L2ProductInfoVisibility();
                    break;
                case WarrantyInformation.WarrantyStatus.THREEMONTHS:
                    if (_warranty.DisplayEndDate.Equals(string.Empty))
                    {
                        stkBaseWarranty.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        stkBaseWarranty.Visibility = Visibility.Visible;
                    }
                    ManualWarrantyCheck.Visibility = Visibility.Visible;
                    if (_warranty.DisplayESPEndDate.Equals(string.Empty))
                    {
                        stkESP.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        stkESP.Visibility = Visibility.Visible;
                    }
                    L2ProductInfoVisibility();
                    break;
            }
            // The expander hides only when the product, base-warranty and extended-plan stacks are
            // all hidden, e.g. THREEMONTHS with both display dates empty and neither a product nor
            // a serial number.
            if (stkProductInfo.Visibility == Visibility.Hidden && stkBaseWarranty.Visibility == Visibility.Hidden && stkESP.Visibility == Visibility.Hidden)
            {
                expWarrantyInfo.Visibility = Visibility.Hidden;
            }
            else
            {
                expWarrantyInfo.Visibility = Visibility.Visible;
            }
            // Handlers here act only when ReadyToBind is true after a change. If the property
            // raises PropertyChanged, toggling it false then true lets Warranty_PropertyChanged
            // rerun ReadyBinding and Bind, which rewrites EndDateBlock from the refreshed data.
            _warranty.ReadyToBind = false;
            _warranty.ReadyToBind = true;

        }
        /// <summary>
        /// Hides the whole product stack and returns early when both numbers are empty, leaving the
        /// inner rows as they were. Otherwise each row shows only if its value is non-empty, e.g.
        /// an empty product number with a serial shows just the serial row.
        /// </summary>
        public void L2ProductInfoVisibility()
        {

            if (string.IsNullOrEmpty(_warranty.DisplayProductNumber) && string.IsNullOrEmpty(_warranty.DisplaySerialNumber))
            {
                stkProductInfo.Visibility = Visibility.Hidden;
                return;
            }
            else
            {
                stkProductInfo.Visibility = Visibility.Visible;
            }

            if (string.IsNullOrEmpty(_warranty.DisplayProductNumber))
            {
                stkProductNum.Visibility = Visibility.Hidden;
            }
            else
            {
                stkProductNum.Visibility = Visibility.Visible;
            }


            if (string.IsNullOrEmpty(_warranty.DisplaySerialNumber))
            {
                stkSerialNum.Visibility = Visibility.Hidden;
            }
            else
            {
                stkSerialNum.Visibility = Visibility.Visible;
            }
             
        }
        /// <summary>
        /// Stores the consent choice as the string "true" or "false" under the PIIAlways value
        /// name. It goes in a PIIkeyname subkey under PIIparentpath when that key opens, otherwise
        /// under PIIparentpath2. Any exception is swallowed, so a failed write leaves no stored
        /// choice.
        /// </summary>
        private void PIIRegistryEntry(bool blnAlwaysSend)
        {
            WarrantyPII objWarrantyPII = new WarrantyPII();
            ClsRegistry objReg = new ClsRegistry();
            RegistryKey objRegKey = null;
            RegistryKey myKey = null;
            try
            {
                myKey = objReg.MetOpenKey(objWarrantyPII.PIIparentpath);
                if (myKey != null)
                {
                    objRegKey = objReg.MetCreateSubKey(objWarrantyPII.PIIparentpath, objWarrantyPII.PIIkeyname);
                }
                else
                {
                    myKey = objReg.MetOpenKey(objWarrantyPII.PIIparentpath2);
                    objRegKey = objReg.MetCreateSubKey(objWarrantyPII.PIIparentpath2, objWarrantyPII.PIIkeyname);
                }
                if (blnAlwaysSend)
                {
                    objReg.MetSetValue(objWarrantyPII.PIIAlways, "true", objRegKey);
                }
                else if (!blnAlwaysSend)
                {
                    objReg.MetSetValue(objWarrantyPII.PIIAlways, "false", objRegKey);
                }
            }
            catch
            {
            }
            finally
            {
                objReg.MetCloseKey(objRegKey);
            }
        }

        /// <summary>
        /// Records Abort on the information panel last shown by ShowPIIScreen, not on the consent
        /// panel.
        /// </summary>
        private void btnCLOSE_Click(object sender, RoutedEventArgs e)
        {
            objMBPanel1.CaptureButtonResult(AdvisorMessageBoxResult.Abort);
        }

        private void btnYES_Click(object sender, RoutedEventArgs e)
        {
            // Only a checked box persists the choice; otherwise the consent covers this request
            // alone.
            if (objMBPanel.chkStorePerm.IsChecked == true)
            {
                PIIRegistryEntry(true);
            }
            // The entitlement lookup and save run before Yes is recorded, and whether they succeed
            // does not change the recorded result.
            DoEntitlement();
            objMBPanel.CaptureButtonResult(AdvisorMessageBoxResult.Yes);
        }

        /// <summary>
        /// Returns true only when the fetched table has an End Date row whose value in column 1
        /// converts to a date other than DateTime.MinValue. Only then does it store the table in
        /// AESData and save the date. It returns true even when SaveWarrantyInfo fails to write.
        /// </summary>
        private bool DoEntitlement()
        {
            DataTable dtAES = FetchEntitlement();
            if (dtAES == null || dtAES.Rows.Count == 0)
            {
                return false;
            }
            DataRow[] drResult = dtAES.Select("key= 'End Date'"); // End Date
            if (drResult == null || drResult.Length == 0)
            { return false; }  
            try
            {
                string str = Convert.ToString(dtAES.Select("key= 'End Date'")[0][1]);
                DateTime dt = DateTime.MinValue;
                // Unconvertible text, including an empty value, throws here, and the catch returns
                // false with AESData and EndDate unchanged.
                dt = Convert.ToDateTime(str);
                if (DateTime.MinValue == dt)
                {
                    return false;
                }
                _warranty.AESData = dtAES;
                SaveWarrantyInfo(dtAES);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mirrors btnYES_Click without the lookup: a checked box stores "false", then No is
        /// recorded.
        /// </summary>
        private void btnNO_Click(object sender, RoutedEventArgs e)
        {
            if (objMBPanel.chkStorePerm.IsChecked == true)
            {
                PIIRegistryEntry(false);
            }
            objMBPanel.CaptureButtonResult(AdvisorMessageBoxResult.No);
        }

        /// <summary>
        /// Shows the values a lookup sends. Localized labels are joined with strPN, strSN, strCC
        /// and the long-date form of BornOnDate, and the text goes into a new panel that gets a
        /// Close button.
        /// </summary>
        private void txbShowSystemInformation_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MessageBoxPanel ABC = new MessageBoxPanel();
            string strPIIMessage=null;

            strPIIMessage = PillarContent.Current.GetNodeValue("Warranty.PIIShowMyInfo") +
                                            "\n\n" +
                                             PillarContent.Current.GetNodeValue("Warranty.ProductNumber") +
                                             _warranty.strPN +
                                             "\n" +
                                             PillarContent.Current.GetNodeValue("Warranty.SerialNumber") +
                                             _warranty.strSN +
                                             "\n" +
                                             PillarContent.Current.GetNodeValue("Warranty.CC") +
                                             _warranty.strCC +
                                             "\n" +
                                             PillarContent.Current.GetNodeValue("Warranty.BOD") +
                                             _warranty.BornOnDate.ToLongDateString();

            ShowPIIScreen(ABC, strPIIMessage, "Hidden", true);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            _warranty  = PCHSFactory.Gadgets.Warranty;
            ReadyBinding();
        }

        /// <summary>
        /// A Status change refreshes the category list. ReadyToBind turning true rebinds through
        /// ReadyBinding, which calls Bind directly because the flag is already true.
        /// </summary>
        private void Warranty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Status") && _warranty.GetAssociatedContent() != null)
            {
                CategoriesItemsControl.ItemsSource = _warranty.GetAssociatedContent().Items;
            }

            if (e.PropertyName.Equals("ReadyToBind") && _warranty.ReadyToBind)
            {
                ReadyBinding();
            }
        }

        /// <summary>
        /// Clearing AESData sends PIIProcess down its lookup path, using the stored choice or the
        /// consent panel instead of reusing an earlier table.
        /// </summary>
        private void WarrantyManualCheck_Click(object obj, RoutedEventArgs rea)
        {
            this.Cursor = Cursors.Wait;
            _warranty.AESData = null;
            // On success the completion message is shown and visibility recomputed; on false only
            // the cursor changes.
            if (PIIProcess())
            {
                MessageBoxPanel ABC = new MessageBoxPanel();
                string strManualWarrantyCompletedMessage = PillarContent.Current.GetNodeValue("Warranty.ManualWarrantyCompletedMessage");
                ShowPIIScreen(ABC, strManualWarrantyCompletedMessage, "hidden", true);
                MetWarrantyInfoVisibility();
            }
            this.Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// Copies End Date from the current AESData into EndDate. Returns false when the table is
        /// null, lacks that row, or holds a value that fails to parse with the current culture or
        /// equals DateTime.MinValue.
        /// </summary>
        private bool QueryDataTable()
        {
            try
            {
                if (_warranty.AESData != null)
                {
                    // With CaseSensitive off, Select compares string values case-insensitively, so
                    // a key stored as 'end date' also matches.
                    _warranty.AESData.CaseSensitive = false;
                    DataRow[] drArray;
                    drArray = _warranty.AESData.Select("Key='End Date'");
                    if (drArray.Length > 0)
                    {
                        DateTime dtEnd = DateTime.Parse(Convert.ToString(drArray[0][1]), CultureInfo.CurrentCulture);
                        if (DateTime.MinValue != dtEnd)
                        {
                            _warranty.EndDate = dtEnd;
                            return true;
                        }                                           
                    } 
                    drArray = null; 
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// Uses the same status mapping as MetWarrantyInfoVisibility, except that THREEMONTHS shows
        /// both date stacks without checking their text. The product stack and the expander are
        /// left alone.
        /// </summary>
        private void ManualButton_EndDateVisibility()
        {
            if (_warranty.Status == WarrantyInformation.WarrantyStatus.NEW)
            {
                stkBaseWarranty.Visibility = Visibility.Hidden;
                ManualWarrantyCheck.Visibility = Visibility.Hidden; //Hide the manual check
                stkESP.Visibility = Visibility.Hidden;

            }
            else if (_warranty.Status == WarrantyInformation.WarrantyStatus.WARRANTYNOTCHECKED) 
            {
                stkBaseWarranty.Visibility = Visibility.Hidden;                //Hide the Base text
                ManualWarrantyCheck.Visibility = Visibility.Visible;  //Show the manual check
                stkESP.Visibility = Visibility.Hidden;
            }
            else if (_warranty.Status == WarrantyInformation.WarrantyStatus.THREEMONTHS)
            {
                stkBaseWarranty.Visibility = Visibility.Visible;
                ManualWarrantyCheck.Visibility = Visibility.Visible;
                stkESP.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Returns true only when strHPCUADVISOR exists, has a BaseWarrantyEndDate value, and that
        /// text parses with the current culture; only then is EndDate set. The "absent" default
        /// marks a missing value, and every failure, including an open or read error, gives false.
        /// </summary>
        private bool MetReadEndDateFromRegistry(ClsRegistry objReg)
        {
            bool blnValue = false;
            RegistryKey objHPRegKey = null;
            try
            {
                blnValue = objReg.MetKeyExists(strHPCUADVISOR);
                if (blnValue)
                {
                    objHPRegKey = objReg.MetOpenKey(strHPCUADVISOR);
                    string dtEnd = Convert.ToString(objHPRegKey.GetValue("BaseWarrantyEndDate", "absent"));
                    if (dtEnd != "absent")
                    {
                        try
                        {
                            _warranty.EndDate = DateTime.Parse(dtEnd, CultureInfo.CurrentCulture);
                            blnValue = true;
                        }
                        catch
                        {
                            blnValue = false;
                        }
                    }
                    else
                    {
                        blnValue = false;
                    }
                }
                else
                {
                    blnValue = false;
                }

            }
            catch 
            {
                blnValue = false;
            }
            finally
            {
                objReg.MetCloseKey(objHPRegKey);
            }
            return blnValue;
        }
        /// <summary>
        /// Returns whether an end date is in hand or consent was given. With rows already in
        /// AESData and both BlnPIIPermAccessExists and BlnPIIAlways set, it prefers the registry
        /// date and falls back to QueryDataTable. Without rows and with BlnPII set, BlnPIIAlways
        /// runs DoEntitlement, permission without BlnPIIAlways does nothing and returns true, and
        /// no permission shows the consent panel. With BlnPII clear it returns true, and any
        /// exception gives false.
        /// </summary>
        public bool PIIProcess()
        {
            bool blnValue = true;
            try
            {
                // Ends up true only when AESData is non-null and has at least one row.
                bool bln404Found = false;
                try
                {
                    if (_warranty.AESData == null)
                    {
                        bln404Found = false;
                    }
                    else
                    {
                        if (_warranty.AESData.Rows.Count > 0)
                        {
                            bln404Found = true;
                        }
                        else
                        {
                            bln404Found = false;
                        }
                    }
                }
                catch
                {
                    bln404Found = false;
                }
                if (bln404Found)
                {
                    if (_warranty.BlnPIIPermAccessExists && _warranty.BlnPIIAlways)
                    {
                        ClsRegistry objReg = new ClsRegistry();
                        bool blnValue1 = objReg.MetKeyExists(strHPCUADVISOR);
                        if (blnValue1)
                        {
                            RegistryKey objHPRegKey = objReg.MetOpenKey(strHPCUADVISOR);
                            // With a null default, a missing value becomes an empty string through
                            // Convert.ToString, sending control to QueryDataTable below.
                            string dtEnd = Convert.ToString(objHPRegKey.GetValue("BaseWarrantyEndDate", null));
                            objReg.MetCloseKey(objHPRegKey);
                            if (dtEnd != string.Empty)
                            {
                                // The stored text is converted with the current culture; a failure
                                // here reaches the outer catch and makes the result false.
                                _warranty.EndDate = Convert.ToDateTime(dtEnd, CultureInfo.CurrentCulture);
                            }
                            else
                            {
                                blnValue = QueryDataTable();
                            }
                        }
                        else
                        {
                            blnValue = QueryDataTable();
                        }
                    }
                }
                else
                {
                    if (_warranty.BlnPII)
                    {
                        if (_warranty.BlnPIIPermAccessExists)
                        {
                            if (_warranty.BlnPIIAlways)
                            {
                                 blnValue = DoEntitlement();
                            }
                        }
                        else
                        {
                            string strPII = PillarContent.Current.GetNodeValue("Warranty.PII");
                            // Buttons are set to None, so the YES/NO handlers wired in the
                            // constructor record the answer, and btnYES_Click runs DoEntitlement
                            // before recording Yes.
                            AdvisorMessageBoxResult objPIIResult = ShowPIIScreen(objMBPanel, strPII, "Visible", "none");

                            if (AdvisorMessageBoxResult.Yes == objPIIResult)
                            {
                                blnValue = true;
                            }
                            else
                            {
                                blnValue = false;
                            }
                        }
                    }
                }
            }
            catch
            {
                blnValue = false;
            }
            return blnValue;
        }
        /// <summary>
        /// Writes the End Date text from the table unchanged to BaseWarrantyEndDate. Only if the
        /// write succeeds does it parse that text with the current culture into EndDate. A table
        /// without an End Date row throws on the index and returns false.
        /// </summary>
        private bool SaveWarrantyInfo(DataTable dtAES)
        {
            bool blnValue = false;
            RegistryKey objHPRegKey = null;
            ClsRegistry objReg = new ClsRegistry();
            try
            {
                if (dtAES.Rows.Count > 0)
                {
                    string strBaseWarrantyEndDate = Convert.ToString(dtAES.Select("key= 'End Date'")[0][1]);                  
                    objHPRegKey = objReg.MetOpenKey(strHPCUADVISOR);
                    // When the key is missing, the intermediate key is created under strCU and
                    // then the final key under strHPCU. Only the second created key is kept for
                    // the write.
                    if (objHPRegKey == null)
                    {
                        objHPRegKey = objReg.MetCreateSubKey(strCU, "MellaDor");
                        objHPRegKey = objReg.MetCreateSubKey(strHPCU, "DorreVan");
                    }
                    blnValue = objReg.MetSetValue("BaseWarrantyEndDate", strBaseWarrantyEndDate, objHPRegKey);
                    if (blnValue)
                    {
                        _warranty.EndDate = DateTime.Parse(strBaseWarrantyEndDate, CultureInfo.CurrentCulture);
                        blnValue = true;
                    }
                }
            }
            catch
            {
                blnValue = false;
            }
            finally
            {
                objReg.MetCloseKey(objHPRegKey);
            }
            return blnValue;
        } 
        /// <summary>
        /// Builds a request URL from strCC, strPN, strSN and strCSID, then fetches the entitlement
        /// table. Any exception gives null, which DoEntitlement treats as no data.
        /// </summary>
        private DataTable FetchEntitlement()
        {
            AES_MHT_Parser.ClsAES_MHT_Parser objAESmhtParser = null;
            DataTable dataTableAES = null;
            try
            {
                objAESmhtParser = new AES_MHT_Parser.ClsAES_MHT_Parser();
                string str = objAESmhtParser.metGetAES_URL(_warranty.strCC, _warranty.strPN, _warranty.strSN, _warranty.strCSID);
                dataTableAES = objAESmhtParser.metGetEntitlement(str);

            }
            catch
            {
                dataTableAES = null;
            }
            return dataTableAES;
        }
        /// <summary>
        /// Configures the given panel for a consent prompt and returns its result once ShowPanel
        /// returns. strButtonsChoice is matched lower-cased and trimmed, so " YesNo " selects
        /// YesNo, while an unknown choice leaves the panel's button setting unchanged. strVisible
        /// is passed to strIsPII.
        /// </summary>
        private AdvisorMessageBoxResult ShowPIIScreen(MessageBoxPanel objMBPanel, string strMsg, string strVisible, string strButtonsChoice)
        {
            objMBPanel.AdvisorMessageBoxCallback = null;
            objMBPanel.AdvisorMessageBoxImage = AdvisorMessageBoxImage.Information;

            switch (strButtonsChoice.ToLower().Trim())
            {
                case "ok":
                    objMBPanel.AdvisorMessageBoxButton = AdvisorMessageBoxButton.OK;
                    break;
                case "okcancel":
                    objMBPanel.AdvisorMessageBoxButton = AdvisorMessageBoxButton.OKCancel;
                    break;
                case "yesno":
                    objMBPanel.AdvisorMessageBoxButton = AdvisorMessageBoxButton.YesNo;
                    break;
                case "yesnocancel":
                    objMBPanel.AdvisorMessageBoxButton = AdvisorMessageBoxButton.YesNoCancel;
                    break;
                case "none":
                    objMBPanel.AdvisorMessageBoxButton = AdvisorMessageBoxButton.None;
                    break;
                default:
                    break;
            }
            ((Window)objMBPanel).Title = PillarContent.Current.GetNodeValue("Warranty.PIIInfoReqTitle");
            objMBPanel.MessageText = strMsg;
            objMBPanel.HelpLink = null;
            objMBPanel.MessageDetail = "e.Exception.Message";
            objMBPanel.strIsPII = strVisible;
            objMBPanel.txbShowSystemInformation.Text = PillarContent.Current.GetNodeValue("Warranty.PIIClickInfo");
            objMBPanel.txbYES.Text = PillarContent.Current.GetNodeValue("Warranty.PIISendInfo");
            objMBPanel.txbNO.Text = PillarContent.Current.GetNodeValue("Warranty.PIIDontSendInfo");
            objMBPanel.chkStorePerm.Content = PillarContent.Current.GetNodeValue("Warranty.PIIAlwaysSetting");
            if (objMBPanel.btnYES != null)
            {
                objMBPanel.btnYES.Content = PillarContent.Current.GetNodeValue("Warranty.Yes");
            }
            if (objMBPanel.btnNO != null)
            {
                objMBPanel.btnNO.Content = PillarContent.Current.GetNodeValue("Warranty.No");
            }

            objMBPanel.ShowPanel(null);
            return objMBPanel.AdvisorMessageBoxResult;
        }

        /// <summary>
        /// Shows an information-only panel with no standard buttons. The Close button is hidden
        /// first and gets its caption and visibility only when blnshowClose is true.
        /// </summary>
        private void ShowPIIScreen(MessageBoxPanel objMBPanel, string strMsg, string strVisible, bool blnshowClose)
        {
            objMBPanel.AdvisorMessageBoxCallback = null;
            objMBPanel.AdvisorMessageBoxImage = AdvisorMessageBoxImage.Information;
            objMBPanel.AdvisorMessageBoxButton = AdvisorMessageBoxButton.None;
            ((Window)objMBPanel).Title = PillarContent.Current.GetNodeValue("Warranty.PIIInfoReqTitle");
            objMBPanel.MessageText = strMsg;
            objMBPanel.HelpLink = null;
            objMBPanel.MessageDetail = "e.Exception.Message";
            objMBPanel.strIsPII = strVisible;

            objMBPanel.btnCLOSE.Visibility = Visibility.Hidden;
            if (blnshowClose)
            {
                objMBPanel.btnCLOSE.Visibility = Visibility.Visible;
                objMBPanel.btnCLOSE.Content = PillarContent.Current.GetNodeValue("Warranty.Close");
            }
            // Keeps this panel so btnCLOSE_Click aborts it. The -= before += stops a reused panel
            // from receiving two Close handlers.
            objMBPanel1 = objMBPanel;
            objMBPanel.btnCLOSE.Click -= new RoutedEventHandler(btnCLOSE_Click);
            objMBPanel.btnCLOSE.Click += new RoutedEventHandler(btnCLOSE_Click);

            objMBPanel.ShowPanel(null);
        }


        #region .Hibernate Implementation

        /// <summary>
        /// Binds at once if the data is ready. Otherwise it subscribes OnReadyToBind, removing it
        /// first so repeated calls leave one subscription, and waits.
        /// </summary>
        protected void ReadyBinding()
        {
            if (!_warranty.ReadyToBind)
            {
                _warranty.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);
                _warranty.PropertyChanged += new PropertyChangedEventHandler(OnReadyToBind);
                return;
            }
            Bind();
        }

        /// <summary>
        /// EndDateBlock gets a copy of DisplayEndDate rather than a binding, so later changes
        /// appear only after Bind runs again.
        /// </summary>
        private void Bind()
        {
            _warranty.PropertyChanged -= new PropertyChangedEventHandler(Warranty_PropertyChanged);
            _warranty.PropertyChanged += new PropertyChangedEventHandler(Warranty_PropertyChanged);

            DataContext = _warranty;
            EndDateBlock.Text = _warranty.DisplayEndDate;
            if (_warranty.GetAssociatedContent() != null)
            {
                CategoriesItemsControl.ItemsSource = _warranty.GetAssociatedContent().Items;
            }
        }

        /// <summary>
        /// Unsubscribes itself before binding, so the deferred bind happens once per wait started
        /// by ReadyBinding.
        /// </summary>
        private void OnReadyToBind(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ReadyToBind") && _warranty.ReadyToBind)
            {
                _warranty.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);
                Bind();
            }
        }

        /// <summary>
        /// Current hibernation flags; none are set at start.
        /// </summary>
        HibernateMode hmHibernate = HibernateMode.NullHibernateMode;

        /// <summary>
        /// Setting the same value does nothing. Setting NullHibernateMode undoes each flag in the
        /// current value in the order UI element, services, binding, the reverse of the apply
        /// order. Any other value applies its flags without undoing earlier ones. For example,
        /// BindingMode|UIElementMode runs HibernateBindingMode then HibernateUIElementMode, and a
        /// later NullHibernateMode runs UnHibernateUIElementMode then UnHibernateBindingMode.
        /// </summary>
        public HibernateMode Hibernation
        {
            get
            {
                return hmHibernate;
            }
            set
            {
                if (hmHibernate == value)
                {
                    return;
                }

                if (value == HibernateMode.NullHibernateMode)
                {

                    if ((hmHibernate & HibernateMode.UIElementMode) == HibernateMode.UIElementMode)
                    {
                        UnHibernateUIElementMode();
                    }

                    if ((hmHibernate & HibernateMode.ServicesMode) == HibernateMode.ServicesMode)
                    {
                        UnHibernateServicesMode();
                    }

                    if ((hmHibernate & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                    {
                        UnHibernateBindingMode();
                    }
                }
                else
                {
                    if ((value & HibernateMode.BindingMode) == HibernateMode.BindingMode)
                    {
                        HibernateBindingMode();
                    }

                    if ((value & HibernateMode.ServicesMode) == HibernateMode.ServicesMode)
                    {
                        HibernateServicesMode();
                    }

                    if ((value & HibernateMode.UIElementMode) == HibernateMode.UIElementMode)
                    {
                        HibernateUIElementMode();
                    }
                }

                hmHibernate = value;
            }
        }

        /// <summary>
        /// Detaches both change handlers and clears DataContext and the category list, so the page
        /// keeps no binding to _warranty while hibernated.
        /// </summary>
        private void HibernateBindingMode()
        {
            _warranty.PropertyChanged -= new PropertyChangedEventHandler(OnReadyToBind);
            _warranty.PropertyChanged -= new PropertyChangedEventHandler(Warranty_PropertyChanged);
            DataContext = null;
            CategoriesItemsControl.ItemsSource = null;
        }

        private void HibernateServicesMode()
        {
        }

        private void HibernateUIElementMode()
        {
        }

        private void UnHibernateUIElementMode()
        {
        }

        private void UnHibernateServicesMode()
        {
        }

        /// <summary>
        /// Bind removes and re-adds Warranty_PropertyChanged, so together with this += the handler
        /// ends up attached once.
        /// </summary>
        private void UnHibernateBindingMode()
        {
            _warranty.PropertyChanged += new PropertyChangedEventHandler(Warranty_PropertyChanged);
            Bind();
        }
        #endregion .Hibernate Implementation
    }
}
