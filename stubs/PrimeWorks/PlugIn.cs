// Stand-in for PrimeWorks, the host program, which can't be had here:
// only the members of PrimeWorks.PlugIn that the Geremi plug-in and its example call.
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using PrimeWorks.CommonData;
using PrimeWorks.DataBaseLibrary;

namespace PrimeWorks.PlugIn
{
	/// <summary>
	/// What the host does with an exported file; the plug-in only stores it.
	/// </summary>
	public enum FileAction
	{
	}

	/// <summary>
	/// A file format plug-in, as the host calls it.
	/// </summary>
	public interface IPlugInFileFormat
	{
		/// <summary>Encoding of the files written.</summary>
		Encoding TextEncoding { get; set; }
		/// <summary>Key of the file format.</summary>
		string FormatID { get; }
		/// <summary>Name shown in the menus.</summary>
		string DisplayName { get; }
		/// <summary>Extensions of the files of the format.</summary>
		string[] FileExtensions { get; }
		/// <summary>Description shown in the file dialog.</summary>
		string FileTypeDescription { get; }
		/// <summary>Levels of the hierarchy that the format supports.</summary>
		ObjectType SupportedObjectTypes { get; }
		/// <summary>Reads the format's settings.</summary>
		void GetSettings(XmlElement objXmlNode);
		/// <summary>Saves the format's settings.</summary>
		void SaveSettings(XmlElement objXmlNode);
		/// <summary>Folder the files are exported to.</summary>
		string OutputPath { get; set; }
		/// <summary>True when the format imports.</summary>
		bool ImportSupport { get; }
		/// <summary>Imports a file.</summary>
		LoggingFunction[] ImportFile(string strFilename);
		/// <summary>True when the format exports.</summary>
		bool ExportSupport { get; }
		/// <summary>True when the advanced export options are shown.</summary>
		bool EnableAdvancedExportOptions { get; }
		/// <summary>True when the minute of day export option is shown.</summary>
		bool EnableMinuteOfDayExportOption { get; }
		/// <summary>True when the selected location export option is shown.</summary>
		bool EnableSelectedLocationExportOption { get; }
		/// <summary>True when the frequency export option is shown.</summary>
		bool EnableFrequencyExportOption { get; }
		/// <summary>True when the format exports the whole hierarchy at once.</summary>
		bool CanExportAll { get; }
		/// <summary>Exports the whole hierarchy.</summary>
		void ExportAll(PWObject a_PWRoot, IPlugBI objExportPlugIn);
		/// <summary>True when the object can be exported.</summary>
		bool CanExport(PWObject a_PWObject);
		/// <summary>What the host does with an exported file.</summary>
		FileAction FileActionProperty { get; set; }
		/// <summary>True when automatic export runs on a timer.</summary>
		bool UseTimer { get; }
		/// <summary>Time of automatic export.</summary>
		string ExportTime { get; }
		/// <summary>Shows the advanced export options.</summary>
		DialogResult ShowAdvancedExportOptions(IWin32Window objOwner, bool bAutoExport);
		/// <summary>Exports a selected object; returns the count of functions exported.</summary>
		int ExportObject(PWObject objPWObject, IPlugBI objExportPlugIn);
		/// <summary>Exports a function's data, the new data when there is some.</summary>
		void ExportObject(LoggingFunction lfexistingdata, LoggingFunction lfnewdata, object data);
		/// <summary>Exports an event.</summary>
		void ExportObject(EventData evt, object data);
		/// <summary>Checks the dates of the next automatic export.</summary>
		void CheckAutoExportDates(DateTime a_dtTime, PWObject a_objPWObject);
	}

	/// <summary>
	/// The host as a plug-in sees it.
	/// </summary>
	public interface IPlugBI
	{
		/// <summary>The host.</summary>
		PlugInHost Host { get; }
	}

	/// <summary>
	/// What the host tells of itself.
	/// </summary>
	public class AppInfo
	{
		/// <summary>
		/// Creates the information on the host's data base.
		/// </summary>
		public AppInfo(object a_objDatabase)
		{
			Database = a_objDatabase;
		}

		/// <summary>The host's DataBase.</summary>
		public object Database { get; private set; }
	}

	/// <summary>
	/// The host, handing out the data base it was given.
	/// </summary>
	public class PlugInHost : IPlugBI
	{
		private AppInfo m_objAppInfo;

		/// <summary>
		/// Creates the host of a data base.
		/// </summary>
		public PlugInHost(DataBase a_objDataBase)
		{
			m_objAppInfo = new AppInfo(a_objDataBase);
		}

		/// <summary>The host itself.</summary>
		public PlugInHost Host
		{
			get { return this; }
		}

		/// <summary>
		/// Returns what the host tells of itself.
		/// </summary>
		public AppInfo GetAppInfo()
		{
			return m_objAppInfo;
		}
	}
}
