using System;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Collections;
using System.Text;
using PrimeWorks.PlugIn;
using PrimeWorks.CommonData;
using PrimeWorks.DataBaseLibrary;

namespace PrimeWorks.GeremiFormat
{
	/// <summary>
	/// Export-only file format: ImportSupport is false and ImportFile returns null. Objects are
	/// written through GeremiFile, with a new instance for each export call.
	/// </summary>
	public class GeremiExport : PrimeWorks.PlugIn.IPlugInFileFormat
	{
		private PrimeWorks.PlugIn.FileAction	m_enFileAction;
		private ArrayList m_arlExportedSiteNames = new ArrayList();
		private static ResourceManager m_objResourceManager = new ResourceManager("GeremiFormat.Language",
			Assembly.GetExecutingAssembly());
		private string m_strOutputPath = "C:\\PrimeWorks\\Export";


		/// <summary>
		/// Every GeremiFile created by this class is given this encoding for the files it appends
		/// to.
		/// </summary>
		public GeremiExport()
		{
			((IPlugInFileFormat)this).TextEncoding = Encoding.Default;			
		}

		Encoding IPlugInFileFormat.TextEncoding
		{
			get;
			set;
		}
		/// <summary>
		/// This ID is unique for each file format; it identifies it and serves as 
		/// the key in collections for access to the file format.
		/// </summary>
		public string FormatID
		{
			get{ return "Geremi"; }
		}

		/// <summary>
		/// This name will be displayed on the menu bar and used at all other times 
		/// when referring to the file format.
		/// </summary>
		public string DisplayName
		{
			get{ return m_objResourceManager.GetString("srGeremiFormat"); }
		}

		/// <summary>
		/// This array of file extensions is used to filter the files to ones supported
		/// by the file format.
		/// </summary>
		public string[] FileExtensions
		{
			get{ return new string[]{GeremiFile.GEREMI_EXT,}; }
		}

		/// <summary>
		/// An extra bit of information about the type of file supported that is used
		/// in the file dialog. 
		/// </summary>
		public string FileTypeDescription
		{
			get{ return  m_objResourceManager.GetString("srGeremiFiles"); }
		}

		/// <summary>
		/// Specifies the level or levels of the PrimeWorks hierarchy supported by the
		/// file format.
		/// </summary>
		public ObjectType SupportedObjectTypes
		{
			get{ return ObjectType.Function; }
		}

		/// <summary>
		/// If configuration data associated with the file format needs to be obtained from
		/// the XML configuration file, this method should do the reading.
		/// </summary>
		public void GetSettings(XmlElement objXmlNode)
		{}

		/// <summary>
		/// If configuration data associated with the file format needs to be saved to the XML
		/// configuration file, this method performs the operation.
		/// </summary>
		public void SaveSettings(XmlElement objXmlNode)
		{	}


		public string OutputPath
		{
			get{ return m_strOutputPath; }
			set{ m_strOutputPath = value; }
		}


		/// <summary>
		/// If the file format supports import of data, the value of this property needs to be set to true.
		/// </summary>
		public bool ImportSupport
		{
			get{ return false; }
		}

		/// <summary>
		/// If the file format supports data import, this function will be called to perform the import operation.
		/// Not supported.
		/// </summary>
		public LoggingFunction[] ImportFile(string strFilename)
		{
			return null;
		}


		/// <summary>
		/// If the file format supports data export, the value of this property needs to be set to true.
		/// </summary>
		public bool ExportSupport
		{
			// Reads the configuration file on each call and updates GeremiFile's shared date
			// format, header and separator. Returns true when that file is absent, and false only
			// when reading it throws.
			get{ return GeremiFile.GetConfigParameters(); }
		}


		bool IPlugInFileFormat.EnableAdvancedExportOptions
		{
			get{return false;}
		}

		bool IPlugInFileFormat.EnableMinuteOfDayExportOption
		{
			get{return false;}
		}

		bool IPlugInFileFormat.EnableSelectedLocationExportOption
		{
			get{return true;}
		}

		bool IPlugInFileFormat.EnableFrequencyExportOption
		{
			get{return false;}
		}

		bool IPlugInFileFormat.CanExportAll
		{
			get{return false;}
		}

		void IPlugInFileFormat.ExportAll(PWObject a_PWRoot, IPlugBI objExportPlugIn)
		{}

		bool IPlugInFileFormat.CanExport(PWObject a_PWObject)
		{
			return true;
		}

		FileAction IPlugInFileFormat.FileActionProperty
		{
			get{ return m_enFileAction; }
			set{ m_enFileAction = value; }
		}
		bool IPlugInFileFormat.UseTimer
		{
			get{ return true; }
		}

		string IPlugInFileFormat.ExportTime
		{
			get{ return "";}
		}

		public DialogResult ShowAdvancedExportOptions(IWin32Window objOwner, bool bAutoExport)
		{
			return DialogResult.OK;
		}

		/// <summary>
		/// This function is called when export needs to be done.
		/// </summary>
		/// <param name="objPWObject">PWObject to export</param>
		public int ExportObject(PrimeWorks.CommonData.PWObject objPWObject, PrimeWorks.PlugIn.IPlugBI objExportPlugIn)
		{
			int siSuccessfulExportCount = 0;
			// Saved here so the finally block can restore the caller's culture even when the
			// export throws.
			System.Globalization.CultureInfo objOldCultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
			try
			{
				// set the thread culture to en-GB to force display "." as decimal separator
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
				DataBaseLibrary.ExportInfo objExportInfo = new DataBaseLibrary.ExportInfo();
				object objDataBase = objExportPlugIn.Host.GetAppInfo().Database;
				// Null when the host's database is not a DataBaseLibrary.DataBase. It is read
				// later, when each function's logged data is fetched.
				DataBaseLibrary.DataBase objSupadataDataBase = objDataBase as DataBaseLibrary.DataBase;
				objExportInfo.Database = objSupadataDataBase;
				objExportInfo.StartTime = objPWObject.SelectedDataStart;
				objExportInfo.FinishTime = objPWObject.SelectedDataEnd;
				objExportInfo.SuccessfulExportCount = 0;

				// Visits the objects under objPWObject, and only those at Function level are
				// written. WriteFile increments the shared count once per file it opens for a
				// supported readings type, even if no value line is added.
				objPWObject.RecurseObjects(new PWObject.RecurseObjectsHandler(ExportObject), objExportInfo);
				siSuccessfulExportCount += objExportInfo.SuccessfulExportCount;
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = objOldCultureInfo;
			}

			return siSuccessfulExportCount;
		}
		/// <summary>
		/// Prefers the new data and falls back to the existing data. Without an ExportInfo, the
		/// range comes from the logging function itself. Database is left unset because the
		/// LoggingFunction overload of WriteFile never reads it.
		/// </summary>
		void IPlugInFileFormat.ExportObject(LoggingFunction lfexistingdata, LoggingFunction lfnewdata, object data)
		{
			LoggingFunction dataSource = (lfnewdata == null)? lfexistingdata: lfnewdata;
			ExportInfo exportInfo = data as ExportInfo;

			if (exportInfo == null)
			{
				exportInfo = new ExportInfo();
				exportInfo.StartTime = dataSource.DataStart;
				exportInfo.FinishTime = dataSource.DataFinish;
			}
			GeremiFile geremiFile = new GeremiFile(((IPlugInFileFormat)this).TextEncoding);
			geremiFile.WriteFile(this, dataSource, exportInfo);

		}

		void IPlugInFileFormat.ExportObject(EventData evt, object data)
		{}

		/// <summary>
		/// This function is called when automatic export needs to check for date changes.
		/// If a_objPWObject is not specifiec the iformation can be taken from the selected data with
		/// PrimeWorks.CommonData.SelectedDataTimeProperty
		/// </summary>
		/// <param name="a_dtTime">Specifies the time to be checked; if a change is indicated, 
		/// the dates for the next export will need to be changed accordingly.</param>
		/// <param name="a_objPWObject">PWObject to export</param>
		public void CheckAutoExportDates(DateTime a_dtTime, PWObject a_objPWObject)
		{}

		
		/// <summary>
		/// Callback for RecurseObjects. It always returns null.
		/// </summary>
		private PWObject ExportObject(PWObject a_objPWObject, object a_objExportInfo)
		{
			ExportInfo objExportInfo = a_objExportInfo as ExportInfo;
			// Other levels are passed over, so a parent can be exported and only its functions are
			// written.
			if (a_objPWObject.DataObjectType == ObjectType.Function)
			{
				GeremiFile geremiFile = new GeremiFile(((IPlugInFileFormat)this).TextEncoding);
				geremiFile.WriteFile(this, a_objPWObject, objExportInfo);
			}

			return null;
		}
	}
}
