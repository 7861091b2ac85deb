/*
 * Keeps a desktop barcode-ordering client's data on disk under a fixed folder in the machine-wide
 * application data area. It reads and writes a line-per-value settings text file into one shared
 * Settings object, lists and parses localized menu-text XML files, parses order XML files, stores
 * the email body text, and writes a command result XML file. The parsers walk an XmlTextReader by
 * hand. They treat a named region as valid only after its root element has been seen, and they
 * read child elements until that region's closing tag. Settings are only consistent if
 * ReadSettings fills the shared object before FlushSettings writes it back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Xml;
using System.IO;
using System.Diagnostics;

namespace DataModel
{
    /// <summary>
    /// Plain holder for the application settings, one property per line of the settings file.
    /// ReadSettings fills it by position and FlushSettings writes it back in the same order. Most
    /// values stay as text, even the numeric-looking ones, and only the port number and the two
    /// flags at the end are typed.
    /// </summary>
    public class Settings
    {
        public string License
        {
            get;
            set;
        }
        public string StoragePath
        {
            get;
            set;
        }
        public string BarcodeReaderPort
        {
            get;
            set;
        }
        public string CustomerNumber
        {
            get;
            set;
        }
        public string GridPage
        {
            get;
            set;
        }
        public string ButtonFlag
        {
            get;
            set;
        }
        public string Locale
        {
            get;
            set;
        }
        public string CcEmailAddress
        {
            get;
            set;
        }
        public string EmailSubjectLine
        {
            get;
            set;
        }
        public string FileListenerEnabled
        {
            get;
            set;
        }
        /// <summary>
        /// Parsed with Convert.ToInt32 when read, and 25 when the file has too few lines for it.
        /// </summary>
        public int portNumber
        {
            get;
            set;
        }
        /// <summary>
        /// True only when the stored text equals TRUE in any letter case, so the True written by
        /// bool.ToString reads back correctly.
        /// </summary>
        public bool useSsl
        {
            get;
            set;
        }
        public bool useOpticonReader
        {
            get;
            set;
        }

    }
    /// <summary>
    /// Reads and writes the client's files. Every method rebuilds the same data folder path on each
    /// call, so nothing is cached between calls except the settings object.
    /// </summary>
    public class DataModel
    {
        #region data structures
        /// <summary>
        /// The one settings instance shared by ReadSettings, FlushSettings and callers. Its string
        /// properties start as null and stay that way until ReadSettings finds a non-empty settings
        /// file.
        /// </summary>
        private Settings applicationSettings = new Settings();

        /// <summary>
        /// Hands out the same instance with no copy, so callers change settings in place and then
        /// call FlushSettings to store them.
        /// </summary>
        public Settings ApplicationSettings
        {
            get
            {
                return applicationSettings;
            }
        }

        #endregion

        #region database read/write routines

        /// <summary>
        /// Lists the two-letter locale codes of the menu-text files found anywhere under the data
        /// folder. It is the code-only counterpart of GetAvailableLocaleFiles.
        /// </summary>
        public List<string> GetAvailableLocales()
        {
            string appPath;
            string filename;

            List<string> output = new List<string>();

            // If GetFolderPath throws, the folder is built from the ALLUSERSPROFILE environment
            // variable and its Application Data subfolder instead.
            try
            {
                appPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                appPath += "\\Rallerel\\Barcode Ordering";
            }
            catch
            {
                appPath = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("ALLUSERSPROFILE"), "Application Data\\Rallerel\\Barcode Ordering");
            }


            // Searches subfolders too, so a locale file in a nested folder is listed.
            // Directory.GetFiles throws if the data folder does not exist, and that exception
            // leaves the method.
            string[] fileEntries = Directory.GetFiles(appPath, "*.xml", SearchOption.AllDirectories);
            foreach (string fileName in fileEntries)
            {
                filename = Path.GetFileNameWithoutExtension(fileName);
                if (filename.ToUpper().StartsWith("LOCALE"))
                {
                    // Takes the two characters after the six-letter prefix. For example,
                    // LocaleEN.xml gives EN. A name shorter than eight characters, such as
                    // Locale.xml, makes Substring throw, and no catch here stops it.
                    output.Add(filename.Substring(6, 2));
                }
            }
            return output;
        }

        /// <summary>
        /// Uses the same prefix test as GetAvailableLocales but returns full paths instead of
        /// codes, so both lists come in the same order for the same folder contents.
        /// </summary>
        public List<string> GetAvailableLocaleFiles()
        {
            string appPath;
            string filename;

            List<string> output = new List<string>();

            try
            {
                appPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                appPath += "\\Rallerel\\Barcode Ordering";
            }
            catch
            {
                appPath = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("ALLUSERSPROFILE"), "Application Data\\Rallerel\\Barcode Ordering");
            }

            string[] fileEntries = Directory.GetFiles(appPath, "*.xml", SearchOption.AllDirectories);
            foreach (string fileName in fileEntries)
            {
                filename = Path.GetFileNameWithoutExtension(fileName);
                if (filename.ToUpper().StartsWith("LOCALE"))
                {
                    // fileName is the full path from GetFiles, while filename holds the bare name
                    // that was tested.
                    output.Add(fileName);
                }
            }
            return output;
        }

        /// <summary>
        /// Builds five single-column tables of menu strings from the locale file for countryId.
        /// Each table has a fixed row count, 20 for four of them and 50 for the account table. Row
        /// n holds the text of element TEXT(n+1) in that table's region. If the file is missing,
        /// all five tables come back with no rows.
        /// </summary>
        public DataSet ReadMenuText(string countryId)
        {
            DataSet output = new DataSet();

            string currentElement = "";
            string endTagWanted = "";
            bool insideRallerelMenuFile = false;
            bool insideRegion = false;
            int textIndex = 0;
            int i;

            // These table names are how callers find each screen's strings. Their number of rows
            // is the size of the matching array below.
            output.Tables.Add("MainScreenTable");
            output.Tables.Add("ManualToothEntryTable");
            output.Tables.Add("NonToothEntryTable");
            output.Tables.Add("OrderHistoryTable");
            output.Tables.Add("MyAccountTable");

            // Each array gathers one region's strings by slot before any rows are added. The array
            // size caps the highest TEXT number the region may use.
            string[] mainScreenTable = new string[20];
            string[] manualToothEntryTable = new string[20];
            string[] nonToothEntryTable = new string[20];
            string[] orderHistoryTable = new string[20];
            string[] myAccountTable = new string[50];


            output.Tables["MainScreenTable"].Columns.Add("Text");
            output.Tables["ManualToothEntryTable"].Columns.Add("Text");
            output.Tables["NonToothEntryTable"].Columns.Add("Text");
            output.Tables["OrderHistoryTable"].Columns.Add("Text");
            output.Tables["MyAccountTable"].Columns.Add("Text");

            // Clears data only, not the tables or columns. The new set has no rows yet, so nothing
            // changes.
            output.Clear();

            string appPath;
            try
            {
                appPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                appPath += "\\Rallerel\\Barcode Ordering";
            }
            catch
            {
                appPath = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("ALLUSERSPROFILE"), "Application Data\\Rallerel\\Barcode Ordering");
            }
            // With countryId EN this opens LocaleEN.xml directly in the data folder, not in a
            // subfolder, even though the listing methods also search subfolders.
            string filename = "Locale" + countryId + ".xml";
            if (System.IO.File.Exists(System.IO.Path.Combine(appPath, filename)))
            {
                // The file goes in as a stream: a path given to XmlTextReader is taken as a URL, whose
                // backslashes would become folder separators.
                XmlTextReader reader = new XmlTextReader(System.IO.File.OpenRead(System.IO.Path.Combine(appPath, filename)));
                // With no resolver, external resources such as DTDs named in the file are not
                // fetched.
                reader.XmlResolver = null;
                try
                {
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                currentElement = reader.Name;
                                switch (currentElement.ToUpper())
                                {
                                    case "RALLEREL_MENU_FILE":
                                        insideRallerelMenuFile = true;
                                        break;
                                    case "MAINSCREENTABLE":
                                        // Regions count only after the root RALLEREL_MENU_FILE
                                        // element has been seen. The flag is never cleared, so any
                                        // later region in the file is accepted too.
                                        if (insideRallerelMenuFile)
                                        {
                                            insideRegion = !reader.IsEmptyElement;
                                            // This loop reads until the closing MAINSCREENTABLE
                                            // tag. A self-closing region has no such tag, so it
                                            // is not entered and the table gets no rows.
                                            while (insideRegion)
                                            {
                                                reader.Read();
                                                if (reader.NodeType == XmlNodeType.Element)
                                                {
                                                    // Only children whose upper-cased names start with
                                                    // TEXT are taken. A child name shorter than four
                                                    // characters makes Substring throw, which ends the
                                                    // whole parse in the catch below.
                                                    if (reader.Name.ToUpper().Substring(0, 4) == "TEXT")
                                                    {
                                                        // The three characters after TEXT are the slot
                                                        // number. For example, TEXT007 gives 7, and it is
                                                        // stored at index 6. A non-numeric or too-short
                                                        // suffix throws and ends the parse.
                                                        textIndex = Convert.ToInt32(reader.Name.ToUpper().Substring(4, 3));
                                                        reader.Read();
                                                        // This Read moves from the start tag to its text
                                                        // node, whose value is stored. Numbers 1 to 20 fit.
                                                        // TEXT000 or TEXT021 throws an index error, and the
                                                        // tables not yet filled stay empty.
                                                        mainScreenTable[textIndex - 1] = reader.Value.Trim();
                                                        if (endTagWanted != "")
                                                        {
                                                            reader.Read();
                                                        }
                                                    }
                                                }
                                                // At the region's closing tag all 20 slots become
                                                // rows in slot order, including slots the file never
                                                // set. A second region of the same name in the file
                                                // adds another 20 rows, and any slot that region
                                                // leaves unset keeps the value from the first one.
                                                if (reader.NodeType == XmlNodeType.EndElement & reader.Name.ToUpper() == "MAINSCREENTABLE")
                                                {
                                                    insideRegion = false;
                                                    for (i = 0; i < 20; i++)
                                                    {
                                                        output.Tables["MainScreenTable"].Rows.Add(new object[] { mainScreenTable[i] });
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    // Same walk as the main-screen region, filling its own 20-slot
                                    // array and table.
                                    case "MANUALTOOTHENTRYTABLE":
                                        if (insideRallerelMenuFile)
                                        {
                                            insideRegion = !reader.IsEmptyElement;
                                            while (insideRegion)
                                            {
                                                reader.Read();
                                                if (reader.NodeType == XmlNodeType.Element)
                                                {
                                                    if (reader.Name.ToUpper().Substring(0, 4) == "TEXT")
                                                    {
                                                        textIndex = Convert.ToInt32(reader.Name.ToUpper().Substring(4, 3));
                                                        reader.Read();
                                                        manualToothEntryTable[textIndex - 1] = reader.Value.Trim();
                                                        if (endTagWanted != "")
                                                        {
                                                            reader.Read();
                                                        }
                                                    }
                                                }
                                                if (reader.NodeType == XmlNodeType.EndElement & reader.Name.ToUpper() == "MANUALTOOTHENTRYTABLE")
                                                {
                                                    insideRegion = false;
                                                    for (i = 0; i < 20; i++)
                                                    {
                                                        output.Tables["ManualToothEntryTable"].Rows.Add(new object[] { manualToothEntryTable[i] });
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    // Same walk again, for the non-tooth entry strings.
                                    case "NONTOOTHENTRYTABLE":
                                        if (insideRallerelMenuFile)
                                        {
                                            insideRegion = !reader.IsEmptyElement;
                                            while (insideRegion)
                                            {
                                                reader.Read();
                                                if (reader.NodeType == XmlNodeType.Element)
                                                {
                                                    if (reader.Name.ToUpper().Substring(0, 4) == "TEXT")
                                                    {
                                                        textIndex = Convert.ToInt32(reader.Name.ToUpper().Substring(4, 3));
                                                        reader.Read();
                                                        nonToothEntryTable[textIndex - 1] = reader.Value.Trim();
                                                        if (endTagWanted != "")
                                                        {
                                                            reader.Read();
                                                        }
                                                    }
                                                }
                                                if (reader.NodeType == XmlNodeType.EndElement & reader.Name.ToUpper() == "NONTOOTHENTRYTABLE")
                                                {
                                                    insideRegion = false;
                                                    for (i = 0; i < 20; i++)
                                                    {
                                                        output.Tables["NonToothEntryTable"].Rows.Add(new object[] { nonToothEntryTable[i] });
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    // Same walk again, for the order history strings.
                                    case "ORDERHISTORYTABLE":
                                        if (insideRallerelMenuFile)
                                        {
                                            insideRegion = !reader.IsEmptyElement;
                                            while (insideRegion)
                                            {
                                                reader.Read();
                                                if (reader.NodeType == XmlNodeType.Element)
                                                {
                                                    if (reader.Name.ToUpper().Substring(0, 4) == "TEXT")
                                                    {
                                                        textIndex = Convert.ToInt32(reader.Name.ToUpper().Substring(4, 3));
                                                        reader.Read();
                                                        orderHistoryTable[textIndex - 1] = reader.Value.Trim();
                                                        if (endTagWanted != "")
                                                        {
                                                            reader.Read();
                                                        }
                                                    }
                                                }
                                                if (reader.NodeType == XmlNodeType.EndElement & reader.Name.ToUpper() == "ORDERHISTORYTABLE")
                                                {
                                                    insideRegion = false;
                                                    for (i = 0; i < 20; i++)
                                                    {
                                                        output.Tables["OrderHistoryTable"].Rows.Add(new object[] { orderHistoryTable[i] });
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    // Same walk as the other regions, except that this array has
                                    // 50 slots, so TEXT001 to TEXT050 are accepted here.
                                    case "MYACCOUNTTABLE":
                                        if (insideRallerelMenuFile)
                                        {
                                            insideRegion = !reader.IsEmptyElement;
                                            while (insideRegion)
                                            {
                                                reader.Read();
                                                if (reader.NodeType == XmlNodeType.Element)
                                                {
                                                    if (reader.Name.ToUpper().Substring(0, 4) == "TEXT")
                                                    {
                                                        textIndex = Convert.ToInt32(reader.Name.ToUpper().Substring(4, 3));
                                                        reader.Read();
                                                        myAccountTable[textIndex - 1] = reader.Value.Trim();
                                                        if (endTagWanted != "")
                                                        {
                                                            reader.Read();
                                                        }
                                                    }
                                                }
                                                if (reader.NodeType == XmlNodeType.EndElement & reader.Name.ToUpper() == "MYACCOUNTTABLE")
                                                {
                                                    insideRegion = false;
                                                    // Fifty rows here, matching the size of
                                                    // myAccountTable.
                                                    for (i = 0; i < 50; i++)
                                                    {
                                                        output.Tables["MyAccountTable"].Rows.Add(new object[] { myAccountTable[i] });
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    default:
                                        break;
                                }
                                break;
                        }
                    }
                    reader.Close();
                }
                catch
                {
                    // Any exception stops reading silently. The caller gets whatever tables were
                    // completed before the error, and later regions stay without rows.
                    reader.Close();
                }
            }
            // The DataSet always has all five tables, so callers can look them up by name even
            // when the file was missing or broken.
            return output;
        }

        /// <summary>
        /// Parses an order file into two tables. OrderDetails always holds exactly one row, created
        /// up front, so its fields are blank when the file lacks them. OrderContent gets one row
        /// per ORDERCONTENT element. A missing file gives these tables with no items; a parse error
        /// in an existing file is thrown.
        /// </summary>
        public DataSet readOrderFileXml(string filename)
        {
            // Writes the method name to the trace listeners, so each order file read leaves a
            // trace entry.
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            string currentElement = "";
            string foundText = "";
            // These are cleared at the start of each ORDERCONTENT block.
            string itemCode = "";
            string itemQuantity = "";

            bool insideRallerelOrderFile = false;
            bool insideTable = false;

            DataSet output = new DataSet();

            output.Tables.Add("OrderDetails");
            output.Tables.Add("OrderContent");

            output.Tables["OrderDetails"].Columns.Add("OrderReference");
            output.Tables["OrderDetails"].Columns.Add("InvoiceAddress");
            output.Tables["OrderDetails"].Columns.Add("DeliveryAddress");
            output.Tables["OrderDetails"].Columns.Add("Notes");
            // The single details row exists before parsing, so the writes to Rows[0] below never
            // need to check for it.
            output.Tables["OrderDetails"].Rows.Add();

  
            output.Tables["OrderContent"].Columns.Add("ItemCode");
            output.Tables["OrderContent"].Columns.Add("Quantity");



            // As in ReadMenuText the file goes in as a stream. A missing file gives an empty stream,
            // whose first Read throws inside the try below.
            XmlTextReader reader = new XmlTextReader(File.Exists(filename) ? (Stream)File.OpenRead(filename) : Stream.Null);
            // As in ReadMenuText, no external resources named in the file are resolved.
            reader.XmlResolver = null;

            try
            {
                while (reader.Read())
                {

                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            currentElement = reader.Name;
                            switch (currentElement.ToUpper())
                            {
                                case "RALLEREL_ORDER_FILE":
                                    insideRallerelOrderFile = true;
                                    break;
                                case "ORDERDETAILS":
                                    if (insideRallerelOrderFile)
                                    {
                                        // A self-closing ORDERDETAILS has no closing tag to wait
                                        // for, so it is skipped and the details row stays blank.
                                        insideTable = !reader.IsEmptyElement;
                                        while (insideTable)
                                        {
                                            reader.Read();
                                            if (reader.NodeType == XmlNodeType.Element)
                                            {
                                                switch (reader.Name.ToUpper())
                                                {
                                                    case "ORDERREFERENCE":
                                                        // Moves from the field's start tag to its content. A
                                                        // repeated field overwrites the earlier value, so
                                                        // the last one wins.
                                                        reader.Read();
                                                        foundText = reader.Value.Trim();
                                                        output.Tables["OrderDetails"].Rows[0]["OrderReference"] = foundText;
                                                        // With text present, the extra Read steps onto the
                                                        // field's own end tag. With empty content, the
                                                        // reader stays on the next node, so the check below
                                                        // still sees a closing ORDERDETAILS tag that follows
                                                        // straight after, as in <NOTES/></ORDERDETAILS>.
                                                        if (foundText != "")
                                                        {
                                                            reader.Read();
                                                        }
                                                        break;
                                                    case "INVOICEADDRESS":
                                                        reader.Read();
                                                        foundText = reader.Value.Trim();
                                                        output.Tables["OrderDetails"].Rows[0]["InvoiceAddress"] = foundText;
                                                        if (foundText != "")
                                                        {
                                                            reader.Read();
                                                        }
                                                        break;
                                                    case "DELIVERYADDRESS":
                                                        reader.Read();
                                                        foundText = reader.Value.Trim();
                                                        output.Tables["OrderDetails"].Rows[0]["DeliveryAddress"] = foundText;
                                                        if (foundText != "")
                                                        {
                                                            reader.Read();
                                                        }
                                                        break;
                                                    case "NOTES":
                                                        reader.Read();
                                                        foundText = reader.Value.Trim();
                                                        output.Tables["OrderDetails"].Rows[0]["Notes"] = foundText;
                                                        if (foundText != "")
                                                        {
                                                            reader.Read();
                                                        }
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                            if (reader.NodeType == XmlNodeType.EndElement & reader.Name.ToUpper() == "ORDERDETAILS")
                                            {
                                                insideTable = false;
                                            }
                                        }
                                    }
                                    break;
                                case "ORDERCONTENT":
                                    if (insideRallerelOrderFile)
                                    {
                                        insideTable = !reader.IsEmptyElement;
                                        // Cleared here so that a block without ITEMCODE or
                                        // QUANTITY does not inherit the previous item's value.
                                        itemCode = "";
                                        itemQuantity = "";
                                        while (insideTable)
                                        {
                                            reader.Read();
                                            if (reader.NodeType == XmlNodeType.Element)
                                            {
                                                switch (reader.Name.ToUpper())
                                                {
                                                    case "ITEMCODE":
                                                        reader.Read();
                                                        // Same read-ahead pattern as the detail fields. An
                                                        // empty code leaves the reader on the following node
                                                        // so the closing-tag check can see it.
                                                        itemCode = reader.Value.Trim();
                                                        if (itemCode != "")
                                                        {
                                                            reader.Read();
                                                        }
                                                        break;
                                                    case "QUANTITY":
                                                        reader.Read();
                                                        // Stored as trimmed text with no numeric check, so a
                                                        // value such as 3 goes in as 3 and a non-number
                                                        // passes through unchanged.
                                                        itemQuantity = reader.Value.Trim();
                                                        if (itemQuantity != "")
                                                        {
                                                            reader.Read();
                                                        }
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                            // The item row is added only at the closing
                                            // ORDERCONTENT tag, pairing the latest code and
                                            // quantity. A block without one of them leaves it
                                            // empty. A self-closing block adds no row.
                                            if (reader.NodeType == XmlNodeType.EndElement & reader.Name.ToUpper() == "ORDERCONTENT")
                                            {
                                                insideTable = false;
                                                output.Tables["OrderContent"].Rows.Add(new object[] { itemCode, itemQuantity });
                                            }
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;
                    }
                }

                reader.Close();
            }
            catch
            {
                reader.Close();
                // Only a missing file gives the blank result. A parse error in an existing file
                // reaches the caller, so that part of an order is never taken for the whole.
                if (File.Exists(filename)) throw;
            }
            return output;
        }

        /// <summary>
        /// Removes the given order file. By the usual File.Delete behavior, a file that does not
        /// exist raises no error, but a missing folder does.
        /// </summary>
        public void DeleteOrderFile(string filename)
        {
            System.IO.File.Delete(filename);
        }

        /// <summary>
        /// Loads settings.txt into the shared settings object and returns the data folder path. The
        /// return value comes back whether or not the file exists.
        /// </summary>
        public string ReadSettings()
        {
            string appPath;
            try
            {
                appPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                appPath += "\\Rallerel\\Barcode Ordering";
            }
            catch
            {
                appPath = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("ALLUSERSPROFILE"), "Application Data\\Rallerel\\Barcode Ordering");
            }


            string[] settings;
            string fileText = "";
            if(System.IO.File.Exists(System.IO.Path.Combine(appPath, "settings.txt"))) 
            {
                fileText = System.IO.File.ReadAllText(System.IO.Path.Combine(appPath, "settings.txt")); 
            }
            // A missing or empty file leaves every property as it was, which is null for the
            // strings on a first call. It does not apply the defaults below.
            if (fileText != "")
            {
                // Lines are expected to end in CRLF. Dropping every LF and splitting on CR gives
                // one entry per line. A file with LF-only line endings becomes a single line, so
                // all of it lands in License and the other settings take their defaults.
                fileText = fileText.Replace("\n", "");
                settings = fileText.Split('\r');
                // Values are matched by position only. For example, a three-line file sets
                // License, StoragePath and BarcodeReaderPort, and the other ten get the defaults
                // shown.
                if (settings.Length >= 1) { applicationSettings.License = settings[0]; } else { applicationSettings.License = "-"; }
                if (settings.Length >= 2) { applicationSettings.StoragePath = settings[1]; } else { applicationSettings.StoragePath = "C:\\Users\\Public\\Documents\\Rallerel\\Data"; }
                if (settings.Length >= 3) { applicationSettings.BarcodeReaderPort = settings[2]; } else { applicationSettings.BarcodeReaderPort = "3"; }
                if (settings.Length >= 4) { applicationSettings.CustomerNumber = settings[3]; } else { applicationSettings.CustomerNumber = "12345"; }
                if (settings.Length >= 5) { applicationSettings.GridPage = settings[4]; } else { applicationSettings.GridPage = "0"; }
                if (settings.Length >= 6) { applicationSettings.ButtonFlag = settings[5]; } else { applicationSettings.ButtonFlag = "0"; }
                if (settings.Length >= 7) { applicationSettings.Locale = settings[6]; } else { applicationSettings.Locale = "EN"; }
                if (settings.Length >= 8) { applicationSettings.CcEmailAddress = settings[7]; } else { applicationSettings.CcEmailAddress = "Enter c.c. Email"; }
                if (settings.Length >= 9) { applicationSettings.EmailSubjectLine = settings[8]; } else { applicationSettings.EmailSubjectLine = "Enter Subject"; }
                if (settings.Length >= 10) { applicationSettings.FileListenerEnabled = settings[9]; } else { applicationSettings.FileListenerEnabled = "TRUE"; }
                // A trailing line break after the tenth line yields an empty eleventh entry.
                // Convert.ToInt32 then throws FormatException on it, and the exception leaves this
                // method.
                if (settings.Length >= 11) { applicationSettings.portNumber = Convert.ToInt32(settings[10]); } else { applicationSettings.portNumber= 25; }
                if (settings.Length >= 12) { applicationSettings.useSsl = settings[11].ToUpper() == "TRUE"; } else { applicationSettings.useSsl = false; }
                if (settings.Length >= 13) { applicationSettings.useOpticonReader = settings[12].ToUpper() == "TRUE"; } else { applicationSettings.useOpticonReader = false; }
            }
            // The path is returned even when no settings were read, so callers can find the data
            // folder.
            return appPath;
        }

        /// <summary>
        /// Does two jobs depending on the argument. Non-empty text is saved as the email body and
        /// an empty string is returned. An empty argument reads the saved body back.
        /// </summary>
        public string ReadEmailBodyText(string emailBodyText)
        {
            string appPath;
            try
            {
                appPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                appPath += "\\Rallerel\\Barcode Ordering";
            }
            catch
            {
                appPath = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("ALLUSERSPROFILE"), "Application Data\\Rallerel\\Barcode Ordering");
            }
            // Passing an empty string is the only way to read. This means a body cannot be cleared
            // through this method.
            if (emailBodyText != "")
            {
                System.IO.File.WriteAllText(System.IO.Path.Combine(appPath, "emailbodytext.txt"), emailBodyText);
                return "";
            }
            else
            {
                if (System.IO.File.Exists(System.IO.Path.Combine(appPath, "emailbodytext.txt")))
                {
                    return System.IO.File.ReadAllText(System.IO.Path.Combine(appPath, "emailbodytext.txt"));
                }
                else
                {
                    // With no saved body, this prompt text is returned instead, and nothing is
                    // written to disk.
                    return "Please set up the body text for outgoing emails";
                }
            }
        }

        /// <summary>
        /// Writes the shared settings to settings.txt as 13 CRLF-separated lines, in the order
        /// ReadSettings reads them, with no trailing line break so that a read after a write works
        /// cleanly.
        /// </summary>
        public void FlushSettings()
        {
            //store settings
            string appPath;
            try
            {
                appPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                appPath += "\\Rallerel\\Barcode Ordering";
            }
            catch
            {
                appPath = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("ALLUSERSPROFILE"), "Application Data\\Rallerel\\Barcode Ordering");
            }
            // The ToString calls on BarcodeReaderPort, CustomerNumber, GridPage, ButtonFlag and
            // Locale throw if those are still null. They must be set, by ReadSettings or by the
            // caller, before this runs. The two booleans are written as True or False, which the
            // case-insensitive read accepts.
            string outputString = applicationSettings.License +
                "\r\n" + applicationSettings.StoragePath +
                "\r\n" + applicationSettings.BarcodeReaderPort.ToString() +
                "\r\n" + applicationSettings.CustomerNumber.ToString() +
                "\r\n" + applicationSettings.GridPage.ToString() +
                "\r\n" + applicationSettings.ButtonFlag.ToString() +
                "\r\n" + applicationSettings.Locale.ToString() +
                "\r\n" + applicationSettings.CcEmailAddress +
                "\r\n" + applicationSettings.EmailSubjectLine +
                "\r\n" + applicationSettings.FileListenerEnabled +
                "\r\n" + applicationSettings.portNumber +
                "\r\n" + applicationSettings.useSsl.ToString() +
                "\r\n" + applicationSettings.useOpticonReader.ToString();
            // Replaces the whole file each time.
            System.IO.File.WriteAllText(System.IO.Path.Combine(appPath, "settings.txt"), outputString);
        }

        /// <summary>
        /// Writes a small XML report of one command's outcome to Result.XML in the given folder,
        /// creating the folder first if needed.
        /// </summary>
        public void WriteCommandResponseFile(string path, string commandType, string orderNumber, string emailResult, string webServiceResult, string notes)
        {
            // type of command requested.  Result -ok/failure   Results file path for Result.XML
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // Creates or overwrites Result.XML, so only the latest result is kept in a folder. The
            // text uses the platform's Encoding.Default.
            XmlTextWriter writer = new XmlTextWriter(Path.Combine(path, "Result.XML"), Encoding.Default);

            writer.Formatting = Formatting.Indented;
            // The true argument adds standalone="yes" to the XML declaration.
            writer.WriteStartDocument(true);
            writer.WriteComment("Rallerel Barcode Ordering Results Files");

            writer.WriteStartElement("BarcodeOrdering");
            writer.WriteElementString("Command", commandType);
            writer.WriteElementString("OrderNumber", orderNumber);
            // An emailResult of exactly N/A leaves out the Email element. Every other value,
            // including an empty string, writes it.
            if (emailResult != "N/A") writer.WriteElementString("Email", emailResult);
            // The Result element carries the web service outcome, which is separate from the email
            // outcome above.
            writer.WriteElementString("Result", webServiceResult);
            writer.WriteElementString("Information", notes);
            writer.WriteEndElement();
            writer.WriteEndDocument();

            // Close ends the file so that a reader of Result.XML sees the complete document.
            writer.Flush();
            writer.Close();

        }
    }

    #endregion


}
