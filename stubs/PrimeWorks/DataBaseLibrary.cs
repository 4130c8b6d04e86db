// Stand-in for PrimeWorks, the host program, which can't be had here:
// only the members of PrimeWorks.DataBaseLibrary that the Geremi plug-in and its example call.
using System;
using System.Collections.Generic;
using PrimeWorks.CommonData;

namespace PrimeWorks.DataBaseLibrary
{
	/// <summary>
	/// The host's data base: the logged data of each function object.
	/// </summary>
	public class DataBase
	{
		private Dictionary<PWObject, LoggingFunction> m_dicLoggedData = new Dictionary<PWObject, LoggingFunction>();

		/// <summary>
		/// Holds the logged data of a function object.
		/// </summary>
		public void AddLoggedData(PWObject a_objPWObject, LoggingFunction a_objLoggingFunction)
		{
			m_dicLoggedData[a_objPWObject] = a_objLoggingFunction;
		}

		/// <summary>
		/// Returns the logged data of a function object, null when it has none.
		/// </summary>
		public LoggingFunction GetLoggedData(PWObject a_objPWObject)
		{
			LoggingFunction objLoggingFunction;
			m_dicLoggedData.TryGetValue(a_objPWObject, out objLoggingFunction);
			return objLoggingFunction;
		}
	}

	/// <summary>
	/// What an export works on and how many functions it exported.
	/// </summary>
	public class ExportInfo
	{
		/// <summary>The data base exported from.</summary>
		public DataBase Database { get; set; }
		/// <summary>Time of the first reading exported.</summary>
		public DateTime StartTime { get; set; }
		/// <summary>Time of the last reading exported.</summary>
		public DateTime FinishTime { get; set; }
		/// <summary>Count of the functions exported.</summary>
		public int SuccessfulExportCount { get; set; }
	}
}
