// Does PrimeWorks' part: reads a logger's readings, builds its sites and functions
// in the PrimeWorks stand-in, and calls the real GeremiExport as PrimeWorks does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using PrimeWorks.CommonData;
using PrimeWorks.DataBaseLibrary;
using PrimeWorks.GeremiFormat;
using PrimeWorks.PlugIn;

namespace PrimeWorks.GeremiExample
{
	class Program
	{
		/// <summary>
		/// Every line of the readings file must parse before anything is exported; the first bad
		/// line ends the run with exit code 1.
		/// </summary>
		static int Main(string[] a_strArgs)
		{
			if (a_strArgs.Length < 2)
			{
				Console.Error.WriteLine("usage: GeremiExample <readings file> <export folder> [--download]");
				return 1;
			}
			// The site and function dictionaries live only for this run; DataBase links each
			// function object to its readings, which reach the export through PlugInHost.
			DataBase objDataBase = new DataBase();
			Dictionary<string, PWObject> dicSites = new Dictionary<string, PWObject>();
			Dictionary<string, LoggingFunction> dicFunctions = new Dictionary<string, LoggingFunction>();
			string[] strLines = File.ReadAllLines(a_strArgs[0]);
			for (int iLine = 0; iLine < strLines.Length; iLine++)
			{
				// Only FormatException is caught, which AddReading throws for a wrong field count,
				// a bad time or value, or an unknown enum name; the line number shown is 1-based.
				try
				{
					AddReading(strLines[iLine].Split(','), objDataBase, dicSites, dicFunctions);
				}
				catch (FormatException objException)
				{
					Console.Error.WriteLine("line {0} ({1}): {2}", iLine + 1, strLines[iLine], objException.Message);
					return 1;
				}
			}

			IPlugInFileFormat objExport = new GeremiExport();
			Console.WriteLine("{0}: {1} ({2})", objExport.FormatID, objExport.DisplayName, objExport.FileTypeDescription);
			if (!objExport.ExportSupport)
			{
				Console.Error.WriteLine("kerwin32.cfg could not be read: no export");
				return 1;
			}
			Directory.CreateDirectory(a_strArgs[1]);
			objExport.OutputPath = a_strArgs[1];
			// Any other third argument, or none, exports each site over its selected range
			// instead.
			if (a_strArgs.Length > 2 && a_strArgs[2] == "--download")
			{
				foreach (LoggingFunction objLoggingFunction in dicFunctions.Values)
				{
					// Each function is passed as the new data, with no existing data.
					objExport.ExportObject(null, objLoggingFunction, null);
					Console.WriteLine("{0} {1}: downloaded data exported", objLoggingFunction.SiteName, objLoggingFunction.Name);
				}
			}
			else
			{
				foreach (KeyValuePair<string, PWObject> objSite in dicSites)
				{
					// A new PlugInHost per site wraps the same DataBase.
					int iCount = objExport.ExportObject(objSite.Value, new PlugInHost(objDataBase));
					Console.WriteLine("{0}: {1} channel(s) exported", objSite.Key, iCount);
				}
			}
			return 0;
		}

		/// <summary>
		/// Adds a reading, `site,function name,type,readings type,units,time,value`,
		/// to its function, and the function and its site when they are new.
		/// </summary>
		private static void AddReading(string[] a_strFields, DataBase a_objDataBase,
			Dictionary<string, PWObject> a_dicSites, Dictionary<string, LoggingFunction> a_dicFunctions)
		{
			// An empty line splits into one field, and a value holding a comma gives more than
			// seven.
			if (a_strFields.Length != 7)
			{
				throw new FormatException("7 fields expected, " + a_strFields.Length + " found");
			}
			// Only this exact shape parses, e.g. "2026-08-01 10:15:00".
			DateTime dtTime = DateTime.ParseExact(a_strFields[5], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			double dblValue = double.Parse(a_strFields[6], NumberStyles.Float, CultureInfo.InvariantCulture);
			LoggingFunctionEnum enType = ParseEnum<LoggingFunctionEnum>(a_strFields[2]);
			ReadingsTypeEnum enReadingsType = ParseEnum<ReadingsTypeEnum>(a_strFields[3]);
			DataUnitsEnum enDataUnits = ParseEnum<DataUnitsEnum>(a_strFields[4]);

			// A new site starts with both ends at its first reading; the next two steps widen
			// them, so readings at 10:30 then 10:00 give 10:00 to 10:30.
			PWObject objSite;
			if (!a_dicSites.TryGetValue(a_strFields[0], out objSite))
			{
				objSite = new PWObject(ObjectType.Site);
				objSite.SelectedDataStart = dtTime;
				objSite.SelectedDataEnd = dtTime;
				a_dicSites.Add(a_strFields[0], objSite);
			}
			objSite.SelectedDataStart = dtTime < objSite.SelectedDataStart ? dtTime : objSite.SelectedDataStart;
			objSite.SelectedDataEnd = dtTime > objSite.SelectedDataEnd ? dtTime : objSite.SelectedDataEnd;

			LoggingFunction objLoggingFunction;
			// Sites are found by name alone, but functions by site and name, so "Flow A1" at two
			// sites is two functions.
			string strKey = a_strFields[0] + "," + a_strFields[1];
			if (!a_dicFunctions.TryGetValue(strKey, out objLoggingFunction))
			{
				// Kind, readings type and units come from a function's first line; later lines
				// must still parse but their values are not used.
				objLoggingFunction = new LoggingFunction(a_strFields[1], a_strFields[0], enType, enReadingsType, enDataUnits);
				PWObject objFunction = new PWObject(ObjectType.Function);
				// The function joins the site's children so RecurseObjects reaches it, and the
				// database so GetLoggedData returns its readings.
				objSite.Children.Add(objFunction);
				a_objDataBase.AddLoggedData(objFunction, objLoggingFunction);
				a_dicFunctions.Add(strKey, objLoggingFunction);
			}
			// AddReading inserts in time order, so the file need not be sorted.
			objLoggingFunction.AddReading(dtTime, dblValue);
		}

		private static T ParseEnum<T>(string a_strValue)
		{
			// IsDefined matches names exactly, so "pressure" or "0" fails here as a
			// FormatException rather than reaching Enum.Parse.
			if (!Enum.IsDefined(typeof(T), a_strValue))
			{
				throw new FormatException(string.Format("{0} is no {1}", a_strValue, typeof(T).Name));
			}
			return (T)Enum.Parse(typeof(T), a_strValue);
		}
	}
}
