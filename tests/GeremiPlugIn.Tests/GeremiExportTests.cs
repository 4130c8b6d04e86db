/*
 * Tests drive GeremiExport only through IPlugInFileFormat, as the host does. Each test gets its
 * own instance, so each has a fresh temp output folder, database and site "S1", and Dispose
 * deletes the folder. AddFunction builds the site's functions with quarter-hourly readings, and
 * ExportSite picks a range by reading index and exports the site. The asserts read back whole
 * files, so file names, header lines, line order and value formatting are all pinned down.
 */
using System;
using System.Globalization;
using System.IO;
using PrimeWorks.CommonData;
using PrimeWorks.DataBaseLibrary;
using PrimeWorks.GeremiFormat;
using PrimeWorks.PlugIn;
using Xunit;

namespace GeremiPlugIn.Tests
{
	/// <summary>
	/// GeremiExport called as PrimeWorks calls it. One class, so that the tests of
	/// GeremiFile's static settings don't run beside the others.
	/// </summary>
	public class GeremiExportTests : IDisposable
	{
		/// <summary>
		/// Reading i of every function is at this time plus 15·i minutes, so reading 1 is 10:15 and
		/// reading 3 is 10:45.
		/// </summary>
		private static readonly DateTime m_dtStart = new DateTime(2026, 8, 1, 10, 0, 0);
		/// <summary>
		/// xUnit builds a new instance for each test, so every test writes to its own folder, which
		/// Dispose then deletes with its files.
		/// </summary>
		private string m_strOutputPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		private IPlugInFileFormat m_objExport = new GeremiExport();
		private DataBase m_objDataBase = new DataBase();
		private PWObject m_objSite = new PWObject(ObjectType.Site);

		public GeremiExportTests()
		{
			Directory.CreateDirectory(m_strOutputPath);
			m_objExport.OutputPath = m_strOutputPath;
		}

		public void Dispose()
		{
			Directory.Delete(m_strOutputPath, true);
		}

		/// <summary>
		/// Adds a function to the site, with a reading every quarter of an hour from m_dtStart.
		/// </summary>
		private LoggingFunction AddFunction(string a_strName, LoggingFunctionEnum a_enType, ReadingsTypeEnum a_enReadingsType,
			DataUnitsEnum a_enDataUnits, params double[] a_dblValues)
		{
			// Every function gets site name "S1", which the expected file names carry as "PS1_".
			LoggingFunction objLoggingFunction = new LoggingFunction(a_strName, "S1", a_enType, a_enReadingsType, a_enDataUnits);
			for (int iReading = 0; iReading < a_dblValues.Length; iReading++)
			{
				objLoggingFunction.AddReading(m_dtStart.AddMinutes(15 * iReading), a_dblValues[iReading]);
			}
			PWObject objFunction = new PWObject(ObjectType.Function);
			m_objSite.Children.Add(objFunction);
			m_objDataBase.AddLoggedData(objFunction, objLoggingFunction);
			return objLoggingFunction;
		}

		/// <summary>
		/// Indexes map to times, e.g. (1, 3) selects 10:15 to 10:45; the count returned is what the
		/// first ExportObject overload reports.
		/// </summary>
		private int ExportSite(int a_iFirstReading, int a_iLastReading)
		{
			m_objSite.SelectedDataStart = m_dtStart.AddMinutes(15 * a_iFirstReading);
			m_objSite.SelectedDataEnd = m_dtStart.AddMinutes(15 * a_iLastReading);
			return m_objExport.ExportObject(m_objSite, new PlugInHost(m_objDataBase));
		}

		private string[] ReadFile(string a_strFileName)
		{
			return File.ReadAllLines(Path.Combine(m_strOutputPath, a_strFileName));
		}

		[Fact]
		public void DescribesTheFormat()
		{
			Assert.Equal("Geremi", m_objExport.FormatID);
			Assert.Equal("Geremi", m_objExport.DisplayName);
			Assert.Equal("Geremi files", m_objExport.FileTypeDescription);
			Assert.Equal(new[] { ".TXT" }, m_objExport.FileExtensions);
		}

		[Fact]
		public void ExportsEachKnownChannelOfTheSelectedRange()
		{
			LoggingFunction objFlow = AddFunction("Flow A1", LoggingFunctionEnum.Logging, ReadingsTypeEnum.SettledAverages,
				DataUnitsEnum.m3PerSec, 1.5, 2.25, LoggingFunction.NO_VALUE, 3, 4);
			// This has the same time as 2.25, and AddReading puts it after that reading; the file
			// below keeps only 2.25, and the NO_VALUE reading at 10:30 is left out too.
			objFlow.AddReading(m_dtStart.AddMinutes(15), 9);
			AddFunction("Index A1", LoggingFunctionEnum.Logging, ReadingsTypeEnum.StaticReadings, DataUnitsEnum.m3, 100, 110, 120);
			AddFunction("Pressure D1a", LoggingFunctionEnum.Pressure, ReadingsTypeEnum.SettledAverages, DataUnitsEnum.MWGauge, 30.5, 31);
			AddFunction("Flow 2", LoggingFunctionEnum.Logging, ReadingsTypeEnum.SettledAverages, DataUnitsEnum.m3PerSec, 1, 2);

			// "Flow 2" writes nothing and is not counted, so the count is 3 and the folder holds
			// exactly 3 files.
			Assert.Equal(3, ExportSite(1, 3));

			Assert.Equal(new[] { "Date - Heure\tM_DEBIT2", "01/08/2026 10:15:00\t2.25", "01/08/2026 10:45:00\t3" },
				ReadFile("PS1_01_DEB.TXT"));
			// The range runs to 10:45, but "Index A1" has readings only up to 10:30.
			Assert.Equal(new[] { "Date - Heure\tV_INDEX2", "01/08/2026 10:15:00\t110", "01/08/2026 10:30:00\t120" },
				ReadFile("PS1_01_INX.TXT"));
			Assert.Equal(new[] { "Date - Heure\tM_PRESSION2", "01/08/2026 10:15:00\t31" }, ReadFile("PS1_02_PRE.TXT"));
			Assert.Equal(3, Directory.GetFiles(m_strOutputPath).Length);
		}

		[Theory]
		[InlineData("Pressure D1b", "PS1_03_PRE.TXT", "M_PRESSION3")]
		[InlineData("Pressure 1", "PS1_01_PRE.TXT", "M_PRESSION")]
		[InlineData("Pressure", null, null)]
		public void NamesTheFileAndHeaderAfterTheChannel(string a_strName, string a_strFileName, string a_strDescription)
		{
			AddFunction(a_strName, LoggingFunctionEnum.Pressure, ReadingsTypeEnum.SettledAverages, DataUnitsEnum.MWGauge, 30);

			Assert.Equal(a_strFileName == null ? 0 : 1, ExportSite(0, 0));

			if (a_strFileName == null)
			{
				Assert.Empty(Directory.GetFiles(m_strOutputPath));
			}
			else
			{
				Assert.Equal(new[] { "Date - Heure\t" + a_strDescription, "01/08/2026 10:00:00\t30" }, ReadFile(a_strFileName));
			}
		}

		[Fact]
		public void AppendsOnlyNewReadings()
		{
			LoggingFunction objFlow = AddFunction("Flow A1", LoggingFunctionEnum.Logging, ReadingsTypeEnum.SettledAverages,
				DataUnitsEnum.m3PerSec, 1, 2);
			ExportSite(0, 1);
			objFlow.AddReading(m_dtStart.AddMinutes(30), 3);

			// The export is expected to write only the 10:30 reading, after the lines already in
			// the file, with no second header or repeated lines.
			ExportSite(0, 2);

			Assert.Equal(new[] { "Date - Heure\tM_DEBIT2", "01/08/2026 10:00:00\t1", "01/08/2026 10:15:00\t2",
				"01/08/2026 10:30:00\t3" }, ReadFile("PS1_01_DEB.TXT"));
		}

		[Fact]
		public void ReadsDateFormatHeaderAndSeparatorFromTheConfigFile()
		{
			AddFunction("Flow A1", LoggingFunctionEnum.Logging, ReadingsTypeEnum.SettledAverages, DataUnitsEnum.m3PerSec, 1.5);
			// GeremiFile's settings are static and reading the config file changes them, so they
			// are saved here and restored in finally, and the file is deleted, before any assert
			// can fail.
			string strDateFormat = GeremiFile.DateFormat;
			string strDateTimeHeader = GeremiFile.DateTimeHeader;
			string strSeparatorString = GeremiFile.SeparatorString;
			SeparatorType enSeparatorType = GeremiFile.SeparatorType;
			File.WriteAllLines(GeremiFile.GEREMI_CONFIG_FILE,
				new[] { "format date=yyyy-MM-dd HH:mm", "nom date=Horodatage", "separateur=comma" });
			try
			{
				// ExportSupport is read after the file is written, so it reads the settings
				// written here.
				Assert.True(m_objExport.ExportSupport);
				ExportSite(0, 0);
			}
			finally
			{
				File.Delete(GeremiFile.GEREMI_CONFIG_FILE);
				GeremiFile.DateFormat = strDateFormat;
				GeremiFile.DateTimeHeader = strDateTimeHeader;
				GeremiFile.SeparatorString = strSeparatorString;
				GeremiFile.SeparatorType = enSeparatorType;
			}

			Assert.Equal(new[] { "Horodatage,M_DEBIT2", "2026-08-01 10:00,1.5" }, ReadFile("PS1_01_DEB.TXT"));
		}

		[Fact]
		public void ExportsTheNewDataOfADownloadElseTheExistingData()
		{
			LoggingFunction objExisting = AddFunction("Flow A1", LoggingFunctionEnum.Logging, ReadingsTypeEnum.SettledAverages,
				DataUnitsEnum.m3PerSec, 1);
			LoggingFunction objNew = new LoggingFunction("Flow A1", "S1", LoggingFunctionEnum.Logging,
				ReadingsTypeEnum.SettledAverages, DataUnitsEnum.m3PerSec);
			objNew.AddReading(m_dtStart.AddMinutes(15), 2.5);

			// on a machine whose decimal separator is a comma, the file still takes a "."
			CultureInfo objOldCultureInfo = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
			try
			{
				// With new data given, only its 10:15 reading is written, not the existing reading
				// at 10:00.
				m_objExport.ExportObject(objExisting, objNew, null);
			}
			finally
			{
				CultureInfo.CurrentCulture = objOldCultureInfo;
			}
			Assert.Equal(new[] { "Date - Heure\tM_DEBIT2", "01/08/2026 10:15:00\t2.5" }, ReadFile("PS1_01_DEB.TXT"));

			// With no new data, the existing reading is appended, so 10:00 ends up after 10:15 and
			// the file is not re-sorted.
			m_objExport.ExportObject(objExisting, null, null);
			Assert.Equal(new[] { "Date - Heure\tM_DEBIT2", "01/08/2026 10:15:00\t2.5", "01/08/2026 10:00:00\t1" },
				ReadFile("PS1_01_DEB.TXT"));
		}
	}
}
