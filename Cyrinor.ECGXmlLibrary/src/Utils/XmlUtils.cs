/*
 * Extension helpers for reading typed values from LINQ to XML nodes and for building nodes from
 * model properties. Readers map a missing node or empty text to null. Enum readers try XmlEnum
 * names before member names, and enum writers emit the XmlEnum name where one exists. Builders
 * return null for null input, so model content lists can hold entries that XElement construction
 * skips.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Cyrinor.ECGXmlLibrary.Utils
{
	internal static partial class XmlUtils
	{
		#region Parsing

		internal static string GetString(this XElement element)
		{
			return element?.Value;
		}

		internal static string GetString(this XAttribute attribute)
		{
			return attribute?.Value;
		}

		internal static int? GetInt(this XAttribute element)
		{
			return element.Get<int>();
		}

		internal static int? GetInt(this XElement element)
		{
			return element.Get<int>();
		}

		internal static int? GetInt(this string text)
		{
			return text.Get<int>();
		}

		internal static uint? GetUInt(this XElement element)
		{
			return element.Get<uint>();
		}

		internal static uint? GetUInt(this string text)
		{
			return text.Get<uint>();
		}

		internal static byte? GetByte(this XElement element)
		{
			return element.Get<byte>();
		}

		internal static bool? GetBool(this XElement element)
		{
			return element.Get<bool>();
		}

		internal static bool? GetBool(this string text)
		{
			return text.Get<bool>();
		}

		internal static T? Get<T>(this XElement element) where T : struct
		{
			if (element == null)
				return null;

			return element.Value.Get<T>();
		}

		internal static T? Get<T>(this XAttribute attribute) where T : struct
		{
			if (attribute == null)
				return null;

			return attribute.Value.Get<T>();
		}

		/// <summary>
		/// Non-numeric text throws FormatException, and an out-of-range value throws
		/// OverflowException; "300" read as a byte throws the latter.
		/// </summary>
		internal static T? Get<T>(this string text) where T : struct
		{
			if (string.IsNullOrEmpty(text))
				return null;

			return (T?)Convert.ChangeType(text, typeof(T));
		}

		#region Enum
		internal static T? GetEnum<T>(this XElement element) where T : struct
		{
			if (element == null)
			{
				return null;
			}
			return element.Value.GetEnum<T>();
		}

		internal static T? GetEnum<T>(this XAttribute attribute) where T : struct
		{
			if (attribute == null)
				return null;

			return attribute.Value.GetEnum<T>();
		}

		/// <summary>
		/// A case-insensitive XmlEnum name match wins. Otherwise Enum.TryParse applies, which is
		/// case-sensitive and also accepts numeric text. Null or empty text gives null, and any
		/// other unmatched text throws.
		/// </summary>
		internal static T? GetEnum<T>(this string value) where T : struct
		{
			T? parsedEnum = GetEnumFromXmlAttr<T>(value);

			if (parsedEnum != null)
			{
				return parsedEnum.Value;
			}
			if (!string.IsNullOrEmpty(value))
			{
				if (!Enum.TryParse(value, out T res))
				{
					throw new InvalidCastException("Invalid enum value");
				}
				return res;
			}

			return null;
		}
		#endregion

		#region Date
		internal static DateTime? GetDateTime(this XElement element)
		{
			if (element == null)
				return null;

			return element.Value.GetDateTime();
		}

		internal static DateTime? GetDateTime(this XAttribute attribute)
		{
			if (attribute == null)
				return null;

			return attribute.Value.GetDateTime();
		}

		/// <summary>
		/// The trailing zone is optional: "Z" or an offset converts the result to local time, and
		/// no zone is taken as local.
		/// </summary>
		internal static DateTime? GetDateTime(this string value)
		{
			if (string.IsNullOrEmpty(value))
				return null;

			return DateTime.ParseExact(value, "yyyy-MM-dd'T'HH:mm:ss%K", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
		}

		internal static DateTime? GetDate(this XElement element)
		{
			if (element == null)
				return null;

			// The result has UTC kind at midnight. Null or empty text is passed straight to
			// ParseExact and throws.
			return DateTime.ParseExact(element.Value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		}
		#endregion
		#endregion

		#region XML creation

		/// <summary>
		/// For a Nullable with no value, property == null holds. A non-nullable value type is never
		/// null and is always written.
		/// </summary>
		internal static XElement NewElement<T>(string key, T property)
		{
			if (property == null)
			{
				return null;
			}
			return new XElement(key, PropertyToContent(property));
		}

		internal static XAttribute NewAttribute<T>(string key, T property)
		{
			if (property == null)
			{
				return null;
			}
			return new XAttribute(key, PropertyToContent(property));
		}

		internal static XText NewText<T>(T property)
		{
			if (property == null)
			{
				return null;
			}
			return new XText(PropertyToContent(property).ToString());
		}

		#endregion

		#region Private utilities
		private static string GetXmlAttrFromEnum<T>(Type type, T pEnumVal)
		{
			// A value with no named member makes Enum.GetName return null, and GetField then
			// throws.
			var attributes = type.GetField(Enum.GetName(type, pEnumVal)).GetCustomAttributes(typeof(XmlEnumAttribute), false);

			//No Attribute found
			if (attributes.Length == 0) return null;
			//More enum with the same value
			if (attributes.Length > 1) throw new InvalidOperationException($"Multiple enum with the same XmlAttribute {pEnumVal}");

			return ((XmlEnumAttribute)attributes[0]).Name;
		}

		/// <summary>
		/// Members without an XmlEnum name are skipped. For AgeUnits, "D" returns Days.
		/// </summary>
		private static T? GetEnumFromXmlAttr<T>(string value) where T : struct
		{
			foreach (var enumValue in Enum.GetValues(typeof(T)))
			{
				var type = (T)enumValue;
				string name = GetXmlAttrFromEnum(typeof(T), type);
				if (name != null && name.Equals(value, StringComparison.OrdinalIgnoreCase))
				{
					return (T)enumValue;
				}
			}
			return null;
		}

		/// <summary>
		/// A nested model expands to the content its ToXElementContent gives, as ToXml writes it.
		/// </summary>
		private static object PropertyToContent<T>(T property)
		{
			object value;

			if (property is Model model)
			{
				value = model.ToXElementContent();
			}
			else if (property.GetType().IsEnum)
			{
				value = ToEnum(property);
			}
			else
			{
				value = property;
			}
			return value;
		}

		/// <summary>
		/// A Nullable type parameter is unwrapped to find the attributes. AgeUnits.Weeks gives "w",
		/// ACFilter._50Hz gives "50Hz", and PaceType.Internal falls back to "Internal".
		/// </summary>
		private static string ToEnum<T>(T property)
		{
			Type type = typeof(T);
			Type underlying = Nullable.GetUnderlyingType(type);
			string content;

			if (underlying != null)
			{
				content = GetXmlAttrFromEnum(underlying, property);
			}
			else
			{
				content = GetXmlAttrFromEnum(type, property);
			}

			if (content == null)
			{
				content = property?.ToString();
			}
			return content;
		}
		#endregion
	}
}
