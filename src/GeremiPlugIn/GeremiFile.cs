/*
 * Appends the readings of one flow or pressure logging function to a separated text file in the
 * export folder, skipping any line the file already holds. The PWObject overload of WriteFile
 * fetches the logged data from the database in ExportInfo and passes it to the LoggingFunction
 * overload. That overload calls SetChannelDescriptions first, because the file name and the header
 * depend on the channel fields it sets. The date format, header and separator are static and
 * shared by every instance; GetConfigParameters may overwrite them from the config file.
 */
using System;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using PrimeWorks.CommonData;
using PrimeWorks.PlugIn;
using PrimeWorks.DataBaseLibrary;

namespace PrimeWorks.GeremiFormat
{
    public class GeremiFile
    {
        /// <summary>
        /// Set by SetChannelDescriptions; used as the last part of the file name.
        /// </summary>
        private FunctionType m_enFunctionType;
        /// <summary>
        /// Two-digit channel number ("01" to "03") that SetChannelDescriptions takes from the
        /// function's name.
        /// </summary>
        private string m_strChannelNumber = "";
        /// <summary>
        /// Column title for the value column in the header line; a channel digit may be appended to
        /// it.
        /// </summary>
        private string m_strChannelDescription = "";
        private Encoding m_TextEncoding = Encoding.Default;
        private static ResourceManager m_objResourceManager = new ResourceManager("GeremiFormat.Language",
             Assembly.GetExecutingAssembly());
        /// <summary>
        /// Base column titles chosen in SetChannelDescriptions for pressure, average flow and
        /// static (total) flow readings.
        /// </summary>
        private const string AVG_PRESSURE = @"M_PRESSION";
        private const string AVG_FLOW = @"M_DEBIT";
        private const string TOTAL_FLOW	= @"V_INDEX";

        /// <summary>
        /// Config keys, matched as lower-case line prefixes in GetConfigParameters.
        /// </summary>
        private const string FORMAT_DATE = @"format date";
        private const string NAME_DATE   = @"nom date";
        private const string SEPARATOR   = @"separateur";
        /// <summary>
        /// Prefix placed before the site name in every export file name.
        /// </summary>
        private const string VALMEBEX_LOGGER = "P";
        /// <summary>
        /// Static and writable, so a config read changes the format for all later exports in the
        /// process.
        /// </summary>
        public static SeparatorType SeparatorType = SeparatorType.Tab;

        public static string DateTimeHeader = @"Date - Heure";
        public static string DateFormat = @"dd/MM/yyyy HH:mm:ss";
        public static string SeparatorString = "\t";

        public const string GEREMI_EXT = ".TXT";
        public const string GEREMI_CONFIG_FILE = @"C:\Valmebex\Geremi File\kerwin32.cfg";
        public GeremiFile(Encoding textEncoding)
        {
            m_TextEncoding = textEncoding;

        }
        /// <summary>
        /// The logged data is fetched before the try, so only the nested WriteFile call is guarded
        /// here; that call already returns false on its own failures.
        /// </summary>
        public bool WriteFile(IPlugInFileFormat a_objIPlugInFileFormat, PWObject a_objPWObject, ExportInfo a_objExportInfo)
        {
            bool bSuccessfulWrite = true;

            LoggingFunction objLoggingFunction = a_objExportInfo.Database.GetLoggedData(a_objPWObject);

            try
            {
                return WriteFile(a_objIPlugInFileFormat, objLoggingFunction, a_objExportInfo);
            }
            catch
            {
                bSuccessfulWrite = false;
            }
            return bSuccessfulWrite;
        }

        /// <summary>
        /// Writes the header only when the file is new, then appends each reading between StartTime
        /// and FinishTime that is not already a line of the file. Returns false if the channel
        /// cannot be identified, the readings are not settled averages or static readings, or any
        /// step throws.
        /// </summary>
        public bool WriteFile(IPlugInFileFormat a_objIPlugInFileFormat, LoggingFunction objLoggingFunction, ExportInfo a_objExportInfo)
        {
            bool bSuccessfulWrite = true;
            double dblValue;
            DateTime dateTime;
            DateTime dtCurrent;
            StreamWriter objStreamWriter = null;
            StreamReader objStreamReader = null;
            List<string> objExportedValuesList = new List<string>();

            dtCurrent = a_objExportInfo.StartTime;

            try
            {

                // Must run before GetFileName, which reads the channel number and function type
                // this call sets.
                if (SetChannelDescriptions(objLoggingFunction))
                {
                    if (objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.SettledAverages
                        || objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.StaticReadings)
                    {
                        string strFileName = GetFileName(a_objIPlugInFileFormat.OutputPath, objLoggingFunction.SiteName);
                        bool bFileExists = File.Exists(strFileName);
                        if (bFileExists)
                        {
                            // Loads the existing lines so that re-exporting an overlapping time
                            // range does not duplicate lines.
                            objStreamReader = new StreamReader(strFileName);
                            while (!objStreamReader.EndOfStream)
                            {
                                objExportedValuesList.Add(objStreamReader.ReadLine());
                            }
                            objStreamReader.Close();
                        }
                        // Opens in append mode, so existing content is kept and new lines go at
                        // the end.
                        objStreamWriter = new StreamWriter(strFileName, true, m_TextEncoding);

                        // Readings are requested in fixed units per kind: m3/s for average flow,
                        // m3 for total flow, mWa for pressure.
                        DataUnitsEnum deDataUnits = objLoggingFunction.DataUnits.DataUnitsEnum;
                        switch (objLoggingFunction.Type.LoggingFunctionEnum)
                        {
                            case LoggingFunctionEnum.Logging:
                                if (objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.SettledAverages)
                                {
                                    deDataUnits = DataUnitsEnum.m3PerSec;	// avg flow is in m3/s
                                }
                                if (objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.StaticReadings)
                                {
                                    deDataUnits = DataUnitsEnum.m3;		// total flow id in m3
                                }
                                break;
                            case LoggingFunctionEnum.Pressure:
                                deDataUnits = DataUnitsEnum.MWGauge;	// pressure is in mWa
                                break;
                        }

                        if (!bFileExists)
                        {
                            objStreamWriter.WriteLine(string.Format("{0}{1}{2}", DateTimeHeader,
                                SeparatorString, m_strChannelDescription));
                        }

                        if (objLoggingFunction.GetFirstReading(out dblValue, out dateTime, dtCurrent, deDataUnits))
                        {
                            bool bFirst = true;
                            do
                            {
                                string strValue = FormatValueLine(dblValue, dateTime);
                                // A reading is written only while bFirst is true, when it is not
                                // NO_VALUE, and when its exact formatted line is not already in
                                // the file.
                                if (bFirst && dblValue != LoggingFunction.NO_VALUE && !objExportedValuesList.Contains(strValue))
                                {
                                    objStreamWriter.WriteLine(strValue);
                                }
                            }
                            while (objLoggingFunction.GetNextReading(out dblValue, out dateTime, a_objExportInfo.FinishTime, ref bFirst));
                        }
                        // Counted once per file handled, even if no new line was written.
                        a_objExportInfo.SuccessfulExportCount++;
                    }
                    else
                    {
                        bSuccessfulWrite = false;
                    }
                }
                else
                {
                    bSuccessfulWrite = false;
                }
            }
            catch
            {
                bSuccessfulWrite = false;
            }
            finally
            {
                if (objStreamWriter != null)
                {
                    objStreamWriter.Close();
                }
            }

            return bSuccessfulWrite;
        }

        /// <summary>
        /// Joins the prefix, site name, channel number, function type and extension, then adds the
        /// output folder. For example, site "ABC", channel "01" and type PRE give
        /// "PABC_01_PRE.TXT".
        /// </summary>
        private string GetFileName(string a_strOutputPath, string a_strName)
        {
            return Path.Combine(a_strOutputPath, string.Format(@"{0}{1}_{2}_{3}{4}", VALMEBEX_LOGGER,
                a_strName, m_strChannelNumber, m_enFunctionType.ToString(), GEREMI_EXT));
        }

        /// <summary>
        /// Picks the function type and column title from the logging type, then the channel from
        /// the name part that SplitName returns. Returns false for any other logging type or for an
        /// unknown or null name part. In either case the remaining steps still run.
        /// </summary>
        private bool SetChannelDescriptions(LoggingFunction a_objLoggingFunction)
        {
            bool bSuccess = true;

            switch (a_objLoggingFunction.Type.LoggingFunctionEnum)
            {
                case LoggingFunctionEnum.Logging:
                    if (a_objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.StaticReadings)
                    {
                        m_enFunctionType = FunctionType.INX;
                        m_strChannelDescription = TOTAL_FLOW;
                    }
                    else
                    {
                        m_enFunctionType = FunctionType.DEB;
                        m_strChannelDescription = AVG_FLOW;
                    }
                    break;
                case LoggingFunctionEnum.Pressure:
                    m_strChannelDescription = AVG_PRESSURE;
                    m_enFunctionType = FunctionType.PRE;
                    break;
                default:
                    bSuccess = false;
                    break;
            }
            string strName = a_objLoggingFunction.SplitName();
            if (strName != null)
            {
                // For a flow function, name "1" gives channel "01" and title "M_DEBIT2". For
                // pressure, "1" leaves the title as "M_PRESSION". Names "1a" and "1b" give
                // channels "02" and "03" and append "2" or "3" to the title.
                switch (strName)
                {
                    case @"1":
                    case @"A1":
                        if (a_objLoggingFunction.Type.LoggingFunctionEnum == LoggingFunctionEnum.Logging)
                        {
                            m_strChannelDescription += "2";
                        }
                        m_strChannelNumber = "01";
                        break;
                    case @"1a":
                    case @"D1a":
                        m_strChannelNumber = "02";
                        m_strChannelDescription += "2";
                        break;
                    case @"1b":
                    case @"D1b":
                        m_strChannelNumber = "03";
                        m_strChannelDescription += "3";
                        break;
                    default:
                        bSuccess = false;
                        break;
                }
            }
            else
            {
                bSuccess = false;
            }
            return bSuccess;
        }
        /// <summary>
        /// Builds the same text used for the duplicate check, so changing DateFormat or the
        /// separator between runs stops older lines from matching. For example, with a tab
        /// separator, 3.25 becomes the formatted date, a tab, then "3.25".
        /// </summary>
        private string FormatValueLine(double a_dblvalue, System.DateTime a_objValueTime)
        {
            // en-GB, whatever the caller's culture, to write "." as decimal separator
            System.Globalization.CultureInfo objCultureInfo = System.Globalization.CultureInfo.GetCultureInfo("en-GB");
            return string.Format(objCultureInfo, "{0}{1}{2}", a_objValueTime.ToString(DateFormat, objCultureInfo),
                SeparatorString, a_dblvalue);
        }

        /// <summary>
        /// Keeps the enum and the separator string in step. A value outside the three cases changes
        /// the enum but leaves the string as it was.
        /// </summary>
        private static void SetSeperatorString(SeparatorType a_enSeparatorType)
        {
            SeparatorType = a_enSeparatorType;
            switch (SeparatorType)
            {
                case SeparatorType.Tab:
                    SeparatorString = "\t";
                    break;
                case SeparatorType.Space:
                    SeparatorString = " ";
                    break;
                case SeparatorType.Comma:
                    SeparatorString = ",";
                    break;
            }
        }

        /// <summary>
        /// Reads the date format, header name and separator from the config file into the static
        /// settings. Returns true when the file is missing, so the defaults are kept, and false
        /// only when reading throws. Any values read before a failure stay in effect.
        /// </summary>
        public static bool GetConfigParameters()
        {
            bool bSuccess = true;
            bool bFoundAllParams = false;
            StreamReader objStreamReader = null;
            try
            {
                if (File.Exists(GEREMI_CONFIG_FILE))
                {
                    string strLine = "";
                    objStreamReader = new StreamReader(GEREMI_CONFIG_FILE);
                    // Reading stops after the separator line once the format and header are both
                    // non-empty; later lines are not read.
                    while (((strLine = objStreamReader.ReadLine()) != null) && !bFoundAllParams)
                    {
                        if (strLine.ToLower().StartsWith(FORMAT_DATE))
                        {
                            strLine = strLine.Replace("format date=", "");
                            DateFormat = strLine;
                        }
                        else if (strLine.ToLower().StartsWith(NAME_DATE))
                        {
                            strLine = strLine.Replace("nom date=", "");
                            DateTimeHeader = strLine;
                        }
                        else if (strLine.ToLower().StartsWith(SEPARATOR))
                        {
                            strLine = strLine.Replace("separateur=", "");
                            // An unrecognised separator word leaves the current separator
                            // unchanged.
                            switch (strLine.ToLower())
                            {
                                case "tab":
                                    SetSeperatorString(SeparatorType.Tab);
                                    break;
                                case "space":
                                    SetSeperatorString(SeparatorType.Space);
                                    break;
                                case "comma":
                                    SetSeperatorString(SeparatorType.Comma);
                                    break;
                            }
                            // the separator is the last item in the file, so if we come here then
                            // check the values so far are valid
                            if (DateFormat != "" && DateTimeHeader != "")
                            {
                                bFoundAllParams = true;
                            }
                        }
                    }
                }
            }
            catch
            {
                bSuccess = false;
            }
            finally
            {
                if (objStreamReader != null)
                {
                    objStreamReader.Close();
                }
            }
            return bSuccess;
        }
    }

    /// <summary>
    /// The member names are written as-is into export file names.
    /// </summary>
    public enum FunctionType
    {
        DEB,	//debit = flow
        PRE,
        INX,	//index = total flow
    }
    /// <summary>
    /// Mapped to the written separator string by SetSeperatorString.
    /// </summary>
    public enum SeparatorType
    {
        Tab,
        Comma,
        Space
    }
}
