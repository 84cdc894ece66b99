/*
 * Declares the enumerations used by the model classes. Members with an XmlEnum name are written as
 * that name and matched against it case-insensitively when read. Members without one are written
 * and parsed by their member name. Value 0 is the default, so a property left unset reads back as
 * that member.
 */
using System.Xml.Serialization;

namespace Cyrinor.ECGXmlLibrary
{
	public enum ACFilter
	{
		Unknown = 0,

		/// <summary>
		/// Member names cannot start with a digit, so the XML name supplies the written form
		/// "50Hz".
		/// </summary>
		[XmlEnum("50Hz")]
		_50Hz,

		[XmlEnum("60Hz")]
		_60Hz,
	}

	public enum AgeUnits
	{
		Undefined = 0,

		/// <summary>
		/// Within this type "M" (months) is the only name that matches "m" in any case, so a
		/// lower-case "m" also reads as months.
		/// </summary>
		[XmlEnum(Name = "y")]
		Years,

		[XmlEnum(Name = "M")]
		Months,

		[XmlEnum(Name = "w")]
		Weeks,

		[XmlEnum(Name = "d")]
		Days,

		[XmlEnum(Name = "h")]
		Hours,
	}

	public enum AngleUnits
	{
		Undefined = 0,

		[XmlEnum(Name = "deg")]
		Degrees,
	}

	public enum AtrialFibrillation
	{
		Unknown = 0,

		Negative,

		Positive,

		Inconclusive,
	}

	public enum BloodPressureUnits
	{
		Undefined = 0,

		[XmlEnum(Name = "mmHg")]
		MillimetreOfMercury,
	}

	public enum DataType
	{
		Undefined = 0,

		Resting = 1,
		Stress = 2,
		Holter = 3,
		SingleLead = 4,
	}

	public enum DateTimeUnits
	{
		Undefined = 0,

		[XmlEnum(Name = "hh:mm")]
		HHmm,
	}

	public enum DeviceType
	{
		Undefined = 0,

		BloodPressureMonitor,
		ActivityTracker,
		Ecg,
	}

	public enum DeviceVendor
	{
		Undefined = 0,

		Cyrinor,
		Withings,
	}

	public enum EcgIntervalUnits
	{
		Undefined = 0,

		[XmlEnum(Name = "ms")]
		Milliseconds,
	}

	public enum FrequencyUnits
	{
		Undefined = 0,

		[XmlEnum(Name = "Hz")]
		Hertz,
	}

	public enum GenderAttribute
	{
		Undefined = 0,

		Male,
		Female,
	}

	public enum HeartRateUnits
	{
		Undefined = 0,

		[XmlEnum(Name = "bpm")]
		Bpm,
	}

	public enum HeightUnits
	{
		Undefined = 0,

		[XmlEnum(Name = "mm")]
		Millimeters,

		[XmlEnum(Name = "cm")]
		Centimeters,

		[XmlEnum(Name = "m")]
		Meter,

		[XmlEnum(Name = "in")]
		Inch,
	}

	public enum LeadAmplitudeUnits
	{
		Undefined = 0,

		[XmlEnum(Name = "uV")]
		MicroVolts,

		[XmlEnum(Name = "mV")]
		Millivolts,

		[XmlEnum(Name = "V")]
		Volts,

		[XmlEnum(Name = "nV")]
		NanoVolts,
	}

	public enum LeadId
	{
		Undefined = 0,

		I,
		II,
		/// <summary>
		/// The explicit 4 moves every later member up: aVR is 5, V1 is 8, V6 is 13 and V4R is 19.
		/// No member has the value 3.
		/// </summary>
		III = 4,

		aVR,
		aVL,
		aVF,

		V1,
		V2,
		V3,
		V4,
		V5,
		V6,

		VCG,

		X,
		Y,
		Z,

		V3R,
		V4R,
	}

	public enum PaceType
	{
		Undefined = 0,

		External = 1,
		Internal = 2,
	}

	public enum Priority
	{
		Undefined = 0,

		Normal = 1,

		Stat = 2,
	}

	public enum PulseWaveVelocityUnits
	{
		Undefined = 0,

		[XmlEnum(Name = "m/s")]
		MetersPerSeconds,
	}

	public enum QTCAlgorithm
	{
		Undefined = 0,

		Bazett = 1,
		Fridericia = 2,
		Sagie = 3,
	}

	public enum RaceAttribute
	{
		Undefined = 0,

		Caucasian,
		Black,
		Oriental,
		Hispanic,
		Indian,
		Eskimo,
		Hawaiian,
		PacificIslander,
		Mongolian,
		Asian,
		Other,
	}

	public enum SP02Units
	{
		Undefined = 0,

		[XmlEnum(Name = "%")]
		Percent,
	}

	public enum SampleType
	{
		Unknown = 0,

		Discrete = 1,

		Continue = 2,

		Multiplex = 3,

		Simplex = 4,
	}

	public enum SourceType
	{
		Undefined = 0,

		User = 1,
		Device = 2,
	}

	public enum Status
	{
		/// <summary>
		/// There is no Undefined member here, so an unset value is Pending.
		/// </summary>
		Pending,
		Edited,
		Confirmed,
		Locked,
		Signed,
		Revised,
	}
}
