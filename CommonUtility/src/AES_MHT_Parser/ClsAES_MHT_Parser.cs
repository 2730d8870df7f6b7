/*
 * Builds a warranty lookup query string, downloads the page it names into a temporary file, and
 * turns that file into a two-column Key/Value DataTable. metGetEntitlement copies the response
 * line by line to AES_Temp.mht in the temp folder, picks a read method by looking at the URL, and
 * deletes the file afterwards. The read methods scan the saved lines for the headings in
 * strEntList, record each heading once, and take its value from a line a fixed distance below it,
 * cutting the text out of HTML cells. They store the lines in allRead and the heading's position
 * in int_g_linecount before calling metSplit_Deliverables, which reads onward from there, so that
 * method depends on a read method having run first.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using System.Windows.Forms;

namespace AES_MHT_Parser
{
    /// <summary>
    /// creates the url based on the user's PN, SN and CC and returns the AES result as a datatable
    /// </summary>
    public class ClsAES_MHT_Parser
    {
        private const int intMHT1 = 2;

        /// <summary>
        /// Each heading is both the text searched for in the page and the Key of its result row;
        /// only Carepack Serial gets " Number" added to its Key.
        /// </summary>
        public const string strDOL = "Date Of Lookup";
        public const string strCountry = "Country";
        public const string strPN = "Product Number";
        public const string strSN = "Serial Number";
        public const string strPDesc = "Product Description";
        public const string strPLine = "Product Line";
        public const string strWarrCat = "Warranty Category";
        public const string strWarrMsg = "Warning Message";
        public const string strEntType = "Entitlement Type";
        public const string strStatus = "Status";
        public const string strStartDate = "Start Date";
        public const string strEndDate = "End Date";
        public const string strDaysLeft = "Days Left";
        public const string strEntSource = "Entitlement Source";
        public const string strWarrCode = "Warranty Code";
        public const string strGracePeriod = "Grace Period";
        public const string strOfferStatus = "Offer Status";
        public const string strStartDateType = "Start Date Type";
        public const string strOfferStartDate = "Offer Start Date";
        public const string strOfferEndDate = "Offer End Date";
        public const string strOfferLength = "Offer Length";
        public const string strCarePackSerialNumber = "Carepack Serial";
        public const string strServiceContractId = "Service Contract Id";
        public const string strOfferDesc = "Offer Desc";
        public const string strDeliverables = "Deliverables";

        /// <summary>
        /// Result table with columns Key and Value; each read replaces it with an empty copy of its
        /// schema, so a table returned earlier keeps its own rows.
        /// </summary>
        DataTable dtAES;

        /// <summary>
        /// Set by the read methods and read by metSplit_Deliverables to follow a value over later
        /// lines.
        /// </summary>
        string[] allRead;
        int int_g_linecount;

        /// <summary>
        /// Order matters: a line takes the first unread heading of this list that it contains, so a
        /// line with "Offer Start Date" or "Start Date Type" counts as "Start Date" while that one
        /// is unread, and "Offer Status" and "Offer End Date" likewise count as "Status" and "End
        /// Date".
        /// </summary>
        string[] strEntList = { strDOL, strCountry, strPN, strSN, strPDesc, strPLine, strWarrCat, strWarrMsg,
                                strEntType, strStatus,
                                strStartDate, strEndDate, strDaysLeft, strEntSource,
                                strWarrCode, strGracePeriod, strOfferStatus, strStartDateType,
                                strOfferStartDate, strOfferEndDate, strOfferLength, strCarePackSerialNumber,
                                strServiceContractId, strOfferDesc, strDeliverables};
        /// <summary>
        /// One flag per strEntList entry, set to 1 once the heading has a row, so only its first
        /// occurrence is used; each read method reallocates it at the list's length.
        /// </summary>
        int[] intTraversed = new int[25];

        /// <summary>
        /// Keeps the last URL built; when the country or product number is empty, metGetAES_URL
        /// returns this earlier value, or the empty string if none was built.
        /// </summary>
        string strHP_URL = string.Empty;
        string strbase_URL = "http://warranty.example/ewfrf/wc/aesResults?lc=en&cc=us&dlc=en";
        string strPN_URL = "&prodName=";
        string strSN_URL = "&serialnum=";
        string strCC_URL = "&cntry=";
        string strCS_URL = "&custom_solutionid=";
        /// <summary>
        /// A value of just a colon counts as empty in metReadHTML_CSID.
        /// </summary>
        string strColon = ":";

        /// <summary>
        /// Every result table takes its schema from these two columns.
        /// </summary>
        public ClsAES_MHT_Parser()
        {
            dtAES = new DataTable();
            dtAES.Columns.Add("Key");
            dtAES.Columns.Add("Value");
        }

        /// <summary>
        /// Picks one of four query strings by which of serial number and solution id are empty;
        /// parameters always run product, serial, country, solution id. Example: PN "X1", CC "us",
        /// SN "S9", no solution id gives the base URL plus
        /// "&amp;prodName=X1&amp;serialnum=S9&amp;cntry=us".
        /// </summary>
        public string metGetAES_URL(string strCC, string strPN, string strSN, string strCSId)
        {
            if (strCC != String.Empty && strPN != String.Empty)
            {

                if (strSN == string.Empty && strCSId == String.Empty)
                {
                    strHP_URL = strbase_URL + strPN_URL + strPN + strCC_URL + strCC;
                }
                else if (strSN == string.Empty && strCSId != String.Empty)
                {
                    strHP_URL = strbase_URL + strPN_URL + strPN + strCC_URL + strCC + strCS_URL + strCSId;
                }
                else if (strCSId == string.Empty && strSN != string.Empty)
                {
                    strHP_URL = strbase_URL + strPN_URL + strPN + strSN_URL + strSN + strCC_URL + strCC;
                }
                else
                {
                    strHP_URL = strbase_URL + strPN_URL + strPN + strSN_URL + strSN + strCC_URL + strCC + strCS_URL + strCSId;
                }
            }

            return strHP_URL;

        }

        /// <summary>
        /// Returns null when the download or the copy to disk throws, as the empty catch swallows
        /// it; parse errors are handled inside the read methods.
        /// </summary>
        public DataTable metGetEntitlement(string strAES_URL_p)
        {
            // A fixed name, so a file left by an earlier call is deleted before writing.
            string _relative_path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "AES_Temp.mht");
            DataTable _AES_Table = null;

            try
            {
                WebClient webClient = new WebClient();
                Stream stream = webClient.OpenRead(strAES_URL_p);
                StreamReader reader = new StreamReader(stream);

                if (File.Exists(_relative_path))
                {
                    File.Delete(_relative_path);
                }

                StreamWriter streamWriter = new StreamWriter(_relative_path);


                // Copied line by line so the saved file keeps the line layout whose offsets the
                // read methods count on.
                String strHtml = reader.ReadLine();

                try
                {
                    while (strHtml != null)
                    {
                        streamWriter.WriteLine(strHtml);
                        strHtml = reader.ReadLine();
                    }
                }
                finally
                {
                    // Closing the writer flushes the file before it is read back; closing the
                    // reader also closes the response stream.
                    streamWriter.Close();
                    reader.Close();
                }

                // Every URL from metGetAES_URL contains "&cntry=", so such URLs go to
                // metReadHTML_CSID.
                if (strAES_URL_p.Contains("custom") || strAES_URL_p.Contains("cntry"))
                {
                    _AES_Table = metReadHTML_CSID(_relative_path);
                }
                else
                {
                    _AES_Table = metReadHTML(_relative_path);
                }
            }
            catch
            { }
            finally
            {
                // Runs on success and failure alike, so the temp file does not outlive the call.
                if (File.Exists(_relative_path))
                {
                    File.Delete(_relative_path);
                }
            }
            return _AES_Table;
        }

        /// <summary>
        /// For each line, finds the first unread heading in it, reads its value from the lines
        /// below by the rules of the branches that follow, and appends a Key/Value row.
        /// </summary>
        public DataTable metReadHTML(string p_strFilePath)
        {
            try
            {
                // Each lookup starts over: no entry read yet, in a table of its own.
                intTraversed = new int[strEntList.Length];
                // Clone copies the columns but not the rows, so each parse starts with an empty
                // table.
                dtAES = dtAES.Clone();

                string str = p_strFilePath;
                int lineCount = 0;
                int i = 0;
                string strSplitString = "";
                string strSplitSegment = "";
                try
                {
                    // On failure allRead keeps its earlier contents; if it is still null the loop
                    // throws and the outer catch shows the parsing error.
                    allRead = File.ReadAllLines(str);
                }
                catch (Exception)
                {
                    MessageBox.Show("Invalid file", "AES Parsing Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                foreach (string strRead in allRead)
                {
                    i = 0;
                    while (i < strEntList.Length)
                    {
                        if (strRead.IndexOf(strEntList[i]) != -1 && intTraversed[i] == 0)
                        {

                            intTraversed[i] = 1;
                            // Saved for metSplit_Deliverables, which reads continuation lines
                            // relative to this heading.
                            int_g_linecount = lineCount;

                            if ((strEntList[i] == strPDesc) || (strEntList[i] == strWarrCat)
                                 || (strEntList[i] == strEntType) || (strEntList[i] == strEntSource)
                                 || (strEntList[i] == strStartDateType) || (strEntList[i] == strOfferStartDate)
                                 || (strEntList[i] == strCarePackSerialNumber) || (strEntList[i] == strServiceContractId))
                            {
                                // A heading within three lines of the end makes these indexes run
                                // past allRead; the outer catch shows a message and the rows added
                                // so far are returned.
                                strSplitString = metSplit(strEntList[i], allRead[lineCount + intMHT1 + 1]);
                            }
                            else if (strEntList[i] == strStatus || strEntList[i] == strOfferStatus)
                            {
                                // Uses the line two down if it holds "NO" or "YES", otherwise the
                                // line three down, keeping just the matched word; "NO" is checked
                                // first and case-sensitively, and with neither word the whole line
                                // is kept. Example: "<td>YES</td>" gives "YES".
                                strSplitSegment = allRead[lineCount + intMHT1];
                                if (!strSplitSegment.Contains("NO") && !strSplitSegment.Contains("YES"))
                                {
                                    strSplitSegment = allRead[lineCount + intMHT1 + 1];
                                }
                                if (strSplitSegment.Contains("NO"))
                                {
                                    strSplitString = strSplitSegment.Substring(strSplitSegment.IndexOf("NO"), 2);
                                    strSplitSegment = strSplitString;
                                }
                                else
                                    if (strSplitSegment.Contains("YES"))
                                {
                                    strSplitString = strSplitSegment.Substring(strSplitSegment.IndexOf("YES"), 3);
                                    strSplitSegment = strSplitString;
                                }
                                strSplitString = strSplitSegment;
                            }
                            else if (strEntList[i] == strDeliverables)
                            {

                                // A line containing this character is passed over for the next
                                // one.
                                if (allRead[lineCount + intMHT1].Contains("�"))
                                {
                                    strSplitString = metSplit_Deliverables(strEntList[i], allRead[lineCount + intMHT1 + 1]);
                                }
                                else
                                {
                                    strSplitString = metSplit_Deliverables(strEntList[i], allRead[lineCount + intMHT1]);
                                }

                            }
                            else if (strEntList[i] == strWarrMsg)
                            {
                                strSplitString = metSplit_Deliverables(strEntList[i], allRead[lineCount + intMHT1 + 1]);
                            }
                            else if (allRead[lineCount + intMHT1].Contains("�"))
                            {
                                // Other headings: two lines down, or three when that line contains
                                // the tested character.
                                strSplitString = metSplit(strEntList[i], allRead[lineCount + intMHT1 + 1]);
                            }
                            else
                            {
                                strSplitString = metSplit(strEntList[i], allRead[lineCount + intMHT1]);
                            }

                            DataRow drAlert = dtAES.NewRow();
                            dtAES.Rows.Add(drAlert);

                            if (strEntList[i] == strCarePackSerialNumber)
                            {
                                dtAES.Rows[dtAES.Rows.Count - 1][0] = (strEntList[i] + " Number");
                            }
                            else
                            {
                                dtAES.Rows[dtAES.Rows.Count - 1][0] = (strEntList[i]);
                            }

                            dtAES.Rows[dtAES.Rows.Count - 1][1] = (strSplitString);
                            break;
                        }
                        i++;
                    }

                    lineCount++;
                }
            }
            catch
            {
                MessageBox.Show("Error on Parsing ");
            }
            return dtAES;
        }

        /// <summary>
        /// Same scan as metReadHTML, but Warning Message and Deliverables both read three lines
        /// down, and remaining headings read two down, falling back to three when that yields an
        /// empty string or a colon.
        /// </summary>
        public DataTable metReadHTML_CSID(string p_strFilePath)
        {
            try
            {
                // Each lookup starts over: no entry read yet, in a table of its own.
                intTraversed = new int[strEntList.Length];
                dtAES = dtAES.Clone();

                string str = p_strFilePath;
                int lineCount = 0;
                int i = 0;
                string strSplitString = "";
                string strSplitSegment = "";
                try
                {
                    allRead = File.ReadAllLines(str);
                }
                catch (Exception)
                {
                    MessageBox.Show("Invalid file", "AES Parsing Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                foreach (string strRead in allRead)
                {
                    i = 0;
                    while (i < strEntList.Length)
                    {
                        if (strRead.IndexOf(strEntList[i]) != -1 && intTraversed[i] == 0)
                        {
                            intTraversed[i] = 1;
                            int_g_linecount = lineCount;

                            if ((strEntList[i] == strPDesc) || (strEntList[i] == strWarrCat)
                                || (strEntList[i] == strEntType) || (strEntList[i] == strEntSource)
                                || (strEntList[i] == strStartDateType) || (strEntList[i] == strOfferStartDate)
                                || (strEntList[i] == strCarePackSerialNumber) || (strEntList[i] == strServiceContractId))
                            {
                                strSplitString = metSplit(strEntList[i], allRead[lineCount + intMHT1 + 1]);
                            }
                            else if (strEntList[i] == strStatus || strEntList[i] == strOfferStatus)
                            {
                                strSplitSegment = allRead[lineCount + intMHT1];
                                if (!strSplitSegment.Contains("NO") && !strSplitSegment.Contains("YES"))
                                {
                                    strSplitSegment = allRead[lineCount + intMHT1 + 1];
                                }
                                if (strSplitSegment.Contains("NO"))
                                {
                                    strSplitString = strSplitSegment.Substring(strSplitSegment.IndexOf("NO"), 2);
                                    strSplitSegment = strSplitString;
                                }
                                else
                                    if (strSplitSegment.Contains("YES"))
                                {
                                    strSplitString = strSplitSegment.Substring(strSplitSegment.IndexOf("YES"), 3);
                                    strSplitSegment = strSplitString;
                                }
                                strSplitString = strSplitSegment;
                            }
                            else if (strEntList[i] == strWarrMsg || strEntList[i] == strDeliverables)
                            {
                                strSplitString = metSplit_Deliverables(strEntList[i], allRead[lineCount + intMHT1 + 1]);
                            }
                            else
                            {
                                // Trimmed so a cell holding only spaces counts as empty; the
                                // fallback value is not trimmed.
                                strSplitString = metSplit(strDOL, allRead[lineCount + intMHT1]).Trim();

                                if (strSplitString == "" || strSplitString == strColon)
                                    strSplitString = metSplit(strDOL, allRead[lineCount + intMHT1 + 1]);
                            }

                            DataRow drAlert = dtAES.NewRow();
                            dtAES.Rows.Add(drAlert);

                            if (strEntList[i] == strCarePackSerialNumber)
                            {
                                dtAES.Rows[dtAES.Rows.Count - 1][0] = (strEntList[i] + " Number");
                            }
                            else
                            {
                                dtAES.Rows[dtAES.Rows.Count - 1][0] = (strEntList[i]);
                            }

                            dtAES.Rows[dtAES.Rows.Count - 1][1] = (strSplitString);
                            break;
                        }
                        i++;
                    }

                    lineCount++;
                }
            }
            catch
            {
                MessageBox.Show("Error on Parsing ");
            }
            return dtAES;
        }

        /// <summary>
        /// Returns the text between the first two "&lt;" characters, starting four characters after
        /// the first, which fits a four-character tag such as "&lt;td&gt;". Example:
        /// "&lt;td&gt;Yes&lt;/td&gt;" has "&lt;" at 0 and 7, giving Substring(4, 3) = "Yes". With
        /// fewer than two "&lt;" both indexes stay 0, the negative length throws, and the empty
        /// string is returned.
        /// </summary>
        public string metSplit(string heading, string str)
        {
            string substr = "";
            string s = "<";
            int myIndex = 0, myIndex1 = 0;
            int result = 4;

            MatchCollection MyCollection = Regex.Matches(str, s);
            if (MyCollection.Count > 1)
            {
                myIndex = MyCollection[0].Index; // myIndex is beginning of match
                myIndex1 = MyCollection[1].Index; // end of match

            }
            try
            {
                substr = str.Substring(myIndex + result, myIndex1 - myIndex - result);

            }
            catch { }
            return substr;
        }

        /// <summary>
        /// When the line holds a closing cell tag in any case, the text runs from four characters
        /// past the first "&lt;TD&gt;" (or from index 4 without one) to that tag, minus the first
        /// "&lt;br&gt;"; example: "&lt;td&gt;Keep dry&lt;br&gt;&lt;/td&gt;" gives "Keep dry".
        /// </summary>
        public string metSplit_Deliverables(string heading, string str)
        {
            string substr = "", strSplit = "";

            string cellStart = "<TD>";
            string cellEnd = "</TD>";
            string lineBreak = "<br>";
            int myIndex = 0, myIndex1 = 0;
            int result = 4;
            string[] arrString = new string[0];

            MatchCollection MyCollection = Regex.Matches(str, cellStart, RegexOptions.IgnoreCase);

            MatchCollection MyCollection1 = Regex.Matches(str, cellEnd, RegexOptions.IgnoreCase);

            if (MyCollection.Count > 0)
            {
                myIndex = MyCollection[0].Index; // myIndex is beginning of match
            }

            if (MyCollection1.Count > 0)
            {
                myIndex1 = MyCollection1[0].Index; // end of match
                substr = str.Substring(myIndex + result, myIndex1 - myIndex - result);
                if (substr.Contains(lineBreak))
                {
                    substr = substr.Remove(substr.IndexOf(lineBreak), lineBreak.Length);
                }
                return substr;
            }
            else
            {
                // Continuation case: the search for "</TD>" is now case-sensitive.
                MyCollection1 = Regex.Matches(str, cellEnd);
                int j = 1;
                string str_1 = "";
                // Each pass stores the current line and moves on, starting three lines below the
                // heading; a next line equal to the current one is skipped so a value that began
                // there is not stored twice. If no later line holds "</TD>", indexing past allRead
                // throws to the caller's catch.
                while (MyCollection1.Count == 0)
                {
                    Array.Resize(ref arrString, arrString.Length + 1);
                    arrString[arrString.Length - 1] = str;
                    str_1 = allRead[int_g_linecount + intMHT1 + j];
                    if (str_1 == str)
                    {
                        j++;
                        str_1 = allRead[int_g_linecount + intMHT1 + j];
                    }
                    j++;

                    str = str_1;
                    MyCollection1 = Regex.Matches(str, cellEnd);
                    if (MyCollection1.Count > 0)
                    {
                        Array.Resize(ref arrString, arrString.Length + 1);
                        // From the last line only the text before the closing tag is kept.
                        arrString[arrString.Length - 1] = str.Substring(0, str.IndexOf(cellEnd)).TrimStart();
                    }
                }
            }
            foreach (string strpart in arrString)
            {
                // Deliverables pieces drop the first "<br>" (found case-insensitively), then the
                // first "=", then a "<TD>"; without "<br>" only a "<TD>", or else an "=", is
                // removed. Pieces are then left-trimmed and joined with no separator.
                if (heading == strDeliverables)
                {
                    if (strpart.ToLower().Contains(lineBreak))
                    {
                        strSplit = strpart.Remove(strpart.ToLower().IndexOf(lineBreak), lineBreak.Length);

                        strSplit = strSplit.Remove(strSplit.IndexOf("="), 1);

                        if (strSplit.Contains(cellStart))
                        {
                            strSplit = strSplit.Remove(strSplit.IndexOf(cellStart), cellStart.Length);
                        }
                    }
                    else if (strpart.Contains(cellStart))
                    {
                        strSplit = strpart.Remove(strpart.IndexOf(cellStart), cellStart.Length);
                    }
                    else if (strpart.Contains("="))
                    {
                        strSplit = strpart.Remove(strpart.IndexOf("="), 1);
                    }
                    else
                    {
                        strSplit = strpart;
                    }
                }
                else if (heading == strWarrMsg)
                {
                    // Warning Message pieces drop the first "=" and then a "<TD>"; pieces without
                    // "=" stay as they are.
                    if (strpart.Contains("="))
                    {
                        strSplit = strpart.Remove(strpart.IndexOf("="), 1);

                        if (strSplit.Contains(cellStart))
                        {
                            strSplit = strSplit.Remove(strSplit.IndexOf(cellStart), cellStart.Length);
                        }
                    }
                    else
                    {
                        strSplit = strpart;
                    }
                }
                strSplit = strSplit.TrimStart();
                substr = substr + strSplit;
            }
            return substr;
        }

    }
}
