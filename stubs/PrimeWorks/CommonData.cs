// Stand-in for PrimeWorks, the host program, which can't be had here:
// only the members of PrimeWorks.CommonData that the Geremi plug-in and its example call.
using System;
using System.Collections.Generic;

namespace PrimeWorks.CommonData
{
	/// <summary>
	/// Levels of the PrimeWorks hierarchy.
	/// </summary>
	public enum ObjectType
	{
		Site,
		Function
	}

	/// <summary>
	/// Kinds of logging function.
	/// </summary>
	public enum LoggingFunctionEnum
	{
		Logging,	// flow
		Pressure
	}

	/// <summary>
	/// Kinds of readings.
	/// </summary>
	public enum ReadingsTypeEnum
	{
		SettledAverages,
		StaticReadings
	}

	/// <summary>
	/// Units of readings.
	/// </summary>
	public enum DataUnitsEnum
	{
		m3PerSec,
		m3,
		MWGauge
	}

	/// <summary>
	/// The kind of a logging function.
	/// </summary>
	public class LoggingFunctionType
	{
		/// <summary>The kind of logging function.</summary>
		public LoggingFunctionEnum LoggingFunctionEnum { get; set; }
	}

	/// <summary>
	/// The kind of a function's readings.
	/// </summary>
	public class ReadingsType
	{
		/// <summary>The kind of readings.</summary>
		public ReadingsTypeEnum ReadingsTypeEnum { get; set; }
	}

	/// <summary>
	/// The units of a function's readings.
	/// </summary>
	public class DataUnits
	{
		/// <summary>The units.</summary>
		public DataUnitsEnum DataUnitsEnum { get; set; }
	}

	/// <summary>
	/// An object of the PrimeWorks hierarchy: a site, or one of its functions.
	/// </summary>
	public class PWObject
	{
		/// <summary>
		/// Called on each object of a hierarchy; a result other than null stops the walk.
		/// </summary>
		public delegate PWObject RecurseObjectsHandler(PWObject a_objPWObject, object a_objData);

		/// <summary>
		/// Creates an object of a level of the hierarchy.
		/// </summary>
		public PWObject(ObjectType a_enDataObjectType)
		{
			DataObjectType = a_enDataObjectType;
			Children = new List<PWObject>();
		}

		/// <summary>The level of the object.</summary>
		public ObjectType DataObjectType { get; private set; }
		/// <summary>Start of the selected data.</summary>
		public DateTime SelectedDataStart { get; set; }
		/// <summary>End of the selected data.</summary>
		public DateTime SelectedDataEnd { get; set; }
		/// <summary>The objects below this one.</summary>
		public List<PWObject> Children { get; private set; }

		/// <summary>
		/// Calls the handler on this object, then on each object below it, depth first;
		/// returns the first result other than null.
		/// </summary>
		public PWObject RecurseObjects(RecurseObjectsHandler a_objHandler, object a_objData)
		{
			PWObject objResult = a_objHandler(this, a_objData);
			for (int iChild = 0; objResult == null && iChild < Children.Count; iChild++)
			{
				objResult = Children[iChild].RecurseObjects(a_objHandler, a_objData);
			}
			return objResult;
		}
	}

	/// <summary>
	/// A logger's function and its readings, in time order.
	/// </summary>
	public class LoggingFunction
	{
		/// <summary>Value of a reading that holds no data.</summary>
		public const double NO_VALUE = double.MinValue;

		private List<KeyValuePair<DateTime, double>> m_lstReadings = new List<KeyValuePair<DateTime, double>>();
		private int m_iReading;

		/// <summary>
		/// Creates a function without readings.
		/// </summary>
		public LoggingFunction(string a_strName, string a_strSiteName, LoggingFunctionEnum a_enType,
			ReadingsTypeEnum a_enReadingsType, DataUnitsEnum a_enDataUnits)
		{
			Name = a_strName;
			SiteName = a_strSiteName;
			Type = new LoggingFunctionType { LoggingFunctionEnum = a_enType };
			ReadingsType = new ReadingsType { ReadingsTypeEnum = a_enReadingsType };
			DataUnits = new DataUnits { DataUnitsEnum = a_enDataUnits };
		}

		/// <summary>Name of the function, such as "Flow A1".</summary>
		public string Name { get; private set; }
		/// <summary>Name of the function's site.</summary>
		public string SiteName { get; private set; }
		/// <summary>The kind of function.</summary>
		public LoggingFunctionType Type { get; private set; }
		/// <summary>The kind of readings.</summary>
		public ReadingsType ReadingsType { get; private set; }
		/// <summary>The units of the readings.</summary>
		public DataUnits DataUnits { get; private set; }

		/// <summary>Time of the first reading.</summary>
		public DateTime DataStart
		{
			get { return m_lstReadings.Count == 0 ? DateTime.MinValue : m_lstReadings[0].Key; }
		}

		/// <summary>Time of the last reading.</summary>
		public DateTime DataFinish
		{
			get { return m_lstReadings.Count == 0 ? DateTime.MinValue : m_lstReadings[m_lstReadings.Count - 1].Key; }
		}

		/// <summary>
		/// Adds a reading in the function's units, in time order.
		/// </summary>
		public void AddReading(DateTime a_dtTime, double a_dblValue)
		{
			int iIndex = m_lstReadings.Count;
			while (iIndex > 0 && m_lstReadings[iIndex - 1].Key > a_dtTime)
			{
				iIndex--;
			}
			m_lstReadings.Insert(iIndex, new KeyValuePair<DateTime, double>(a_dtTime, a_dblValue));
		}

		/// <summary>
		/// Returns the channel part of the name, after its last space; null when it has none.
		/// </summary>
		public string SplitName()
		{
			int iSpace = Name.LastIndexOf(' ');
			return iSpace < 0 ? null : Name.Substring(iSpace + 1);
		}

		/// <summary>
		/// Gets the first reading at or after the start; false when there is none,
		/// or when the units asked for are not the function's own.
		/// </summary>
		public bool GetFirstReading(out double a_dblValue, out DateTime a_dtTime, DateTime a_dtStart, DataUnitsEnum a_enDataUnits)
		{
			m_iReading = m_lstReadings.FindIndex(objReading => objReading.Key >= a_dtStart);
			if (m_iReading < 0)
			{
				m_iReading = m_lstReadings.Count;
			}
			return GetReading(out a_dblValue, out a_dtTime, DateTime.MaxValue) && a_enDataUnits == DataUnits.DataUnitsEnum;
		}

		/// <summary>
		/// Gets the next reading; false past the last one or after the finish.
		/// a_bFirst is false when the reading has the time of the one before it.
		/// </summary>
		public bool GetNextReading(out double a_dblValue, out DateTime a_dtTime, DateTime a_dtFinish, ref bool a_bFirst)
		{
			m_iReading++;
			bool bFound = GetReading(out a_dblValue, out a_dtTime, a_dtFinish);
			a_bFirst = !bFound || a_dtTime != m_lstReadings[m_iReading - 1].Key;
			return bFound;
		}

		private bool GetReading(out double a_dblValue, out DateTime a_dtTime, DateTime a_dtFinish)
		{
			bool bFound = m_iReading < m_lstReadings.Count && m_lstReadings[m_iReading].Key <= a_dtFinish;
			a_dblValue = bFound ? m_lstReadings[m_iReading].Value : NO_VALUE;
			a_dtTime = bFound ? m_lstReadings[m_iReading].Key : DateTime.MinValue;
			return bFound;
		}
	}

	/// <summary>
	/// An event of a logger.
	/// </summary>
	public class EventData
	{
	}
}
